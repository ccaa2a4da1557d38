using System;
using System.Globalization;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// Slider over minimum..maximum with an on/off toggle: on sets the maximum, off the minimum;
	/// with hasSequence both also get their own sequence action.
	/// </summary>
	public class CPLLCSDKExtensionUIToggleSlider<T> : CPLLCSDKExtensionUIValue<T>
	{
		private readonly string units;
		private T minimum;
		private T maximum;
		private T step;

		public CPLLCSDKExtensionUIToggleSlider(ICPLLCOwner owner, string type, int id, string units)
			: base(owner, type, id, "ToggleSlider")
		{
			this.units = units ?? string.Empty;
		}

		public bool hasSequence { get; set; }

		private string prOn => get_fullName() + "On";

		private string prOff => get_fullName() + "Off";

		public void setRange(T minimum, T maximum, T step)
		{
			this.minimum = minimum;
			this.maximum = maximum;
			this.step = step;
		}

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
				$" min=\"{text(minimum)}\" max=\"{text(maximum)}\" step=\"{text(step)}\" units=\"{units}\"" +
				uiCommon() +
				CPLLCSDKUIX.uiEndofLine(true);
		}

		private static string text(T value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
