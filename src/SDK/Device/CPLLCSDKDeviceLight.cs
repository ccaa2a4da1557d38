/*
 * Adapts one light device to a driver entity. Link registers properties and actions on the owner
 * according to the device's capability flags, Update copies device state into those properties,
 * and the action handlers turn incoming requests into device calls. Requests are dropped while the
 * owner is unlicensed. Otherwise handlers go through shared setters (setIntensity, setTemperature,
 * setPower, setWarmDim) that write device fields, call the device's set methods and then republish
 * values through updateIntensity, updateTemperature, updateHue and updateSaturation. Requested
 * fades are published as LevelTransition values that a per-key timer clears when it fires, and
 * raise and lower commands use either the device's own ramp or a software timer. The create
 * methods must run from Link before anything reads what they register, and createTemperature must
 * precede createSetStateAction because it fills the temperature key fields that action reuses.
 */
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.Support;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLNOTEC.SDK.Device
{
	/// <summary>
	/// Holds the owner and device references given to the constructor plus per-instance state: the
	/// last published intensity and temperature, the temperature key set, the ramp timer and the
	/// pending transition timers.
	/// </summary>
	public class CPLLCSDKDeviceLight : ICPLLCDevice
	{
		/// <summary>
		/// Raised with device.I from updateIntensity and from each software ramp tick.
		/// </summary>
		public Action<double> onIntensityChanged;
		/// <summary>
		/// Read once by Link into a property; this class does not republish a later change.
		/// </summary>
		private LightTypeVariant variant;
		public LightTypeVariant Variant
		{
			get
			{
				return this.variant;
			}
			set
			{
				this.variant = value;
			}
		}
		/// <summary>
		/// Read once by Link into a property, like Variant.
		/// </summary>
		private bool isUtility;
		public bool IsUtility
		{
			get
			{
				return this.isUtility;
			}
			set
			{
				this.isUtility = value;
			}
		}
		private Action<string> console;
		/// <summary>
		/// The getter hands out the stored sink only while the owner is in testing mode; with no
		/// owner the ?? default counts as testing. Callers use onConsole?.Invoke, which skips
		/// building the message arguments whenever the getter yields null.
		/// </summary>
		public Action<string> onConsole
		{
			get
			{
				var testing = getOwner()?.isTesting ?? true;
				if (!testing) return null;
				return this.console;
			}
			set
			{
				this.console = value;
			}
		}
		/// <summary>
		/// Receives a context message and the caught exception from the try/catch blocks in Link,
		/// Update, the setters and the handlers, instead of letting the exception reach the caller.
		/// </summary>
		public Action<string, Exception> onException;
		/// <summary>
		/// Raised by setPower with the requested on/off value after the device call and the
		/// intensity refresh have succeeded.
		/// </summary>
		public Action<bool> onStateChanged;
		/// <summary>
		/// The device this adapter drives; nearly every method dereferences it, so the constructor
		/// must set it before use.
		/// </summary>
		private SOLNOTECLightDevice device;
		internal SOLNOTECLightDevice getDevice()
		{
			return this.device;
		}
		internal void setDevice(SOLNOTECLightDevice value)
		{
			this.device = value;
		}
		/// <summary>
		/// Owner whose Properties and Actions tables hold everything this class registers, and
		/// whose isLicensed and isTesting flags gate handlers and logging.
		/// </summary>
		private ICPLLCOwner owner;
		internal ICPLLCOwner getOwner()
		{
			return this.owner;
		}
		internal void setOwner(ICPLLCOwner value)
		{
			this.owner = value;
		}
		/// <summary>
		/// Stores both references and turns off the owner's settings UI flag when settings exist;
		/// owner must not be null because Settings is read directly.
		/// </summary>
		public CPLLCSDKDeviceLight(ICPLLCOwner owner, SOLNOTECLightDevice device)
		{
			this.setOwner(owner);
			this.setDevice(device);
			if (owner.Settings != null)
			{
				owner.Settings.hasUi = false;
			}
		}
		/// <summary>
		/// Single software ramp timer shared by intensity and temperature ramps; starting either
		/// kind of ramp disposes whatever timer is stored here.
		/// </summary>
		private SOLNOTECTimer rampTimer;
		private SOLNOTECTimer getRampTimer()
		{
			return this.rampTimer;
		}
		private void setRampTimer(SOLNOTECTimer value)
		{
			this.rampTimer = value;
		}
		/// <summary>
		/// Builds the entity definition: base properties first, then one group per capability flag,
		/// and the tuning-mode properties plus the set-state and tuning-mode actions only for CCT
		/// or color devices. The definition-changed event is raised after every registration, then
		/// Update fills initial values and polling starts. An exception stops the remaining steps
		/// and is reported through onException with the device name.
		/// </summary>
		public void Link()
		{
			onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				this.getDevice().isDimmable,
				this.getDevice().isColor,
				this.getDevice().isCCT
			}));
			try
			{
				// Registered with no initial Value, unlike the flags below, which start true or
				// take Variant and IsUtility.
				this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<bool>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true);
				this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<bool>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true)
				{
					Value = true
				};
				this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<LightTypeVariant>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true)
				{
					Value = this.Variant
				};
				this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<bool>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true)
				{
					Value = this.IsUtility
				};
				// Power is registered for every device; the dimmable, CCT, color and warm-dim
				// groups follow their flags independently, so one device can get several.
				this.createPower();
				if (this.getDevice().isDimmable)
				{
					this.createIntensity();
				}
				if (this.getDevice().isCCT)
				{
					this.createTemperature();
				}
				if (this.getDevice().isColor)
				{
					this.createColor();
				}
				if (this.getDevice().hasWarmDim)
				{
					this.createWarmDim();
				}
				// When isCCT is set, createTemperature has already run above, so
				// createSetStateAction can read the temperature parameter and range keys.
				if (this.getDevice().isCCT || this.getDevice().isColor)
				{
					this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<LightTunableTuningMode>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true);
					this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<List<LightTunableTuningMode>>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true)
					{
						Value = this.getTuningModes()
					};
					this.createSetStateAction();
					this.createTuningModeAction();
				}
				// Raised only after all properties and actions above exist; Update follows because
				// it casts entries looked up by key.
				this.getOwner().Entity.RaiseDefinitionChangedEvent();
				this.Update();
				this.getOwner().startPolling();
			}
			catch (Exception ex)
			{
				onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// Writes state straight into a bool owner property; the entry must already exist as a bool
		/// property or the cast fails.
		/// </summary>
		public void licenseStateChanged(bool state)
		{
			((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = state;
		}
		public void RetrieveAttributes()
		{
			onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/);
		}
		/// <summary>
		/// Pending transition timers keyed by property key. Every access happens under a lock on
		/// this dictionary, and startTransition clears a key before adding to it, so each key has
		/// at most one live timer.
		/// </summary>
		private readonly Dictionary<string, SOLNOTECTimer> transitionTimers = new Dictionary<string, SOLNOTECTimer>();
		/// <summary>
		/// Stops polling and disposes the ramp timer and every pending transition timer.
		/// </summary>
		public void Dispose()
		{
			this.getOwner().stopPolling();
			this.getRampTimer()?.Dispose();
			// The lock keeps a timer callback from removing entries while this loop enumerates
			// them.
			lock (this.transitionTimers)
			{
				foreach (SOLNOTECTimer timer in this.transitionTimers.Values)
				{
					timer.Dispose();
				}
				this.transitionTimers.Clear();
			}
		}
		/// <summary>
		/// Publishes a LevelTransition from current to target on the property named key and
		/// arranges for it to be cleared when the timer fires. Keys that were never registered,
		/// such as those for a capability the device lacks, are ignored. Any earlier transition on
		/// the key is cancelled first, so a request with a null or non-positive time still stops a
		/// running fade but publishes nothing: with transitionTime 0, clearTransition runs and the
		/// method returns before the property is set.
		/// </summary>
		private void startTransition(string key, double target, long? transitionTime, double? current)
		{
			this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				key,
				target,
				SOLNOTECAction.getLongDisplay(transitionTime)
			}));
			if (!this.getOwner().Properties.ContainsKey(key))
			{
				return;
			}
			this.clearTransition(key);
			if (transitionTime.GetValueOrDefault() <= 0L)
			{
				return;
			}
			((SOLNOTECProperty<LevelTransition>)this.getOwner().Properties[key]).Value = new LevelTransition(target, transitionTime.Value, current);
			lock (this.transitionTimers)
			{
				// The one-shot timer clears the published transition and removes and disposes its
				// own entry under the lock only while it is still the timer stored under the key,
				// so a newer transition started in between is left alone.
				SOLNOTECTimer timer = null;
				// The callback compares the captured local by reference, which is why the local is
				// declared before the constructor call and assigned in the same statement as the
				// dictionary entry.
				this.transitionTimers[key] = timer = new SOLNOTECTimer(delegate
				{
					lock (this.transitionTimers)
					{
						SOLNOTECTimer finishedTimer;
						if (this.transitionTimers.TryGetValue(key, out finishedTimer) && finishedTimer == timer)
						{
							((SOLNOTECProperty<LevelTransition>)this.getOwner().Properties[key]).Value = null;
							finishedTimer.Dispose();
							this.transitionTimers.Remove(key);
						}
					}
				}, transitionTime.Value, false, true);
			}
		}
		/// <summary>
		/// Disposes and forgets any pending timer for key under the lock, then resets the published
		/// transition outside it. The reset is written only when a value is present, so an idle key
		/// causes no property change. Its only caller is startTransition, which has already checked
		/// that the key exists.
		/// </summary>
		private void clearTransition(string key)
		{
			this.onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/ + key);
			SOLNOTECProperty<LevelTransition> transitionProperty;
			lock (this.transitionTimers)
			{
				SOLNOTECTimer timer;
				if (this.transitionTimers.TryGetValue(key, out timer))
				{
					timer.Dispose();
					this.transitionTimers.Remove(key);
				}
			}
			transitionProperty = (SOLNOTECProperty<LevelTransition>)this.getOwner().Properties[key];
			if (transitionProperty.Value != null)
			{
				transitionProperty.Value = null;
			}
		}
		/// <summary>
		/// Turns a device scale into a relative step of one device unit over the span: deviceMin 0
		/// and deviceMax 254 give 1/254 ≈ 0.0039. A span of zero or less, where 1/span would be
		/// infinite or negative, falls back to 0.01, the step createIntensity uses.
		/// </summary>
		private static DriverEntityValueRelativeRange getRelativeRange(SOLNOTECScale scale)
		{
			double span = scale.deviceMax - scale.deviceMin;
			return new DriverEntityValueRelativeRange(new double?(span > 0.0 ? 1.0 / span : 0.01));
		}
		/// <summary>
		/// Adds a polling configuration step only for devices with hasPolling, wrapping addStep and
		/// addPolling between beginExtension and endExtension, which receives func. Devices without
		/// polling return before any logging, and failures are reported with the device name.
		/// </summary>
		public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
		{
			try
			{
				if (!this.getDevice().hasPolling)
				{
					return;
				}
				this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
				{
					""/*Obfuscated string*/,
					this.getDevice().Name,
					this.getOwner().isTesting,
					this.getDevice().Model,
					this.getDevice().ID,
					this.getOwner()
				}));
				this.getOwner().beginExtension(false, false);
				this.getOwner().ConfigurationFields.addStep(""/*Obfuscated string*/);
				this.getOwner().ConfigurationFields.addPolling(this.getDevice());
				this.getOwner().endExtension(func);
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		public void establishActions()
		{
		}
		public void establishEvents()
		{
			this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, ""/*Obfuscated string*/, this.getDevice().Name, this.getOwner()));
		}
		/// <summary>
		/// Starts the owner's polling; a failure goes to onException rather than to the caller.
		/// </summary>
		public void handleInitialization()
		{
			try
			{
				onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/);
				this.getOwner().startPolling();
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// This lowercase update only logs the on state; property values are refreshed by Update.
		/// </summary>
		public void update()
		{
			try
			{
				this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, ""/*Obfuscated string*/, this.getDevice().Name, this.getDevice().isOn));
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// Pulls device state into the properties, and writes nothing while the owner is
		/// unlicensed. All writes run inside one batched update from the entity's change tracker,
		/// which the using block releases. When the device is unavailable, only the availability
		/// flag is written and every other value keeps its last published state.
		/// </summary>
		public void Update()
		{
			this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				this.getDevice().LightCategory,
				this.getDevice().I,
				this.getOwner().isLicensed,
				this.getDevice().isOn,
				this.getDevice().Mode,
				this.getDevice().isAvailable
			}));
			if (!this.getOwner().isLicensed)
			{
				return;
			}
			try
			{
				using (this.getOwner().Entity.PropertyChangeTracker.StartBatchedUpdate(false))
				{
					((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = this.getDevice().isAvailable;
					if (this.getDevice().isAvailable)
					{
						// Which values are refreshed depends on LightCategory: switched writes
						// only the on flag, dimmable adds intensity, and the tunable and color
						// categories add temperature or hue and saturation. A category not listed
						// here writes nothing beyond availability.
						switch (this.getDevice().LightCategory)
						{
						case SOLNOTECLightCat.switched:
							((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = this.getDevice().isOn;
							break;
						case SOLNOTECLightCat.dimmable:
							this.updateIntensity();
							break;
						case SOLNOTECLightCat.dimmableTunable:
							this.updateIntensity();
							this.updateTemperature();
							break;
						case SOLNOTECLightCat.colorHSV:
							this.updateIntensity();
							this.updateHue();
							this.updateSaturation();
							break;
						case SOLNOTECLightCat.colorHSVTunable:
							// A color device that also tunes white refreshes whichever set
							// device.Mode selects; a mode other than hsv or cct refreshes nothing.
							switch (this.getDevice().Mode)
							{
							case SOLNOTECLightMode.hsv:
								this.updateIntensity();
								this.updateHue();
								this.updateSaturation();
								break;
							case SOLNOTECLightMode.cct:
								this.updateIntensity();
								this.updateTemperature();
								break;
							}
							break;
						}
						// Warm dim is refreshed for any category the device has it for, after the
						// category-specific values.
						if (this.getDevice().hasWarmDim)
						{
							((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = this.getDevice().warmDim;
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// Builds the combined set-state action, with parameters that follow the capabilities: two
		/// doubles only for color, one double for every device, a long keyed and ranged by the
		/// temperature keys only for CCT, a long for every device, and a bool only for warm dim. As
		/// with every action built here, all parameters are added before Create and the handler is
		/// attached last. onSetState reads the same optional values, so the two lists must stay in
		/// step.
		/// </summary>
		private void createSetStateAction()
		{
			onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/);
			this.getOwner().Actions[""/*Obfuscated string*/] = new SOLNOTECAction(this.getOwner(), ""/*Obfuscated string*/, null);
			if (this.getDevice().isColor)
			{
				this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<double>(""/*Obfuscated string*/, null, ""/*Obfuscated string*/, null, true, true, null, null, null, null, default(DriverEntityValueType));
				this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<double>(""/*Obfuscated string*/, null, ""/*Obfuscated string*/, null, true, true, null, null, null, null, default(DriverEntityValueType));
			}
			this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<double>(""/*Obfuscated string*/, null, ""/*Obfuscated string*/, null, true, true, null, null, null, null, default(DriverEntityValueType));
			if (this.getDevice().isCCT)
			{
				// Relies on createTemperature having set the parameter and range keys; Link calls
				// it earlier whenever isCCT is true.
				this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<long>(this.getCctParameterKey(), this.getCctRangeKey(), null, null, true, true, ""/*Obfuscated string*/, null, null, null, default(DriverEntityValueType));
			}
			this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<long>(""/*Obfuscated string*/, null, null, null, true, true, ""/*Obfuscated string*/, null, null, null, default(DriverEntityValueType));
			if (this.getDevice().hasWarmDim)
			{
				this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<bool>(""/*Obfuscated string*/, null, null, null, true, true, null, null, null, null, default(DriverEntityValueType));
			}
			this.getOwner().Actions[""/*Obfuscated string*/].Create(false, false);
			this.getOwner().Actions[""/*Obfuscated string*/].onExecuted += this.onSetState;
		}
		/// <summary>
		/// Publishes the device's current warmDim as the initial value and wires two UI actions,
		/// one for on and one for off, both routed through setWarmDim.
		/// </summary>
		private void createWarmDim()
		{
			onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/);
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<bool>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true)
			{
				Value = this.getDevice().warmDim
			};
			SOLNOTECAction.UI(this.getOwner(), ""/*Obfuscated string*/).onExecuted += this.onWarmDimOn;
			SOLNOTECAction.UI(this.getOwner(), ""/*Obfuscated string*/).onExecuted += this.onWarmDimOff;
		}
		/// <summary>
		/// Ignored when the owner is unlicensed or while a bool owner property read here is false.
		/// Otherwise the flag is stored on the device before setWarmDim is called on it, and the
		/// published value is then read back from device.warmDim rather than taken from on.
		/// </summary>
		private void setWarmDim(bool on)
		{
			onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				on,
				this.getOwner().isLicensed
			}));
			if (!this.getOwner().isLicensed)
			{
				return;
			}
			if (!((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value)
			{
				return;
			}
			this.getDevice().warmDim = on;
			this.getDevice().setWarmDim(on);
			((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = this.getDevice().warmDim;
		}
		/// <summary>
		/// Registers the hue and saturation groups: relative ranges derived from HScale and SScale
		/// through getRelativeRange, two double values, two LevelTransition properties for fades,
		/// and two set actions. Each action takes a double parameter and a long parameter and is
		/// handled by onSetSaturation or onSetHue.
		/// </summary>
		private void createColor()
		{
			onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/);
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true)
			{
				Value = CPLLCSDKDeviceLight.getRelativeRange(this.getDevice().HScale)
			};
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true)
			{
				Value = CPLLCSDKDeviceLight.getRelativeRange(this.getDevice().SScale)
			};
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<double>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, false, true, false, null, ""/*Obfuscated string*/);
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<double>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, false, true, false, null, ""/*Obfuscated string*/);
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<LevelTransition>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true);
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<LevelTransition>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true);
			this.getOwner().Actions[""/*Obfuscated string*/] = new SOLNOTECAction(this.getOwner(), ""/*Obfuscated string*/, null);
			this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<double>(""/*Obfuscated string*/, null, ""/*Obfuscated string*/, null, false, false, null, null, null, null, default(DriverEntityValueType));
			this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<long>(""/*Obfuscated string*/, null, null, null, true, true, ""/*Obfuscated string*/, null, null, null, default(DriverEntityValueType));
			this.getOwner().Actions[""/*Obfuscated string*/].Create(false, false);
			this.getOwner().Actions[""/*Obfuscated string*/].onExecuted += this.onSetSaturation;
			this.getOwner().Actions[""/*Obfuscated string*/] = new SOLNOTECAction(this.getOwner(), ""/*Obfuscated string*/, null);
			this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<double>(""/*Obfuscated string*/, null, ""/*Obfuscated string*/, null, false, false, null, null, null, null, default(DriverEntityValueType));
			this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<long>(""/*Obfuscated string*/, null, null, null, true, true, ""/*Obfuscated string*/, null, null, null, default(DriverEntityValueType));
			this.getOwner().Actions[""/*Obfuscated string*/].Create(false, false);
			this.getOwner().Actions[""/*Obfuscated string*/].onExecuted += this.onSetHue;
		}
		/// <summary>
		/// Publishes device.S only while the device is on, so an off light keeps its last published
		/// saturation; the tuning mode is set to Color either way. The tuning-mode property exists
		/// only for CCT or color devices, so this must not run for others.
		/// </summary>
		private void updateSaturation()
		{
			onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				this.getDevice().S,
				this.getDevice().isOn,
				this.getOwner().isLicensed,
				this.getDevice().isOn
			}));
			if (this.getDevice().isOn)
			{
				((SOLNOTECProperty<double>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = this.getDevice().S;
			}
			((SOLNOTECProperty<LightTunableTuningMode>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = LightTunableTuningMode.Color;
		}
		/// <summary>
		/// Color devices get Color and White, CCT-only devices get White, and devices with neither
		/// get an empty list; onSetTuningMode rejects any mode not in this list.
		/// </summary>
		private List<LightTunableTuningMode> getTuningModes()
		{
			onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				this.getDevice().isColor,
				this.getDevice().isCCT
			}));
			List<LightTunableTuningMode> list = new List<LightTunableTuningMode>();
			if (this.getDevice().isColor)
			{
				list.Add(LightTunableTuningMode.Color);
			}
			if (this.getDevice().isCCT || this.getDevice().isColor)
			{
				list.Add(LightTunableTuningMode.White);
			}
			return list;
		}
		/// <summary>
		/// One enum parameter, which onSetTuningMode reads back with getType.
		/// </summary>
		private void createTuningModeAction()
		{
			onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/);
			this.getOwner().Actions[""/*Obfuscated string*/] = new SOLNOTECAction(this.getOwner(), ""/*Obfuscated string*/, null);
			this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<LightTunableTuningMode>(""/*Obfuscated string*/, null, null, null, false, false, null, null, null, null, default(DriverEntityValueType));
			this.getOwner().Actions[""/*Obfuscated string*/].Create(false, false);
			this.getOwner().Actions[""/*Obfuscated string*/].onExecuted += this.onSetTuningMode;
		}
		/// <summary>
		/// Follows the same rule as updateSaturation: device.H is published only while the device
		/// is on, and the tuning mode becomes Color regardless.
		/// </summary>
		private void updateHue()
		{
			onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				this.getDevice().H,
				this.getDevice().isOn,
				this.getOwner().isLicensed,
				this.getDevice().isOn
			}));
			if (this.getDevice().isOn)
			{
				((SOLNOTECProperty<double>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = this.getDevice().H;
			}
			((SOLNOTECProperty<LightTunableTuningMode>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = LightTunableTuningMode.Color;
		}
		/// <summary>
		/// Holds device.I as of the last updateIntensity, recorded even when the device is off.
		/// setIntensity and onSetState use it as the transition start, and rampIntensity uses it as
		/// the step base only while the device is on.
		/// </summary>
		private double lastIntensity;
		private double getLastIntensity()
		{
			return this.lastIntensity;
		}
		private void setLastIntensity(double value)
		{
			this.lastIntensity = value;
		}
		/// <summary>
		/// Registers a fixed 0.01 relative range, the intensity value, its LevelTransition and
		/// three actions: set, handled by onSetIntensity, and raise and lower, handled by
		/// onIntensityRaise and onIntensityLower. The raise and lower actions each take a
		/// CommandFunction enum parameter.
		/// </summary>
		private void createIntensity()
		{
			onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/);
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true)
			{
				Value = new DriverEntityValueRelativeRange(new double?(0.01))
			};
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<double>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, false, true, false, null, ""/*Obfuscated string*/);
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<LevelTransition>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true);
			this.getOwner().Actions[""/*Obfuscated string*/] = new SOLNOTECAction(this.getOwner(), ""/*Obfuscated string*/, null);
			this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<double>(""/*Obfuscated string*/, null, ""/*Obfuscated string*/, null, false, false, null, null, null, null, default(DriverEntityValueType));
			this.getOwner().Actions[""/*Obfuscated string*/].AddParameter<long>(""/*Obfuscated string*/, null, null, null, true, true, ""/*Obfuscated string*/, null, null, null, default(DriverEntityValueType));
			this.getOwner().Actions[""/*Obfuscated string*/].Create(false, false);
			this.getOwner().Actions[""/*Obfuscated string*/].onExecuted += this.onSetIntensity;
			this.getOwner().Actions[""/*Obfuscated string*/] = new SOLNOTECAction(this.getOwner(), ""/*Obfuscated string*/, null);
			this.getOwner().Actions[""/*Obfuscated string*/].AddEnumParameter<CommandFunction>(""/*Obfuscated string*/, ""/*Obfuscated string*/);
			this.getOwner().Actions[""/*Obfuscated string*/].Create(false, false);
			this.getOwner().Actions[""/*Obfuscated string*/].onExecuted += this.onIntensityRaise;
			this.getOwner().Actions[""/*Obfuscated string*/] = new SOLNOTECAction(this.getOwner(), ""/*Obfuscated string*/, null);
			this.getOwner().Actions[""/*Obfuscated string*/].AddEnumParameter<CommandFunction>(""/*Obfuscated string*/, ""/*Obfuscated string*/);
			this.getOwner().Actions[""/*Obfuscated string*/].Create(false, false);
			this.getOwner().Actions[""/*Obfuscated string*/].onExecuted += this.onIntensityLower;
		}
		/// <summary>
		/// Handles raise and lower commands, which arrive as the string form of a parameter value
		/// and are matched against three command names; nothing happens when the owner is
		/// unlicensed or for any other string. The base is lastIntensity while the device is on and
		/// 0 while it is off, so a raise from off starts at the bottom.
		/// </summary>
		private void rampIntensity(string command, bool up)
		{
			this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				command,
				up,
				this.getDevice().isOn,
				this.getLastIntensity()
			}));
			if (!this.getOwner().isLicensed)
			{
				return;
			}
			double current = this.getDevice().isOn ? this.getLastIntensity() : 0.0;
			// A single step of 0.01, clamped to 0..1: lastIntensity 0.995 rising gives min(1.0,
			// 1.005) = 1.0, and a raise from off gives 0.01. A lower while the device is off does
			// nothing.
			if (command == ""/*Obfuscated string*/)
			{
				if (up)
				{
					this.setIntensity(Math.Min(1.0, current + 0.01), null);
					return;
				}
				if (!this.getDevice().isOn)
				{
					return;
				}
				this.setIntensity(Math.Max(0.0, current - 0.01), null);
				return;
			}
			else
			{
				// The negated test sends every command other than the second name here; of those,
				// only the third acts, stopping the running ramp.
				if (!(command == ""/*Obfuscated string*/))
				{
					if (command == ""/*Obfuscated string*/)
					{
						// A device with its own ramp is stopped on the device; otherwise the
						// shared software ramp timer is disposed, and with no timer there is
						// nothing to dispose.
						if (this.getDevice().hasIntRamp)
						{
							this.getDevice().setIntStop();
							return;
						}
						SOLNOTECTimer timer = this.getRampTimer();
						if (timer == null)
						{
							return;
						}
						timer.Dispose();
					}
					return;
				}
				// A continuous lower is ignored while the device is off.
				if (!up && !this.getDevice().isOn)
				{
					return;
				}
				if (this.getDevice().hasIntRamp)
				{
					if (up)
					{
						this.getDevice().setIntUp();
						return;
					}
					this.getDevice().setIntDown();
					return;
				}
				else
				{
					// Software ramp: any previous ramp timer is disposed before a new one with an
					// interval of 250 replaces it, so only the latest raise or lower keeps
					// running. A raise from off first sets 0.01 through setIntensity.
					double rampInterval = 250.0;
					SOLNOTECTimer timer = this.getRampTimer();
					if (timer != null)
					{
						timer.Dispose();
					}
					if (up && !this.getDevice().isOn)
					{
						this.setIntensity(0.01, null);
					}
					this.setRampTimer(new SOLNOTECTimer(rampInterval, true, true));
					this.getRampTimer().onTimedout += delegate()
					{
						// Each tick first checks the limits: device.I at or above 1.0 for a raise,
						// or at or below 0 for a lower, disposes the timer and changes nothing.
						if (up ? (this.getDevice().I >= 1.0) : (this.getDevice().I <= 0.0))
						{
							this.getRampTimer().Dispose();
							return;
						}
						bool on = this.getDevice().isOn;
						// If device.I has reached 0 while raising, the light is set to 0.01 and
						// treated as on before the step.
						if (up && this.getDevice().I == 0.0)
						{
							on = true;
							this.setIntensity(0.01, null);
						}
						// Steps device.I by 0.001 per tick, a tenth of a single step command. It
						// then calls setOn or setOff to match the on state captured above,
						// republishes intensity and raises onIntensityChanged.
						this.getDevice().I = this.getDevice().I + (up ? 0.001f : -0.001f);
						if (on)
						{
							this.getDevice().setOn();
						}
						else
						{
							this.getDevice().setOff();
						}
						this.updateIntensity();
						this.onIntensityChanged?.Invoke(this.getDevice().I);
					};
					return;
				}
			}
		}
		/// <summary>
		/// Publishes device.I while the device is on and 0 while it is off. A bool property is set
		/// true only when the device is on with device.I above 0, so on at level 0 reads as false.
		/// lastIntensity takes device.I even when the device is off, so the next transition starts
		/// from the stored level rather than from 0.
		/// </summary>
		public void updateIntensity()
		{
			onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				this.getDevice().I,
				this.getOwner().isLicensed,
				this.getDevice().isOn
			}));
			if (this.getDevice().isOn)
			{
				((SOLNOTECProperty<double>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = this.getDevice().I;
			}
			else
			{
				((SOLNOTECProperty<double>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = 0.0;
			}
			((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = (this.getDevice().isOn && this.getDevice().I > 0.0);
			this.setLastIntensity(this.getDevice().I);
			this.onIntensityChanged?.Invoke(this.getDevice().I);
		}
		/// <summary>
		/// startTransition runs first so the fade starts from lastIntensity before updateIntensity
		/// overwrites it. device.I and TT are written before setI, a null transition becomes TT 0,
		/// and the published value is refreshed after the device call. A failure goes to
		/// onException and leaves the later steps undone.
		/// </summary>
		private void setIntensity(double level, long? transition)
		{
			try
			{
				onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
				{
					""/*Obfuscated string*/,
					this.getDevice().Name,
					""/*Obfuscated string*/,
					SOLNOTECAction.getDoubleDisplay(new double?(level)),
					SOLNOTECAction.getLongDisplay(transition),
					this.getOwner().isLicensed
				}));
				this.startTransition(""/*Obfuscated string*/, level, transition, new double?(this.getLastIntensity()));
				this.getDevice().I = level;
				this.getDevice().TT = transition.GetValueOrDefault();
				this.getDevice().setI();
				this.updateIntensity();
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// Registers the bool power property and two UI actions, routed to setPower(true) and
		/// setPower(false).
		/// </summary>
		private void createPower()
		{
			onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/);
			this.getOwner().Properties[""/*Obfuscated string*/] = new SOLNOTECProperty<bool>(this.getOwner(), ""/*Obfuscated string*/, null, null, null, null, hasLogicFeedback: false, hasUi: true);
			SOLNOTECAction.UI(this.getOwner(), ""/*Obfuscated string*/).onExecuted += this.onPowerOn;
			SOLNOTECAction.UI(this.getOwner(), ""/*Obfuscated string*/).onExecuted += this.onPowerOff;
		}
		/// <summary>
		/// Ignored while a bool owner property read here is false or the owner is unlicensed.
		/// Otherwise it publishes the requested state before the device call, sets TT to 0 so the
		/// switch carries no transition time, then calls setOn or setOff. Dimmable devices then
		/// republish intensity so the published level follows the new on state, and onStateChanged
		/// is raised last.
		/// </summary>
		private void setPower(bool on)
		{
			try
			{
				onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
				{
					""/*Obfuscated string*/,
					this.getDevice().Name,
					""/*Obfuscated string*/,
					this.getDevice().isOn,
					on,
					this.getOwner().isLicensed
				}));
				if (!((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value)
				{
					return;
				}
				if (!this.getOwner().isLicensed)
				{
					return;
				}
				((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = on;
				this.getDevice().TT = 0L;
				if (on)
				{
					this.getDevice().setOn();
				}
				else
				{
					this.getDevice().setOff();
				}
				if (this.getDevice().isDimmable)
				{
					this.updateIntensity();
				}
				this.onStateChanged?.Invoke(on);
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// Built by createTemperature from device.cct.min and device.cct.max with a step of 100;
		/// rampTemperature uses that step and clamps to these bounds.
		/// </summary>
		private DriverEntityValueRange cctRange;
		private DriverEntityValueRange getCctRange()
		{
			return this.cctRange;
		}
		private void setCctRange(DriverEntityValueRange value)
		{
			this.cctRange = value;
		}
		/// <summary>
		/// Holds device.T as of the last updateTemperature, kept even when the device is off; ramps
		/// step from it, and setTemperature uses it as the transition start.
		/// </summary>
		private long lastTemperature;
		private long getLastTemperature()
		{
			return this.lastTemperature;
		}
		private void setLastTemperature(long value)
		{
			this.lastTemperature = value;
		}
		/// <summary>
		/// The seven key fields below are filled once by createTemperature, with a different set
		/// for color-capable devices, and stay null on devices without CCT.
		/// </summary>
		private string cctRangeKey;
		private string getCctRangeKey()
		{
			return this.cctRangeKey;
		}
		private void setCctRangeKey(string value)
		{
			this.cctRangeKey = value;
		}
		private string cctPropertyKey;
		private string getCctPropertyKey()
		{
			return this.cctPropertyKey;
		}
		private void setCctPropertyKey(string value)
		{
			this.cctPropertyKey = value;
		}
		private string cctSetActionKey;
		private string getCctSetActionKey()
		{
			return this.cctSetActionKey;
		}
		private void setCctSetActionKey(string value)
		{
			this.cctSetActionKey = value;
		}
		private string cctRaiseActionKey;
		private string getCctRaiseActionKey()
		{
			return this.cctRaiseActionKey;
		}
		private void setCctRaiseActionKey(string value)
		{
			this.cctRaiseActionKey = value;
		}
		private string cctLowerActionKey;
		private string getCctLowerActionKey()
		{
			return this.cctLowerActionKey;
		}
		private void setCctLowerActionKey(string value)
		{
			this.cctLowerActionKey = value;
		}
		private string cctTransitionKey;
		private string getCctTransitionKey()
		{
			return this.cctTransitionKey;
		}
		private void setCctTransitionKey(string value)
		{
			this.cctTransitionKey = value;
		}
		private string cctParameterKey;
		private string getCctParameterKey()
		{
			return this.cctParameterKey;
		}
		private void setCctParameterKey(string value)
		{
			this.cctParameterKey = value;
		}
		/// <summary>
		/// Chooses the temperature key set by isColor, so a color device that also tunes white
		/// registers its temperature members under other names than a CCT-only light, and stores
		/// the keys for later methods. It then registers the range, a long temperature value tied
		/// to that range key, and a LevelTransition. It also registers set, raise and lower
		/// actions, wired to onSetTemperature, onTemperatureRaise and onTemperatureLower.
		/// </summary>
		private void createTemperature()
		{
			onConsole?.Invoke(string.Format(""/*Obfuscated string*/, ""/*Obfuscated string*/, this.getDevice().Name, this.getDevice().isColor));
			bool isColor = this.getDevice().isColor;
			this.setCctRangeKey(isColor ? ""/*Obfuscated string*/ : ""/*Obfuscated string*/);
			this.setCctPropertyKey(isColor ? ""/*Obfuscated string*/ : ""/*Obfuscated string*/);
			this.setCctSetActionKey(isColor ? ""/*Obfuscated string*/ : ""/*Obfuscated string*/);
			this.setCctRaiseActionKey(isColor ? ""/*Obfuscated string*/ : ""/*Obfuscated string*/);
			this.setCctLowerActionKey(isColor ? ""/*Obfuscated string*/ : ""/*Obfuscated string*/);
			this.setCctTransitionKey(isColor ? ""/*Obfuscated string*/ : ""/*Obfuscated string*/);
			this.setCctParameterKey(isColor ? ""/*Obfuscated string*/ : ""/*Obfuscated string*/);
			// With device.cct running from 2700 to 6500, steps are 100, so a single raise from
			// 2700 lands on 2800.
			this.setCctRange(new DriverEntityValueRange(new double?(this.getDevice().cct.min), new double?(this.getDevice().cct.max), new double?(100.0)));
			this.getOwner().Properties[this.getCctRangeKey()] = new SOLNOTECProperty<DriverEntityValueRange>(this.getOwner(), this.getCctRangeKey(), null, null, ""/*Obfuscated string*/, null, hasLogicFeedback: false, hasUi: true)
			{
				Value = this.getCctRange()
			};
			this.getOwner().Properties[this.getCctPropertyKey()] = new SOLNOTECProperty<long>(this.getOwner(), this.getCctPropertyKey(), this.getCctRangeKey(), null, ""/*Obfuscated string*/, null, hasLogicFeedback: false, hasUi: true);
			this.getOwner().Properties[this.getCctTransitionKey()] = new SOLNOTECProperty<LevelTransition>(this.getOwner(), this.getCctTransitionKey(), null, null, null, null, hasLogicFeedback: false, hasUi: true);
			this.getOwner().Actions[this.getCctSetActionKey()] = new SOLNOTECAction(this.getOwner(), this.getCctSetActionKey(), null);
			this.getOwner().Actions[this.getCctSetActionKey()].AddParameter<long>(""/*Obfuscated string*/, this.getCctRangeKey(), null, null, false, false, ""/*Obfuscated string*/, null, null, null, default(DriverEntityValueType));
			this.getOwner().Actions[this.getCctSetActionKey()].AddParameter<long>(""/*Obfuscated string*/, null, null, null, true, true, ""/*Obfuscated string*/, null, null, null, default(DriverEntityValueType));
			this.getOwner().Actions[this.getCctSetActionKey()].Create(false, false);
			this.getOwner().Actions[this.getCctSetActionKey()].onExecuted += this.onSetTemperature;
			this.getOwner().Actions[this.getCctRaiseActionKey()] = new SOLNOTECAction(this.getOwner(), this.getCctRaiseActionKey(), null);
			this.getOwner().Actions[this.getCctRaiseActionKey()].AddEnumParameter<CommandFunction>(""/*Obfuscated string*/, ""/*Obfuscated string*/);
			this.getOwner().Actions[this.getCctRaiseActionKey()].Create(false, false);
			this.getOwner().Actions[this.getCctRaiseActionKey()].onExecuted += this.onTemperatureRaise;
			this.getOwner().Actions[this.getCctLowerActionKey()] = new SOLNOTECAction(this.getOwner(), this.getCctLowerActionKey(), null);
			this.getOwner().Actions[this.getCctLowerActionKey()].AddEnumParameter<CommandFunction>(""/*Obfuscated string*/, ""/*Obfuscated string*/);
			this.getOwner().Actions[this.getCctLowerActionKey()].Create(false, false);
			this.getOwner().Actions[this.getCctLowerActionKey()].onExecuted += this.onTemperatureLower;
		}
		/// <summary>
		/// Takes the same three commands as rampIntensity but steps by the range's StepSize. While
		/// the device is off, only the command compared here gets through, and the method does
		/// nothing when the owner is unlicensed.
		/// </summary>
		private void rampTemperature(string command, bool up)
		{
			this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				command,
				up,
				this.getDevice().isOn
			}));
			if (!this.getOwner().isLicensed)
			{
				return;
			}
			if (!this.getDevice().isOn && command != ""/*Obfuscated string*/)
			{
				return;
			}
			// diff is plus or minus StepSize, which is 100 as built by createTemperature.
			long diff = up ? ((long)this.getCctRange().StepSize.Value) : (-(long)this.getCctRange().StepSize.Value);
			if (command == ""/*Obfuscated string*/)
			{
				// Clamps one step from lastTemperature into the range, using the device.cct bounds
				// only if the range has none. With a range of 2200 to 6500, 6450 rising gives
				// 6500; 6500 rising gives 6500 again, which equals the last value, so nothing is
				// sent.
				long target = (long)Math.Max(this.getCctRange().Minimum ?? this.getDevice().cct.min, Math.Min(this.getCctRange().Maximum ?? this.getDevice().cct.max, this.getLastTemperature() + diff));
				if (target != this.getLastTemperature())
				{
					this.setTemperature(target, null);
					return;
				}
			}
			else
			{
				// Commands other than the second name land here; only the third acts, stopping the
				// device's CCT ramp or disposing the software ramp timer.
				if (!(command == ""/*Obfuscated string*/))
				{
					if (command == ""/*Obfuscated string*/)
					{
						if (this.getDevice().hasCCTRamp)
						{
							this.getDevice().setCCTStop();
							return;
						}
						SOLNOTECTimer timer = this.getRampTimer();
						if (timer == null)
						{
							return;
						}
						timer.Dispose();
					}
					return;
				}
				// Devices with their own CCT ramp get setCCTUp or setCCTDown and no timer.
				if (this.getDevice().hasCCTRamp)
				{
					if (up)
					{
						this.getDevice().setCCTUp();
						return;
					}
					this.getDevice().setCCTDown();
					return;
				}
				else
				{
					// Software ramp: replaces any ramp timer. Each tick computes the next clamped
					// step and disposes the timer once that step no longer changes
					// lastTemperature, so the ramp ends at the range edge.
					double rampInterval = 250.0;
					SOLNOTECTimer timer = this.getRampTimer();
					if (timer != null)
					{
						timer.Dispose();
					}
					this.setRampTimer(new SOLNOTECTimer(rampInterval, true, true));
					this.getRampTimer().onTimedout += delegate()
					{
						long target = (long)Math.Max(this.getCctRange().Minimum ?? this.getDevice().cct.min, Math.Min(this.getCctRange().Maximum ?? this.getDevice().cct.max, this.getLastTemperature() + diff));
						if (target == this.getLastTemperature())
						{
							this.getRampTimer().Dispose();
							return;
						}
						// Each tick writes device.T, calls setOn or setOff to match the current on
						// state, refreshes the published temperature and then calls setTemperature
						// with the same target.
						this.getDevice().T = (int)target;
						if (this.getDevice().isOn)
						{
							this.getDevice().setOn();
						}
						else
						{
							this.getDevice().setOff();
						}
						this.updateTemperature();
						this.setTemperature(target, null);
					};
					return;
				}
			}
		}
		/// <summary>
		/// Publishes device.T only while the device is on, but lastTemperature follows device.T
		/// either way, and the tuning mode becomes White. It reads the keys and range set by
		/// createTemperature, so it is only valid after that has run.
		/// </summary>
		public void updateTemperature()
		{
			onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
			{
				""/*Obfuscated string*/,
				this.getDevice().Name,
				this.getLastTemperature(),
				this.getDevice().T,
				this.getDevice().isOn,
				this.getCctRange().Minimum,
				this.getCctRange().Maximum,
				this.getOwner().isLicensed,
				this.getDevice().isOn
			}));
			if (this.getDevice().isOn)
			{
				((SOLNOTECProperty<long>)this.getOwner().Properties[this.getCctPropertyKey()]).Value = this.getDevice().T;
			}
			this.setLastTemperature(this.getDevice().T);
			((SOLNOTECProperty<LightTunableTuningMode>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = LightTunableTuningMode.White;
		}
		/// <summary>
		/// Unlike setIntensity, this refreshes the published values before calling setT on the
		/// device. startTransition still runs first, so the fade starts from lastTemperature before
		/// updateTemperature replaces it; the long is narrowed to int for device.T.
		/// </summary>
		private void setTemperature(long temperature, long? transition)
		{
			try
			{
				onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
				{
					""/*Obfuscated string*/,
					this.getDevice().Name,
					this.getCctPropertyKey(),
					temperature,
					SOLNOTECAction.getLongDisplay(transition),
					this.getOwner().isLicensed
				}));
				this.startTransition(this.getCctTransitionKey(), temperature, transition, new double?(this.getLastTemperature()));
				this.getDevice().T = (int)temperature;
				this.getDevice().TT = transition.GetValueOrDefault();
				this.updateTemperature();
				this.getDevice().setT();
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// Applies a combined request in which every value is optional; temperature is looked up
		/// only on CCT devices, using the parameter key from createTemperature.
		/// </summary>
		private void onSetState(string name, IDictionary<string, DriverEntityValue> values)
		{
			try
			{
				double? hue = SOLNOTECAction.getDoubleNull(values, ""/*Obfuscated string*/);
				double? saturation = SOLNOTECAction.getDoubleNull(values, ""/*Obfuscated string*/);
				double? intensity = SOLNOTECAction.getDoubleNull(values, ""/*Obfuscated string*/);
				long? temperature = this.getDevice().isCCT ? SOLNOTECAction.getLongNull(values, this.getCctParameterKey()) : null;
				long? transition = SOLNOTECAction.getLongNull(values, ""/*Obfuscated string*/);
				// The summary string is built only in testing mode, the same condition under which
				// onConsole yields a sink.
				if (this.getOwner().isTesting)
				{
					string summary = ""/*Obfuscated string*/ + SOLNOTECAction.getDoubleDisplay(hue) + ""/*Obfuscated string*/ + SOLNOTECAction.getDoubleDisplay(saturation) + ""/*Obfuscated string*/ + SOLNOTECAction.getDoubleDisplay(intensity) + ""/*Obfuscated string*/ + SOLNOTECAction.getLongDisplay(temperature) + ""/*Obfuscated string*/ + SOLNOTECAction.getLongDisplay(transition) + ""/*Obfuscated string*/ + string.Format(""/*Obfuscated string*/, this.getOwner().isLicensed);
					this.onConsole?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/ + summary + ""/*Obfuscated string*/);
				}
				if (!this.getOwner().isLicensed)
				{
					return;
				}
				if (!((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value)
				{
					return;
				}
				// These are lifted comparisons: a missing transition or intensity compares unequal
				// to 0, so the skip applies only when both are given as 0 and the device is off.
				// Transition 0 with intensity 0 on an off light returns here; transition null with
				// intensity 0 continues.
				if (transition == 0L)
				{
					if (intensity == 0.0 && !this.getDevice().isOn)
					{
						return;
					}
				}
				// Everything from here on runs in one batched update, released by the using block.
				using (this.getOwner().Entity.PropertyChangeTracker.StartBatchedUpdate(false))
				{
					// Warm dim goes through setWarmDim, with its own gates, before any level or
					// color change.
					bool? warmDim = this.getDevice().hasWarmDim ? SOLNOTECAction.getBoolNull(values, ""/*Obfuscated string*/) : null;
					if (warmDim.HasValue)
					{
						this.setWarmDim(warmDim.Value);
					}
					// TT and device.I are set before the branches so every path below sends them.
					// An absent intensity keeps the current device.I and starts no intensity
					// transition.
					this.getDevice().TT = transition.GetValueOrDefault();
					this.getDevice().I = intensity ?? this.getDevice().I;
					if (intensity != null)
					{
						this.startTransition(""/*Obfuscated string*/, this.getDevice().I, transition, new double?(this.getLastIntensity()));
					}
					// Temperature takes precedence: when it is present, hue and saturation are
					// ignored even if given. Each transition reads the old device.H or device.S
					// before the new value is assigned, and an absent value keeps the device's
					// current one for setHSV.
					if ((hue != null || saturation != null) && temperature == null)
					{
						if (hue != null)
						{
							this.startTransition(""/*Obfuscated string*/, hue.Value, transition, new double?(this.getDevice().H));
						}
						if (saturation != null)
						{
							this.startTransition(""/*Obfuscated string*/, saturation.Value, transition, new double?(this.getDevice().S));
						}
						this.getDevice().H = hue ?? this.getDevice().H;
						this.getDevice().S = saturation ?? this.getDevice().S;
						this.getDevice().setHSV();
						this.updateHue();
						this.updateSaturation();
						this.updateIntensity();
					}
					else if (temperature != null)
					{
						// The temperature path sends setTV with the new device.T and the intensity
						// set above; with neither color nor temperature given, only setI is sent.
						this.startTransition(this.getCctTransitionKey(), temperature.Value, transition, new double?(this.getLastTemperature()));
						this.getDevice().T = (int)temperature.Value;
						this.getDevice().setTV();
						this.updateIntensity();
						this.updateTemperature();
					}
					else
					{
						this.getDevice().setI();
						this.updateIntensity();
					}
				}
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		private void onWarmDimOn(string name, IDictionary<string, DriverEntityValue> values)
		{
			this.setWarmDim(true);
		}
		private void onWarmDimOff(string name, IDictionary<string, DriverEntityValue> values)
		{
			this.setWarmDim(false);
		}
		/// <summary>
		/// Unlicensed requests are dropped before any value is read. Otherwise it reads a
		/// saturation and an optional transition, and starts the fade from the old device.S before
		/// replacing it. It then refreshes the published value and sends setS.
		/// </summary>
		private void onSetSaturation(string name, IDictionary<string, DriverEntityValue> values)
		{
			try
			{
				if (!this.getOwner().isLicensed)
				{
					return;
				}
				double value = SOLNOTECAction.getDouble(values, ""/*Obfuscated string*/);
				long? transition = SOLNOTECAction.getLongNull(values, ""/*Obfuscated string*/);
				this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
				{
					""/*Obfuscated string*/,
					this.getDevice().Name,
					""/*Obfuscated string*/,
					SOLNOTECAction.getDoubleDisplay(new double?(value)),
					SOLNOTECAction.getLongDisplay(transition),
					this.getOwner().isLicensed
				}));
				this.startTransition(""/*Obfuscated string*/, value, transition, new double?(this.getDevice().S));
				this.getDevice().S = value;
				this.getDevice().TT = transition.GetValueOrDefault();
				this.updateSaturation();
				this.getDevice().setS();
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// Works like onSetSaturation, but for device.H and setH.
		/// </summary>
		private void onSetHue(string name, IDictionary<string, DriverEntityValue> values)
		{
			try
			{
				if (!this.getOwner().isLicensed)
				{
					return;
				}
				double value = SOLNOTECAction.getDouble(values, ""/*Obfuscated string*/);
				long? transition = SOLNOTECAction.getLongNull(values, ""/*Obfuscated string*/);
				this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
				{
					this.getDevice().Name,
					""/*Obfuscated string*/,
					SOLNOTECAction.getDoubleDisplay(new double?(value)),
					SOLNOTECAction.getLongDisplay(transition),
					this.getOwner().isLicensed
				}));
				this.startTransition(""/*Obfuscated string*/, value, transition, new double?(this.getDevice().H));
				this.getDevice().H = value;
				this.getDevice().TT = transition.GetValueOrDefault();
				this.updateHue();
				this.getDevice().setH();
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		private void onSetTuningMode(string name, IDictionary<string, DriverEntityValue> values)
		{
			try
			{
				LightTunableTuningMode mode = SOLNOTECAction.getType<LightTunableTuningMode>(values, ""/*Obfuscated string*/);
				this.onConsole?.Invoke(string.Format(""/*Obfuscated string*/, new object[]
				{
					""/*Obfuscated string*/,
					this.getDevice().Name,
					""/*Obfuscated string*/,
					mode,
					this.getOwner().isLicensed
				}));
				if (!this.getOwner().isLicensed || !this.getTuningModes().Contains(mode))
				{
					return;
				}
				if (mode == LightTunableTuningMode.Color)
				{
					this.getDevice().setHSV(this.getDevice().H, this.getDevice().S, this.getDevice().I, 0L);
				}
				else
				{
					this.getDevice().setTV(this.getDevice().T, this.getDevice().I, 0L);
				}
				((SOLNOTECProperty<LightTunableTuningMode>)this.getOwner().Properties[""/*Obfuscated string*/]).Value = mode;
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/ + this.getDevice().Name + ""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// Checks the bool gate and the license before reading values, then hands the level and
		/// optional transition to setIntensity.
		/// </summary>
		private void onSetIntensity(string name, IDictionary<string, DriverEntityValue> values)
		{
			try
			{
				if (!((SOLNOTECProperty<bool>)this.getOwner().Properties[""/*Obfuscated string*/]).Value)
				{
					return;
				}
				if (!this.getOwner().isLicensed)
				{
					return;
				}
				double value = SOLNOTECAction.getDouble(values, ""/*Obfuscated string*/);
				long? transition = SOLNOTECAction.getLongNull(values, ""/*Obfuscated string*/);
				this.setIntensity(value, transition);
			}
			catch (Exception ex)
			{
				this.onException?.Invoke(""/*Obfuscated string*/, ex);
			}
		}
		/// <summary>
		/// The command parameter is converted with ToString and matched by name in rampIntensity;
		/// raise and lower differ only in direction.
		/// </summary>
		private void onIntensityRaise(string name, IDictionary<string, DriverEntityValue> values)
		{
			this.rampIntensity(values[""/*Obfuscated string*/].ToString(), true);
		}
		private void onIntensityLower(string name, IDictionary<string, DriverEntityValue> values)
		{
			this.rampIntensity(values[""/*Obfuscated string*/].ToString(), false);
		}
		private void onPowerOn(string name, IDictionary<string, DriverEntityValue> values)
		{
			this.setPower(true);
		}
		private void onPowerOff(string name, IDictionary<string, DriverEntityValue> values)
		{
			this.setPower(false);
		}
		/// <summary>
		/// Checks the license, reads a temperature and an optional transition, and leaves the
		/// device update and the transition to setTemperature.
		/// </summary>
		private void onSetTemperature(string name, IDictionary<string, DriverEntityValue> values)
		{
			if (!this.getOwner().isLicensed)
			{
				return;
			}
			long value = SOLNOTECAction.getLong(values, ""/*Obfuscated string*/);
			long? transition = SOLNOTECAction.getLongNull(values, ""/*Obfuscated string*/);
			this.setTemperature(value, transition);
		}
		/// <summary>
		/// Raise and lower share rampTemperature and differ only in direction.
		/// </summary>
		private void onTemperatureRaise(string name, IDictionary<string, DriverEntityValue> values)
		{
			this.rampTemperature(values[""/*Obfuscated string*/].ToString(), true);
		}
		private void onTemperatureLower(string name, IDictionary<string, DriverEntityValue> values)
		{
			this.rampTemperature(values[""/*Obfuscated string*/].ToString(), false);
		}
	}
}
