using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// A button list of which one button is selected at a time: an accepted press selects its
	/// button, and the driver selects the button whose label matches through setMode.
	/// </summary>
	public class CPLLCSDKExtensionUIListInterlock : CPLLCSDKExtensionUIButtonList
	{
		private int selected = -1;

		public CPLLCSDKExtensionUIListInterlock(SOLNOTECListButtonsDevice device, string coverType, int id, string item, int number)
			: base(device, coverType, id, item, number)
		{
		}

		/// <summary>
		/// The selected button's label; empty when no button is selected.
		/// </summary>
		public string Current => selected >= 0 ? labelOf(selected) : string.Empty;

		private string prCurrent => get_fullName() + "Current";

		/// <summary>
		/// A mode that matches no configured button leaves no button selected.
		/// </summary>
		public void setMode(string mode)
		{
			int index = -1;
			for(int i = 0; i < Count && index < 0; i++)
			{
				if(isConfigured(i) && labelOf(i) == mode)
					index = i;
			}
			select(index);
		}

		public override void raisePressed(int index)
		{
			select(index);
			base.raisePressed(index);
		}

		private void select(int index)
		{
			onConsole?.Invoke(get_fullName() + " select " + index);
			selected = index;
			setProperty(prCurrent, Current);
		}

		public override void establishProperties()
		{
			base.establishProperties();
			addProperty(prCurrent, Current);
		}

		public override string createUI(int indent = 15)
		{
			return CPLLCSDKUIX.uiBeginOfLine("interlock", indent) + CPLLCSDKUIX.uiId(get_fullName()) + CPLLCSDKUIX.uiValue(prCurrent) + CPLLCSDKUIX.uiEndofLine(false) +
				base.createUI(indent + 2) +
				CPLLCSDKUIX.uiBeginOfLine("/interlock", indent) + CPLLCSDKUIX.uiEndofLine(false);
		}

		public override void updateUI(bool visible = true, bool enabled = true)
		{
			setProperty(prCurrent, Current);
			base.updateUI(visible, enabled);
		}
	}
}
