/*
 * Connects one device to an owner's entity model by registering typed properties, actions and
 * events in the owner, then keeping their values current. Link creates one property for each
 * capability the device reports and wires the force and set-state actions. It then raises a
 * definition change, writes the current values and starts polling. Update later writes live values
 * into the same keys inside one batched change, and only while the owner is licensed and the
 * device is available. A nullable Forced value overrides the device's own on/off state, so State,
 * the actions and onForceChanged all turn on it.
 */
namespace SOLNOTEC.SDK.Device
{
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.SDK.Definitions;
    using Crestron.DeviceDrivers.EntityModel.Data;
    using Crestron.DeviceDrivers.SDK.EntityModel;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One instance serves one device. Link must run before Update, the actions or
    /// licenseStateChanged, because those look up property keys that only Link creates and throw if
    /// a key is missing.
    /// </summary>
    public class CPLLCSDKDeviceSensor : ICPLLCDevice
    {
        #region Properties

        /// <summary>
        /// Stored as given; callers reach it only through the onConsole getter, which decides
        /// whether logging happens.
        /// </summary>
        private Action<string> consoleHandler;

        public Action<string> onConsole
        {
            get
            {
                // With no owner the null-coalescing falls back to true, so logging stays on. With
                // an owner, logging follows isTesting. Because every call site uses
                // onConsole?.Invoke, a null handler also skips building the interpolated message.
                var testingEnabled = owner()?.isTesting ?? true;
                return testingEnabled ? this.consoleHandler : null;
            }
            set
            {
                this.consoleHandler = value;
            }
        }

        /// <summary>
        /// Receives a context message and the exception caught in Link, establishAttributes,
        /// handleInitialization or Update. If it is unset, those exceptions are dropped after being
        /// caught.
        /// </summary>
        public Action<string, Exception> onException;

        /// <summary>
        /// Raised after prepareForce or prepareRelease changes Forced, carrying the new value; a
        /// release passes null.
        /// </summary>
        public Action<bool?> onForceChanged;

        /// <summary>
        /// Set once by the constructor. It chooses the boolean state key through Key(), whether
        /// that property exists at all, and which force actions establishForce registers.
        /// </summary>
        private SOLNOTECSensorKind kind;

        public SOLNOTECSensorKind Kind
        {
            get
            {
                return this.kind;
            }
        }

        private void setKind(SOLNOTECSensorKind value)
        {
            this.kind = value;
        }

        /// <summary>
        /// Read only inside Link, so changing it after Link has no effect until Link runs again.
        /// </summary>
        private bool forceEnabled;

        public bool hasForce
        {
            get
            {
                return this.forceEnabled;
            }
            set
            {
                this.forceEnabled = value;
            }
        }

        /// <summary>
        /// Like hasForce, this is consulted only when Link runs.
        /// </summary>
        private bool setStateEnabled;

        public bool hasSetState
        {
            get
            {
                return this.setStateEnabled;
            }
            set
            {
                this.setStateEnabled = value;
            }
        }

        /// <summary>
        /// null means no override. true or false replaces the device's isOn in State until a
        /// matching release clears it.
        /// </summary>
        private bool? forced;

        public bool? Forced
        {
            get
            {
                return this.forced;
            }
        }

        private void setForced(bool? value)
        {
            this.forced = value;
        }

        /// <summary>
        /// May hold a SOLNOTECSensorDevice. Link and Update test for that type to add and fill the
        /// extra measurement properties.
        /// </summary>
        private SOLNOTECRelayDevice relayDevice;

        internal SOLNOTECRelayDevice device()
        {
            return this.relayDevice;
        }

        internal void device(SOLNOTECRelayDevice value)
        {
            this.relayDevice = value;
        }

        /// <summary>
        /// Shared hub: the Properties dictionary, Entity, license flags and polling start/stop all
        /// go through this reference.
        /// </summary>
        private ICPLLCOwner deviceOwner;

        internal ICPLLCOwner owner()
        {
            return this.deviceOwner;
        }

