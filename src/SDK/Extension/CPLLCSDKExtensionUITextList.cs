/*
 * Keeps the text lines in one list property of the owner and writes a textlist element whose
 * selectable and wrap flags are fixed at construction. establishProperties must run before
 * setLines: until it binds the list field, setLines does nothing. Link clears the list, and each
 * write keeps at most maxLines entries from the front.
 */
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// A list of text lines on the panel, held in one list property and cut at its maximum number
	/// of lines.
	/// </summary>
	public class CPLLCSDKExtensionUITextList : CPLLCSDKExtensionUIBase
	{
		private readonly int maxLines;
		private readonly bool selectable;
		private readonly bool wrap;
		private SOLNOTECPropertyList<string> lines;

		public CPLLCSDKExtensionUITextList(ICPLLCOwner owner, string type, int maxLines, int id, bool selectable, bool wrap)
		{
			set_owner(owner);
			set_type(type);
			set_id(id);
			this.maxLines = maxLines;
			this.selectable = selectable;
			this.wrap = wrap;
		}

		private string prLines => get_fullName() + "Lines";

		/// <summary>
		/// A linked list starts empty.
		/// </summary>
		public void Link(bool isTesting)
		{
			onConsole?.Invoke(get_fullName() + " Link " + isTesting);
			setLines(null);
		}

		public override void establishProperties()
		{
			base.establishProperties();
			// The property is created only when the owner lacks it, so a second call reuses the
			// existing list. If another type is stored under that name, the as-cast leaves lines
			// null.
			if(!get_owner().Properties.ContainsKey(prLines))
				get_owner().Properties[prLines] = new SOLNOTECPropertyList<string>(get_owner(), prLines) { onException = onException };
			lines = get_owner().Properties[prLines] as SOLNOTECPropertyList<string>;
		}

		public override string createUI(int indent = 15)
		{
			return CPLLCSDKUIX.uiBeginOfLine("textlist", indent) + CPLLCSDKUIX.uiId(get_fullName()) + CPLLCSDKUIX.uiValue(prLines)
				+ $" selectable=\"{(selectable ? "true" : "false")}\" wrap=\"{(wrap ? "true" : "false")}\"" + uiCommon() + CPLLCSDKUIX.uiEndofLine(true);
		}

		public void setLines(List<string> values)
		{
			// Null becomes an empty list. Take keeps the first maxLines entries: five values with
			// maxLines 3 keep the first three, and maxLines of 0 or less keeps none.
			if(lines != null)
				lines.Value = (values ?? new List<string>()).Take(maxLines).ToList();
		}
	}
}
