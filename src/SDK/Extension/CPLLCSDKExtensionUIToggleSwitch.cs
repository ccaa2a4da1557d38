/*
 * Builds a boolean switch element that shows an on text and an off text. With hasSequence, each
 * text also names an extra sequence action that sets true or false directly through handleValue.
 */
using System;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// Two-state switch with a text for each side; with hasSequence each side also gets its own
	/// sequence action.
	/// </summary>
	public class CPLLCSDKExtensionUIToggleSwitch : CPLLCSDKExtensionUIValue<bool>
	{
		private readonly string onText;
		private readonly string offText;

		public CPLLCSDKExtensionUIToggleSwitch(ICPLLCOwner owner, string type, int id, string onText, string offText)
			: base(owner, type, id, "Switch")
		{
			this.onText = onText ?? string.Empty;
			this.offText = offText ?? string.Empty;
		}

		public bool hasSequence { get; set; }

		public override void establishActions()
		{
			base.establishActions();
			if(!hasSequence)
				return;
			// Each action name is the full name joined with its text. Equal on and off texts
			// therefore give both actions the same name, and an empty text gives the bare full
			// name, which the base action also uses when SequenceName is unset.
			addSequenceAction(get_fullName() + onText, get_fullName() + " " + onText, () => handleValue(true));
			addSequenceAction(get_fullName() + offText, get_fullName() + " " + offText, () => handleValue(false));
		}

		public override string createUI(int indent = 15)
		{
			return
				CPLLCSDKUIX.uiBeginOfLine("switch", indent) +
				CPLLCSDKUIX.uiId(get_fullName()) +
				CPLLCSDKUIX.uiLabel(prLabel) +
				CPLLCSDKUIX.uiValue(prValue) +
				$" on=\"{onText}\" off=\"{offText}\"" +
				uiCommon() +
				CPLLCSDKUIX.uiEndofLine(true);
		}
	}
}
