/*
 * Shows one configured button as a status element whose text, label, icon and feedback live in
 * four owner properties named after the part's full name. establishProperties creates these
 * properties from the button, and initializeUI resets them to the button's values. The
 * six-argument updateUI replaces them at run time, then the base applies visibility and
 * enablement. The press action exists only when the button has an action; running it logs the
 * press and calls onButtonPressed.
 */
using System;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// A button that shows a status: its text, a label, an icon and a feedback text, each held in
	/// a property; with navigation it opens the page it names, and a press reaches
	/// onButtonPressed.
	/// </summary>
	public class CPLLCSDKExtensionUIStatusButton : CPLLCSDKExtensionUIBase
	{
		public Action onButtonPressed;

		private readonly CPLLCSDKUIXButton button;

		public CPLLCSDKExtensionUIStatusButton(ICPLLCOwner owner, string coverType, int id, CPLLCSDKUIXButton button)
		{
			set_owner(owner);
			set_type(coverType);
			set_coverType(coverType);
			set_id(id);
			Prefix = "Status";
			this.button = button;
		}

		public bool hasSequence { get; set; }

		public bool hasEvent { get; set; }

		private string prText => get_fullName() + "Text";

		private string prLabel => get_fullName() + "Label";

		private string prIcon => get_fullName() + "Icon";

		private string prFeedback => get_fullName() + "Feedback";

		private string caPress => get_fullName() + "Press";

		public override void establishProperties()
		{
			base.establishProperties();
			// Null button texts become empty strings, so each property starts out holding a
			// string.
			addProperty(prText, button.text ?? string.Empty);
			addProperty(prLabel, button.uiText ?? string.Empty);
			addProperty(prIcon, button.icon ?? string.Empty);
			addProperty(prFeedback, button.uiFeedback ?? string.Empty);
		}

		public override void establishActions()
		{
			// Removing first means a repeated call starts with no press action, and a button whose
			// hasAction is false ends up with none.
			removeAction(caPress);
			if(!button.hasAction)
				return;
			SOLNOTECAction a = SOLNOTECAction.UI(get_owner(), caPress);
			a.onException = onException;
			a.onExecuted += (id, parameters) => pressed();
		}

		public override string createUI(int indent = 15)
		{
			// The element id is the press action name rather than the full name other parts use.
			// The icon attribute is written only when the button has a status icon, and navigation
			// only when it has navigation.
			return
				CPLLCSDKUIX.uiBeginOfLine("statusbutton", indent) +
				CPLLCSDKUIX.uiId(caPress) +
				$" text=\"{prText}\"" +
				CPLLCSDKUIX.uiLabel(prLabel) +
				(button.hasStatusIcon ? $" icon=\"{prIcon}\"" : string.Empty) +
				$" feedback=\"{prFeedback}\"" +
				(button.hasNavigation ? $" navigation=\"{button.navigation}\"" : string.Empty) +
				uiCommon() +
				CPLLCSDKUIX.uiEndofLine(true);
		}

		public override void initializeUI()
		{
			setProperty(prText, button.text ?? string.Empty);
			setProperty(prLabel, button.uiText ?? string.Empty);
			setProperty(prIcon, button.icon ?? string.Empty);
			setProperty(prFeedback, button.uiFeedback ?? string.Empty);
		}

		/// <summary>
		/// The texts are written as given, without the null-to-empty step that establishProperties
		/// and initializeUI use.
		/// </summary>
		public void updateUI(string text, string label, string icon, string feedback, bool visible, bool enabled)
		{
			onConsole?.Invoke($"{get_fullName()} updateUI text {text} label {label} icon {icon}");
			setProperty(prText, text);
			setProperty(prLabel, label);
			setProperty(prIcon, icon);
			setProperty(prFeedback, feedback);
			base.updateUI(visible, enabled);
		}

		private void pressed()
		{
			onConsole?.Invoke(get_fullName() + " pressed");
			onButtonPressed?.Invoke();
		}
	}
}
