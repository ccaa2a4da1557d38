using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;

using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;

namespace SOLNOTEC.SDK.Device
{
    public class CPLLCSDKDeviceFanModel : ICPLLCDevice
    {
        // SIMPL+ (now) externals
        public Action<string> onConsole { get => (getOwner()?.isTesting ?? true) ? _onConsole : null; set => _onConsole = value; }
        public Action<string, Exception> onException;
        public Action<bool> onStateChanged;

        // module level variables
        private Action<string> _onConsole;
        private SOLNOTECFanDevice _device;
        private ICPLLCOwner _owner;
        private CPLLCSDKDeviceSettings _settings;
        private List<FanSpeed> _speeds = new List<FanSpeed>();
        private string _lastMode = string.Empty;

        public CPLLCSDKDeviceFanModel(ICPLLCOwner owner, SOLNOTECFanDevice device) {
            setOwner(owner);
            setSettings(owner.Settings);
            setDevice(device);
            getSettings().hasUi = false;
        }

        // The largest fixed speed scale offered to queue control (UX: max 5 buttons).
        public const int cApiSpeeds = 5;

        // How many speeds a fan device offers: its step count capped at cApiSpeeds.
        public static int speedsOffered(SOLNOTECFanDevice device) => (int)Math.Min(speedCount(device), cApiSpeeds);

        // Fan modes combine a preset with the optional breeze and oscillate states; without
        // optional states the list is just the presets.
        public const string cModeNone = "None";
        public const string cModeBreeze = "Breeze";
        public const string cModeOscillate = "Oscillate";
        public const string cModeJoin = " + ";

        // Labels of the on and off sides of a two-state switch.
        public const string onMode = "On";
        public const string offMode = "Off";

        // The state rings a device offers, in mode-name order.
        private static List<string> presetsOf(SOLNOTECFanDevice device) {
            // A device without presets still gets the single None preset.
            var l = device.hasPresets ? new List<string>(device.presets) : new List<string>();
            // None is added at the front unless a preset already matches it ignoring case, so the
            // list is never empty and currentMode can always fall back to it.
            if (!l.Any((n) => string.Equals(n, cModeNone, StringComparison.OrdinalIgnoreCase))) l.Insert(0, cModeNone);
            return l;
        }
        private static List<string> opticsOf(SOLNOTECFanDevice device) {
            var l = new List<string>();
            if (device.hasBreeze) l.Add(cModeBreeze);
            if (device.hasOscillate) l.Add(cModeOscillate);
            return l;
        }
        // Composes one preset with a bitmask of optional-state bits.
        private static string composeMode(string preset, List<string> optics, int mask) {
            var l = new List<string>();
            // The None preset is written only when no optional state is set, so mask 1 with Breeze
            // gives "Breeze" rather than "None + Breeze", while mask 0 gives "None".
            if (mask == 0 || !string.Equals(preset, cModeNone, StringComparison.OrdinalIgnoreCase)) l.Add(preset);
            // Bit i of the mask selects optics[i]; with both states offered, mask 3 on preset
            // "Sleep" gives "Sleep + Breeze + Oscillate".
            for (int i = 0; i < optics.Count; i++) if ((mask & (1 << i)) != 0) l.Add(optics[i]);
            return string.Join(cModeJoin, l);
        }

