/*
 * Exposes two sequence actions that report an on or off feedback for a cover device and pass it on
 * through onValueChanged. The constructor reads coverType from settings, so settings must not be
 * null. establishActions either registers both actions, using the button texts as labels, or
 * removes them by the same names when settings turn feedback actions off. Each action ends in
 * handleFeedback, which only logs the value and invokes the callback.
 */
using SOLNOTEC.BaseClass;
using System;

namespace SOLNOTEC.SDK.Extension
{
	public class CPLLCSDKExtensionUIFeedback : CPLLCSDKExtensionUIBase
	{
		public const int totalIDs = 0;
		public Action<bool> onValueChanged;

		private CPLLCSDKUIXButton deviceButtonOn;

		private CPLLCSDKUIXButton deviceButtonOff;

		public CPLLCSDKExtensionUIFeedback(
			ICPLLCOwner owner,
			SOLNOTECBaseDevice device,
			CPLLCSDKDeviceSettings settings,
			int id,
			CPLLCSDKUIXButton on,
			CPLLCSDKUIXButton off
		)
		{
			set_owner(owner);
			set_device(device);
			set_settings(settings);
			// Settings is used here right away, so a null settings argument fails in the
			// constructor.
			set_coverType(get_settings().coverType);
			set_id(id);
			set_deviceButtonOn(on);
			set_deviceButtonOff(off);
			Prefix = af.ge(-111127689);
		}

		private CPLLCSDKUIXButton get_deviceButtonOn()
		{
			return deviceButtonOn;
		}

		private void set_deviceButtonOn(CPLLCSDKUIXButton button)
		{
			deviceButtonOn = button;
		}

		private CPLLCSDKUIXButton get_deviceButtonOff()
		{
			return deviceButtonOff;
		}

		private void set_deviceButtonOff(CPLLCSDKUIXButton button)
		{
			deviceButtonOff = button;
		}

		/// <summary>
		/// Both names are built from the cover command name, so adding and removing in
		/// establishActions refer to the same actions.
		/// </summary>
		public string caOn { get => string.Format(af.ge(-111127684), get_coverCommandName()); }

		public string caOff { get => string.Format(af.ge(-111127918), get_coverCommandName()); }

		public override void Dispose()
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111094948));
		}

		public override void establishProperties()
		{
			onConsole?.Invoke(Id + af.ge(-111125453) + get_fullName() + af.ge(-111093164));
		}

		public override void establishActions()
		{
			onConsole?.Invoke(string.Format(af.ge(-111115451), Id, get_fullName(), get_settings().hasFeedbackActions));
			if(!get_settings().hasFeedbackActions)
			{
				// Removal by name clears actions that may have been registered earlier, before
				// feedback actions were turned off.
				removeAction(caOn);
				removeAction(caOff);
				return;
			}
			// The button texts are read here, so both buttons must be set when feedback actions
			// are on.
			addSequenceAction(caOn, CPLLCSDKExtensionUIBase.friendlyName(get_settings().coverType, af.ge(-111127935) + get_deviceButtonOn().text), new Action(set_feedbackOn));
			addSequenceAction(caOff, CPLLCSDKExtensionUIBase.friendlyName(get_settings().coverType, af.ge(-111127935) + get_deviceButtonOff().text), new Action(set_feedbackOff));
		}

		virtual protected void handleFeedback(bool state)
		{
			onConsole?.Invoke(string.Format(af.ge(-111127887), Id, get_fullName(), state));
			// Unlike the enable/disable handler, this path has no license check and no check for
			// an unchanged value, so every call reaches the callback.
			onValueChanged?.Invoke(state);
		}

		private void set_feedbackOn()
		{
			handleFeedback(true);
		}

		private void set_feedbackOff()
		{
			handleFeedback(false);
		}
	}
}
