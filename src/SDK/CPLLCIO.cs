/*
 * Collects the configuration items for one screen and stores the values applied to them, under a
 * single lock. Each add call stamps the item with the step last set by addStep, so a step must be
 * set before its items. Items and publish work on a copy of the list. apply records values and
 * reports which keys changed. The typed getters fall back from an applied value to the item's
 * default, and then to 0 or false.
 */
namespace SOLNOTEC.SDK
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Crestron.DeviceDrivers.EntityModel.Data;
    using Crestron.DeviceDrivers.SDK.EntityModel;
    using SOLNOTEC.BaseClass;

    /// <summary>
    /// The fields of a configuration screen: the steps and items a driver adds between
    /// beginExtension and endExtension, and the values the installer applied to them.
    /// </summary>
    public class CPLLCIO
    {
        public static readonly string cTempScale = af.ge(-111098042);

        private readonly object sync = new object();
        private readonly List<ConfigurationItem> items = new List<ConfigurationItem>();
        private readonly Dictionary<string, DriverEntityValue?> values = new Dictionary<string, DriverEntityValue?>();
        /// <summary>
        /// The current step name, read by add; it stays empty until addStep runs, and a null name
        /// becomes empty.
        /// </summary>
        private string step = string.Empty;

        public static DriverEntityAvailableValue CreateAvailableValue(string value, string name)
        {
            return new DriverEntityAvailableValue(value, name);
        }

        public IList<ConfigurationItem> Items
        {
            // Returns a copy taken under the lock, so callers can enumerate it while items are
            // being added.
            get { lock (sync) return items.ToList(); }
        }

        public void addStep(string name)
        {
            step = name ?? string.Empty;
        }

        public void addString(string key, string name, string description, string defaultValue, bool required, bool advanced)
        {
            add(key, name, description, DriverEntityValueType.String, new DriverEntityValue(defaultValue ?? string.Empty), required);
        }

        public void addBool(string key, string name, string description, bool defaultValue)
        {
            add(key, name, description, DriverEntityValueType.Boolean, new DriverEntityValue(defaultValue), false);
        }

        public void addNumber(string key, string name, string description, long defaultValue, long minimum, long maximum, bool required, bool advanced)
        {
            add(key, name, description, DriverEntityValueType.Integer, new DriverEntityValue(defaultValue), required).Range = new DriverEntityValueRange(minimum, maximum, 1);
        }

        public void addList(string key, string name, string description, string defaultValue, string[] values, bool required)
        {
            add(key, name, description, DriverEntityValueType.String, new DriverEntityValue(defaultValue ?? string.Empty), required).AvailableValues = values.ToList();
        }

        public void addPolling(SOLNOTECBaseDevice device)
        {
            // A polling interval item with default 60 and range 1..3600, using the device's name
            // as its description, or no description when device is null.
            addNumber(SOLNOTECCons.cUiPolling, SOLNOTECCons.cUiPolling, device?.Name, 60, 1, 3600, false, false);
        }

        public void addTransition(int openSeconds, int closeSeconds)
        {
            // Both travel times share the range 0..600, each with its own default.
            addNumber(SOLNOTECCons.cUiOpeningTime, SOLNOTECCons.cUiOpeningTime, null, openSeconds, 0, 600, false, false);
            addNumber(SOLNOTECCons.cUiClosingTime, SOLNOTECCons.cUiClosingTime, null, closeSeconds, 0, 600, false, false);
        }

        public void addTempScale(bool required, string description)
        {
            // Offers reported, Fahrenheit and Celsius, with reported as the default.
            addList(cTempScale, cTempScale, description, SOLNOTECCons.cScaleReported, new[] { SOLNOTECCons.cScaleReported, SOLNOTECCons.cScaleFahrenheit, SOLNOTECCons.cScaleCelsius }, required);
        }

        private ConfigurationItem add(string key, string name, string description, DriverEntityValueType type, DriverEntityValue defaultValue, bool required)
        {
            var item = new ConfigurationItem { Step = step, Id = key, Label = name, Description = description, ValueType = type, DefaultValue = defaultValue, Required = required };
            lock (sync)
            {
                // A key added twice keeps only the newest item, which moves to the end of the list
                // and so changes the order of Items.
                items.RemoveAll(i => i.Id == key);
                items.Add(item);
            }
            return item;
        }

        /// <summary>Hands the steps and items to the host's configuration controller.</summary>
        public void publish(DataDrivenConfigurationController controller)
        {
            foreach (var item in Items)
                controller.AddItem(item);
        }

        /// <summary>Stores the applied values and returns the keys whose value changed.</summary>
        public List<string> apply(IDictionary<string, DriverEntityValue?> applied)
        {
            var changed = new List<string>();
            if (applied == null)
                return changed;
            lock (sync)
            {
                foreach (var v in applied)
                {
                    values.TryGetValue(v.Key, out DriverEntityValue? old);
                    // Values are compared as text. A first apply of 60 to a new key compares null
                    // with 60 and counts as a change, while reapplying 60 does not. A null value
                    // for an absent key counts as unchanged.
                    if (old?.ToString() != v.Value?.ToString())
                        changed.Add(v.Key);
                    values[v.Key] = v.Value;
                }
            }
            return changed;
        }

        private DriverEntityValue? get(string key)
        {
            lock (sync)
            {
                // An applied value without content falls back to the item's default, and an
                // unknown key with nothing applied yields null.
                if (values.TryGetValue(key, out DriverEntityValue? v) && v.HasValue)
                    return v;
                return items.FirstOrDefault(i => i.Id == key)?.DefaultValue;
            }
        }

        public string getString(string key)
        {
            return get(key)?.ToString();
        }

        public long getLong(string key)
        {
            var v = get(key);
            long l = 0;
            if (v.HasValue && v.Value.TryGetValue(ref l))
                return l;
            // When the typed read fails the text is parsed, so a string value 42 gives 42;
            // unparseable or missing values give 0.
            return long.TryParse(v?.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l) ? l : 0;
        }

        public bool getBool(string key)
        {
            var v = get(key);
            bool b = false;
            if (v.HasValue && v.Value.TryGetValue(ref b))
                return b;
            // Text parsing accepts true in any letter case; anything else, null included, gives
            // false.
            return bool.TryParse(v?.ToString(), out b) && b;
        }
    }
}