        public static List<string> modes(SOLNOTECFanDevice device) {
            var presets = presetsOf(device);
            var optics = opticsOf(device);
            var l = new List<string>();
            // One composed name per mask of optional states; 2 optional states give masks 0..3, so
            // 3 presets yield at most 12 names before duplicates are dropped.
            var n = 1 << optics.Count;
            // Mask-major order lists every plain preset first, then each preset with the first
            // optional state, and so on; mode events are indexed by this order, so changing it
            // renumbers them.
            for (int mask = 0; mask < n; mask++) foreach (var p in presets) {
                var m = composeMode(p, optics, mask);
                // Duplicates are dropped so each name appears once and its index stays stable.
                if (!l.Contains(m)) l.Add(m);
            }

            return l;
        }
        public static string currentMode(SOLNOTECFanDevice device) {
            var presets = presetsOf(device);
            var optics = opticsOf(device);
            // A reported preset that is not in the list falls back to None; matching ignores case
            // but the list's own spelling is used in the composed name.
            var preset = presets.FirstOrDefault((n) => string.Equals(n, device.preset, StringComparison.OrdinalIgnoreCase))
                ?? presets.First((n) => string.Equals(n, cModeNone, StringComparison.OrdinalIgnoreCase));
            int mask = 0;
            for (int i = 0; i < optics.Count; i++)
                if (optics[i] == cModeBreeze ? device.breeze : device.oscillate) mask |= 1 << i;
            return composeMode(preset, optics, mask);
        }
        public static bool decodeMode(SOLNOTECFanDevice device, string mode, out string preset, out bool breeze, out bool oscillate) {
            preset = string.Empty;
            breeze = false;
            oscillate = false;
            var presets = presetsOf(device);
            var optics = opticsOf(device);
            // Decoding walks the same masks and presets as modes, so any name modes produces maps
            // back to exactly one preset and state pair.
            var n = 1 << optics.Count;
            for (int mask = 0; mask < n; mask++) foreach (var p in presets) {
                // The comparison is exact and case-sensitive; a name that modes would not produce
                // returns false and leaves preset empty and both states off.
                if (composeMode(p, optics, mask) != mode) continue;
                preset = p;
                for (int i = 0; i < optics.Count; i++) {
                    var on = (mask & (1 << i)) != 0;
                    if (optics[i] == cModeBreeze) breeze = on;
                    else oscillate = on;
                }
                return true;
            }
            return false;
        }
        public static bool applyMode(SOLNOTECFanDevice device, string mode, bool send) {
            if (!decodeMode(device, mode, out var preset, out var breeze, out var oscillate)) return false;
            // None, or a None spelled by the device, counts as a preset only if the device itself
            // lists it.
            var isPreset = device.hasPresets && device.presets.Contains(preset);

            if (send) {
                // Only changed values are sent, so re-applying the current mode sends nothing.
                if (isPreset && !string.Equals(device.preset, preset, StringComparison.OrdinalIgnoreCase)) device.setFanPreset(preset);
                // Choosing a non-preset mode while a preset is active re-sends the current speed,
                // which is how the preset is left; this needs speed control.
                if (!isPreset && !string.IsNullOrEmpty(device.preset) && device.hasSetSpeed) device.setFanSpeed((long)device.speed.value);
                if (device.hasBreeze && device.breeze != breeze) device.setFanBreeze(breeze);
                if (device.hasOscillate && device.oscillate != oscillate) device.setFanOscillate(oscillate);
            } else {
                // When mirroring, a non-preset mode clears the preset to empty, which currentMode
                // then reads as None.
                device.preset = isPreset ? preset : string.Empty;
                device.breeze = breeze;
                device.oscillate = oscillate;
            }

            return true;
        }

        // Indexed event name for a mode.
        private string modeEventName(int n) => string.Format("{0}{1}", UI.DEVICE_MODE, n);

        // Number of native speed steps between the device's minimum and maximum speed.
        public static long speedCount(SOLNOTECFanDevice device) => Math.Max(1, (long)Math.Floor((device.speed.max - device.speed.min) / (device.speed.step > 0 ? device.speed.step : 1)) + 1);

        // Native speed step count of this fan device.
        private long speedCount() => CPLLCSDKDeviceFanModel.speedCount(_device);

        // Speed ladders by step count: 1=High, 2=Low/High, 3=Low/Med/High, 4=Low/MedLow/MedHigh/High,
        // 5=Low/MedLow/Med/MedHigh/High; larger scales use the five-speed ladder.
        private static readonly FanSpeed[][] _speedLadders = new[] {
            new[] { FanSpeed.High },
            new[] { FanSpeed.Low, FanSpeed.High },
            new[] { FanSpeed.Low, FanSpeed.Medium, FanSpeed.High },
            new[] { FanSpeed.Low, FanSpeed.MediumLow, FanSpeed.MediumHigh, FanSpeed.High },
            new[] { FanSpeed.Low, FanSpeed.MediumLow, FanSpeed.Medium, FanSpeed.MediumHigh, FanSpeed.High },
        };