        internal void owner(ICPLLCOwner value)
        {
            this.deviceOwner = value;
        }

        private CPLLCSDKDeviceSettings deviceSettings;

        internal CPLLCSDKDeviceSettings settings()
        {
            return this.deviceSettings;
        }

        internal void settings(CPLLCSDKDeviceSettings value)
        {
            this.deviceSettings = value;
        }

        #endregion

        #region Contructors

        /// <summary>
        /// Constructor
        /// </summary>
        public CPLLCSDKDeviceSensor(ICPLLCOwner owner, SOLNOTECRelayDevice device, SOLNOTECSensorKind kind)
        {
            // The constructor dereferences the owner argument for its Settings, so a null owner
            // throws here.
            this.owner(owner);
            this.settings(owner.Settings);
            this.device(device);
            this.setKind(kind);

            // Clears hasUi on the settings object taken from the owner.
            this.settings().hasUi = false;
        }

        #endregion

        #region ICPLLCDevice

        /// <summary>
        /// Link
        /// </summary>
        public void Link()
        {
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}for{ District.A.nh30 }{device().Name}{District.A.nh35}{Kind}");

            // All steps share one try, so a throw partway stops the rest. For example, if
            // establishForce throws, the definition change is not raised, no values are written
            // and polling does not start; only onException hears of it.
            try
            {
                // Owner
                owner().Properties[District.A.nh38] = new SOLNOTECProperty<bool>(owner(), District.A.nh38);
                // Owner
                owner().Properties[District.A.nh40] = new SOLNOTECProperty<bool>(owner(), District.A.nh40)
                {
                    Value = true,
                };
                // Device
                if (Kind != SOLNOTECSensorKind.none)
                {
                    // Only kinds other than none get a state property. It must stay
                    // SOLNOTECProperty<bool>, because Update casts the same Key() entry to that
                    // type.
                    owner().Properties[Key()] = new SOLNOTECProperty<bool>(owner(), Key());
                }
                // Owner
                if (hasForce)
                {
                    establishForce();
                }
                // Owner
                if (hasSetState)
                {
                    establishSetState();
                }
                // Plain relay devices skip the measurement properties; only the sensor subtype
                // reaches the overload below.
                var instance = device() as SOLNOTECSensorDevice;
                if (instance != null)
                {
                    // The definition change comes after every property is registered. Update then
                    // fills the values, and polling starts last, so the first poll finds the full
                    // property set.
                    Link(instance);
                }
                // Entity
                owner().Entity.RaiseDefinitionChangedEvent();
                // Self
                Update();
                // Owner
                owner().startPolling();
            }
            catch (Exception err)
            {
                // The message uses the device name only, without Kind, unlike the entry log above.
                onException?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh48}", err);
            }
        }

        /// <summary>
        /// Writes the same nh38 flag that Update overwrites with device availability and that
        /// licenseCheck reads. A false here blocks every action until a licensed Update writes it
        /// again.
        /// </summary>
        public void licenseStateChanged(bool state)
        {
            // Property
            (owner().Properties[District.A.nh38] as SOLNOTECProperty<bool>).Value = state;
        }

        /// <summary>
        /// RetrieveAttributes
        /// </summary>
        public void RetrieveAttributes()
        {
            // Only logs; no attributes are read here.
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}for{ District.A.nh30 }{device().Name}{District.A.nh51}");
        }

        /// <summary>
        /// Stops the polling that Link and handleInitialization start on the owner.
        /// </summary>
        public void Dispose()
        {
            owner().stopPolling();
        }

        #endregion


        #region Local Methods


        /// <summary>
        /// Maps Kind to the key of the boolean state property. Occupancy, water and proximity each
        /// have their own key, and every other kind shares the default. For example, contactClosure
        /// returns nh82. Callers never ask for the none kind because they check it first.
        /// </summary>
        private string Key()
        {
            switch (Kind)
            {
                case SOLNOTECSensorKind.occupancy:
                    {
                        return District.A.nh74;
                    }
                case SOLNOTECSensorKind.water:
                    {
                        return District.A.nh77;
                    }
                case SOLNOTECSensorKind.proximity:
                    {
                        return District.A.nh80;
                    }
                default:
                    {
                        return District.A.nh82;
                    }
            }
        }

        #endregion

        #region Variants

        /// <summary>
        /// Each capability flag on the item creates its properties, so the set of keys differs from
        /// device to device. Where two properties are built together, the later one receives the
        /// earlier one's key as an argument. Examples are temperature with nh112, light level with
        /// nh175 and colour temperature with nh191.
        /// </summary>
        private void Link(SOLNOTECSensorDevice item)
        {
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh86}{item.hasTemperature}, {item.hasHumidity}, {item.hasLightLevel}, {item.hasPressure}, {item.airQuality.isPresent}, {item.powerMeter.isPresent}");

            // Temperature
            if (item.hasTemperature)
            {
                // Created without a value; Update sets it to Celsius or Fahrenheit from isCelsius.
                owner().Properties[District.A.nh112] = new SOLNOTECProperty<TemperatureScaleUnits>(owner(), District.A.nh112);
                owner().Properties[District.A.nh115] = new SOLNOTECProperty<double>(owner(), District.A.nh115, null, null, null, null, false, true, false, null, null, District.A.nh112);
            }
            // Humidity
            if (item.hasHumidity)
            {
                // Stored as a long; Update clamps the reading to 0 through 100, so 104 is written
                // as 100.
                owner().Properties[District.A.nh118] = new SOLNOTECProperty<long>(owner(), District.A.nh118, null, null, District.A.nh145);
            }
            if (item.hasAbsoluteHumidity)
            {
                owner().Properties[District.A.nh147] = new SOLNOTECProperty<double>(owner(), District.A.nh147, null, null, District.A.nh166);
            }
            // Light level
            if (item.hasLightLevel)
            {
                // The range is fixed when Link runs, from Range(item.lightLevelRange). A later
                // change to the device's range shows up only after Link runs again.
                owner().Properties[District.A.nh175] = new SOLNOTECProperty<DriverEntityValueRange>(owner(), District.A.nh175, null, null, District.A.nh185)
                {
                    Value = Range(item.lightLevelRange),
                };
                owner().Properties[District.A.nh187] = new SOLNOTECProperty<long>(owner(), District.A.nh187, District.A.nh175, null, District.A.nh185);
            }
            if (item.hasRelativeLight)
            {
                // Update clamps this value to 0 through 1, so 1.3 becomes 1 and -0.2 becomes 0.
                owner().Properties[District.A.nh189] = new SOLNOTECProperty<double>(owner(), District.A.nh189);
            }
            if (item.hasLightColorTemperature)
            {
                owner().Properties[District.A.nh191] = new SOLNOTECProperty<DriverEntityValueRange>(owner(), District.A.nh191, null, null, District.A.nh193)
                {
                    Value = Range(item.colorTemperatureRange),
                };
                owner().Properties[District.A.nh195] = new SOLNOTECProperty<long>(owner(), District.A.nh195, District.A.nh191, null, District.A.nh193);
            }
            // Pressure
            if (item.hasPressure)
            {
                // Pressure units are a free string; Update writes an empty string when the device
                // reports null.
                owner().Properties[District.A.nh197] = new SOLNOTECProperty<string>(owner(), District.A.nh197);
                owner().Properties[District.A.nh199] = new SOLNOTECProperty<double>(owner(), District.A.nh199, null, null, null, null, false, true, false, null, null, District.A.nh197);
            }
            // Photo
            if (item.hasInternalPhotosensor)
            {
                owner().Properties[District.A.nh201] = new SOLNOTECProperty<long>(owner(), District.A.nh201);
            }
            if (item.hasExternalPhotosensor)
            {
                owner().Properties[District.A.nh203] = new SOLNOTECProperty<long>(owner(), District.A.nh203);
            }
            // Two conditions must hold: the kind is occupancy and the device has a timeout. Update
            // tests ContainsKey for this key instead of re-checking both.
            if (Kind == SOLNOTECSensorKind.occupancy && item.hasActiveTimeout)
            {
                owner().Properties[District.A.nh205] = new SOLNOTECProperty<long>(owner(), District.A.nh205, null, null, District.A.nh215);
            }
            // Air Quality
            var airQuality = item.airQuality;
            if (airQuality.hasIndex)
            {
                owner().Properties[District.A.nh217] = new SOLNOTECProperty<long>(owner(), District.A.nh217);
            }
            if (airQuality.hasVoc)
            {
                owner().Properties[District.A.nh219] = new SOLNOTECProperty<long>(owner(), District.A.nh219, null, null, District.A.nh232);
            }
            if (airQuality.hasCarbonDioxide)
            {
                owner().Properties[District.A.nh234] = new SOLNOTECProperty<long>(owner(), District.A.nh234, null, null, District.A.nh232);
            }
            if (airQuality.hasCarbonMonoxide)
            {
                owner().Properties[District.A.nh236] = new SOLNOTECProperty<long>(owner(), District.A.nh236, null, null, District.A.nh232);
            }
            if (airQuality.hasRadon)
            {
                owner().Properties[District.A.nh245] = new SOLNOTECProperty<long>(owner(), District.A.nh245, null, null, District.A.nh247);
            }
            if (airQuality.hasPm10)
            {
                owner().Properties[District.A.nh249] = new SOLNOTECProperty<long>(owner(), District.A.nh249, null, null, District.A.nh251);
            }
            if (airQuality.hasPm2p5)
            {
                owner().Properties[District.A.nh253] = new SOLNOTECProperty<long>(owner(), District.A.nh253, null, null, District.A.nh251);
            }
            // Active Warnings
            if (airQuality.supportedWarnings.Count > 0)
            {
                // All Values
                var allValues = new List<DriverEntityAvailableValue>();
                // Each supported warning string becomes an available value, passed as both
                // arguments. The active-warnings property exists only when this list is non-empty,
                // which is why Update checks ContainsKey for it.
                foreach (var value in airQuality.supportedWarnings)
                {
                    allValues.Add(CPLLCIO.CreateAvailableValue(value, value));
                }
                owner().Properties[District.A.nh255] = new SOLNOTECProperty<IEnumerable<DriverEntityAvailableValue>>(owner(), District.A.nh255)
                {
                    Value = allValues,
                };
                owner().Properties[District.A.nh257] = new SOLNOTECProperty<List<string>>(owner(), District.A.nh257, null, District.A.nh255);
            }
            // Link Power Meter Attributes
            LinkPowerMeterAttributes(item);
        }

        /// <summary>
        /// Adds the electrical measurement properties, one for each power-meter flag, and an
        /// energy-reset action.
        /// </summary>
        private void LinkPowerMeterAttributes(SOLNOTECSensorDevice sensor)
        {
            // The alias is used only inside nameof for the log text.
            var sdk = this;
            var powerMeter = sensor.powerMeter;

            // Console
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(sdk.LinkPowerMeterAttributes)}For { District.A.nh30 }{device().Name}{District.A.nh260}{powerMeter.hasVoltage}, {powerMeter.hasAmperage}, {powerMeter.hasPower}, {powerMeter.hasEnergy}, {powerMeter.hasFrequency}, {powerMeter.canResetEnergy}");

            // Voltage
            if (powerMeter.hasVoltage)
            {
                owner().Properties[District.A.nh262] = new SOLNOTECProperty<double>(owner(), District.A.nh262, null, null, District.A.nh294);
            }
            // Amperage
            if (powerMeter.hasAmperage)
            {
                owner().Properties[District.A.nh296] = new SOLNOTECProperty<double>(owner(), District.A.nh296, null, null, District.A.nh308);
            }
            // Power
            if (powerMeter.hasPower)
            {
                owner().Properties[District.A.nh310] = new SOLNOTECProperty<double>(owner(), District.A.nh310, null, null, District.A.nh318);
            }
            // Energy
            if (powerMeter.hasEnergy)
            {
                owner().Properties[District.A.nh320] = new SOLNOTECProperty<double>(owner(), District.A.nh320, null, null, District.A.nh329);
            }
            // Frequency
            if (powerMeter.hasFrequency)
            {
                owner().Properties[District.A.nh331] = new SOLNOTECProperty<double>(owner(), District.A.nh331, null, null, District.A.nh336);
            }
            // Actions
            if (powerMeter.isPresent && powerMeter.canResetEnergy)
            {
                // The handler captures the sensor and powerMeter seen at link time. On each run it
                // checks the license, resets the energy counter on the device, invokes
                // onResetEnergy if one is set, and then writes fresh values through Update.
                SOLNOTECAction.UI(owner(), District.A.nh85).onExecuted += (sender, bundle) =>
                {
                    // Console
                    onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(sdk.LinkPowerMeterAttributes)}For { District.A.nh30 }{device().Name}{District.A.nh338}");
                    // Uses the same gate as the force and set actions, so a reset is refused while
                    // unlicensed or while the nh38 flag is false.
                    if (!licenseCheck()) return;
                    sensor.setResetEnergy();
                    powerMeter.onResetEnergy?.Invoke();
                    Update();
                };
            }
        }

        /// <summary>
        /// Each bound is truncated toward zero through long before it becomes a double. For
        /// example, min 0.7, max 99.9 and step 0 give a range of 0 to 99 with step 1. A step that
        /// truncates to zero or below becomes 1 so the range never has a zero step.
        /// </summary>
        private static DriverEntityValueRange Range(SOLNOTECRange range)
        {
            return new DriverEntityValueRange(
                (double)(long)range.min,
                (double)(long)range.max,
                (double)Math.Max(1, (long)range.step)
            );
        }

        /// <summary>
        /// Each write here assumes the matching property was created in Link(SOLNOTECSensorDevice)
        /// under the same flag. If the flags change after linking, the lookup throws, and Update
        /// reports the exception.
        /// </summary>
        private void Update(SOLNOTECSensorDevice item)
        {
            // Temp
            if (item.hasTemperature)
            {
                (owner().Properties[District.A.nh112] as SOLNOTECProperty<TemperatureScaleUnits>).Value = item.isCelsius ? TemperatureScaleUnits.Celsius : TemperatureScaleUnits.Fahrenheit;
                (owner().Properties[District.A.nh115] as SOLNOTECProperty<double>).Value = item.temperature;
            }
            // Humidity
            if (item.hasHumidity)
            {
                (owner().Properties[District.A.nh118] as SOLNOTECProperty<long>).Value = Math.Max(0, Math.Min(100, item.humidity));
            }
            if (item.hasAbsoluteHumidity)
            {
                (owner().Properties[District.A.nh147] as SOLNOTECProperty<double>).Value = item.absoluteHumidity;
            }
            // The raw level is written without clamping to the range built in Link.
            if (item.hasLightLevel)
            {
                (owner().Properties[District.A.nh187] as SOLNOTECProperty<long>).Value = item.lightLevel;
            }
            // The relative light value is clamped here; the absolute level above is not.
            if (item.hasRelativeLight)
            {
                (owner().Properties[District.A.nh189] as SOLNOTECProperty<double>).Value = Math.Max(0, Math.Min(1, item.relativeLight));
            }
            if (item.hasLightColorTemperature)
            {
                (owner().Properties[District.A.nh195] as SOLNOTECProperty<long>).Value = item.lightColorTemperature;
            }
            // Pressure
            if (item.hasPressure)
            {
                (owner().Properties[District.A.nh197] as SOLNOTECProperty<string>).Value = item.pressureUnits ?? String.Empty;
                (owner().Properties[District.A.nh199] as SOLNOTECProperty<double>).Value = item.pressure;
            }
            if (item.hasInternalPhotosensor)
            {
                (owner().Properties[District.A.nh201] as SOLNOTECProperty<long>).Value = item.internalPhotosensor;
            }
            if (item.hasExternalPhotosensor)
            {
                (owner().Properties[District.A.nh203] as SOLNOTECProperty<long>).Value = item.externalPhotosensor;
            }
            // Timeout
            if (owner().Properties.ContainsKey(District.A.nh205))
            {
                (owner().Properties[District.A.nh205] as SOLNOTECProperty<long>).Value = item.activeTimeout;
            }
            // Air Quality
            var airQuality = item.airQuality;
            // Above and below, the timeout and active-warnings writes test ContainsKey instead of
            // a flag. Link created those keys under combined conditions: the kind and flag for the
            // timeout, and a non-empty supported list for the warnings. The active warnings are
            // copied into a new list before assignment.
            if (airQuality.hasIndex)
            {
                (owner().Properties[District.A.nh217] as SOLNOTECProperty<long>).Value = airQuality.index;
            }
            if (airQuality.hasVoc)
            {
                (owner().Properties[District.A.nh219] as SOLNOTECProperty<long>).Value = airQuality.voc;
            }
            if (airQuality.hasCarbonDioxide)
            {
                (owner().Properties[District.A.nh234] as SOLNOTECProperty<long>).Value = airQuality.carbonDioxide;
            }
            if (airQuality.hasCarbonMonoxide)
            {
                (owner().Properties[District.A.nh236] as SOLNOTECProperty<long>).Value = airQuality.carbonMonoxide;
            }
            if (airQuality.hasRadon)
            {
                (owner().Properties[District.A.nh245] as SOLNOTECProperty<long>).Value = airQuality.radon;
            }
            if (airQuality.hasPm10)
            {
                (owner().Properties[District.A.nh249] as SOLNOTECProperty<long>).Value = airQuality.pm10;
            }
            if (airQuality.hasPm2p5)
            {
                (owner().Properties[District.A.nh253] as SOLNOTECProperty<long>).Value = airQuality.pm2p5;
            }
            // Active Warnings
            if (owner().Properties.ContainsKey(District.A.nh257))
            {
                (owner().Properties[District.A.nh257] as SOLNOTECProperty<List<string>>).Value = new List<string>(airQuality.activeWarnings);
            }
            // Power Meter Attributes
            var powerMeter = item.powerMeter;
            // These writes use the same flags as LinkPowerMeterAttributes, so each key written
            // here was created there.
            if (powerMeter.hasVoltage)
            {
                (owner().Properties[District.A.nh262] as SOLNOTECProperty<double>).Value = powerMeter.voltage;
            }
            if (powerMeter.hasAmperage)
            {
                (owner().Properties[District.A.nh296] as SOLNOTECProperty<double>).Value = powerMeter.amperage;
            }
            if (powerMeter.hasPower)
            {
                (owner().Properties[District.A.nh310] as SOLNOTECProperty<double>).Value = powerMeter.power;
            }
            if (powerMeter.hasEnergy)
            {
                (owner().Properties[District.A.nh320] as SOLNOTECProperty<double>).Value = powerMeter.energy;
            }
            if (powerMeter.hasFrequency)
            {
                (owner().Properties[District.A.nh331] as SOLNOTECProperty<double>).Value = powerMeter.frequency;
            }
        }

        /// <summary>
        /// Only contactClosure and occupancy get force actions: open, close and release, or tag,
        /// untag and their two releases. Any other kind with hasForce set registers nothing.
        /// </summary>
        private void establishForce()
        {
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh340}{Kind}");

            switch (Kind)
            {
                case SOLNOTECSensorKind.contactClosure:
                    {
                        SOLNOTECAction.UI(owner(), District.A.nh349).onExecuted += Open;
                        SOLNOTECAction.UI(owner(), District.A.nh351).onExecuted += Close;
                        SOLNOTECAction.UI(owner(), District.A.nh354).onExecuted += Release;
                        break;
                    }
                case SOLNOTECSensorKind.occupancy:
                    {
                        SOLNOTECAction.UI(owner(), District.A.nh356).onExecuted += Tag;
                        SOLNOTECAction.UI(owner(), District.A.nh358).onExecuted += ReleaseTag;
                        SOLNOTECAction.UI(owner(), District.A.nh360).onExecuted += Untag;
                        SOLNOTECAction.UI(owner(), District.A.nh362).onExecuted += ReleaseUntag;
                        break;
                    }
            }
        }


        /// <summary>
        /// Both must be true: the owner is licensed and the nh38 flag is set. Update writes device
        /// availability into that flag, so actions are also refused while the device is
        /// unavailable.
        /// </summary>
        private bool licenseCheck()
        {
            return owner().isLicensed && (owner().Properties[District.A.nh38] as SOLNOTECProperty<bool>).Value;
        }

        /// <summary>
        /// Sets the override, announces it and writes values. Setting the same value twice still
        /// raises onForceChanged and runs Update.
        /// </summary>
        private void prepareForce(bool value)
        {
            // Console
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh364}{value}{District.A.nh373}{owner().isLicensed}");
            // Lock
            if (!licenseCheck()) return;
            // Force
            setForced(value);
            // Event
            onForceChanged?.Invoke(Forced);
            // Update
            Update();
        }

        /// <summary>
        /// A null argument releases any force. True or false releases only a matching force. For
        /// example, with Forced true, ReleaseUntag passes false and nothing changes. Nothing
        /// happens when no force is active.
        /// </summary>
        private void prepareRelease(bool? value)
        {
            // Console
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh375}{value}{District.A.nh384}{Forced}{District.A.nh373}{owner().isLicensed}");
            // Lock
            if (!licenseCheck() || Forced == null) return;
            // Check State
            if (value != null && value != Forced) return;
            // Force
            setForced(null);
            // Event
            onForceChanged?.Invoke(Forced);
            // Update
            Update();
        }

        /// <summary>
        /// Removes both sequence actions before re-creating them, so each Link builds the pair
        /// afresh with one handler each.
        /// </summary>
        private void establishSetState()
        {
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh386}{Kind}");
            // A kind of none gets no set-state actions, although the log line above still runs.
            if (Kind == SOLNOTECSensorKind.none)
            {
                return;
            }
            // Destroy
            SOLNOTECAction.Remove(owner(), District.A.nh395);
            SOLNOTECAction.Remove(owner(), District.A.nh399);
            // Re-intiialize
            SOLNOTECAction.Sequence(owner(), District.A.nh395, District.A.nh403).onExecuted += SetOn;
            SOLNOTECAction.Sequence(owner(), District.A.nh399, District.A.nh407).onExecuted += SetOff;
        }

        /// <summary>
        /// Writes isOn on the device itself. Because State prefers Forced, a set made while a force
        /// is active leaves the reported state unchanged until release.
        /// </summary>
        private void prepareSet(bool value)
        {
            // Console
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh411}{value}{District.A.nh384}{Forced}{District.A.nh373}{owner().isLicensed}");
            // Lock
            if (!licenseCheck()) return;
            // Set
            device().isOn = value;
            // Update
            Update();
        }

        /// <summary>
        /// Does nothing for devices without polling. Otherwise it adds a step and the device's
        /// polling fields between beginExtension and endExtension, and passes the supplied function
        /// to endExtension.
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                if (!device().hasPolling)
                {
                    return;
                }
                // Console
                onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}for{ District.A.nh30 }{device().Name}{District.A.nh414}{owner().isTesting}{District.A.nh420}{device().Model}{District.A.nh421}{device().ID}{District.A.nh422}{owner()}");
                // Begin
                owner().beginExtension();
                // Polling
                owner().ConfigurationFields.addStep(District.A.nh10);
                owner().ConfigurationFields.addPolling(device());
                // End
                owner().endExtension(func);
            }
            catch (Exception err)
            {
                onException?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh424}", err);
            }
        }

        /// <summary>
        /// establishActions
        /// </summary>
        public void establishActions()
        {
            // Only logs; the actions are registered by Link through establishForce and
            // establishSetState.
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh455}");
        }

        /// <summary>
        /// establishEvents
        /// </summary>
        public void establishEvents()
        {
            // Removes these two events from the owner and adds none.
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh457}");
            SOLNOTECEvent.Remove(owner(), District.A.nh459);
            SOLNOTECEvent.Remove(owner(), District.A.nh461);
        }

        /// <summary>
        /// handleInitialization
        /// </summary>
        public void handleInitialization()
        {
            // Starts polling again without relinking; Link also starts polling at its end.
            try
            {
                // Console
                onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh426}");
                // Start
                owner().startPolling();
            }
            catch (Exception err)
            {
                onException?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh426}", err);
            }
        }

        /// <summary>
        /// The override wins: with Forced false and isOn true, State is false; with Forced null,
        /// State is isOn.
        /// </summary>
        public bool State
        {
            get
            {
                return Forced ?? device().isOn;
            }
        }

        /// <summary>
        /// Update
        /// </summary>
        public void Update()
        {
            onConsole?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh428}{Kind}{District.A.nh431}{owner().isLicensed}{District.A.nh433}{device().isOn}{District.A.nh435}{Forced}{District.A.nh436}{device().isAvailable}");
            // When unlicensed, nothing is written, not even the availability flag, so earlier
            // values remain.
            if (!owner().isLicensed) return;
            try
            {
                // The writes are grouped into one batched change. Returning inside the using block
                // still disposes the batch, so the availability write is applied.
                using (owner().Entity.PropertyChangeTracker.StartBatchedUpdate())
                {
                    (owner().Properties[District.A.nh38] as SOLNOTECProperty<bool>).Value = device().isAvailable;
                    // When unavailable, only the flag above changes, and the measurement and state
                    // properties keep their last values.
                    if (!device().isAvailable) return;
                    // Values
                    if (Kind != SOLNOTECSensorKind.none)
                    {
                        (owner().Properties[Key()] as SOLNOTECProperty<bool>).Value = State;
                    }
                    // Plain relay devices stop after the state property; only sensors fill the
                    // measurement keys.
                    if (device() is SOLNOTECSensorDevice sensor)
                    {
                        Update(sensor);
                    }
                }
            }
            catch (Exception err)
            {
                onException?.Invoke($"{ District.A.nh28 }{nameof(SDK)}-{nameof(Device)}{ District.A.nh30 }{device().Name}{District.A.nh452}", err);
            }
        }

        /// <summary>
        /// Like every action handler below, it uses neither the action name nor the bundle and only
        /// picks the argument for the shared helper.
        /// </summary>
        private void Open(string name, IDictionary<string, DriverEntityValue> bundle)
        {
            prepareForce(true);
        }

        private void Close(string name, IDictionary<string, DriverEntityValue> bundle)
        {
            prepareForce(false);
        }

        private void Release(string name, IDictionary<string, DriverEntityValue> bundle)
        {
            prepareRelease(null);
        }

        /// <summary>
        /// Tag and Untag force true and false just as Open and Close do; only the action keys
        /// differ by kind.
        /// </summary>
        private void Tag(string name, IDictionary<string, DriverEntityValue> bundle)
        {
            prepareForce(true);
        }

        /// <summary>
        /// Releases only a force of true, so it leaves an untag in place.
        /// </summary>
        private void ReleaseTag(string name, IDictionary<string, DriverEntityValue> bundle)
        {
            prepareRelease(true);
        }

        private void Untag(string name, IDictionary<string, DriverEntityValue> bundle)
        {
            prepareForce(false);
        }

        private void ReleaseUntag(string name, IDictionary<string, DriverEntityValue> bundle)
        {
            prepareRelease(false);
        }

        /// <summary>
        /// SetOn and SetOff both go through prepareSet, so they share its license gate and its
        /// Update call.
        /// </summary>
        private void SetOn(string name, IDictionary<string, DriverEntityValue> bundle)
        {
            prepareSet(true);
        }

        private void SetOff(string name, IDictionary<string, DriverEntityValue> bundle)
        {
            prepareSet(false);
        }

        #endregion
    }
}
