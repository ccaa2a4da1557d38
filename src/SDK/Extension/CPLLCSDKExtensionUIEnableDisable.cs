/*
 * Lets the owner be switched on or off through two sequence actions, saves the choice and reports
 * it. Both actions go into handleState, which does nothing when the owner is unlicensed or already
 * in that state. Otherwise it updates the owner, saves the new value, raises one of the two events
 * registered in establishEvents and then calls onValueChanged. retrieveAttributes sets the owner's
 * flag from the saved value and raises the matching event. State only reads the owner.
 */
using System;

namespace SOLNOTEC.SDK.Extension
{
	public class CPLLCSDKExtensionUIEnableDisable : CPLLCSDKExtensionUIBase
	{
		public const int totalIDs = 0;
		public Action<bool> onValueChanged;

		public CPLLCSDKExtensionUIEnableDisable(ICPLLCOwner owner, string type = "Extension", int id = 0)
		{
			set_owner(owner);
			set_type(type);
			set_id(id);
			Prefix = af.ge(-111127628);
		}

		public bool State { get => get_owner().isEnabled; }

		public override void Dispose()
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111094948));
		}

		public override void establishAttributes()
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111093217));

			establishAttributes(af.ge(-111109620));
		}

		public void establishAttributes(string value)
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111127619) + value);
			addSaved(af.ge(-111098911), value);
		}

		public override void retrieveAttributes()
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111124866));
			// The owner is enabled only if the saved value equals the same string passed as
			// getSaved's second argument; any other stored value leaves it disabled.
			get_owner().isEnabled = getSaved(af.ge(-111098911), af.ge(-111109620)) == af.ge(-111109620);
			// Unlike handleState, this path has no license check and does not call onValueChanged.
			raiseEvent(get_owner().isEnabled ? af.ge(-111127604) : af.ge(-111127586));
		}

		public override void establishProperties()
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111093164));
		}

		public override void establishActions()
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111094381));
			addSequenceAction(af.ge(-111109620), get_fullName() + af.ge(-111127555), new Action(enable));
			addSequenceAction(af.ge(-111127569), get_fullName() + af.ge(-111127778), new Action(disable));
		}

		virtual protected void handleState(bool enabled)
		{
			onConsole?.Invoke(string.Format(af.ge(-111127799), new object[] { Id, get_fullName(), enabled, get_owner().isLicensed, get_owner().isEnabled }));

			// Skipping unchanged states keeps repeated enable or disable calls from saving again
			// or raising duplicate events.
			if(!get_owner().isLicensed || get_owner().isEnabled == enabled)
				return;

			get_owner().isEnabled = enabled;
			// The saved strings are the same ones used as the action names, so retrieveAttributes
			// reads back exactly what is written here.
			storeSaved(af.ge(-111098911), enabled ? af.ge(-111109620) : af.ge(-111127569));

			raiseEvent(enabled ? af.ge(-111127604) : af.ge(-111127586));
			onValueChanged?.Invoke(enabled);
		}

		public override void establishEvents()
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111094328));

			addEvent(af.ge(-111127604), get_fullName() + af.ge(-111127724));
			addEvent(af.ge(-111127586), get_fullName() + af.ge(-111127737));
		}

		private void enable()
		{
			handleState(true);
		}

		private void disable()
		{
			handleState(false);
		}
	}
}