        // Maps a level index (0..n-1) onto the device's native speed grid.
        public static long toDevice(SOLNOTECFanDevice device, int index, int n) {
            var step = device.speed.step > 0 ? device.speed.step : 1;
            var count = CPLLCSDKDeviceFanModel.speedCount(device);
            // Levels are spread evenly over the native steps with rounding; 3 levels on 5 steps
            // give step indexes 0, 2 and 4. A single level maps to the top step.
            var stepIndex = n > 1 ? (long)Math.Round(index * (double)(count - 1) / (n - 1)) : count - 1;
            // With min 0 and step 25, step index 2 gives native speed 50.
            return (long)Math.Round(device.speed.min + stepIndex * step);
        }

        // Inverse of toDevice: recovers the level index from a device's reported native speed by
        // inverting the same grid.
        public static int fromDevice(SOLNOTECFanDevice device, int n) {
            var step = device.speed.step > 0 ? device.speed.step : 1;
            var count = CPLLCSDKDeviceFanModel.speedCount(device);
            // The reported speed is snapped to the nearest step and clamped into range, so
            // out-of-range readings still give a valid level.
            var stepIndex = Math.Max(0, Math.Min(count - 1, (long)Math.Round((device.speed.value - device.speed.min) / step)));
            // With 5 steps and 3 levels, step 3 gives round(1.5), which is 2 under banker's
            // rounding, so the index need not invert toDevice exactly between levels.
            var index = count > 1 ? (int)Math.Round(stepIndex * (double)(n - 1) / (count - 1)) : n - 1;
            // The clamp keeps the index usable directly in _speeds.
            return Math.Max(0, Math.Min(n - 1, index));
        }

        // Chooses the offered speeds from the fan's step count and advertises the speed
        // property and action.
        private void establishSpeeds() {
            var count = speedCount();
            // Step counts above the ladder count use the five-speed ladder; speedCount is at least
            // 1, so the index is never negative.
            _speeds = new List<FanSpeed>(_speedLadders[Math.Min(count, _speedLadders.Length) - 1]);

            // The format string has three placeholders, so the last two arguments are not printed.
            onConsole?.Invoke(string.Format("{0} {1} establishSpeeds {2}", UI.LOGPREFIX, _device.Name, _device.speed, count, string.Join(", ", _speeds)));

            // Available values (Off + offered speeds) feed the entity's available-value map so queue
            // actions can take Speed directly.
            var l = new List<FanSpeed>() { FanSpeed.Off };
            l.AddRange(_speeds);
            // Off is offered along with the ladder so that the speed action can also power the fan
            // down.
            getOwner().Properties[UI.DEVICE_SPEEDS] = new SOLNOTECProperty<ICollection<FanSpeed>>(getOwner(), UI.DEVICE_SPEEDS) { Value = l };
            getOwner().Properties[UI.DEVICE_SPEED] = new SOLNOTECProperty<FanSpeed>(getOwner(), UI.DEVICE_SPEED);
            getOwner().Actions[UI.DEVICE_SPEED_ACTION] = new SOLNOTECAction(getOwner(), UI.DEVICE_SPEED_ACTION);
            getOwner().Actions[UI.DEVICE_SPEED_ACTION].AddParameter<FanSpeed>(UI.DEVICE_SPEED_ACTION_PARAM);
            getOwner().Actions[UI.DEVICE_SPEED_ACTION].Create();
            getOwner().Actions[UI.DEVICE_SPEED_ACTION].onExecuted += deviceSpeed;
        }

