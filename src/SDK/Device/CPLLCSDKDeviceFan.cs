/*
 * Presents one fan device as a set of UI controls owned by an owner object, and carries values
 * both ways between the two. The constructor creates one control per feature the device and
 * settings report. Link hooks each control's logging, exception and value callbacks and loads the
 * device's current state into it. The establish* methods then register attributes, properties,
 * actions and events with the owner in bracketed passes. update copies device state into the
 * controls, and the UI handlers send user changes back to the device only when the settings'
 * isDevice flag is set. Several methods write named entries in the owner's shared Properties, each
 * batch inside a batched-update scope.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Linq;
using System.Timers;

using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.Support;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.BaseClass;

namespace SOLNOTEC.SDK.Device
{
	/// <summary>
	/// Holds at most one control per fan feature. A null field means the feature was not built in
	/// the constructor, which is why nearly every call below uses the null-conditional operator.
	/// The screen, pin code and toggle controls are built without any feature check.
	/// </summary>
	public class CPLLCSDKDeviceFan : ICPLLCDevice, ICPLLCDeviceExtension
	{
		#region Fields

		/// <summary>
		/// Raw logger. The public onConsole getter hides it when the owner is not testing, but Link
		/// hands this raw field to every child control, so the children keep logging either way.
		/// </summary>
		private Action<string> _OnConsole;
		/// <summary>
		/// Receives a context string naming the method and device, plus the caught exception, from
		/// every try/catch here. Link also attaches it to each control.
		/// </summary>
		public Action<string, Exception> onException;

		/// <summary>
		/// Invoked by establishAttributes after every control has added its attributes and before
		/// endExtension closes the pass, so a caller can add its own attributes in the same pass.
		/// </summary>
		public Action addAttributes;

		#endregion

		#region UIExtensions

		private CPLLCSDKExtensionUIEnableDisable _Enable;

		private CPLLCSDKExtensionUIScreen _Screen;
		private CPLLCSDKExtensionUIPinCode _PinCode;

		/// <summary>
		/// Speed slider in 1-based steps, from 1 to speedsOffered(). stepSpeed and deviceFanSpeed
		/// convert between these steps and the device's speed.
		/// </summary>
		private CPLLCSDKExtensionUISlider<long> _Speed;
		
		private CPLLCSDKExtensionUIToggleSwitch _Reverse;
		private CPLLCSDKExtensionUIToggleSwitch _Eco;

		private CPLLCSDKExtensionUISlider<long> _BreezeSpeed;

		private CPLLCSDKExtensionUIToggle _Toggle;
		/// <summary>
		/// Light slider in whole percent (0..100), converted to and from the device's fractional
		/// level.
		/// </summary>
		private CPLLCSDKExtensionUIToggleSlider<long> _Light;
		private CPLLCSDKExtensionUIToggleSwitch _LightWithoutLevel;
		private CPLLCSDKExtensionUIToggleSlider<long> _UpLight;
		private CPLLCSDKExtensionUIToggleSwitch _UpLightWithoutLevel;

		private CPLLCSDKExtensionUIToggleSlider<long> _DownLight;
		private CPLLCSDKExtensionUIToggleSwitch _DownLightWithoutLevel;

		private CPLLCSDKExtensionUIDropDown _SleepTimer;
		/// <summary>
		/// Maps sleep-timer labels to seconds. currentSleepTimer scans the entries in enumeration
		/// order and takes the first one whose seconds reach the requested time, so it expects
		/// ascending values. The keys also serve as the drop-down choices.
		/// </summary>
		private static readonly Dictionary<String, long> _SleepTimers = new Dictionary<string, long>() {
			{ "Off", 0 },
			{ "15 Minutes", 900 },
			{ "30 Minutes", 1800 },
			{ "60 Minutes", 3600 },
			{ "120 Minutes", 7200 },
			{ "240 Minutes", 14400 },
			{ "480 Minutes", 28800 }
		};

		/// <summary>
		/// Built only when the model reports more than one preset mode.
		/// </summary>
		private CPLLCSDKExtensionUIDropDown _Preset;

		#endregion

		#region Device

		private SOLNOTECFanDevice _Device;

		#endregion

		#region Owner

		private ICPLLCOwner _Owner;
		/// <summary>
		/// Copied from owner.Settings in the constructor. Later reads go through this copy, not
		/// through the owner.
		/// </summary>
		private CPLLCSDKDeviceSettings _Settings;

		#endregion

		#region Constructors

		/// <summary>
		/// Builds the controls from the device's capability flags and the settings. Nothing is
		/// wired here: callbacks and initial values are set in Link.
		/// </summary>
		public CPLLCSDKDeviceFan(ICPLLCOwner owner, SOLNOTECFanDevice device)
		{
			try
			{
				_Device = device;
				_Owner = owner;

				_Settings = owner.Settings;

				#region Enable/Disable

				// Without this control, Link calls enableDisableUI(true) and RetrieveAttributes
				// passes true, so the full screen is always shown.
				if (_Settings.hasEnableDisable)
				{
					_Enable = new CPLLCSDKExtensionUIEnableDisable(owner, "+Enable", 0);
				}

				#endregion

				#region Screen

				_Screen = new CPLLCSDKExtensionUIScreen(owner, device, _Settings, 10);

				#endregion

				#region Pin Code

				_PinCode = new CPLLCSDKExtensionUIPinCode(owner, device, _Settings, 20);

				#endregion

				#region Toggle

				// The power toggle takes its close and open button definitions from the settings
				// through CPLLCSDKUIX.
				_Toggle = new CPLLCSDKExtensionUIToggle(
					owner, 
					device, 
					_Settings, 
					30, 
					CPLLCSDKUIX.closeButton(_Settings), 
					CPLLCSDKUIX.openButton(_Settings), 
					false);

				#endregion

				#region Speed

				// useSegmented set here is replaced in establishProperties, which decides it from
				// maximumSpeed().
				if (device.hasSetSpeed)
				{
					_Speed = new CPLLCSDKExtensionUISlider<long>(owner, "+Speed", 40, string.Empty){ useSegmented = true, useGroup = false };
				}

				#endregion

				#region Direction

				if (device.hasDirection)
				{
					_Reverse = new CPLLCSDKExtensionUIToggleSwitch(
						owner, 
						"+Direction", 
						45,
						"Reverse",
						"Forward"){ hasSequence = true };
				}

				#endregion

				#region Sleep Breeze

				if (device.hasBreezeSpeed)
				{
					_BreezeSpeed = new CPLLCSDKExtensionUISlider<long>(owner, "+Fan Sleep Breeze Level", 60, string.Empty);
				}

				#endregion

				#region Eco Mode

				// Eco state is saved only when the settings are not in device mode.
				if(device.hasEco)
				{
					_Eco = new CPLLCSDKExtensionUIToggleSwitch(
						owner, 
						"+Eco Mode", 
						65,
						CPLLCSDKDeviceFanModel.onMode,
						CPLLCSDKDeviceFanModel.offMode){ hasSequence = true, hasSave = !_Settings.isDevice };
				}

				#endregion

				#region Light

				// Each light gets either a level slider or an on/off switch, never both, so at
				// most one field of each pair is non-null. The up and down lights below follow the
				// same rule.
				if (device.light.isPresent)
				{
					if(device.light.hasLevel)
					{
						_Light = new CPLLCSDKExtensionUIToggleSlider<long>(
							owner, 
							"+Light",
							70,
							"%"){ hasSequence = true };
					}
					else
					{
						_LightWithoutLevel = new CPLLCSDKExtensionUIToggleSwitch(
							owner, 
							"+Light",
							70,
							CPLLCSDKDeviceFanModel.onMode,
							CPLLCSDKDeviceFanModel.offMode){ hasSequence = true };
					}
				}

				#endregion

				#region Up Light

				if (device.upLight.isPresent)
				{
					if (device.upLight.hasLevel)
					{
						_UpLight = new CPLLCSDKExtensionUIToggleSlider<long>(
							owner, 
							"+Up Light",
							80,
							"%"){ hasSequence = true };
					}
					else
					{
						_UpLightWithoutLevel = new CPLLCSDKExtensionUIToggleSwitch(
							owner, 
							"+Up Light",
							80,
							CPLLCSDKDeviceFanModel.onMode,
							CPLLCSDKDeviceFanModel.offMode){ hasSequence = true };
					}
				}

				#endregion

				#region Down Light

				if (device.downLight.isPresent)
				{
					if (device.downLight.hasLevel)
					{
						_DownLight = new CPLLCSDKExtensionUIToggleSlider<long>(
							owner, 
							"+Down Light",
							90,
							"%"){ hasSequence = true };
					}
					else
					{
						_DownLightWithoutLevel = new CPLLCSDKExtensionUIToggleSwitch(
							owner, 
							"+Down Light",
							90,
							CPLLCSDKDeviceFanModel.onMode,
							CPLLCSDKDeviceFanModel.offMode){ hasSequence = true };
					}
				}

				#endregion

				#region Sleep Timer

				if (device.hasSleepTimer)
				{					
					// The sleep timer is never saved; its value is always read back from the
					// device's sleepTimer.
					_SleepTimer = new CPLLCSDKExtensionUIDropDown(owner, "+Sleep Timer", 110, _Settings){ SequenceName = "Auto Off", hasSave = false };
				}

				#endregion

				#region Preset

				// With a single mode or none there is nothing to choose, so no preset drop-down is
				// built.
				if (CPLLCSDKDeviceFanModel.modes(device).Count > 1)
				{
					_Preset = new CPLLCSDKExtensionUIDropDown(
						owner, 
						"+Preset Mode", 
						125, 
						_Settings){ SequenceName = "Preset", hasChoiceEvents = true, hasSave = !_Settings.isDevice };
				}

				#endregion
			}
			catch (Exception ex)
			{
				// Controls built before the failure stay in place and later ones stay null. The
				// rest of the class handles this through its null checks.
				onException?.Invoke("CPLLCSDKDeviceFan.constructor(" + device.Name + ")", ex);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Example: with no owner, `_Owner?.isTesting ?? true` gives true, so logging passes
		/// through. With an owner whose isTesting is false, the getter returns null and every
		/// `onConsole?.Invoke` here does nothing.
		/// </summary>
		public Action<string> onConsole {
			get {
				if (!(_Owner?.isTesting ?? true))
				{
					return null;
				}

				return this._OnConsole;
			}
			set {
				_OnConsole = value;
			}
		}
		#endregion

		#region UIExtension Properties

		/// <summary>
		/// Private pass-through properties over the fields above. The methods below use these
		/// names, and reading or writing one is the same as using its field.
		/// </summary>
		private CPLLCSDKExtensionUIEnableDisable _EnableDisable {
			get {
				return this._Enable;
			}
			set {
				_Enable = value;
			}
		}

		private CPLLCSDKExtensionUIScreen _ScreenUI {
			get {
				return this._Screen;
			}
			set {
				_Screen = value;
			}
		}

		private CPLLCSDKExtensionUIPinCode _PinCodeUI {
			get {
				return _PinCode;
			}
			set {
				_PinCode = value;
			}
		}

		private CPLLCSDKExtensionUISlider<long> _SpeedUI {
			get {
				return this._Speed;
			}
			set {
				_Speed = value;
			}
		}

		private CPLLCSDKExtensionUIToggleSwitch _ReverseUI {
			get {
				return this._Reverse;
			}
			set {
				_Reverse = value;
			}
		}

		private CPLLCSDKExtensionUIToggleSwitch _EcoUI {
			get {
				return _Eco;
			}
			set {
				_Eco = value;
			}
		}

		private CPLLCSDKExtensionUISlider<long> _BreezeSpeedUI {
			get {
				return this._BreezeSpeed;
			}
			set {
				_BreezeSpeed = value;
			}
		}

		private CPLLCSDKExtensionUIToggle _ToggleUI {
			get {
				return this._Toggle;
			}
			set {
				_Toggle = value;
			}
		}

		private CPLLCSDKExtensionUIToggleSlider<long> _LightUI {
			get {
				return this._Light;
			}
			set {
				_Light = value;
			}
		}

		private CPLLCSDKExtensionUIToggleSwitch _LightWithoutLevelUI {
			get {
				return _LightWithoutLevel;
			}
			set {
				_LightWithoutLevel = value;
			}
		}

		private CPLLCSDKExtensionUIToggleSlider<long> _UpLightUI {
			get {
				return this._UpLight;
			}
			set {
				_UpLight = value;
			}
		}

		private CPLLCSDKExtensionUIToggleSwitch _UpLightWithoutLevelUI {
			get {
				return _UpLightWithoutLevel;
			}
			set {
				_UpLightWithoutLevel = value;
			}
		}

		private CPLLCSDKExtensionUIToggleSlider<long> _DownLightUI {
			get {
				return this._DownLight;
			}
			set {
				_DownLight = value;
			}
		}

		private CPLLCSDKExtensionUIToggleSwitch _DownLightWithoutLevelUI {
			get {
				return _DownLightWithoutLevel;
			}
			set {
				_DownLightWithoutLevel = value;
			}
		}

		private CPLLCSDKExtensionUIDropDown _SleepTimerUI {
			get {
				return _SleepTimer;
			}
			set {
				_SleepTimer = value;
			}
		}

		private CPLLCSDKExtensionUIDropDown _PresetUI {
			get {
				return _Preset;
			}
			set {
				_Preset = value;
			}
		}

		#endregion

		#region Device Properties

		private SOLNOTECFanDevice _FanDevice {
			get {
				return this._Device;
			}
			set {
				_Device = value;
			}
		}

		#endregion

		#region Owner Properties

		private ICPLLCOwner _Owned
		{
			get {
				return this._Owner;
			}
			set {
				this._Owner = value;
			}
		}

		private CPLLCSDKDeviceSettings _OwnedSettings
		{
			get {
				return this._Settings;
			}
			set {
				this._Settings = value;
			}
		}

		#endregion

		#region Methods

		#region Dispose
		/// <summary>
		/// Disposes whichever controls exist. Handlers added in Link are not detached here.
		/// </summary>
		public void Dispose()
		{
			_EnableDisable?.Dispose();

			_ScreenUI?.Dispose();
			_PinCodeUI?.Dispose();

			_ToggleUI?.Dispose();
			_ReverseUI?.Dispose();
			_EcoUI?.Dispose();
			_SpeedUI?.Dispose();
			_BreezeSpeedUI?.Dispose();
			_LightUI?.Dispose();
			_LightWithoutLevelUI?.Dispose();
			_UpLightUI?.Dispose();
			_UpLightWithoutLevelUI?.Dispose();
			_DownLightUI?.Dispose();
			_DownLightWithoutLevelUI?.Dispose();
			_SleepTimerUI?.Dispose();
			_PresetUI?.Dispose();
		}
		#endregion

		#region Link
		/// <summary>
		/// Each control gets its logger and exception sink first, then its value handler, and then
		/// its starting value from the device. When all are wired, the initial UI pass and the
		/// first refresh run.
		/// </summary>
		public void Link()
		{
			try
			{
				onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} Link Fan {_FanDevice.Name}: UI enabled {_OwnedSettings.isTesting}");

				#region Enable/Disable

				if (_EnableDisable != null)
				{
					// The enable control's value drives setEnableDisable, which rebuilds the
					// screen.
					_EnableDisable.onConsole = _OnConsole;
					_EnableDisable.onException += onException;
					_EnableDisable.onValueChanged += setEnableDisable;
				}
				else
				{
					enableDisableUI(true);
				}

				#endregion

				#region Screen

				_ScreenUI.onConsole = _OnConsole;
				_ScreenUI.onException += onException;

				#endregion

				#region Pin Code

				_PinCodeUI.onConsole = _OnConsole;
				_PinCodeUI.onException += onException;
				// Link is called on the pin control, as on the toggle below, but the slider and
				// switch controls are not linked.
				_PinCodeUI.Link(_OwnedSettings.isTesting);

				// Lock and unlock refresh the settings' hasPin flag and reset the power toggle.
				_PinCodeUI.onPinLocked += _pinPinLocked;
				_PinCodeUI.onPinUnLocked += _pinPinUnlocked;

				#endregion

				#region Toggle

				_ToggleUI.onConsole = _OnConsole;
				_ToggleUI.onException += onException;

				// Three separate toggle events: a press extends the pin timeout, a state change
				// writes the feedback properties, and a value change drives device power.
				_ToggleUI.onButtonPressed += buttonFanOffOn;
				_ToggleUI.onStateChanged += deviceFanPowerUI;
				_ToggleUI.onValueChanged += deviceFanPower;

				_ToggleUI?.Link(_OwnedSettings.isTesting);
				_ToggleUI?.setValue(_FanDevice.isOn);
				#endregion

				#region Fan Speed

				if (_FanDevice.hasSetSpeed)
				{
					_SpeedUI.onConsole = _OnConsole;
					_SpeedUI.onException += onException;

					_SpeedUI.onValueChanged += deviceFanSpeed;

					// stepSpeed converts the device's speed into the slider's 1-based step.
					_SpeedUI?.setValue(this.stepSpeed());
				}

				#endregion

				#region Direction

				if (_FanDevice.hasDirection)
				{
					_ReverseUI.onConsole = _OnConsole;
					_ReverseUI.onException += onException;

					_ReverseUI.onValueChanged += deviceFanDirection;

					_ReverseUI?.setValue(_FanDevice.isReverse);
				}

				#endregion

				#region Eco Mode

				if (_FanDevice.hasEco)
				{
					_EcoUI.onConsole = _OnConsole;
					_EcoUI.onException += onException;

					_EcoUI.onValueChanged += deviceFanEco;

					_EcoUI?.setValue(_FanDevice.eco);
				}

				#endregion

				#region Breeze Speed

				if(_FanDevice.hasBreezeSpeed)
				{
					_BreezeSpeedUI.onConsole = _OnConsole;
					_BreezeSpeedUI.onException += onException;

					_BreezeSpeedUI.onValueChanged += deviceFanBreezeSpeed;

					// The cast to long drops any fractional part of the breeze value.
					_BreezeSpeedUI?.setValue((long)_FanDevice.breezeSpeed.value);
				}

				#endregion

				#region Light

				if (_FanDevice.light.isPresent)
				{
					if (_FanDevice.light.hasLevel)
					{
						_LightUI.onConsole = _OnConsole;
						_LightUI.onException += onException;

						_LightUI.onValueChanged += deviceFanLight;

						// Example: a device level of 0.456 gives Round(45.6) = 46 on the 0..100
						// slider.
						_LightUI.setValue((long)System.Math.Round(_FanDevice.light.level * 100));
					}
					else
					{
						_LightWithoutLevelUI.onConsole = _OnConsole;
						_LightWithoutLevelUI.onException += onException;

						_LightWithoutLevelUI.onValueChanged += deviceFanLightWithoutLevel;

						_LightWithoutLevelUI.setValue(_FanDevice.light.isOn);
					}		
				}

				#endregion

				#region Up Light

				if (_FanDevice.upLight.isPresent)
				{
					if (_FanDevice.upLight.hasLevel)
					{
						_UpLightUI.onConsole = _OnConsole;
						_UpLightUI.onException += onException;

						_UpLightUI.onValueChanged += deviceFanUpLight;

						_UpLightUI.setValue((long)System.Math.Round(_FanDevice.upLight.level * 100));
					}
					else
					{
						_UpLightWithoutLevelUI.onConsole = _OnConsole;
						_UpLightWithoutLevelUI.onException += onException;

						_UpLightWithoutLevelUI.onValueChanged += deviceFanUpLightWithoutLevel;

						_UpLightWithoutLevelUI.setValue(_FanDevice.upLight.isOn);
					}
				}

				#endregion

				#region Down Light

				if (_FanDevice.downLight.isPresent)
				{
					if (_FanDevice.downLight.hasLevel)
					{
						_DownLightUI.onConsole = _OnConsole;
						_DownLightUI.onException += onException;

						_DownLightUI.onValueChanged += deviceFanDownLight;

						_DownLightUI.setValue((long)System.Math.Round(_FanDevice.downLight.level * 100));
					}
					else
					{
						_DownLightWithoutLevelUI.onConsole = _OnConsole;
						_DownLightWithoutLevelUI.onException += onException;

						_DownLightWithoutLevelUI.onValueChanged += deviceFanDownLightWithoutLevel;

						_DownLightWithoutLevelUI.setValue(_FanDevice.downLight.isOn);
					}
				}

				#endregion

				#region Sleep Timer

				// Unlike the controls above, the sleep timer and preset assign their callbacks
				// with '=' instead of '+='. This replaces any handler already set.
				if (_SleepTimerUI != null)
				{
					_SleepTimerUI.onConsole = _OnConsole;
					_SleepTimerUI.onException = onException;
					
					_SleepTimerUI.onValueChanged = deviceFanSleepTimer;

					// The drop-down shows the label for the device's remaining seconds, as chosen
					// by currentSleepTimer.
					_SleepTimerUI.setValue(currentSleepTimer(_FanDevice.sleepTimer));
				}

				#endregion

				#region Preset

				if (_PresetUI != null)
				{
					_PresetUI.onConsole = _OnConsole;
					_PresetUI.onException = onException;

					_PresetUI.onValueChanged = valueFanPreset;

					_PresetUI.setValue(CPLLCSDKDeviceFanModel.currentMode(_FanDevice));
				}

				#endregion

				// updateUIInitialize sets the owner's isInitialized flag, so the updateUI call
				// that follows skips its own lazy initialization.
				updateUIInitialize();
				updateUI();
			}
			catch (Exception ex)
			{
				onException?.Invoke($"CPLLCSDKDeviceFan.Link({_FanDevice.Name})", ex);
			}
		}
		#endregion
		
		#region Device Methods

		/// <summary>
		/// Returns the smallest label whose seconds are at least time. Examples: 0 or less gives
		/// "Off"; 900 gives "15 Minutes"; 1000 gives "30 Minutes" (900 &lt; 1000 &lt;= 1800); 30000
		/// exceeds every entry, so FirstOrDefault returns null and the last key, "480 Minutes", is
		/// used. "Off" (0) can never match a positive time.
		/// </summary>
		private static string currentSleepTimer(long time)
		{
			if (time <= 0)
			{
				return "Off";
			}

			return _SleepTimers.Where((pair) => pair.Value >= time).Select((pair) => pair.Key).FirstOrDefault() ?? _SleepTimers.Keys.Last();
		}
		#endregion

		#region On Change Events

		/// <summary>
		/// Nothing happens here; updateUI checks the owner's isLicensed on each call.
		/// </summary>
		public void licenseStateChanged(bool state)
		{
		}
		#endregion

		#region Attributes

		/// <summary>
		/// Every attribute is registered between the owner's beginExtension and endExtension(func)
		/// calls. The speed slider starts at 1 and the breeze slider at the device's breeze
		/// minimum.
		/// </summary>
		public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
		{
			try
			{
				onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.establishAttributes({_FanDevice.Name}) enabled {_Owned.isTesting} Model {_FanDevice.Model} ID {_FanDevice.ID} parent {_Owned}");
				
				_Owned.beginExtension(true, false);

				_ScreenUI?.establishAttributes();
				_PinCodeUI?.establishAttributes();

				_ToggleUI?.establishAttributes();

				_ReverseUI?.establishAttributes();
				_EnableDisable?.establishAttributes();
				_EcoUI?.establishAttributes();
				_SpeedUI?.establishAttributes(1);
				_BreezeSpeedUI?.establishAttributes((long)_FanDevice.breezeSpeed.min);
				_LightUI?.establishAttributes();
				_LightWithoutLevelUI?.establishAttributes();
				_UpLightUI?.establishAttributes();
				_UpLightWithoutLevelUI?.establishAttributes();
				_DownLightUI?.establishAttributes();
				_DownLightWithoutLevelUI?.establishAttributes();
				_SleepTimerUI?.establishAttributes();
				_PresetUI?.establishAttributes();

				// The polling attribute is added only when the settings ask for it.
				if (_OwnedSettings.promptPolling)
				{
					_Owned.pollingExtension();
				}

				// Caller-supplied attributes go last, still inside the open extension pass.
				addAttributes?.Invoke();
				
				_Owned.endExtension(func);
			}
			catch (Exception ex)
			{
				onException?.Invoke($"CPLLCSDKDeviceFan.establishAttributes({_FanDevice.Name})", ex);
			}
		}
		#endregion

		#region Device Methods

		#region Retrieve
		/// <summary>
		/// Restores each control's saved attributes. The pin control is read first so that hasPin
		/// is current before enableDisableUI builds the screen, because createScreenUI passes
		/// hasPin to uiHeader.
		/// </summary>
		public void RetrieveAttributes()
		{
			onConsole?.Invoke($"CPLLCSDKDeviceFan.RetrieveAttributes({_FanDevice.Name})");

			_PinCodeUI?.retrieveAttributes();
			// Without a pin control, hasPin becomes false.
			_OwnedSettings.hasPin = _PinCodeUI?.hasPinCode ?? false;

			_ScreenUI?.retrieveAttributes();
			_ToggleUI.retrieveAttributes();
			_ReverseUI?.retrieveAttributes();
			_SpeedUI?.retrieveAttributes();
			_EcoUI?.retrieveAttributes();
			_BreezeSpeedUI?.retrieveAttributes();
			_EnableDisable?.retrieveAttributes();

			// The saved enable state is applied again after attributes are loaded, so the screen
			// matches the restored setting and the pin; without the control it is always enabled.
			enableDisableUI(_EnableDisable?.State ?? true);

			_LightUI?.retrieveAttributes();
			_LightWithoutLevelUI?.retrieveAttributes();
			_UpLightUI?.retrieveAttributes();
			_UpLightWithoutLevelUI?.retrieveAttributes();
			_DownLightUI?.retrieveAttributes();
			_DownLightWithoutLevelUI?.retrieveAttributes();
			// The sleep timer and preset receive the device's current label or mode as their
			// fallback value.
			_SleepTimerUI?.retrieveAttributes(currentSleepTimer(_FanDevice.sleepTimer));
			_PresetUI?.retrieveAttributes(CPLLCSDKDeviceFanModel.currentMode(_FanDevice));
		}
		#endregion
		
		#region Show Cover State
		/// <summary>
		/// Returns text when show is true and an empty string otherwise, so a hidden feature adds
		/// nothing to the screen markup. When a control is null its text is null, and string
		/// concatenation treats that as empty.
		/// </summary>
		private static string showDigital3State(bool show, string text)
		{
			if (!show)
			{
				return string.Empty;
			}

			return text;
		}
		#endregion

		#region Speed Step
		/// <summary>
		/// Number of speeds from the model. Used only to pick the segmented style in
		/// establishProperties.
		/// </summary>
		private long maximumSpeed()
		{
			onConsole?.Invoke($"CPLLCSDKDeviceFan.maximumSpeed({_FanDevice.Name})");
			return CPLLCSDKDeviceFanModel.speedCount(_FanDevice);
		}
		/// <summary>
		/// Number of speed steps the slider offers. It is the slider's maximum and the clamp in
		/// deviceFanSpeed.
		/// </summary>
		private int speedsOffered()
		{
			return CPLLCSDKDeviceFanModel.speedsOffered(_FanDevice);
		}
		/// <summary>
		/// Treats the model's value as a zero-based index and adds 1 for the slider. deviceFanSpeed
		/// subtracts 1 again. Example: index 2 shows as step 3.
		/// </summary>
		private long stepSpeed()
		{
			return CPLLCSDKDeviceFanModel.fromDevice(_FanDevice, this.speedsOffered()) + 1;
		}
		#endregion

		#region StayOnTemperature Methods
		private long setLintValue = 0L;

		private long setStepValue = 0L;

		private SOLNOTECTimer setLintTimer;
		#endregion

		#region Initialize
		/// <summary>
		/// The owner's base UI and main properties are set up first. Each slider's range and each
		/// drop-down's choices are set before that control's establishProperties call.
		/// </summary>
		public void establishProperties()
		{
			try
			{
				onConsole?.Invoke($"CPLLCSDKDeviceFan.establishProperties({_FanDevice.Name})");
				
				_Owned.Base.establishPropertiesUI();
				_Owned.Base.establishPropertiesMain();

				_EnableDisable?.establishProperties();

				_PinCodeUI?.establishProperties();

				_ToggleUI?.establishProperties();

				_ReverseUI?.establishProperties();

				_EcoUI?.establishProperties();

				if(_SpeedUI != null)
				{
					// Example: 4 speeds gives segmented buttons; 6 speeds gives a plain slider.
					_SpeedUI.useSegmented = this.maximumSpeed() <= 5;
				}
				_SpeedUI?.setRange(1, this.speedsOffered(), 1);
				_SpeedUI?.establishProperties();

				// The breeze range, step included, comes straight from the device, cast to long.
				_BreezeSpeedUI?.setRange((long)_FanDevice.breezeSpeed.min, (long)_FanDevice.breezeSpeed.max, (long)_FanDevice.breezeSpeed.step);
				_BreezeSpeedUI?.establishProperties();

				_LightUI?.setRange(0, 100, 1);
				_LightUI?.establishProperties();
				_LightWithoutLevelUI?.establishProperties();
				_UpLightUI?.setRange(0, 100, 1);
				_UpLightUI?.establishProperties();
				_UpLightWithoutLevelUI?.establishProperties();
				_DownLightUI?.setRange(0, 100, 1);
				_DownLightUI?.establishProperties();

				_DownLightWithoutLevelUI?.establishProperties();
				// The drop-down choices are the labels in _SleepTimers, in enumeration order.
				_SleepTimerUI?.setAvailable(_SleepTimers.Keys);
				_SleepTimerUI?.establishProperties();
				_PresetUI?.setAvailable(CPLLCSDKDeviceFanModel.modes(_FanDevice));
				_PresetUI?.establishProperties();
			}
			catch (Exception ex)
			{
				onException?.Invoke($"CPLLCSDKDeviceFan.establishProperties({_FanDevice.Name})", ex);
			}
		}
		#endregion

		#region Actions

		/// <summary>
		/// Opens the owner's action pass and lets each existing control add its actions. The screen
		/// control adds none here.
		/// </summary>
		public void establishActions()
		{
			try
			{
				onConsole?.Invoke($"CPLLCSDKDeviceFan.establishActions({_FanDevice.Name})");

				_Owned.beginActions(string.Empty);

				_EnableDisable?.establishActions();
				_PinCodeUI?.establishActions();

				_ToggleUI?.establishActions();
				_SpeedUI?.establishActions();
				_ReverseUI?.establishActions();
				_EcoUI?.establishActions();
				_BreezeSpeedUI?.establishActions();
				_LightUI?.establishActions();
				_LightWithoutLevelUI?.establishActions();
				_UpLightUI?.establishActions();
				_UpLightWithoutLevelUI?.establishActions();
				_DownLightUI?.establishActions();
				_DownLightWithoutLevelUI?.establishActions();
				_SleepTimerUI?.establishActions();
				_PresetUI?.establishActions();
			}
			catch (Exception ex)
			{
				onException?.Invoke($"CPLLCSDKDeviceFan.establishActions({_FanDevice.Name})", ex);
			}
		}
		#endregion

		#region Events

		/// <summary>
		/// Same bracketed pattern as establishActions, for events. The toggle is called without a
		/// null check.
		/// </summary>
		public void establishEvents()
		{
			try
			{
				onConsole?.Invoke($"CPLLCSDKDeviceFan.establishEvents({_FanDevice.Name})");

				_Owned.beginEvents(string.Empty);

				_EnableDisable?.establishEvents();
				_PinCodeUI?.establishEvents();

				_ToggleUI.establishEvents();
				_SpeedUI?.establishEvents();
				_ReverseUI?.establishEvents();
				_EcoUI?.establishEvents();
				_BreezeSpeedUI?.establishEvents();
				_LightUI?.establishEvents();
				_LightWithoutLevelUI?.establishEvents();
				_UpLightUI?.establishEvents();
				_UpLightWithoutLevelUI?.establishEvents();
				_DownLightUI?.establishEvents();
				_DownLightWithoutLevelUI?.establishEvents();
				_SleepTimerUI?.establishEvents();
				_PresetUI?.establishEvents();

			}
			catch (Exception ex)
			{
				onException?.Invoke($"CPLLCSDKDeviceFan.establishEvents({_FanDevice.Name})", ex);
			}
		}
		#endregion

		#region Initialize
		/// <summary>
		/// Refreshes owner state, loads device values into the UI only in device mode, and then
		/// starts the owner's polling.
		/// </summary>
		public void handleInitialization()
		{
			try
			{
				onConsole?.Invoke($"CPLLCSDKDeviceFan.handleInitialization({_FanDevice.Name})");
				_Owned.updateState();

				if (_OwnedSettings.isDevice)
				{
					update();
				}

				_Owned.startPolling();
			}
			catch (Exception ex)
			{
				onException?.Invoke($"CPLLCSDKDeviceFan.handleInitialization({_FanDevice.Name})", ex);
			}
		}
		#endregion

		#region Enable Disable UI

		/// <summary>
		/// Enabled shows the full screen, no error text and the toggle's feedback. Disabled shows
		/// an empty page, the message "Device is disabled" and "0" as feedback. All four properties
		/// are written inside one batched-update scope closed by the using block. This method has
		/// no try/catch, so failures reach the caller.
		/// </summary>
		public void enableDisableUI(bool state)
		{
			onConsole?.Invoke($"CPLLCSDKDeviceFan.enableDisableUI({_FanDevice.Name})");

			string screenAVunit = state ? createScreenUI() : createCloseUI();
			string errorMessage = state ? string.Empty : "Device is disabled";
			// The same feedback text goes to both the fan feedback property and the power button's
			// indirect text.
			string fanFeedback = state ? _ToggleUI.getFB() : "0";

			using (_Owned.Base.PropertyChangeTracker.StartBatchedUpdate(false))
			{
				((SOLNOTECProperty<string>)_Owned.Properties["UIScreenAVunit"]).Value = screenAVunit;
				((SOLNOTECProperty<string>)_Owned.Properties["Error Message"]).Value = errorMessage;

				((SOLNOTECProperty<string>)_Owned.Properties["Fan_feedback"]).Value = fanFeedback;
				((SOLNOTECProperty<string>)_Owned.Properties["ButtonFanPower.numericIndirectText(1)"]).Value = fanFeedback;
			}

			onConsole?.Invoke($"CPLLCSDKDeviceFan.enableDisableUI screen {screenAVunit}");
		}

		#endregion

		#region Create UI
		/// <summary>
		/// Concatenates header, page, pin, power toggle and a "Speed" control group. Each feature
		/// is gated by the device's show flag. Eco is always included when it exists. The preset
		/// appears when showPresets is true or hasPresets is false. For each light, only one
		/// control of the pair exists, so only one renders.
		/// </summary>
		private string createScreenUI()
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.createScreenUI({_FanDevice.Name}) state {_OwnedSettings.hasHome}, {_OwnedSettings.hasRoom}, {_OwnedSettings.hasClick}, {_OwnedSettings.hasTileOnly}, {_OwnedSettings.hasPin}");
			return CPLLCSDKUIX.uiHeader(_OwnedSettings.hasHome, _OwnedSettings.hasRoom, _OwnedSettings.hasClick, _OwnedSettings.hasTileOnly, _OwnedSettings.hasPin) +
				CPLLCSDKUIX.uiPageBegin("FanSpeed0", AppendPopup : true) +
				_PinCodeUI?.createUI(15) +
				CPLLCSDKUIX.uiControlGroupBegin("Speed", 12) +
				_ToggleUI?.createUI(15) +
				showDigital3State(_FanDevice.showSpeed, _SpeedUI?.createUI(12)) +
				showDigital3State(_FanDevice.showDirection, _ReverseUI?.createUI(12)) +
				showDigital3State(_FanDevice.showBreezeSpeed, _BreezeSpeedUI?.createUI(12)) +
				showDigital3State(true, _EcoUI?.createUI(12)) +
				showDigital3State(_FanDevice.showPresets || !_FanDevice.hasPresets, _PresetUI?.createUI(12)) +
				showDigital3State(_FanDevice.showSleepTimer, _SleepTimerUI?.createUI(12)) +
				showDigital3State(_FanDevice.light.isShown, 
									_LightUI?.createUI(12) + 
									_LightWithoutLevelUI?.createUI(12)) +
				showDigital3State(_FanDevice.upLight.isShown, 
									_UpLightUI?.createUI(12) + 
									_UpLightWithoutLevelUI?.createUI(12)) +
				showDigital3State(_FanDevice.downLight.isShown, 
									_DownLightUI?.createUI(12) + 
									_DownLightWithoutLevelUI?.createUI(12)) +
				CPLLCSDKUIX.uiControlGroupEnd(12) + 
				CPLLCSDKUIX.uiPageEnd() +
				CPLLCSDKUIX.uiFooter(string.Empty);
		}
		#endregion

		#region Create UI
		/// <summary>
		/// The disabled screen: a header with only the home and room flags, and an empty
		/// "FanSpeed0" page.
		/// </summary>
		private string createCloseUI()
		{
			onConsole?.Invoke($"CPLLCSDKDeviceFan.createCloseUI({_FanDevice.Name})");
			return CPLLCSDKUIX.uiHeader(_OwnedSettings.hasHome, _OwnedSettings.hasRoom) +
				CPLLCSDKUIX.uiPageBegin("FanSpeed0", AppendPopup : true) +
				CPLLCSDKUIX.uiPageEnd() +
				CPLLCSDKUIX.uiFooter(string.Empty);
		}
		#endregion

		#region Values

		/// <summary>
		/// Copies every device value into the matching control, using the same conversions as Link,
		/// then refreshes the UI. Controls that were not built are skipped.
		/// </summary>
		public void update()
		{
			try
			{
				onConsole?.Invoke($"CPLLCSDKDeviceFan.update({_FanDevice.Name})");

				_ToggleUI?.setValue(_FanDevice.isOn);
				_SpeedUI?.setValue(this.stepSpeed());
				_ReverseUI?.setValue(_FanDevice.isReverse);
				_EcoUI?.setValue(_FanDevice.eco);
				_BreezeSpeedUI?.setValue((long)_FanDevice.breezeSpeed.value);
				_SleepTimerUI?.setValue(currentSleepTimer(_FanDevice.sleepTimer));
				_PresetUI?.setValue(CPLLCSDKDeviceFanModel.currentMode(_FanDevice));

				// Converts the fractional level to percent. Example: 0.75 becomes 75.
				_LightUI?.setValue((long)System.Math.Round(_FanDevice.light.level * 100));
				_LightWithoutLevelUI?.setValue(_FanDevice.light.isOn);
				_UpLightUI?.setValue((long)System.Math.Round(_FanDevice.upLight.level * 100));
				_UpLightWithoutLevelUI?.setValue(_FanDevice.upLight.isOn);
				_DownLightUI?.setValue((long)System.Math.Round(_FanDevice.downLight.level * 100));
				_DownLightWithoutLevelUI?.setValue(_FanDevice.downLight.isOn);
				updateUI();
			}
			catch (Exception ex)
			{
				onException?.Invoke($"CPLLCSDKDeviceFan.update({_FanDevice.Name})", ex);
			}
		}
		#endregion

		#region Update UIs

		/// <summary>
		/// Writes CoverType and runs each control's initializeUI inside one batch. isInitialized is
		/// set only after the batch closes.
		/// </summary>
		public void updateUIInitialize()
		{
			onConsole?.Invoke($"CPLLCSDKDeviceFan.updateUIInitialize({_FanDevice.Name}) icon {_OwnedSettings.iconClose} open {_OwnedSettings.uiClose}");
			onConsole?.Invoke($"CPLLCSDKDeviceFan.updateUIInitialize({_FanDevice.Name}) icon {_OwnedSettings.iconOpen} open {_OwnedSettings.uiOpen}");
			using (_Owned.Base.PropertyChangeTracker.StartBatchedUpdate(false))
			{
				((SOLNOTECProperty<string>)_Owned.Properties["CoverType"]).Value = _OwnedSettings.coverType;

				_EnableDisable?.initializeUI();
				_PinCodeUI?.initializeUI();

				_ToggleUI?.initializeUI();

				_SpeedUI?.initializeUI("+Speed");
				_ReverseUI?.initializeUI("+Direction");
				_EcoUI?.initializeUI("+Eco Mode");
				_BreezeSpeedUI?.initializeUI("+Fan Sleep Breeze Level");

				_LightUI?.initializeUI("+Light");
				_LightWithoutLevelUI?.initializeUI("+Light");
				_UpLightUI?.initializeUI("+Up Light");
				_UpLightWithoutLevelUI?.initializeUI("+Up Light");
				_DownLightUI?.initializeUI("+Down Light");
				_DownLightWithoutLevelUI?.initializeUI("+Down Light");
				_SleepTimerUI?.initializeUI("+Sleep Timer");
				_PresetUI?.initializeUI("+Preset Mode");
			}

			_Owned.isInitialized = true;
		}

		/// <summary>
		/// Returns early while the owner has an error, is initializing, or is unlicensed. Otherwise
		/// it runs updateUIInitialize once if needed and refreshes every existing control in one
		/// batch. The enable control and screen are not refreshed here.
		/// </summary>
		public void updateUI()
		{
			try
			{
				onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.updateUI({_FanDevice.Name}) error {_Owned.Base._hasError} initial {_Owned.initializing} licensed {_Owned.isLicensed} enabled {_Owned.isEnabled} value {_FanDevice.isOn}");

				if (_Owned.Base._hasError || _Owned.initializing || !_Owned.isLicensed)
				{
					return;
				}

				if (!_Owned.isInitialized)
				{
					updateUIInitialize();
				}

				onConsole?.Invoke($"CPLLCSDKDeviceFan.updateUI({_FanDevice.Name}) icon {_OwnedSettings.uiCloseFeedback} open {_OwnedSettings.uiOpenFeedback}");

				using (_Owned.Base.PropertyChangeTracker.StartBatchedUpdate(false))
				{
					_PinCodeUI?.updateUI(true, true);
					_ToggleUI?.updateUI(true, true);
					_SpeedUI?.updateUI(true, true);
					_ReverseUI?.updateUI(true, true);
					_EcoUI?.updateUI(true, true);
					_BreezeSpeedUI?.updateUI(true, true);
					_LightUI?.updateUI(true, true);
					_LightWithoutLevelUI?.updateUI(true, true);
					_UpLightUI?.updateUI(true, true);
					_UpLightWithoutLevelUI?.updateUI(true, true);
					_DownLightUI?.updateUI(true, true);
					_DownLightWithoutLevelUI?.updateUI(true, true);
					_SleepTimerUI?.updateUI(true, true);
					_PresetUI?.updateUI(true, true);
				}
			}
			catch (Exception ex)
			{
				onException?.Invoke($"CPLLCSDKDeviceFan.updateUI({_FanDevice.Name})", ex);
			}
		}
		#endregion

		#region UI Events
		/// <summary>
		/// Handler for the enable control: rebuilds the screen for the new state.
		/// </summary>
		private void setEnableDisable(bool state)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.setEnableDisable({_FanDevice.Name}) {state}");
			enableDisableUI(state);
		}

		/// <summary>
		/// When the settings have neither a close nor an open button, locking forces the toggle
		/// value to true before its UI is reset.
		/// </summary>
		private void _pinPinLocked()
		{
			onConsole?.Invoke($"CPLLCSDKDeviceFan._pinLockedState({_FanDevice.Name})");
			_OwnedSettings.hasPin = _PinCodeUI.hasPinCode;

			if (!_OwnedSettings.hasClose && !_OwnedSettings.hasOpen)
			{
				_ToggleUI.Value = true;
			}

			_ToggleUI?.resetUi();
		}

		/// <summary>
		/// The toggle's label is written to the power button text first. When no close or open
		/// button exists, the toggle value becomes false.
		/// </summary>
		private void _pinPinUnlocked()
		{
			onConsole?.Invoke($"CPLLCSDKDeviceFan._pinUnLockedState({_FanDevice.Name})");
			((SOLNOTECProperty<string>)_Owned.Properties["ButtonFanPower.numericIndirectText(1)"]).Value = _ToggleUI.getLabel();
			_OwnedSettings.hasPin = _PinCodeUI.hasPinCode;

			if (!_OwnedSettings.hasClose && !_OwnedSettings.hasOpen)
			{
				_ToggleUI.Value = false;
			}

			_ToggleUI.resetUi();
		}

		/// <summary>
		/// A power-button press counts as activity and extends the pin timeout.
		/// </summary>
		private void buttonFanOffOn()
		{
			_PinCodeUI?.timerExtend();
		}

		/// <summary>
		/// on goes to the on/off property. off goes to both feedback properties, matching the pair
		/// that enableDisableUI writes.
		/// </summary>
		private void deviceFanPowerUI(string on, string off)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanPowerUI({_FanDevice.Name}) isDevice {_OwnedSettings.isDevice}");

			using (_Owned.Base.PropertyChangeTracker.StartBatchedUpdate(false))
			{
				((SOLNOTECProperty<string>)_Owned.Properties["Fan_On/Off"]).Value = on;
				((SOLNOTECProperty<string>)_Owned.Properties["Fan_feedback"]).Value = off;
				((SOLNOTECProperty<string>)_Owned.Properties["ButtonFanPower.numericIndirectText(1)"]).Value = off;
			}
		}

		/// <summary>
		/// Device power changes only in device mode; otherwise the toggle's value stays in the UI.
		/// </summary>
		private void deviceFanPower(bool state)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanPower({_FanDevice.Name}) {state} isDevice {_OwnedSettings.isDevice}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			if (state)
			{
				_FanDevice.setOn();
				return;
			}

			_FanDevice.setOff();
		}

		/// <summary>
		/// Steps below 1 (for example 0) pass to the device unchanged. Other steps are clamped to
		/// speedsOffered and made zero-based. Example with 3 offered: step 5 is clamped to 3 and
		/// becomes index 2 in toDevice.
		/// </summary>
		private void deviceFanSpeed(long step)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanSpeed({_FanDevice.Name}) {step} isDevice {_OwnedSettings.isDevice}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			_FanDevice.setFanSpeed(
				step < 1 
					? step 
					: CPLLCSDKDeviceFanModel.toDevice(
						_FanDevice, 
						(int)Math.Min(step, this.speedsOffered()) - 1, 
						this.speedsOffered()));
		}

		private void deviceFanDirection(bool state)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanDirection({_FanDevice.Name}) {state} isDevice {_OwnedSettings.isDevice}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			_FanDevice.setFanDirection(state);
		}

		private void deviceFanEco(bool state)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanEco({_FanDevice.Name}) isDevice {_OwnedSettings.isDevice} {state}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			_FanDevice.setFanEco(state);
		}

		private void deviceFanBreezeSpeed(long breezeSpeed)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanBreezeSpeed({_FanDevice.Name}) {breezeSpeed} isDevice {_OwnedSettings.isDevice}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			_FanDevice.setFanBreezeSpeed(breezeSpeed);
		}

		/// <summary>
		/// A nonzero level turns the light on and 0 turns it off. The level is then always sent as
		/// a fraction. Example: 75 becomes 0.75; 0 sends off and then 0.0.
		/// </summary>
		private void deviceFanLight(long level)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanLight({_FanDevice.Name}) {level}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			if (level != 0)
			{
				_FanDevice.setLightOn(_FanDevice.light);
			}
			else
			{
				_FanDevice.setLightOff(_FanDevice.light);
			}

			_FanDevice.setLightLevel(_FanDevice.light, level / 100.0);
		}

		/// <summary>
		/// On/off only, for a light without level control.
		/// </summary>
		private void deviceFanLightWithoutLevel(bool state)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanLightWithoutLevel({_FanDevice.Name}) {state}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			if (state)
			{
				_FanDevice.setLightOn(_FanDevice.light);
				return;
			}

			_FanDevice.setLightOff(_FanDevice.light);
		}

		/// <summary>
		/// Same on/off-then-level sequence as deviceFanLight, applied to the up light.
		/// </summary>
		private void deviceFanUpLight(long level)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanUpLight({_FanDevice.Name}) {level}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			if (level != 0)
			{
				_FanDevice.setLightOn(_FanDevice.upLight);
			}
			else
			{
				_FanDevice.setLightOff(_FanDevice.upLight);
			}

			_FanDevice.setLightLevel(_FanDevice.upLight, level / 100.0);
		}

		/// <summary>
		/// On/off only, for an up light without level control.
		/// </summary>
		private void deviceFanUpLightWithoutLevel(bool state)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanUpLightWithoutLevel({_FanDevice.Name}) {state}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			if (state)
			{
				_FanDevice.setLightOn(_FanDevice.upLight);
				return;
			}

			_FanDevice.setLightOff(_FanDevice.upLight);
		}

		/// <summary>
		/// Same on/off-then-level sequence as deviceFanLight, applied to the down light.
		/// </summary>
		private void deviceFanDownLight(long level)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanDownLight({_FanDevice.Name}) {level}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			if (level != 0)
			{
				_FanDevice.setLightOn(_FanDevice.downLight);
			}
			else
			{
				_FanDevice.setLightOff(_FanDevice.downLight);
			}

			_FanDevice.setLightLevel(_FanDevice.downLight, level / 100.0);
		}

		/// <summary>
		/// On/off only, for a down light without level control.
		/// </summary>
		private void deviceFanDownLightWithoutLevel(bool state)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanDownLightWithoutLevel({_FanDevice.Name}) {state}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			if (state)
			{
				_FanDevice.setLightOn(_FanDevice.downLight);
				return;
			}

			_FanDevice.setLightOff(_FanDevice.downLight);
		}

		/// <summary>
		/// Converts the chosen label to seconds. Example: "30 Minutes" sends 1800. A null or
		/// unknown label sends 0.
		/// </summary>
		private void deviceFanSleepTimer(string time)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.deviceFanSleepTimer({_FanDevice.Name}) isDevice {_OwnedSettings.isDevice} {time}");

			if (!_OwnedSettings.isDevice)
			{
				return;
			}

			_FanDevice.setFanSleepTimer(
				_SleepTimers.TryGetValue(
					time??string.Empty,
					out long value) ? value : 0);
		}

		/// <summary>
		/// Unlike the other handlers, this one always calls through and passes isDevice to
		/// applyMode instead of returning early.
		/// </summary>
		private void valueFanPreset(string mode)
		{
			onConsole?.Invoke($"{CPLLCSDKUIX.consoleMark} CPLLCSDKDeviceFan.valueFanPreset({_FanDevice.Name}) isDevice {_OwnedSettings.isDevice} {mode}");
			
			CPLLCSDKDeviceFanModel.applyMode(
				_FanDevice,
				mode, 
				_OwnedSettings.isDevice);
		}
		#endregion 

		#endregion

		#endregion 
	}
}
