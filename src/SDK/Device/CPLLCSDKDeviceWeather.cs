/*
 * Presents a weather device on a device-driver owner and raises automation events from its
 * readings. The constructor builds the UI extensions: screen, PIN code, text display, text list,
 * and an optional enable/disable switch. The establish* methods register properties, actions,
 * configuration fields and events on the owner. RetrieveAttributes reads the fields back into
 * limits and unit choices. The custom alert names it collects feed the per-event change events
 * that establishEvents creates, so it must run before establishEvents for those names to get
 * events. Each update converts readings to the chosen units, renders them into the text display
 * and list, and drives the rain, wind, temperature, threshold, alert, sensor and lightning events.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Extension;
using Crestron.DeviceDrivers.SDK.EntityModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SOLNOTEC.SDK.Device
{
    public partial class CPLLCSDKDeviceWeather : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
    {
        public const string ceRainStarted = "ceRainStarted";
        public const string ceRainStopped = "ceRainStopped";
        public const string ceLightning = "ceLightning";
        public const string ceWindAbove = "ceWindAbove";
        public const string ceWindBelow = "ceWindBelow";
        public const string ceTempAboveHigh = "ceTempAboveHigh";
        public const string ceTempBelowHigh = "ceTempBelowHigh";
        public const string ceTempBelowLow = "ceTempBelowLow";
        public const string ceTempAboveLow = "ceTempAboveLow";
        public const string ceAlertIssued = "ceAlertIssued";
        public const string ceAlertActive = "ceAlertActive";
        public const string ceAlertsEnded = "ceAlertsEnded";

        public const string ioAlertSeverity = "alertSeverity";
        public const string ioAlertEvents = "alertEvents";
        public const string ioLightningDistance = "lightningDistance";
        public const string ioWindLimit = "windLimit";
        public const string ioTempHigh = "tempHigh";
        public const string ioTempLow = "tempLow";
        public const string ioElevation = "elevation";

        /// <summary>
        /// Raw console callback. Link hands this field, not the gated onConsole, to the extensions
        /// and events, so they receive it whether or not the owner is testing.
        /// </summary>
        private Action<string> consoleHandler;
        /// <summary>
        /// Receives a context message and the exception from every catch block here, and Link also
        /// forwards it to the extensions.
        /// </summary>
        public Action<string, Exception> onException;
        /// <summary>
        /// Invoked inside establishAttributes after the built-in fields and before endExtension, so
        /// any fields it adds join the same configuration block.
        /// </summary>
        public Action addAttributes;
        public Action<string> onConsole
        {
            get
            {
                // Logging is gated on the owner. With an owner whose isTesting is false the getter
                // returns null and every onConsole?.Invoke does nothing. With no owner yet, the
                // null falls back to true and the handler is returned.
                if ((deviceOwner()?.isTesting ?? true) != true) return null;
                else return consoleHandler;
            }
            set
            {
                consoleHandler = value;
            }
        }

        public CPLLCSDKDeviceWeather(ICPLLCOwner owner, SOLNOTEC.BaseClass.SOLNOTECWeatherDevice device)
        {
            try
            {
                // Device, owner and settings are stored first because every extension below is
                // built from deviceOwner(), weatherDevice() and deviceSettings().
                setDevice(device);
                setOwner(owner);
                setSettings(owner.Settings);
                // The enable/disable extension exists only when the settings ask for it. Otherwise
                // enableDisable() stays null, so every later use goes through ?. or treats the
                // device as enabled.
                if (deviceSettings().hasEnableDisable)
                    setEnableDisable(new CPLLCSDKExtensionUIEnableDisable(deviceOwner(), af.ge(-111092916), 0));
                setScreen(new CPLLCSDKExtensionUIScreen(deviceOwner(), weatherDevice(), deviceSettings(), 10));
                setPinCode(new CPLLCSDKExtensionUIPinCode(deviceOwner(), weatherDevice(), deviceSettings(), 20));
                setTextDisplay(new CPLLCSDKExtensionUITextDisplay(deviceOwner(), af.ge(-111116574), 30, 3));
                setTextList(new CPLLCSDKExtensionUITextList(deviceOwner(), af.ge(-111116564), 100, 40, false, false));
            }
            catch (Exception exc)
            {
                onException?.Invoke(af.ge(-111116770) + weatherDevice()?.Name + af.ge(-111093096), exc);
            }
        }

        #region Common
        /// <summary>
        /// Each collaborator sits in a private field behind a getter/setter pair. The constructor
        /// fills the device, owner, settings and UI extensions, while establishEvents fills or
        /// clears the event fields.
        /// </summary>
        private SOLNOTEC.BaseClass.SOLNOTECWeatherDevice device;
        internal SOLNOTEC.BaseClass.SOLNOTECWeatherDevice weatherDevice() { return device; }
        internal void setDevice(SOLNOTEC.BaseClass.SOLNOTECWeatherDevice value) { device = value; }

        private ICPLLCOwner owner;
        internal ICPLLCOwner deviceOwner() { return owner; }
        internal void setOwner(ICPLLCOwner value) { owner = value; }

        private CPLLCSDKDeviceSettings settings;
        internal CPLLCSDKDeviceSettings deviceSettings() { return settings; }
        internal void setSettings(CPLLCSDKDeviceSettings value) { settings = value; }

        private CPLLCSDKExtensionUIScreen screenUI;
        private CPLLCSDKExtensionUIScreen screen() { return screenUI; }
        private void setScreen(CPLLCSDKExtensionUIScreen value) { screenUI = value; }

        private CPLLCSDKExtensionUIEnableDisable enableDisableExtension;
        private CPLLCSDKExtensionUIEnableDisable enableDisable() { return enableDisableExtension; }
        private void setEnableDisable(CPLLCSDKExtensionUIEnableDisable value) { enableDisableExtension = value; }

        private CPLLCSDKExtensionUIPinCode pinCodeExtension;
        private CPLLCSDKExtensionUIPinCode pinCode() { return pinCodeExtension; }
        private void setPinCode(CPLLCSDKExtensionUIPinCode value) { pinCodeExtension = value; }

        private CPLLCSDKExtensionUITextDisplay textDisplayExtension;
        private CPLLCSDKExtensionUITextDisplay textDisplay() { return textDisplayExtension; }
        private void setTextDisplay(CPLLCSDKExtensionUITextDisplay value) { textDisplayExtension = value; }

        private CPLLCSDKExtensionUITextList textListExtension;
        private CPLLCSDKExtensionUITextList textList() { return textListExtension; }
        private void setTextList(CPLLCSDKExtensionUITextList value) { textListExtension = value; }

        /// <summary>
        /// Change events carry an on key and an off key and are driven with Update(bool). The plain
        /// SOLNOTECEvent fields for lightning and alert-issued are fired with Trigger instead.
        /// </summary>
        private SOLNOTECChangeEvent rainChangeEvent;
        private SOLNOTECChangeEvent rainEvent() { return rainChangeEvent; }
        private void setRainEvent(SOLNOTECChangeEvent value) { rainChangeEvent = value; }

        private SOLNOTECChangeEvent windChangeEvent;
        private SOLNOTECChangeEvent windEvent() { return windChangeEvent; }
        private void setWindEvent(SOLNOTECChangeEvent value) { windChangeEvent = value; }

        private SOLNOTECChangeEvent tempHighChangeEvent;
        private SOLNOTECChangeEvent tempHighEvent() { return tempHighChangeEvent; }
        private void setTempHighEvent(SOLNOTECChangeEvent value) { tempHighChangeEvent = value; }

        private SOLNOTECChangeEvent tempLowChangeEvent;
        private SOLNOTECChangeEvent tempLowEvent() { return tempLowChangeEvent; }
        private void setTempLowEvent(SOLNOTECChangeEvent value) { tempLowChangeEvent = value; }

        private SOLNOTECEvent lightningTriggerEvent;
        private SOLNOTECEvent lightningEvent() { return lightningTriggerEvent; }
        private void setLightningEvent(SOLNOTECEvent value) { lightningTriggerEvent = value; }

        private SOLNOTECEvent alertIssuedTriggerEvent;
        private SOLNOTECEvent alertIssuedEvent() { return alertIssuedTriggerEvent; }
        private void setAlertIssuedEvent(SOLNOTECEvent value) { alertIssuedTriggerEvent = value; }

        private SOLNOTECChangeEvent alertActiveChangeEvent;
        private SOLNOTECChangeEvent alertActiveEvent() { return alertActiveChangeEvent; }
        private void setAlertActiveEvent(SOLNOTECChangeEvent value) { alertActiveChangeEvent = value; }

        public void Dispose()
        {
            // Only the five UI extensions are released here. Enable/disable may never have been
            // created, so every call uses ?.
            enableDisable()?.Dispose();
            screen()?.Dispose();
            pinCode()?.Dispose();
            textDisplay()?.Dispose();
            textList()?.Dispose();
        }

        public void Link()
        {
            try
            {
                // The owner is guaranteed here but the extensions are not, so a missing screen,
                // list or PIN extension throws and lands in the catch below.
                onConsole?.Invoke(string.Format(af.ge(-111093107), af.ge(-111117669), weatherDevice().Name, deviceSettings().isTesting));

                if (enableDisable() != null)
                {
                    // When the extension exists, its value changes rebuild the UI through
                    // onEnableDisableChanged. Without it, the UI is built once in the enabled
                    // state.
                    enableDisable().onConsole = consoleHandler;
                    enableDisable().onException += onException;
                    enableDisable().onValueChanged += onEnableDisableChanged;
                }
                else enableDisableUI(true);

                screen().onConsole = consoleHandler;
                screen().onException += onException;
                textDisplay().onConsole = consoleHandler;
                textDisplay().onException += onException;
                textList().onConsole = consoleHandler;
                textList().onException = onException;
                textList().Link(deviceSettings().isTesting);
                pinCode().onConsole = consoleHandler;
                pinCode().onException += this.onException;
                // The text list and PIN code both need Link with the testing flag before use. The
                // lock and unlock handlers then keep deviceSettings().hasPin in step with the PIN
                // extension.
                pinCode().Link(deviceSettings().isTesting);
                pinCode().onPinLocked += pinLocked;
                pinCode().onPinUnLocked += pinUnlocked;

                // Initialization marks the owner initialized. updateUI then skips re-initializing
                // and pushes current readings, unless the owner has an error, is initializing or
                // is unlicensed.
                updateUIInitialize();
                updateUI();
            }
            catch (Exception exc)
            {
                onException?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111093055), exc);
            }
        }

        public void licenseStateChanged(bool state)
        {
            onConsole?.Invoke(string.Format(af.ge(-111094118), af.ge(-111117669), weatherDevice().Name, state));
            (deviceOwner().Properties[af.ge(-111093136)] as SOLNOTECProperty<bool>).Value = state;
        }

        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke(string.Format(af.ge(-111111274), af.ge(-111117669), weatherDevice().Name, deviceOwner().isTesting));

                // Every field added between beginExtension and endExtension(func) is applied as
                // one configuration block. Fields whose device capability is missing are simply
                // not added.
                deviceOwner().beginExtension(true, false);

                screen().establishAttributes();
                pinCode().establishAttributes();
                enableDisable()?.establishAttributes();

                deviceOwner().ConfigurationFields.addTempScale(false, af.ge(-111117641));

                if (weatherDevice().hasLightning)
                {
                    // The lightning distance field defaults to 10, with a range of 0 to 100.
                    // RetrieveAttributes reads it as a long, and updateEvents treats 0 as no
                    // distance limit.
                    deviceOwner().ConfigurationFields.addNumber(af.ge(-111117722), af.ge(-111118946), af.ge(-111118921),
                        10, 0, 100, false, false);
                }

                if (weatherDevice().hasWind)
                {
                    // The wind limit field defaults to 0, with a range of 0 to 200. A limit of 0
                    // turns the wind event off entirely because updateEvents requires windLimit >
                    // 0.
                    deviceOwner().ConfigurationFields.addNumber(af.ge(-111119052), af.ge(-111119068), af.ge(-111119019),
                        0, 0, 200, false, false);
                }

                if (weatherDevice().hasAlerts)
                {
                    // The severity list defaults to the first entry of alertSeverities.
                    // RetrieveAttributes turns the chosen entry into its index, 0 to 2, which
                    // becomes minimumSeverity.
                    deviceOwner().ConfigurationFields.addList(af.ge(-111119105), af.ge(-111119341), af.ge(-111119356), alertSeverities[0], alertSeverities, false);
                    // Free-text field of comma-separated extra alert event names.
                    // RetrieveAttributes splits it into customAlertEvents.
                    deviceOwner().ConfigurationFields.addString(af.ge(-111118417), af.ge(-111118371), af.ge(-111118342), string.Empty, false, false);
                }

                if (weatherDevice().hasTemperature)
                {
                    // Temperature limits are strings so that a blank entry can mean "no limit".
                    // parseNumber returns null for blank or unparsable text, and the matching
                    // event is then never updated.
                    deviceOwner().ConfigurationFields.addString(af.ge(-111118664), af.ge(-111118677), af.ge(-111118654), string.Empty, false, false);
                    deviceOwner().ConfigurationFields.addString(af.ge(-111118724), af.ge(-111118738), af.ge(-111120000), string.Empty, false, false);
                }

                // Only thresholds that the device supports are added as attributes.
                foreach (var threshold in getThresholds().Where(t => t.isSupported() == true))
                    deviceOwner().ConfigurationFields.addString(threshold.key, threshold.name, threshold.description, string.Empty, false, false);

                // The elevation field is offered only for station pressure, because sea-level
                // correction in formatPressure applies only to that case.
                if (weatherDevice().hasPressure && weatherDevice().isStationPressure)
                    deviceOwner().ConfigurationFields.addString(af.ge(-111120068), af.ge(-111111999), af.ge(-111120084), string.Empty, false, false);

                addAttributes?.Invoke();

                deviceOwner().endExtension(func);
            }
            catch (Exception exc)
            {
                onException?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111093217), exc);
            }
        }

        public void RetrieveAttributes()
        {
            // Reads every configuration value back, resets all change events, and finishes with
            // update so the new limits apply at once.
            onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111093189));

            pinCode()?.retrieveAttributes();
            // The PIN's attributes are read first so that hasPin is current before enableDisableUI
            // rebuilds the header that depends on it.
            deviceSettings().hasPin = pinCode()?.hasPinCode ?? false;
            screen()?.retrieveAttributes();
            enableDisable()?.retrieveAttributes();
            enableDisableUI(enableDisable()?.State ?? true);

            // The temperature scale is stored before any conversion below, because useMetric, and
            // so the elevation unit, depends on it.
            deviceSettings().tempScale = deviceOwner().ConfigurationFields.getString(af.ge(-111098042));
            // Capabilities the device lacks get 0, which disables both the lightning distance
            // check and the wind event.
            lightningDistanceLimit = weatherDevice().hasLightning ? deviceOwner().ConfigurationFields.getLong(af.ge(-111117722)) : 0;
            windLimit = weatherDevice().hasWind ? deviceOwner().ConfigurationFields.getLong(af.ge(-111119052)) : 0;
            tempHigh = weatherDevice().hasTemperature
                ? parseNumber(deviceOwner().ConfigurationFields.getString(af.ge(-111118664)))
                : (double?)null;
            tempLow = weatherDevice().hasTemperature
                ? parseNumber(deviceOwner().ConfigurationFields.getString(af.ge(-111118724)))
                : (double?)null;
            var enteredElevation = weatherDevice().isStationPressure
                ? parseNumber(deviceOwner().ConfigurationFields.getString(af.ge(-111120068)))
                : (double?)null;
            // Entered elevation is in metres for metric and in feet otherwise, and is always
            // stored in metres. For example, 1000 ft becomes 304.8 m.
            stationElevation = enteredElevation.HasValue ? (useMetric() ? enteredElevation.Value : enteredElevation.Value * 0.3048) : (double?)null;
            onConsole?.Invoke(string.Format(af.ge(-111120264),
                af.ge(-111117669), weatherDevice().Name, deviceSettings().tempScale, lightningDistanceLimit, windLimit, tempHigh, tempLow));

            // IndexOf returns -1 for a missing or unknown entry, and Math.Max clamps that to 0, so
            // every alert passes. Choosing the second entry gives 1, so only alerts ranked 1 or 2
            // count.
            minimumSeverity = weatherDevice().hasAlerts ? Math.Max(0, Array.IndexOf(alertSeverities, deviceOwner().ConfigurationFields.getString(af.ge(-111119105)) ?? string.Empty)) : 0;
            // Clearing the seen IDs makes the next updateAlerts a seeding pass: current alerts are
            // recorded without firing the issued event.
            seenAlertIds = null;
            // Splits on commas, trims, drops empties and de-duplicates ignoring case. For example,
            // " Fog, fog ,,Smoke" yields "Fog" and "Smoke", and the first spelling seen is kept.
            customAlertEvents = weatherDevice().hasAlerts
                ? (deviceOwner().ConfigurationFields.getString(af.ge(-111118417)) ?? string.Empty).Split(',').Select(t => t.Trim()).Where(t => t != string.Empty).Distinct(StringComparer.OrdinalIgnoreCase).ToList()
                : new List<string>();

            // All change events are reset before update at the end so their states are recomputed
            // from the freshly read limits.
            foreach (var t in alertEventEvents.Values) t.Reset();
            foreach (var t in sensorEvents.Values) t.Reset();
            alertActiveEvent()?.Reset();
            foreach (var t in getThresholds())
            {
                // Unsupported thresholds get a null limit, which updateEvents skips, and so do
                // supported ones with blank or unparsable text.
                t.limit = t.isSupported() ? parseNumber(deviceOwner().ConfigurationFields.getString(t.key)) : null;
                t.changeEvent?.Reset();
            }
            tempHighEvent()?.Reset(); tempLowEvent()?.Reset(); windEvent()?.Reset();
            // Clears the wind latch so the hysteresis in updateEvents starts fresh with the new
            // limit.
            windAbove = false;

            update();
        }
        #endregion

        #region Weather
        private List<ThresholdEvent> thresholds;
        /// <summary>
        /// Builds the threshold list once and caches it. The delegates are bound to this instance,
        /// so every comparison reads the live device rather than a snapshot.
        /// </summary>
        private List<ThresholdEvent> getThresholds()
        {
            if (thresholds != null) return thresholds;

            // The rain-unit text is spliced into both rain descriptions between two fixed
            // fragments.
            var rainUnits = af.ge(-111119476);
            thresholds = new List<ThresholdEvent>
            {
                new ThresholdEvent { key = af.ge(-111119410), name = af.ge(-111119363), isSupported = humidityHighSupported, getValue = humidityHighValue,
                    description = af.ge(-111119599), onKey = af.ge(-111119730), onName = af.ge(-111119711),
                    offKey = af.ge(-111119679), offName = af.ge(-111119624) },

                new ThresholdEvent { key = af.ge(-111119848), name = af.ge(-111119858), isSupported = humidityLowSupported, getValue = humidityLowValue, below = true,
                    description = af.ge(-111119811), onKey = af.ge(-111129132), onName = af.ge(-111129138),
                    offKey = af.ge(-111129111), offName = af.ge(-111129341) },

                new ThresholdEvent { key = af.ge(-111129310), name = af.ge(-111129300), isSupported = uvSupported, getValue = uvValue,
                    description = af.ge(-111129249), onKey = af.ge(-111129378), onName = af.ge(-111129394),
                    offKey = af.ge(-111129373), offName = af.ge(-111129581) },

                new ThresholdEvent { key = af.ge(-111129596), name = af.ge(-111129548), isSupported = rainRateSupported, getValue = rainRateValue,
                    description = af.ge(-111129563) + rainUnits + af.ge(-111128670), onKey = af.ge(-111128637),
                    onName = af.ge(-111128584), offKey = af.ge(-111128815), offName = af.ge(-111128818) },

                new ThresholdEvent { key = af.ge(-111128793), name = af.ge(-111128744), isSupported = rainTodaySupported, getValue = rainTodayValue,
                    description = af.ge(-111128717) + rainUnits + af.ge(-111128670), onKey = af.ge(-111128843),
                    onName = af.ge(-111128852), offKey = af.ge(-111129079), offName = af.ge(-111129056) }
            };
            return thresholds;
        }

        private static double? parseNumber(string text)
        {
            // Null, empty or whitespace-only text yields null, which is what disables the limit
            // that reads it.
            if (string.IsNullOrWhiteSpace(text)) return null;
            double value;
            // Parsing uses the invariant culture, so "21.5" parses and "1e2" gives 100. "21,5"
            // fails and yields null, because thousands separators are not allowed.
            if (!double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value)) return null;
            return value;
        }

        /// <summary>
        /// Fixed set of alert event names. Each one gets its own change event in establishEvents,
        /// whatever custom names are configured.
        /// </summary>
        private static readonly string[] standardAlertEvents = new string[]
        {
            af.ge(-111116741), af.ge(-111116755), af.ge(-111116735), af.ge(-111116697), af.ge(-111117945),
            af.ge(-111117891), af.ge(-111117871), af.ge(-111117879), af.ge(-111117846), af.ge(-111118079),
            af.ge(-111118024), af.ge(-111118000), af.ge(-111117966), af.ge(-111117974), af.ge(-111118178),
            af.ge(-111118155), af.ge(-111118128), af.ge(-111118140), af.ge(-111118087), af.ge(-111118318),
            af.ge(-111118331)
        };

        /// <summary>
        /// Maps alternative event names, ignoring case, onto entries of standardAlertEvents.
        /// Normalized alert names therefore land on keys that already have change events.
        /// </summary>
        private static readonly Dictionary<string, string> alertEventAliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { af.ge(-111118302), af.ge(-111118155) },
            { af.ge(-111118241), af.ge(-111118178) },
            { af.ge(-111118220), af.ge(-111117966) },
            { af.ge(-111118229), af.ge(-111118155) },
            { af.ge(-111117410), af.ge(-111118024) },
            { af.ge(-111117382), af.ge(-111118331) }
        };

        /// <summary>
        /// Three severity choices whose index is compared against severityRank's 0, 1 or 2.
        /// </summary>
        private static readonly string[] alertSeverities = new string[]
        {
            af.ge(-111117399), af.ge(-111117353), af.ge(-111117364)
        };

        /// <summary>
        /// Latched wind state used for hysteresis. It is set at the limit and cleared only below
        /// 80% of it.
        /// </summary>
        private bool windAbove;
        /// <summary>
        /// Per-event change events keyed by event name, ignoring case, so differently cased alert
        /// names still match.
        /// </summary>
        private Dictionary<string, SOLNOTECChangeEvent> alertEventEvents = new Dictionary<string, SOLNOTECChangeEvent>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Every generated on and off key is recorded here so the next establishEvents can remove
        /// it before creating new ones.
        /// </summary>
        private List<string> dynamicEventKeys = new List<string>();
        /// <summary>
        /// Keyed by sensor id with ordinal comparison. A null id is stored and looked up as the
        /// empty string.
        /// </summary>
        private Dictionary<string, SOLNOTECChangeEvent> sensorEvents = new Dictionary<string, SOLNOTECChangeEvent>();
        private List<string> customAlertEvents = new List<string>();
        /// <summary>
        /// Null means the next alert pass only seeds. After that, it holds every alert id seen
        /// since RetrieveAttributes last cleared it.
        /// </summary>
        private HashSet<string> seenAlertIds;
        private int minimumSeverity;
        private long lightningDistanceLimit;
        private long windLimit;
        private double? stationElevation;
        private double? tempHigh;
        private double? tempLow;
        /// <summary>
        /// Null until the first lightning reading is observed, so the first reading never fires the
        /// event.
        /// </summary>
        private DateTime? lastLightningTime;

        /// <summary>
        /// Sixteen compass labels, one per 22.5 degrees, with index 0 centred on 0 degrees.
        /// </summary>
        private static readonly string[] compassPoints = new string[]
        {
            af.ge(-111117337), af.ge(-111117329), af.ge(-111117547), af.ge(-111117566), af.ge(-111117560),
            af.ge(-111117520), af.ge(-111117506), af.ge(-111117529), af.ge(-111117523), af.ge(-111117483),
            af.ge(-111117501), af.ge(-111117496), af.ge(-111117450), af.ge(-111117442), af.ge(-111117468),
            af.ge(-111117459)
        };
        #endregion

        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111093164));
                // The base UI and main properties are established before the keyed writes below,
                // which index into Properties by key.
                deviceOwner().Base.establishPropertiesUI();
                deviceOwner().Base.establishPropertiesMain();

                // The boolean property starts true. licenseStateChanged and update overwrite it
                // later.
                deviceOwner().Properties[af.ge(-111093136)] = new SOLNOTECProperty<bool>(deviceOwner(), af.ge(-111093136), null, null, null, null, false, true, false, null, null, null, null) { Value = true };

                enableDisable()?.establishProperties();
                pinCode()?.establishProperties();
                // Text display and list are created unconditionally in the constructor, so they
                // are not null-checked here.
                textDisplay().establishProperties();
                textList().establishProperties();
            }
            catch (Exception exc) { onException?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111093164), exc); }
        }

        public void establishActions()
        {
            onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111094381));
            enableDisable()?.establishActions();
            pinCode()?.establishActions();
        }

        public void establishEvents()
        {
            try
            {
                // Removes every previously registered key first, so running this again does not
                // leave duplicate or stale events behind.
                onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111094328));
                enableDisable()?.establishEvents();
                pinCode()?.establishEvents();

                // Fixed on and off keys for the rain, wind, lightning, temperature and alert
                // events, removed whether or not they were created before.
                foreach (var t in new[] { af.ge(-111128995), af.ge(-111128975), af.ge(-111128987), af.ge(-111130213),
                    af.ge(-111130231), af.ge(-111130177), af.ge(-111130159), af.ge(-111130165), af.ge(-111130116),
                    af.ge(-111130351), af.ge(-111130363), af.ge(-111130311) }) SOLNOTECEvent.Remove(deviceOwner(), t);

                setRainEvent(null); setWindEvent(null); setTempHighEvent(null); setTempLowEvent(null); setLightningEvent(null);

                foreach (var eventKey in dynamicEventKeys) SOLNOTECEvent.Remove(deviceOwner(), eventKey);
                foreach (var t in getThresholds()) { SOLNOTECEvent.Remove(deviceOwner(), t.onKey); SOLNOTECEvent.Remove(deviceOwner(), t.offKey); t.changeEvent = null; }
                dynamicEventKeys.Clear(); alertEventEvents.Clear(); sensorEvents.Clear();
                setAlertIssuedEvent(null); setAlertActiveEvent(null);

                // With events off, this returns after clearing, leaving every event field null.
                // The ?. calls in updateEvents and updateAlerts then do nothing.
                if (deviceSettings().hasEvents != true) return;

                if (weatherDevice().hasRain) setRainEvent(createChangeEvent(af.ge(-111128995), af.ge(-111130323), af.ge(-111128975), af.ge(-111130304)));
                if (weatherDevice().hasWind) setWindEvent(createChangeEvent(af.ge(-111130213), af.ge(-111130249), af.ge(-111130231), af.ge(-111130258)));
                if (weatherDevice().hasTemperature)
                {
                    setTempHighEvent(createChangeEvent(af.ge(-111130177), af.ge(-111130495), af.ge(-111130159), af.ge(-111130460)));
                    setTempLowEvent(createChangeEvent(af.ge(-111130165), af.ge(-111130421), af.ge(-111130116), af.ge(-111130391)));
                }
                if (weatherDevice().hasAlerts)
                {
                    setAlertActiveEvent(createChangeEvent(af.ge(-111130363), af.ge(-111130609), af.ge(-111130311), af.ge(-111130583)));
                    // Alert-issued is a one-shot trigger, unlike the active state, which is a
                    // change event with on and off keys.
                    setAlertIssuedEvent(new SOLNOTECEvent(deviceOwner(), af.ge(-111130351), af.ge(-111130556), true));
                    alertIssuedEvent().onConsole = consoleHandler;
                    alertIssuedEvent().onException = onException;
                    // Standard names come first, followed by custom names that are not already
                    // standard, ignoring case. Custom names exist only if RetrieveAttributes ran
                    // before this call.
                    foreach (var t in standardAlertEvents.Concat(customAlertEvents.Where(e => standardAlertEvents.Contains(e, StringComparer.OrdinalIgnoreCase) == false)))
                    {
                        // The key is a fixed prefix plus only the letters and digits of the name,
                        // so "Heat Advisory" contributes "HeatAdvisory". The off key is the same
                        // key plus a suffix.
                        var eventKey = af.ge(-111130525) + new string(t.Where(char.IsLetterOrDigit).ToArray());
                        alertEventEvents[t] = createChangeEvent(eventKey, t + af.ge(-111130515), eventKey + af.ge(-111129697), t + af.ge(-111129717));
                        dynamicEventKeys.Add(eventKey); dynamicEventKeys.Add(eventKey + af.ge(-111129697));
                    }
                }
                if (weatherDevice().hasSensors)
                {
                    // Only leak and state sensors get change events. Other sensor kinds are only
                    // displayed.
                    foreach (var t in weatherDevice().sensors.Where(s => s.kind == SOLNOTECWeatherSensorKind.leak || s.kind == SOLNOTECWeatherSensorKind.state))
                    {
                        var eventKey = af.ge(-111129676) + new string((t.id ?? string.Empty).Where(char.IsLetterOrDigit).ToArray());
                        sensorEvents[t.id ?? string.Empty] = createChangeEvent(eventKey, t.name + af.ge(-111129695), eventKey + af.ge(-111129684), t.name + af.ge(-111129638));
                        dynamicEventKeys.Add(eventKey); dynamicEventKeys.Add(eventKey + af.ge(-111129684));
                    }
                }
                // Only supported thresholds get an event. Unsupported ones keep a null
                // changeEvent, which the ?. in updateEvents skips.
                foreach (var t in getThresholds().Where(x => x.isSupported() == true)) t.changeEvent = createChangeEvent(t.onKey, t.onName, t.offKey, t.offName);
                if (weatherDevice().hasLightning)
                {
                    setLightningEvent(new SOLNOTECEvent(deviceOwner(), af.ge(-111128987), af.ge(-111129663), true));
                    lightningEvent().onConsole = consoleHandler; lightningEvent().onException = onException;
                }
            }
            catch (Exception exc) { onException?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111094328), exc); }
        }

        private SOLNOTECChangeEvent createChangeEvent(string onKey, string onName, string offKey, string offName)
        {
            // Each change event gets the raw console handler and the exception callback, matching
            // what Link gives the extensions.
            return new SOLNOTECChangeEvent(deviceOwner(), onKey, onName, offKey, offName) { onConsole = consoleHandler, onException = onException };
        }

        public void handleInitialization()
        {
            onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111094507));
            // Runs a full refresh, which returns early while the owner is still initializing.
            update();
        }

        public void enableDisableUI(bool state)
        {
            onConsole?.Invoke(string.Format(af.ge(-111095297), af.ge(-111117669), weatherDevice().Name, state));
            // The visible UI is the full layout when enabled and an empty page when disabled. The
            // hidden-UI property is empty when enabled and a fixed text otherwise.
            var visibleUI = state ? buildEnabledUI() : buildDisabledUI();
            var hiddenUI = state ? string.Empty : af.ge(-111094482);

            // Both UI properties change in one batch so the pair is applied together.
            using (deviceOwner().Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                (deviceOwner().Properties[af.ge(-111094411)] as SOLNOTECProperty<string>).Value = visibleUI;
                (deviceOwner().Properties[af.ge(-111094634)] as SOLNOTECProperty<string>).Value = hiddenUI;
            }

            updateStatus(state);
        }

        private string buildEnabledUI()
        {
            onConsole?.Invoke(string.Format(af.ge(-111111239),
                af.ge(-111117669), weatherDevice().Name, deviceSettings().hasHome, deviceSettings().hasRoom, deviceSettings().hasTileOnly,
                deviceSettings().hasPin));

            // The header flags come from the settings, including hasPin from RetrieveAttributes. A
            // null PIN extension concatenates as an empty string, so the layout still builds.
            return CPLLCSDKUIX.uiHeader(deviceSettings().hasHome, deviceSettings().hasRoom, false, deviceSettings().hasTileOnly,
                deviceSettings().hasPin) + CPLLCSDKUIX.uiPageBegin(af.ge(-111094548), true)
                + pinCode()?.createUI(15) + textList().createUI(12)
                + CPLLCSDKUIX.uiPageEnd() + CPLLCSDKUIX.uiFooter(string.Empty);
        }

        private string buildDisabledUI()
        {
            onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111094770));

            // The disabled layout keeps the header and an empty page, with no PIN or list content.
            return CPLLCSDKUIX.uiHeader(deviceSettings().hasHome, deviceSettings().hasRoom) + CPLLCSDKUIX.uiPageBegin(af.ge(-111094548), true)
                + CPLLCSDKUIX.uiPageEnd() + CPLLCSDKUIX.uiFooter(string.Empty);
        }

        private void updateStatus(bool enabled)
        {
            // The same status text goes to two properties. Icon and title are re-sent with it on
            // every call.
            var status = enabled ? enabledStatus() : af.ge(-111094459);
            onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111095351) + status);

            using (deviceOwner().Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                (deviceOwner().Properties[af.ge(-111094737)] as SOLNOTECProperty<string>).Value = deviceSettings().iconOpen;
                (deviceOwner().Properties[af.ge(-111094690)] as SOLNOTECProperty<string>).Value = deviceSettings().uiTitle;
                (deviceOwner().Properties[af.ge(-111094656)] as SOLNOTECProperty<string>).Value = status;
                (deviceOwner().Properties[af.ge(-111094607)] as SOLNOTECProperty<string>).Value = status;
            }
        }

        /// <summary>
        /// One switch for every unit: temperature, speed, rain, distance, pressure and entered
        /// elevation all follow it.
        /// </summary>
        private bool useMetric() { return deviceSettings().isCelsius(weatherDevice().isCelsius); }

        private string formatTemperature(double temperature)
        {
            var metric = useMetric();
            // Converts only when the display scale differs from the device's native one. For
            // example, 68 native Fahrenheit shown in metric becomes (68 - 32) * 5 / 9 = 20.
            if (metric != weatherDevice().isCelsius) temperature = metric ? ((temperature - 32) * 5d / 9d) : ((temperature * 9d / 5d) + 32);
            return string.Format(af.ge(-111129624),
                temperature, metric ? af.ge(-111129856) : af.ge(-111129832));
        }

        private double convertTemperature(double temperature)
        {
            // Same conversion as formatTemperature but returns the number, so temperature limits
            // are compared in display units.
            if (useMetric() == weatherDevice().isCelsius) return temperature;
            return useMetric() ? ((temperature - 32) * 5d / 9d) : ((temperature * 9d / 5d) + 32);
        }

        /// <summary>
        /// The factors turn metres per second into km/h or mph. For example, 10 gives 36 km/h or
        /// about 22.37 mph.
        /// </summary>
        private double convertSpeed(double speed) { return speed * (useMetric() ? 3.6 : 2.23694); }

        private string formatSpeed(double speed)
        {
            return string.Format(af.ge(-111129848),
                convertSpeed(speed), useMetric() ? af.ge(-111129818) : af.ge(-111129800));
        }

        /// <summary>
        /// Keeps millimetres rounded to one decimal, or converts to inches rounded to two. For
        /// example, 12.7 mm becomes 0.5.
        /// </summary>
        private double convertRain(double rain) { return useMetric() ? Math.Round(rain, 1) : Math.Round(rain / 25.4, 2); }

        private string formatRain(double rain)
        {
            return useMetric()
                ? string.Format(af.ge(-111129789), rain)
                : string.Format(af.ge(-111129811), rain / 25.4);
        }

        /// <summary>
        /// Kilometres stay as they are, or become miles. For example, 10 km becomes about 6.21
        /// miles.
        /// </summary>
        private double convertDistance(long distance) { return distance * (useMetric() ? 1 : 0.621371); }

        private string formatDistance(long distance)
        {
            return string.Format(af.ge(-111129848),
                convertDistance(distance), useMetric() ? af.ge(-111129735) : af.ge(-111129744));
        }

        private string formatPressure()
        {
            var pressureUnits = (weatherDevice().pressureUnits ?? string.Empty).Trim();
            // Millibar readings are recognised by either of two unit names, ignoring case. Any
            // other unit is shown raw with its own label.
            var isMillibars = pressureUnits.Equals(af.ge(-111129754), StringComparison.OrdinalIgnoreCase) ||
                pressureUnits.Equals(af.ge(-111129748), StringComparison.OrdinalIgnoreCase);
            var pressure = weatherDevice().pressure;
            var elevation = getElevation();
            // Sea-level correction needs millibars, a station-pressure reading and a known
            // elevation. Otherwise the raw reading is shown.
            if (isMillibars && weatherDevice().isStationPressure && elevation.HasValue)
                pressure = seaLevelPressure(pressure, elevation.Value);

            return isMillibars
                ? (!useMetric()
                    ? string.Format(af.ge(-111129963), pressure * 0.02953)
                    : string.Format(af.ge(-111129975), pressure))
                : string.Format(af.ge(-111129921), pressure, pressureUnits).Trim();
        }

        private double? getElevation()
        {
            // An entered elevation takes precedence over one the device reports.
            if (stationElevation.HasValue) return stationElevation;
            if (weatherDevice().hasElevation) return weatherDevice().elevation;
            return null;
        }

        private double seaLevelPressure(double pressure, double elevation)
        {
            // Temperature in Celsius drives the correction, falling back to 15 when the device has
            // no temperature.
            var celsius = !weatherDevice().hasTemperature
                ? 15d
                : (weatherDevice().isCelsius ? weatherDevice().temperature : ((weatherDevice().temperature - 32) * 5d / 9d));
            // Worked example: 1000 at 100 m and 15 °C gives 1 - 0.65 / 288.8 ≈ 0.99775. Raised to
            // -5.257 that is about 1.0119, so the result is about 1011.9.
            return pressure * Math.Pow(1 - 0.0065 * elevation / (celsius + 0.0065 * elevation + 273.15), -5.257);
        }

        private static string compassDirection(long bearing)
        {
            // Normalises negative or oversized bearings into 0 to 359. For example, -45 becomes
            // 315, which maps to index 14.
            var degrees = (bearing % 360 + 360) % 360;
            // Math.Round rounds halves to even, so 11.25 degrees (0.5) gives index 0 and 33.75
            // degrees (1.5) gives 2. 350 degrees rounds to 16, and the modulo wraps it to 0.
            return compassPoints[(int)Math.Round(degrees / 22.5) % 16];
        }

        public void update()
        {
            onConsole?.Invoke(string.Format(af.ge(-111107815), af.ge(-111117669), weatherDevice().Name, weatherDevice()));
            // Nothing is refreshed while the owner has an error, is initializing or is unlicensed.
            if (deviceOwner().Base._hasError == true || deviceOwner().initializing || deviceOwner().isLicensed == false) return;

            try
            {
                // Availability, display text and list lines are batched together. Status and
                // events follow outside the batch.
                using (deviceOwner().Base.PropertyChangeTracker.StartBatchedUpdate())
                {
                    (deviceOwner().Properties[af.ge(-111093136)] as SOLNOTECProperty<bool>).Value = weatherDevice().isAvailable;

                    updateTextDisplay();
                    textList().setLines(buildLines());
                }
                updateStatus(enableDisable()?.State ?? true);
                updateEvents();
            }
            catch (Exception exc) { onException?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111094724), exc); }
        }

        private void updateTextDisplay()
        {
            // An unavailable device shows only a fixed first line and clears the other three.
            if (weatherDevice().isAvailable != true)
            {
                textDisplay().setText(af.ge(-111123699), string.Empty, string.Empty, string.Empty);
                return;
            }
            // Active rain overrides the reported conditions. Empty conditions fall back to a fixed
            // text.
            var condition = weatherDevice().hasRain && weatherDevice().isRaining ? af.ge(-111129602)
                : (string.IsNullOrEmpty(weatherDevice().conditions) ? af.ge(-111116574) : weatherDevice().conditions);
            var temperature = weatherDevice().hasTemperature ? formatTemperature(weatherDevice().temperature) : string.Empty;
            var humidity = weatherDevice().hasHumidity ? string.Format(af.ge(-111129902), weatherDevice().humidity) : string.Empty;
            var wind = weatherDevice().hasWind ? af.ge(-111129914) + formatSpeed(weatherDevice().windSpeed)
                + af.ge(-111088966) + compassDirection(weatherDevice().windDirection)
                + af.ge(-111129870) + formatSpeed(weatherDevice().windGust) : string.Empty;

            // Temperature and humidity share the second line, trimmed when either half is empty.
            // Wind takes the third line, and the fourth stays empty.
            textDisplay().setText(condition, (temperature + af.ge(-111088558) + humidity).Trim(), wind, string.Empty);
        }

        private List<string> buildLines()
        {
            var lines = new List<string>();
            // An unavailable device yields no lines, which empties the list.
            if (weatherDevice().isAvailable != true) return lines;

            var temperatureHumidity = weatherDevice().hasTemperature ? formatTemperature(weatherDevice().temperature) : string.Empty;
            // Humidity stands alone when there is no temperature. Otherwise both go into one
            // formatted pair.
            if (weatherDevice().hasHumidity)
                temperatureHumidity = temperatureHumidity == string.Empty
                    ? string.Format(af.ge(-111129902), weatherDevice().humidity)
                    : string.Format(af.ge(-111129859), temperatureHumidity, weatherDevice().humidity);
            if (temperatureHumidity != string.Empty)
                lines.Add(string.IsNullOrEmpty(weatherDevice().conditions) ? temperatureHumidity
                    : weatherDevice().conditions + af.ge(-111092490) + temperatureHumidity);
            if (weatherDevice().hasWind)
                lines.Add((convertSpeed(weatherDevice().windSpeed) < 1d) && (convertSpeed(weatherDevice().windGust) < 1d)
                    ? af.ge(-111130086)
                    : af.ge(-111129914) + formatSpeed(weatherDevice().windSpeed)
                        + af.ge(-111088966) + compassDirection(weatherDevice().windDirection)
                        + af.ge(-111129870) + formatSpeed(weatherDevice().windGust));
            if (weatherDevice().hasAlerts)
                foreach (var t in weatherDevice().alerts)
                    lines.Add(t.end == DateTime.MinValue
                        ? af.ge(-111130068) + t.eventName
                        : string.Format(af.ge(-111130102), t.eventName, t.end));
            if (weatherDevice().hasRain)
            {
                lines.Add(af.ge(-111130023) + formatRain(weatherDevice().rainToday));
                if (weatherDevice().rainRate > 0) lines.Add(af.ge(-111130033) + formatRain(weatherDevice().rainRate) + af.ge(-111129988));
            }
            // Station pressure without a known elevation cannot be corrected, so it is shown
            // uncorrected under a different prefix.
            if (weatherDevice().hasPressure) lines.Add(!weatherDevice().isStationPressure || getElevation().HasValue ? af.ge(-111130004) + formatPressure() : af.ge(-111131236) + formatPressure());
            if (weatherDevice().hasUV) lines.Add(string.Format(af.ge(-111131212), weatherDevice().uv));
            if (weatherDevice().hasSolarRadiation) lines.Add(string.Format(af.ge(-111131217), weatherDevice().solarRadiation));
            if (weatherDevice().hasLightLevel) lines.Add(string.Format(af.ge(-111131186), weatherDevice().lightLevel));
            if (weatherDevice().hasLightning)
                lines.Add(weatherDevice().lightningTime == DateTime.MinValue ? af.ge(-111131333) : string.Format(af.ge(-111131167), formatDistance(weatherDevice().lightningDistance), weatherDevice().lightningTime, weatherDevice().lightningCount));
            if (weatherDevice().hasBattery) lines.Add(string.Format(af.ge(-111131302), weatherDevice().batteryVolts));
            if (weatherDevice().hasSensors)
            {
                // Hidden sensors are skipped. The switch lists only temperature, soil moisture,
                // leak and air-quality sensors, so state sensors add no line.
                foreach (var t in weatherDevice().sensors.Where(s => s.usage != SOLNOTECDeviceUsage.hidden))
                {
                    switch (t.kind)
                    {
                        case SOLNOTECWeatherSensorKind.temperature:
                            // A negative humidity means the sensor has none, so only the
                            // temperature is shown.
                            lines.Add(t.humidity >= 0 ? string.Format(af.ge(-111131277), t.name, formatTemperature(t.temperature), t.humidity)
                                : t.name + af.ge(-111088966) + formatTemperature(t.temperature));
                            break;
                        case SOLNOTECWeatherSensorKind.soilMoisture:
                            lines.Add(string.Format(af.ge(-111131289), t.name, t.value));
                            break;
                        case SOLNOTECWeatherSensorKind.leak:
                            lines.Add(t.name + af.ge(-111088966) + (t.isWet ? af.ge(-111131514) : af.ge(-111129684)));
                            break;
                        case SOLNOTECWeatherSensorKind.airQuality:
                            lines.Add(string.Format(af.ge(-111131508), t.name, t.value));
                            break;
                    }
                }
            }
            // The update-time line is skipped while no update time is set, and it names the
            // manufacturer when one is present.
            if (weatherDevice().updated != DateTime.MinValue)
                lines.Add(string.IsNullOrEmpty(weatherDevice().Manufacturer)
                    ? string.Format(af.ge(-111131441), weatherDevice().updated)
                    : string.Format(af.ge(-111131480), weatherDevice().updated, weatherDevice().Manufacturer));

            if (weatherDevice().hasForecast)
                foreach (var t in weatherDevice().forecast)
                {
                    // The current day gets a fixed label. Other days are formatted from the date.
                    var day = t.date.Date == DateTime.Today ? af.ge(-111131632) : t.date.ToString(af.ge(-111131419));
                    // A negative precipitation chance means none is reported, so that forecast
                    // line omits it.
                    lines.Add(t.precipChance < 0
                        ? day + af.ge(-111088712) + t.conditions + af.ge(-111092490) + formatTemperature(t.high) + af.ge(-111131615) + formatTemperature(t.low)
                        : string.Format(af.ge(-111131620), day, t.conditions, formatTemperature(t.high), formatTemperature(t.low), t.precipChance));
                }
            return lines;
        }

        private void updateEvents()
        {
            // While the device is unavailable or disabled, no event is updated, so every event
            // keeps its last state.
            if ((weatherDevice().isAvailable != true) || (enableDisable()?.State ?? true) != true) return;

            if (weatherDevice().hasRain) rainEvent()?.Update(weatherDevice().isRaining);
            if (weatherDevice().hasTemperature)
            {
                // Temperature is compared in display units. With a high limit of 30 in metric, a
                // native 88 °F becomes about 31.1 and turns the high event on.
                var temperature = convertTemperature(weatherDevice().temperature);
                if (tempHigh.HasValue) tempHighEvent()?.Update(temperature > tempHigh.Value);
                if (tempLow.HasValue) tempLowEvent()?.Update(temperature < tempLow.Value);
            }
            foreach (var t in getThresholds().Where(x => x.isSupported() == true))
            {
                var value = t.getValue();
                // A threshold whose limit is blank or unparsable has a null limit and is skipped.
                if (t.limit.HasValue) t.changeEvent?.Update(t.below ? value < t.limit.Value : value > t.limit.Value);
            }
            if (weatherDevice().hasWind && windLimit > 0)
            {
                var gust = convertSpeed(weatherDevice().windGust);
                // Hysteresis: with a limit of 50, a gust of 50 sets the latch, 45 keeps it set,
                // and only a gust under 40 clears it.
                if (gust >= windLimit) windAbove = true;
                else if (gust < windLimit * 0.8) windAbove = false;

                windEvent()?.Update(windAbove);
            }
            if (weatherDevice().hasAlerts) updateAlerts();
            if (weatherDevice().hasSensors)
            {
                foreach (var t in weatherDevice().sensors.Where(s => s.usage != SOLNOTECDeviceUsage.hidden && (s.kind == SOLNOTECWeatherSensorKind.leak || s.kind == SOLNOTECWeatherSensorKind.state)))
                {
                    // Leak and state sensors both report through isWet. Sensors without a
                    // registered event are skipped.
                    if (sensorEvents.TryGetValue(t.id ?? string.Empty, out var sensorEvent)) sensorEvent.Update(t.isWet);
                }
            }

            if (weatherDevice().hasLightning)
            {
                // A lightning event fires only when the strike time changes. The first time
                // observed is only recorded, so an old strike seen at startup does not fire.
                if (weatherDevice().lightningTime != lastLightningTime)
                {
                    var isFirst = lastLightningTime == null;
                    lastLightningTime = weatherDevice().lightningTime;
                    // Distance is compared in display units, and a limit of 0 accepts any
                    // distance.
                    var isInRange = lightningDistanceLimit == 0 || convertDistance(weatherDevice().lightningDistance) <= lightningDistanceLimit;
                    onConsole?.Invoke(string.Format(af.ge(-111131601),
                        af.ge(-111117669), weatherDevice().Name, weatherDevice().lightningDistance, isInRange, isFirst));
                    if (isInRange && !isFirst) lightningEvent()?.Trigger();
                }
            }
        }

        private void updateAlerts()
        {
            // Only alerts at or above minimumSeverity count toward the issued and active events.
            var activeAlerts = weatherDevice().alerts.Where(meetsSeverity).ToList();
            var isFirst = seenAlertIds == null;
            if (isFirst) seenAlertIds = new HashSet<string>();
            onConsole?.Invoke(string.Format(af.ge(-111131550),
                af.ge(-111117669), weatherDevice().Name, activeAlerts.Count, weatherDevice().alerts.Count, minimumSeverity, isFirst));

            // After seeding, each alert id seen for the first time fires the issued event once.
            // Alerts with a null id all share the empty-string entry.
            foreach (var t in activeAlerts) if (seenAlertIds.Add(t.id ?? string.Empty) && !isFirst) alertIssuedEvent()?.Trigger();
            alertActiveEvent()?.Update(activeAlerts.Count > 0);

            // Per-event states use every alert, not just those passing the severity filter, with
            // names normalised through the alias table.
            var eventNames = new HashSet<string>(weatherDevice().alerts.Select(t => normalizeAlertEvent(t.eventName)), StringComparer.OrdinalIgnoreCase);
            foreach (var t in alertEventEvents) t.Value.Update(eventNames.Contains(t.Key));
        }

        private static string normalizeAlertEvent(string alertEvent)
        {
            // Trimmed, a null name becomes empty, and aliases map it onto a standard name,
            // ignoring case.
            var eventName = (alertEvent ?? string.Empty).Trim();
            return alertEventAliases.TryGetValue(eventName, out var alias) ? alias : eventName;
        }

        private static int severityRank(string severityText)
        {
            // Trimmed, lower-cased text selects the rank: two texts give 2, one gives 1, and
            // anything else, including null, gives 0.
            var severity = (severityText ?? string.Empty).Trim().ToLowerInvariant();
            if (severity == af.ge(-111130699) || severity == af.ge(-111130713)) return 2;
            if (severity == af.ge(-111130672)) return 1;
            return 0;
        }

        public void updateUIInitialize()
        {
            onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111095550) + deviceSettings().uiTitle);

            // Title and the initial state of every extension are set in one batch before the
            // status is written.
            using (deviceOwner().Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                (deviceOwner().Properties[af.ge(-111094690)] as SOLNOTECProperty<string>).Value = deviceSettings().uiTitle;
                enableDisable()?.initializeUI();
                pinCode()?.initializeUI();
                textDisplay().initializeUI(); textList().initializeUI();
            }
            updateStatus(enableDisable()?.State ?? true);

            // Marks the owner initialized so updateUI does not run this again.
            deviceOwner().isInitialized = true;
        }

        public void updateUI()
        {
            try
            {
                onConsole?.Invoke(string.Format(af.ge(-111095490),
                    af.ge(-111117669), weatherDevice().Name, deviceOwner().Base._hasError, deviceOwner().initializing, deviceOwner().isLicensed, deviceOwner().isEnabled));

                if (deviceOwner().Base._hasError || deviceOwner().initializing || deviceOwner().isLicensed == false) return;
                // Initialization runs only once, on the first updateUI after the owner leaves its
                // error, initializing or unlicensed state.
                if (deviceOwner().isInitialized != true) updateUIInitialize();

                using (deviceOwner().Base.PropertyChangeTracker.StartBatchedUpdate())
                {
                    // The PIN UI is refreshed before update pushes the readings.
                    pinCode()?.updateUI(true, true);
                }
                update();
            }
            catch (Exception exc) { onException?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111095440), exc); }
        }

        private void onEnableDisableChanged(bool enabled)
        {
            onConsole?.Invoke(string.Format(af.ge(-111093842), af.ge(-111117669), weatherDevice().Name, enabled));
            // Rebuilds the UI for the new state. Events pause through the check in updateEvents
            // while the device is disabled.
            enableDisableUI(enabled);
        }

        private void pinLocked()
        {
            onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111095455));
            // Lock and unlock both copy the PIN extension's current hasPinCode into the settings,
            // which buildEnabledUI reads.
            deviceSettings().hasPin = pinCode().hasPinCode;
        }
        private void pinUnlocked()
        {
            onConsole?.Invoke(af.ge(-111116770) + weatherDevice().Name + af.ge(-111095654));
            deviceSettings().hasPin = pinCode().hasPinCode;
        }

        private bool humidityHighSupported() => weatherDevice().hasHumidity;
        private double humidityHighValue() => weatherDevice().humidity;
        private bool humidityLowSupported() => weatherDevice().hasHumidity;
        private double humidityLowValue() => weatherDevice().humidity;
        private bool uvSupported() => weatherDevice().hasUV;
        private double uvValue() => weatherDevice().uv;
        private bool rainRateSupported() => weatherDevice().hasRain;
        /// <summary>
        /// Rain values pass through convertRain, so rain limits are compared in millimetres or
        /// inches to match the display.
        /// </summary>
        private double rainRateValue() => convertRain(weatherDevice().rainRate);
        private bool rainTodaySupported() => weatherDevice().hasRain;
        private double rainTodayValue() => convertRain(weatherDevice().rainToday);
        /// <summary>
        /// An alert passes when its rank is at least the configured index. With minimumSeverity 0,
        /// every alert passes.
        /// </summary>
        private bool meetsSeverity(SOLNOTECWeatherAlert alert) => severityRank(alert.severity) >= minimumSeverity;

        /// <summary>
        /// One configurable limit: key names the configuration field, onKey and offKey name the
        /// change event, and below flips the comparison. A null limit or a null changeEvent leaves
        /// it inactive.
        /// </summary>
        private sealed class ThresholdEvent
        {
            public string key;
            public string name;
            public string description;
            public bool below;
            public Func<bool> isSupported;
            public Func<double> getValue;
            public string onKey;
            public string onName;
            public string offKey;
            public string offName;
            public double? limit;
            public SOLNOTECChangeEvent changeEvent;
        }
    }
}