        // Queue speed action: reads the chosen FanSpeed and applies it.
        private void deviceSpeed(string i, IDictionary<string, DriverEntityValue> p) {
            try {
                var speed = SOLNOTECAction.getType<FanSpeed>(p, UI.DEVICE_SPEED_ACTION_PARAM);
                onConsole?.Invoke(string.Format("{0} {1} {2} {3} {4}", UI.LOGPREFIX, _device.Name, UI.DEVICE_SPEED_ACTION, speed, getOwner().isLicensed));

                deviceSpeed(speed);
            } catch (Exception e) {
                onException?.Invoke(UI.LOGPREFIX + _device.Name + " - deviceSpeed Exception", e);
            }
        }

        // Sends a FanSpeed to the device: Off powers the fan down, an offered speed sets that
        // speed's native value; without device control the state is mirrored locally.
        private void deviceSpeed(FanSpeed speed) {
            // Commands are ignored while unlicensed or offline.
            if (!poweredUp()) return;

            if (speed == FanSpeed.Off) {
                deviceOn(false);
                return;
            }

            var index = _speeds.IndexOf(speed);
            // A speed outside the offered ladder is ignored.
            if (index < 0) return;

            var native = toSpeed(index);

            if (getSettings().isDevice) _device.setFanSpeed(native);
            else {
                _device.speed.value = native;
                // Choosing a speed also switches a mirrored fan on, matching a real fan that
                // starts when given a speed.
                _device.isOn = true;
                Update();
            }
        }

        // Maps a level index (0..n-1) to its native device speed value.
        private long toSpeed(int index) => toDevice(_device, index, _speeds.Count);

        // Current FanSpeed from the device's native speed; Off while the fan is off.
        private FanSpeed currentSpeed() {
            // An empty ladder reads Off so that indexing into _speeds cannot fail.
            if (!_device.isOn || _speeds.Count == 0) return FanSpeed.Off;
            return _speeds[fromDevice(_device, _speeds.Count)];
        }

        //--------------------------------------------------

        // Advertises Direction readback/command for fans that expose it.
        private void establishDirection() {
            onConsole?.Invoke(UI.LOGPREFIX + _device.Name + " establishDirection");

            getOwner().Properties[UI.DEVICE_DIRECTION_REVERSE] = new SOLNOTECProperty<bool>(getOwner(), UI.DEVICE_DIRECTION_REVERSE);
            SOLNOTECAction.UI(getOwner(), UI.DEVICE_DIRECTION_FORWARD_ON).onExecuted += directionForward;
            SOLNOTECAction.UI(getOwner(), UI.DEVICE_DIRECTION_REVERSE_ON).onExecuted += directionReverse;
        }

        // Maps UI direction commands to the device's forward/reverse direction setter.
        private void directionReverse(string i, IDictionary<string, DriverEntityValue> p) => directionSet(true);
        private void directionForward(string i, IDictionary<string, DriverEntityValue> p) => directionSet(false);

        // Sends or locally mirrors fan direction; reverse=true selects reverse.
        private void directionSet(bool reverse) {
            onConsole?.Invoke(string.Format("{0} {1} directionSet {2} {3}", UI.LOGPREFIX, _device.Name, reverse, getOwner().isLicensed));

            if (!poweredUp()) return;

            if (getSettings().isDevice) _device.setFanDirection(reverse);
            else {
                _device.isReverse = reverse;
                Update();
            }
        }

        //--------------------------------------------------

        // Advertises Eco readback/command for fans that expose it.
        private void establishEco() {
            onConsole?.Invoke(UI.LOGPREFIX + _device.Name + " establishEco");

            getOwner().Properties[UI.DEVICE_ECO] = new SOLNOTECProperty<bool>(getOwner(), UI.DEVICE_ECO);
            SOLNOTECAction.UI(getOwner(), UI.DEVICE_ECO_ON).onExecuted += ecoOn;
            SOLNOTECAction.UI(getOwner(), UI.DEVICE_ECO_OFF).onExecuted += ecoOff;
        }

        // Maps Eco on/off commands to the device-level state setter.
        private void ecoOn(string i, IDictionary<string, DriverEntityValue> p) => ecoSet(true);
        private void ecoOff(string i, IDictionary<string, DriverEntityValue> p) => ecoSet(false);

