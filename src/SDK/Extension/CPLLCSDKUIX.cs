/*
 * Supplies string builders for the page markup. The page, header, footer and group helpers return
 * whole tags. Control elements are built by the parts from uiBeginOfLine, the attribute helpers
 * and uiEndofLine. Booleans are written as lowercase true or false through b. It also builds the
 * default close and open buttons from device settings.
 */
namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// Builds the page markup: one element a line, whose attributes name the properties that
	/// carry the texts and states.
	/// </summary>
	public static class CPLLCSDKUIX
	{
		public const string consoleMark = "[UIX]";

		public static CPLLCSDKUIXButton closeButton(CPLLCSDKDeviceSettings settings)
		{
			// The close button takes index 0 and the open button index 1, and both have an action.
			// settings is read directly, so it must not be null here.
			return new CPLLCSDKUIXButton { index = 0, hasAction = true, text = settings.uiClose, uiText = settings.uiClose, uiFeedback = settings.uiCloseFeedback, icon = settings.iconClose };
		}

		public static CPLLCSDKUIXButton openButton(CPLLCSDKDeviceSettings settings)
		{
			return new CPLLCSDKUIXButton { index = 1, hasAction = true, text = settings.uiOpen, uiText = settings.uiOpen, uiFeedback = settings.uiOpenFeedback, icon = settings.iconOpen };
		}

		public static string uiHeader(bool hasHome, bool hasRoom, bool hasClick = false, bool hasTileOnly = false, bool hasPin = false)
		{
			return $"<header home=\"{b(hasHome)}\" room=\"{b(hasRoom)}\" click=\"{b(hasClick)}\" tileOnly=\"{b(hasTileOnly)}\" pin=\"{b(hasPin)}\" />\n";
		}

		public static string uiPageBegin(string pageId, bool AppendPopup)
		{
			return $"<page id=\"{pageId}\" popup=\"{b(AppendPopup)}\">\n";
		}

		/// <summary>
		/// This overload writes onplay instead of popup; neither overload writes both attributes.
		/// </summary>
		public static string uiPageBegin(string pageId, string onPlay)
		{
			return $"<page id=\"{pageId}\" onplay=\"{onPlay}\">\n";
		}

		public static string uiPageSubTitle(string pageId)
		{
			return $"<subtitle page=\"{pageId}\" />\n";
		}

		public static string uiPageEnd()
		{
			return "</page>\n";
		}

		public static string uiFooter(string text)
		{
			return $"<footer text=\"{text}\" />\n";
		}

		public static string uiControlGroupBegin(int indent)
		{
			return indentOf(indent) + "<group>\n";
		}

		public static string uiControlGroupBegin(string title, int indent)
		{
			return indentOf(indent) + $"<group title=\"{title}\">\n";
		}

		public static string uiControlGroupEnd(int indent)
		{
			return indentOf(indent) + "</group>\n";
		}

		/// <summary>
		/// The tag is left open so callers can add attributes and finish with uiEndofLine.
		/// uiEndofLine(true) self-closes the element; false leaves it open for child lines and a
		/// closing tag such as /interlock.
		/// </summary>
		public static string uiBeginOfLine(string kind, int indent)
		{
			return indentOf(indent) + "<" + kind;
		}

		public static string uiId(string id)
		{
			return $" id=\"{id}\"";
		}

		public static string uiLabel(string property)
		{
			return $" label=\"{property}\"";
		}

		public static string uiValue(string property)
		{
			return $" value=\"{property}\"";
		}

		public static string uiEndofLine(bool close)
		{
			return close ? " />\n" : ">\n";
		}

		private static string indentOf(int indent)
		{
			// A negative indent gives no spaces; indent 15 gives 15 spaces before the tag.
			return new string(' ', indent < 0 ? 0 : indent);
		}

		private static string b(bool value)
		{
			return value ? "true" : "false";
		}
	}
}
