namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// Texts, icon and navigation of one button of a page.
	/// </summary>
	public class CPLLCSDKUIXButton
	{
		public int index { get; set; }
		public bool hasAction { get; set; }
		public bool hasNavigation { get; set; }
		public string navigation { get; set; }
		public bool hasStatusIcon { get; set; }
		public string text { get; set; }
		public string uiText { get; set; }
		public string uiFeedback { get; set; }
		public string icon { get; set; }
	}
}