        // Sends or locally mirrors eco; on=true turns eco on.
        private void ecoSet(bool on) {
            onConsole?.Invoke(string.Format("{0} {1} ecoSet {2} {3}", UI.LOGPREFIX, _device.Name, on, getOwner().isLicensed));
            if (!poweredUp()) return;

            if (getSettings().isDevice) _device.setFanEco(on);
            else {
                _device.eco = on;
                Update();
            }
        }

        //--------------------------------------------------

        // Advertises mode readback/command for fans with more than one mode.
        private void establishMode() {
            onConsole?.Invoke(UI.LOGPREFIX + _device.Name + " establishMode " + string.Join(", ", modes(_device)) + " logicOnly");

            var l = new List<DriverEntityAvailableValue>();
            foreach (var b in modes(_device)) l.Add(CPLLCIO.CreateAvailableValue(b, b));

            // DEVICE_MODE_LIST holds the available values; DEVICE_MODE is the select property its action applies to.
            getOwner().Properties[UI.DEVICE_MODE_LIST] = new SOLNOTECProperty<IEnumerable<DriverEntityAvailableValue>>(getOwner(), UI.DEVICE_MODE_LIST) { Value = l };
            getOwner().Properties[UI.DEVICE_MODE] = new SOLNOTECProperty<string>(getOwner(), UI.DEVICE_MODE, null, UI.DEVICE_MODE_LIST);

            // One indexed event per mode.
            for (var n = 0; n < modes(_device).Count; n++) {
                // An earlier event under the same name is removed first, so a repeated Link
                // rebuilds the events rather than adding to them.
                SOLNOTECEvent.Remove(getOwner(), modeEventName(n));
                getOwner().Events[modeEventName(n)] = new SOLNOTECEvent(getOwner(), modeEventName(n), UI.DEVICE_MODE + " " + modes(_device)[n], true);
            }

            // Queue action that applies a chosen mode
            getOwner().Actions[UI.DEVICE_MODE_ACTION] = new SOLNOTECAction(getOwner(), UI.DEVICE_MODE_ACTION);
            getOwner().Actions[UI.DEVICE_MODE_ACTION].AddParameter<string>(UI.DEVICE_MODE_ACTION_PARAM, null, null, UI.DEVICE_MODE_LIST);
            getOwner().Actions[UI.DEVICE_MODE_ACTION].Create();
            getOwner().Actions[UI.DEVICE_MODE_ACTION].onExecuted += deviceMode;
        }

        // Publishes the current mode and, when it changes, fires that mode's indexed event.
        private void modeChange() {
            var mode = currentMode(_device);
            ((SOLNOTECProperty<string>)getOwner().Properties[UI.DEVICE_MODE]).Value = mode;
            // The property is written every time, but the event fires only when the mode changes.
            if (mode == _lastMode) return;

            // The first observation seeds the event source without firing at program boot.
            var seed = _lastMode == string.Empty;
            _lastMode = mode;
            if (seed) return;

            var index = modes(_device).IndexOf(mode);
            // The event index comes from the current modes list, so it matches the events made in
            // establishMode as long as the device's capabilities stay the same.
            if (index >= 0 && getOwner().Events.ContainsKey(modeEventName(index))) getOwner().Events[modeEventName(index)].Trigger();
        }

        // Starts polling.
        public void handleInitialization() {
            try {
                onConsole?.Invoke(UI.LOGPREFIX + _device.Name + " handleInitialization");

                getOwner().startPolling();
            } catch (Exception e) {
                onException?.Invoke(UI.LOGPREFIX + _device.Name + " handleInitialization", e);
            }
        }

        //--------------------------------------------------

        // Accepts the assembled SOLNOTEC fan device.
        internal void setDevice(SOLNOTECFanDevice d) {
            _device = d;
        }
        // Accepts settings access passed in from the owning class.
        internal void setOwner(ICPLLCOwner o) {
            _owner = o;
        }
        internal void setSettings(CPLLCSDKDeviceSettings s) {
            _settings = s;
        }
        // Accessors
        internal SOLNOTECFanDevice getDevice() {
            return _device;
        }
        internal ICPLLCOwner getOwner() {
            return _owner;
        }
        internal CPLLCSDKDeviceSettings getSettings() {
            return _settings;
        }
        // Whether the fan device can set its speed.
        private bool hasSpeed() {
            return _device.hasSetSpeed;
        }

