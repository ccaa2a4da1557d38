/*
 * Builds a numeric slider element for the page markup. setRange stores the minimum, maximum and
 * step, and createUI writes them and the units as attributes beside the label and value property
 * names from the value base. The range is written in the invariant culture, so the markup does not
 * follow the machine's number format. The value itself still moves through the base's sequence
 * action.
 */
using System;
using System.Globalization;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// Slider over minimum..maximum in steps, drawn either continuous or as one segment a step.
	/// </summary>
	public class CPLLCSDKExtensionUISlider<T> : CPLLCSDKExtensionUIValue<T>
	{
		private readonly string units;
		protected T minimum;
		protected T maximum;
		private T step;

		public CPLLCSDKExtensionUISlider(ICPLLCOwner owner, string type, int id, string units)
			: this(owner, type, id, units, "Slider")
		{
		}

		protected CPLLCSDKExtensionUISlider(ICPLLCOwner owner, string type, int id, string units, string prefix)
			: base(owner, type, id, prefix)
		{
			this.units = units ?? string.Empty;
		}

		public bool useSegmented { get; set; }

		public bool useGroup { get; set; }

		/// <summary>
		/// Call this before createUI; otherwise the attributes carry default(T), for example 0 for
		/// an int slider.
		/// </summary>
		public void setRange(T minimum, T maximum, T step)
		{
			this.minimum = minimum;
			this.maximum = maximum;
			this.step = step;
		}

		public override string createUI(int indent = 15)
		{
			return
				CPLLCSDKUIX.uiBeginOfLine("slider", indent) +
				CPLLCSDKUIX.uiId(get_fullName()) +
				CPLLCSDKUIX.uiLabel(prLabel) +
				CPLLCSDKUIX.uiValue(prValue) +
				rangeAttributes() +
				$" segmented=\"{(useSegmented ? "true" : "false")}\"" +
				uiCommon() +
				CPLLCSDKUIX.uiEndofLine(true);
		}

		/// <summary>
		/// The range and units as markup attributes.
		/// </summary>
		protected string rangeAttributes()
		{
			return $" min=\"{text(minimum)}\" max=\"{text(maximum)}\" step=\"{text(step)}\" units=\"{units}\"";
		}

		/// <summary>
		/// InvariantCulture writes 0.5 as "0.5" even on a machine whose locale uses a comma as
		/// decimal separator.
		/// </summary>
		private static string text(T value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
