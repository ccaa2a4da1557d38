/*
 * Panel part for a row of buttons. The labels set by setLabels decide which buttons exist, and
 * only labelled buttons get a sequence action, a Pressed event and a line in the page markup.
 * Names come from the base full name plus a 1-based index. establishActions and establishEvents
 * first remove the old action or event at every index, so running them again after the labels
 * change drops buttons that lost their label.
 */
using System;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// A list of buttons on the panel: one label and one press action a configured button.
	/// </summary>
	public class CPLLCSDKExtensionUIButtonList : CPLLCSDKExtensionUIBase
	{
		public Action<int> onButtonPressed;

		private readonly string item;
		private readonly string[] labels;

		public CPLLCSDKExtensionUIButtonList(SOLNOTECListButtonsDevice device, string coverType, int id, string item, int number)
		{
			this.item = item ?? string.Empty;
			// A negative number gives zero buttons instead of throwing.
			labels = new string[Math.Max(0, number)];
			set_device(device);
			set_type(coverType);
			set_coverType(coverType);
			set_id(id);
			// Because Prefix is item, the full name is coverType + item + id. With coverType
			// "Fan", item "Scene" and id 100, the first action is "FanScene1001".
			Prefix = this.item;
		}

		public int Count => labels.Length;

		public void Link(ICPLLCOwner owner)
		{
			set_owner(owner);
		}

		/// <summary>
		/// A button with a label is configured; one without is hidden and has no action.
		/// </summary>
		public void setLabels(string[] values)
		{
			for(int i = 0; i < labels.Length; i++)
				labels[i] = values != null && i < values.Length ? values[i] ?? string.Empty : string.Empty;
		}

		/// <summary>
		/// Throws for an index outside 0 to Count - 1.
		/// </summary>
		public bool isConfigured(int index) => !string.IsNullOrEmpty(labels[index]);

		protected string labelOf(int index) => labels[index];

		public string actionName(int index) => $"{get_fullName()}{index + 1}";

		public string eventName(int index) => $"{get_fullName()}{index + 1}Pressed";

		private string prButtonLabel(int index) => $"{actionName(index)}Label";

		private string prButtonVisible(int index) => $"{actionName(index)}Visible";

		public override void establishProperties()
		{
			base.establishProperties();
			for(int i = 0; i < labels.Length; i++)
			{
				addProperty(prButtonLabel(i), string.Empty);
				addProperty(prButtonVisible(i), false);
			}
		}

		public override void establishActions()
		{
			for(int i = 0; i < labels.Length; i++)
			{
				removeAction(actionName(i));
				if(!isConfigured(i))
					continue;
				// A copy of i, so each lambda captures its own index rather than the loop
				// variable.
				int index = i;
				addSequenceAction(actionName(i), friendlyName(get_coverCommandName(), labels[i]), () => onButtonPressed?.Invoke(index));
			}
		}

		public override void establishEvents()
		{
			for(int i = 0; i < labels.Length; i++)
			{
				SOLNOTECEvent.Remove(get_owner(), eventName(i));
				if(isConfigured(i))
					addEvent(eventName(i), friendlyName(get_coverCommandName(), labels[i]));
			}
		}

		public virtual void raisePressed(int index)
		{
			raiseEvent(eventName(index));
		}

		public override string createUI(int indent = 15)
		{
			string ui = CPLLCSDKUIX.uiControlGroupBegin(item, indent);
			for(int i = 0; i < labels.Length; i++)
			{
				if(!isConfigured(i))
					continue;
				ui += CPLLCSDKUIX.uiBeginOfLine("button", indent + 2) + CPLLCSDKUIX.uiId(actionName(i)) + CPLLCSDKUIX.uiLabel(prButtonLabel(i)) + $" visible=\"{prButtonVisible(i)}\"" + CPLLCSDKUIX.uiEndofLine(true);
			}
			return ui + CPLLCSDKUIX.uiControlGroupEnd(indent);
		}

		public override void updateUI(bool visible = true, bool enabled = true)
		{
			for(int i = 0; i < labels.Length; i++)
			{
				setProperty(prButtonLabel(i), labels[i]);
				// A button without a label stays hidden even while the list is visible.
				setProperty(prButtonVisible(i), visible && isConfigured(i));
			}
			base.updateUI(visible, enabled);
		}
	}
}