        // Shared for device control.
        private bool poweredUp() {
            // Reading DEVICE_ONLINE fails before Link has created it.
            return getOwner().isLicensed && ((SOLNOTECProperty<bool>)getOwner().Properties[UI.DEVICE_ONLINE]).Value;
        }

        // Advertises on/off readback and commands.
        private void establishUI() {
            onConsole?.Invoke(UI.LOGPREFIX + _device.Name + " establishUI");

            getOwner().Properties[UI.DEVICE_ON] = new SOLNOTECProperty<bool>(getOwner(), UI.DEVICE_ON);

            SOLNOTECAction.UI(getOwner(), UI.DEVICE_ON_ACTION).onExecuted += deviceOn;
            SOLNOTECAction.UI(getOwner(), UI.DEVICE_OFF_ACTION).onExecuted += deviceOff;
        }

        // Control from queue
        private void deviceOn(string i, IDictionary<string, DriverEntityValue> p) {
            deviceOn(true);
        }
        private void deviceOff(string i, IDictionary<string, DriverEntityValue> p) {
            deviceOn(false);
        }

        // Powers a fan device on or off, or mirrors the state locally.
        private void deviceOn(bool on) {
            onConsole?.Invoke(string.Format("{0} {1} deviceOn {2} {3} {4}", UI.LOGPREFIX, _device.Name, on, _device.isOn, getOwner().isLicensed));

            if (!poweredUp()) return;

            try {
                if (getSettings().isDevice) {
                    if (on) _device.setOn();
                    else _device.setOff();
                }
                else {
                    _device.isOn = on;
                }
                // The change is reported right after the command is sent, before the device
                // confirms it.
                onStateChanged?.Invoke(on);
                // For a real device the readback comes through polling, so Update runs only when
                // the state is mirrored.
                if (!getSettings().isDevice) Update();
            }
            catch (Exception ex) {
                onException?.Invoke(UI.LOGPREFIX + _device.Name + " - deviceOn Exception", ex);
            }
        }

        //--------------------------------------------------

        // Links only options the device reports so UI surfaces unsupported features cleanly.
        public void Link() {
            onConsole?.Invoke(string.Format("{0} {1} Link {2} {3} {4} {5}", UI.LOGPREFIX, _device.Name, hasSpeed(), _device.hasDirection, modes(_device).Count > 1, getSettings().isDevice));

            try {
                // ONLINE must exist before the establish steps and Update, which read it through
                // poweredUp and write it.
                getOwner().Properties[UI.DEVICE_ONLINE] = new SOLNOTECProperty<bool>(getOwner(), UI.DEVICE_ONLINE);
                getOwner().Properties[UI.DEVICE_ENABLED] = new SOLNOTECProperty<bool>(getOwner(), UI.DEVICE_ENABLED) { Value = true };

                establishUI();
                if (hasSpeed()) establishSpeeds();
                if (_device.hasDirection) establishDirection();
                if (_device.hasEco) establishEco();
                // A mode select is offered only when more than the single None mode exists.
                if (modes(_device).Count > 1) establishMode();

                // The definition change is raised after all properties and actions are added, so
                // the host sees the full set at once.
                getOwner().Entity.RaiseDefinitionChangedEvent();

                Update();
                getOwner().startPolling();
            }
            catch (Exception e) {
                onException?.Invoke(UI.LOGPREFIX + _device.Name + " - Linking Exception", e);
            }
        }

        // Mirrors the license state into the online property.
        public void licenseStateChanged(bool state) { ((SOLNOTECProperty<bool>)getOwner().Properties[UI.DEVICE_ONLINE]).Value = state; }

        // Attribute readback hook; only logs.
        public void RetrieveAttributes() {
            onConsole?.Invoke(UI.LOGPREFIX + _device.Name + " - RetrieveAttributes");
        }

