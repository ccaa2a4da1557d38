using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// The screen of a device page: its prompts on the configuration screen and their values in
	/// the settings.
	/// </summary>
	public class CPLLCSDKExtensionUIScreen : CPLLCSDKExtensionUIBase
	{
		public CPLLCSDKExtensionUIScreen(ICPLLCOwner owner, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, int id)
		{
			set_owner(owner);
			set_device(device);
			set_settings(settings);
			set_type(settings?.coverType);
			set_id(id);
			Prefix = "Screen";
		}

		public override void establishAttributes()
		{
			get_owner().standardPromptsExtension();
		}

		public override void retrieveAttributes()
		{
			get_owner().initializeUISettings();
		}
	}
}
