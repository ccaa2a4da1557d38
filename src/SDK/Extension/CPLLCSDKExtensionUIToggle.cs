/*
 * Models an on/off power toggle whose boolean value picks which of two configured buttons supplies
 * the shown label and feedback. Its press sequence action runs onButtonPressed, then passes the
 * inverted value to handleValue, which stores, shows and reports it only for a licensed owner.
 * Every stored value, whether from the driver or the UI, raises onStateChanged with the matching
 * label and feedback. resetUi raises it again without a change.
 */
using System;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// Power toggle of a device page: true shows the on button's text and feedback, false the off
	/// button's. A press flips the value.
	/// </summary>
	public class CPLLCSDKExtensionUIToggle : CPLLCSDKExtensionUIValue<bool>
	{
		public Action onButtonPressed;
		public Action<string, string> onStateChanged;

		private readonly CPLLCSDKUIXButton buttonOn;
		private readonly CPLLCSDKUIXButton buttonOff;

		public CPLLCSDKExtensionUIToggle(ICPLLCOwner owner, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, int id, CPLLCSDKUIXButton on, CPLLCSDKUIXButton off, bool save)
			: base(owner, settings?.coverType, id, "Toggle")
		{
			set_device(device);
			set_settings(settings);
			buttonOn = on;
			buttonOff = off;
			hasSave = save;
		}

		private string prPress => get_fullName() + "Press";

		public void Link(bool isTesting)
		{
			onConsole?.Invoke(get_fullName() + " Link " + isTesting);
		}

		public string getLabel()
		{
			// A missing button gives an empty text; for example, Value true with no on button
			// gives "".
			return (Value ? buttonOn : buttonOff)?.text ?? string.Empty;
		}

		public string getFB()
		{
			return (Value ? buttonOn : buttonOff)?.uiFeedback ?? string.Empty;
		}

		/// <summary>
		/// Shows the current value again and reports its text and feedback.
		/// </summary>
		public void resetUi()
		{
			updateUI();
			onStateChanged?.Invoke(getLabel(), getFB());
		}

		/// <summary>
		/// setValue from the driver and handleValue from the UI both pass through here, so the
		/// state is reported in both cases.
		/// </summary>
		protected override void storeValue(bool value)
		{
			base.storeValue(value);
			onStateChanged?.Invoke(getLabel(), getFB());
		}

		public override void establishActions()
		{
			base.establishActions();
			addSequenceAction(prPress, get_fullName(), press);
		}

		public override string createUI(int indent = 15)
		{
			return
				CPLLCSDKUIX.uiBeginOfLine("toggle", indent) +
				CPLLCSDKUIX.uiId(get_fullName()) +
				CPLLCSDKUIX.uiLabel(prLabel) +
				CPLLCSDKUIX.uiValue(prValue) +
				$" press=\"{prPress}\"" +
				uiCommon() +
				CPLLCSDKUIX.uiEndofLine(true);
		}

		public override void updateUI(bool visible = true, bool enabled = true)
		{
			// The label is refreshed from the current value before the base writes the value
			// property.
			setProperty(prLabel, getLabel());
			base.updateUI(visible, enabled);
		}

		private void press()
		{
			// onButtonPressed fires even when handleValue then ignores the press because the owner
			// is not licensed.
			onButtonPressed?.Invoke();
			handleValue(!Value);
		}
	}
}