        // Stops polling.
        public void Dispose() {
            getOwner().stopPolling();
        }

        //--------------------------------------------------

        // Registers the device's polling in a configuration extension.
        public void establishAttributes(Crestron.DeviceDrivers.SDK.EntityModel.DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func) {
            try {
				if (!_device.hasPolling) return;

				onConsole?.Invoke(string.Format("{0} {1} establishAttributes {5} {2} {3} {4}", UI.LOGPREFIX, _device.Name, getOwner().isTesting, _device.Model, _device.ID, getOwner()));

                getOwner().beginExtension();

                getOwner().ConfigurationFields.addStep("Get Attributes / establish Properties");
                getOwner().ConfigurationFields.addPolling(_device);

                getOwner().endExtension(func);
            }
            catch (Exception e) {
                onException?.Invoke(UI.LOGPREFIX + _device.Name + " - establishAttributes Exception", e);
            }
        }

        // Queue UI actions are established during device Link; this hook has no separate work.
        public void establishActions() {
            onConsole?.Invoke(UI.LOGPREFIX + _device.Name + " establishActions");
        }

        // This model has no extra event wiring.
        public void establishEvents() {
            onConsole?.Invoke(UI.LOGPREFIX + _device.Name + " establishEvents");

        }

        //--------------------------------------------------

        // Synchronizes every device attribute into its SOLNOTEC property as one batched burst.
        public void Update() {
            onConsole?.Invoke(string.Format("{0} {1} Update {2} {3} {4} {5} {6} {7}", UI.LOGPREFIX, _device.Name, getOwner().isLicensed, _device.isOn, _device.speed.value, _device.isReverse, _device.preset, _device.isAvailable));

            if (!getOwner().isLicensed) return;

            try {
                // The batch publishes every property change together, and disposing it closes the
                // batch even on the early return below.
                using (getOwner().Entity.PropertyChangeTracker.StartBatchedUpdate()) {
                    ((SOLNOTECProperty<bool>)getOwner().Properties[UI.DEVICE_ONLINE]).Value = _device.isAvailable;
                    // When the device is unavailable only ONLINE is updated, so the other
                    // properties keep their last values.
                    if (!_device.isAvailable) return;

                    ((SOLNOTECProperty<bool>)getOwner().Properties[UI.DEVICE_ON]).Value = _device.isOn;
                    if (hasSpeed()) ((SOLNOTECProperty<FanSpeed>)getOwner().Properties[UI.DEVICE_SPEED]).Value = currentSpeed();
                    if (_device.hasDirection) ((SOLNOTECProperty<bool>)getOwner().Properties[UI.DEVICE_DIRECTION_REVERSE]).Value = _device.isReverse;
                    if (_device.hasEco) ((SOLNOTECProperty<bool>)getOwner().Properties[UI.DEVICE_ECO]).Value = _device.eco;
                    if (modes(_device).Count > 1) modeChange();
                }
            } catch (Exception e) {
                onException?.Invoke(UI.LOGPREFIX + _device.Name + " - Update Exception", e);
            }
        }

        //--------------------------------------------------

        // Queue mode action: applies the chosen mode, sending it when the driver controls a device.
        private void deviceMode(string i, IDictionary<string, DriverEntityValue> p) {
            try {
                var mode = SOLNOTECAction.getString(p, UI.DEVICE_MODE_ACTION_PARAM);
                onConsole?.Invoke(string.Format("{0} {1} {2} {3} {4}", UI.LOGPREFIX, _device.Name, UI.DEVICE_MODE_ACTION, mode, getOwner().isLicensed));

                if (!poweredUp()) return;
                // Update runs only for a mirrored state; a real device reports changes through
                // polling.
                if (applyMode(_device, mode, getSettings().isDevice) && !getSettings().isDevice) Update();
            } catch (Exception e) {
                onException?.Invoke(UI.LOGPREFIX + _device.Name + " - deviceMode Exception", e);
            }
        }
    }
}
