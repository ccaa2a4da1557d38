using System;
using SOLNOTEC.BaseClass;
using SOLNOTEC.Support;

namespace SOLNOTEC.SDK.Extension
{
	/// <summary>
	/// PIN lock of a page: with a PIN configured the page starts locked; the right PIN unlocks it
	/// until the unlock time runs out without use.
	/// </summary>
	public class CPLLCSDKExtensionUIPinCode : CPLLCSDKExtensionUIBase
	{
		public const double unlockMs = 60000;

		public Action onPinLocked;
		public Action onPinUnLocked;

		private SOLNOTECTimer timer;
		private string pin = string.Empty;
		private bool locked = true;

		public CPLLCSDKExtensionUIPinCode(ICPLLCOwner owner, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, int id)
		{
			set_owner(owner);
			set_device(device);
			set_settings(settings);
			set_type(settings?.coverType);
			set_id(id);
			Prefix = "Pin";
		}

		public bool hasPinCode { get; set; }

		public bool isLocked => hasPinCode && locked;

		private string prLocked => get_fullName() + "Locked";

		public void Link(bool isTesting)
		{
			timer?.Dispose();
			timer = new SOLNOTECTimer(timerLock, unlockMs, false, false);
		}

		public override void Dispose()
		{
			timer?.Dispose();
		}

		public override void establishAttributes()
		{
			get_owner().ConfigurationFields.addString(Host.CPLLCSDKExtension.cPin, Host.CPLLCSDKExtension.cPin, get_settings()?.uiTitle, string.Empty, false, false);
		}

		public override void retrieveAttributes()
		{
			pin = (get_owner().ConfigurationFields.getString(Host.CPLLCSDKExtension.cPin) ?? string.Empty).Trim();
			hasPinCode = pin.Length > 0;
			locked = true;
		}

		public override void establishProperties()
		{
			base.establishProperties();
			addProperty(prLocked, isLocked);
		}

		public override void establishActions()
		{
			SOLNOTECAction enter = SOLNOTECAction.Sequence(get_owner(), get_fullName() + "Enter", get_fullName());
			enter.AddParameter<string>(prLocked);
			enter.onException = onException;
			enter.onExecuted += (id, parameters) => enterPin(SOLNOTECAction.getString(parameters, prLocked));
		}

		public override string createUI(int indent = 15)
		{
			if(!hasPinCode)
				return string.Empty;
			return CPLLCSDKUIX.uiBeginOfLine("pincode", indent) + CPLLCSDKUIX.uiId(get_fullName()) + CPLLCSDKUIX.uiValue(prLocked) + uiCommon() + CPLLCSDKUIX.uiEndofLine(true);
		}

		public override void updateUI(bool visible = true, bool enabled = true)
		{
			setProperty(prLocked, isLocked);
			base.updateUI(visible && hasPinCode, enabled);
		}

		/// <summary>
		/// The right PIN unlocks and starts the unlock time; a wrong one keeps the page locked.
		/// </summary>
		public void enterPin(string code)
		{
			onConsole?.Invoke(get_fullName() + " enterPin");
			if(!hasPinCode || code != pin)
				return;
			locked = false;
			timerExtend();
			updateUI();
			onPinUnLocked?.Invoke();
		}

		/// <summary>
		/// Any use of an unlocked page starts its unlock time again.
		/// </summary>
		public void timerExtend()
		{
			if(!locked)
				timer?.Start();
		}

		private void timerLock()
		{
			if(locked)
				return;
			locked = true;
			updateUI();
			onPinLocked?.Invoke();
		}
	}
}
