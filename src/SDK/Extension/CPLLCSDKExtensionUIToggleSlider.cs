namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// Slider over minimum..maximum with an on/off toggle: on sets the maximum, off the minimum;
	/// with hasSequence both also get their own sequence action.
	/// </summary>
	public class CPLLCSDKExtensionUIToggleSlider<T> : CPLLCSDKExtensionUISlider<T>
	{
		public CPLLCSDKExtensionUIToggleSlider(ICPLLCOwner owner, string type, int id, string units)
			: base(owner, type, id, units, "ToggleSlider")
		{
		}

		public bool hasSequence { get; set; }

		private string prOn => get_fullName() + "On";

		private string prOff => get_fullName() + "Off";

		public override void establishActions()
		{
			base.establishActions();
			if(!hasSequence)
				return;
			addSequenceAction(prOn, get_fullName() + " On", () => handleValue(maximum));
			addSequenceAction(prOff, get_fullName() + " Off", () => handleValue(minimum));
		}

		public override string createUI(int indent = 15)
		{
			return
				CPLLCSDKUIX.uiBeginOfLine("toggleslider", indent) +
				CPLLCSDKUIX.uiId(get_fullName()) +
				CPLLCSDKUIX.uiLabel(prLabel) +
				CPLLCSDKUIX.uiValue(prValue) +
				rangeAttributes() +
				uiCommon() +
				CPLLCSDKUIX.uiEndofLine(true);
		}
	}
}
