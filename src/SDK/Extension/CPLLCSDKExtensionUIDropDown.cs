/*
 * Wraps a string-valued UI control whose value is chosen from the inherited _available list and
 * can raise a separate event for each choice. select hands a value to the inherited handleValue,
 * and the overridden storeValue raises the event whose index matches a newly stored value.
 * retrieveAttributes sets the value, from the save store when that is enabled, and redraws.
 * establishEvents registers the per-choice events that storeValue raises, and updateUI hides the
 * control while no choices exist.
 */
using System;

namespace SOLNOTEC.SDK.Extension
{
	public class CPLLCSDKExtensionUIDropDown : CPLLCSDKExtensionUIValue<string>
	{
		private bool choiceEvents;

		public CPLLCSDKExtensionUIDropDown(
			ICPLLCOwner owner,
			string type,
			int id,
			CPLLCSDKDeviceSettings settings = null
		)
			: base(owner, type, id, af.ge(-111128525))
		{
			// Explicit settings win; otherwise the owner's settings are used, and Settings stays
			// null when both are missing.
			Settings = settings ?? owner?.Settings;

			Value = string.Empty;
		}

		public CPLLCSDKDeviceSettings Settings { get => get_settings(); set => set_settings(value); }

		public bool hasChoiceEvents { get => choiceEvents; set => choiceEvents = value; }

		public override void establishAttributes()
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111093217));
			establishAttributes(af.ge(-111089100));
		}

		public void retrieveAttributes(string value)
		{
			onConsole?.Invoke(string.Format(af.ge(-111128520), new object[] { Id, get_fullName(), value, get_settings()?.useSaveState }));
			// The saved value is used only when hasSave is set, settings exist and useSaveState is
			// on; otherwise the passed value is stored as is.
			Value = hasSave && get_settings() != null && get_settings().useSaveState ? getSaved(ioSave, value) : value;
			updateUI();
		}

		public void select(string value)
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111128508) + value + af.ge(-111093407));
			handleValue(value);
		}

		public override void establishEvents()
		{
			onConsole?.Invoke(string.Format(af.ge(-111127375), new object[] { Id, get_fullName(), hasChoiceEvents, _available.Count }));
			base.establishEvents();

			if(!hasChoiceEvents)
				return;

			// Event names come from get_dropDownEventName, so index i here is the same name
			// storeValue raises for the i-th choice.
			for(int i = 0; i < _available.Count; i++)
				addEvent(get_dropDownEventName(i), get_fullName() + af.ge(-111107641) + _available[i]);
		}

		protected override void storeValue(string value)
		{
			string oldValue = Value;
			base.storeValue(value);

			// Nothing is raised when choice events are off, the value did not change, or the
			// previous value was not a listed choice; with choices [A, B], changing A to B raises
			// the event for index 1.
			if(!hasChoiceEvents || oldValue == value || !_available.Contains(oldValue))
				return;

			int index = _available.IndexOf(value);
			// A new value that is not in the list raises nothing.
			if(index >= 0)
				raiseEvent(get_dropDownEventName(index));
		}

		public override string createUI(int indent = 15)
		{
			onConsole?.Invoke(string.Format(af.ge(-111124861), Id, get_fullName(), indent));
			return
				CPLLCSDKUIX.uiBeginOfLine(af.ge(-111128459), indent) +
				CPLLCSDKUIX.uiId(Id) +
				CPLLCSDKUIX.uiLabel(prLabel) +
				CPLLCSDKUIX.uiValue(prValue) +
				uiCommon() +
				CPLLCSDKUIX.uiEndofLine(true);
		}

		public override void updateUI(bool visible = true, bool enabled = true)
		{
			onConsole?.Invoke(string.Format(af.ge(-111128466), new object[] { Id, get_fullName(), visible, enabled, _hasAvailable, Value }));
			setProperty(prValue, Value);
			// The control is shown only if the caller asks for it and choices are available.
			base.updateUI(visible && _hasAvailable, enabled);
		}

		private string get_dropDownEventName(int index)
		{
			return string.Format(af.ge(-111101886), Id, index);
		}
	}
}
