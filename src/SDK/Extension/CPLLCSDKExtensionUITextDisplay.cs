namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// A fixed block of text lines on the panel, one property a line.
	/// </summary>
	public class CPLLCSDKExtensionUITextDisplay : CPLLCSDKExtensionUIBase
	{
		private readonly int lines;

		public CPLLCSDKExtensionUITextDisplay(ICPLLCOwner owner, string type, int id, int lines)
		{
			set_owner(owner);
			set_type(type);
			set_id(id);
			this.lines = lines;
		}

		private string prLine(int index) => get_fullName() + "Line" + (index + 1);

		public override void establishProperties()
		{
			base.establishProperties();
			for(int i = 0; i < lines; i++)
				addProperty(prLine(i), string.Empty);
		}

		/// <summary>
		/// Texts beyond the display's number of lines are not shown.
		/// </summary>
		public void setText(string line1, string line2, string line3, string line4)
		{
			string[] text = new string[] { line1, line2, line3, line4 };
			for(int i = 0; i < lines && i < text.Length; i++)
				setProperty(prLine(i), text[i] ?? string.Empty);
		}
	}
}
