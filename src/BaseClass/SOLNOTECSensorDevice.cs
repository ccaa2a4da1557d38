/*
 * Extends the relay device with optional environmental readings, following the power-meter pattern
 * of a has-flag plus a value that is meaningful only when its flag is set. Light level and colour
 * temperature carry ranges (0..100000 and 1000..10000, step 1) describing the span a reading may
 * take, but nothing here clamps readings into them. The nested airQuality and powerMeter objects
 * are created with the device, so readers can dereference them without null checks unless a caller
 * replaces them with null. setResetEnergy is an empty hook for subclasses.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECSensorDevice : SOLNOTECRelayDevice
    {
        private bool _HasTemperature;
        private double _Temperature;
        /// <summary>
        /// Only a flag: temperature is stored as received, and this class never converts between
        /// units.
        /// </summary>
        private bool _IsCelsius;
        private bool _HasHumidity;
        /// <summary>
        /// Relative humidity is held as a whole number, while absoluteHumidity keeps fractions.
        /// </summary>
        private long _Humidity;
        private bool _HasAbsoluteHumidity;
        private double _AbsoluteHumidity;
        private bool _HasLightLevel;
        /// <summary>
        /// lightLevel is whole-valued, while relativeLight is a double.
        /// </summary>
        private long _LightLevel;
        /// <summary>
        /// Each instance builds its own range, so changing one device's range leaves others
        /// untouched unless a caller shares one object through the setter.
        /// </summary>
        private SOLNOTECRange _LightLevelRange = new SOLNOTECRange { min = 0, max = 100000, step = 1 };
        private bool _HasRelativeLight;
        private double _RelativeLight;
        private bool _HasLightColorTemperature;
        private long _LightColorTemperature;
        private SOLNOTECRange _ColorTemperatureRange = new SOLNOTECRange { min = 1000, max = 10000, step = 1 };
        private bool _HasPressure;
        private double _Pressure;
        /// <summary>
        /// Starts empty rather than null, so it can be formatted or compared without a null check
        /// until a caller assigns null.
        /// </summary>
        private string _PressureUnits = string.Empty;
        private bool _HasInternalPhotosensor;
        private long _InternalPhotosensor;
        private bool _HasExternalPhotosensor;
        private long _ExternalPhotosensor;
        private bool _HasActiveTimeout;
        private long _ActiveTimeout;
        private SOLNOTECAirQuality _AirQuality = new SOLNOTECAirQuality();
        private SOLNOTECPowerMeter _PowerMeter = new SOLNOTECPowerMeter();

        public bool hasTemperature
        {
            get { return _HasTemperature; }
            set { _HasTemperature = value; }
        }

        public double temperature
        {
            get { return _Temperature; }
            set { _Temperature = value; }
        }

        /// <summary>True = device returned Celsius.</summary>
        public bool isCelsius
        {
            get { return _IsCelsius; }
            set { _IsCelsius = value; }
        }

        public bool hasHumidity
        {
            get { return _HasHumidity; }
            set { _HasHumidity = value; }
        }

        public long humidity
        {
            get { return _Humidity; }
            set { _Humidity = value; }
        }

        public bool hasAbsoluteHumidity
        {
            get { return _HasAbsoluteHumidity; }
            set { _HasAbsoluteHumidity = value; }
        }

        public double absoluteHumidity
        {
            get { return _AbsoluteHumidity; }
            set { _AbsoluteHumidity = value; }
        }

        public bool hasLightLevel
        {
            get { return _HasLightLevel; }
            set { _HasLightLevel = value; }
        }

        public long lightLevel
        {
            get { return _LightLevel; }
            set { _LightLevel = value; }
        }

        public SOLNOTECRange lightLevelRange
        {
            get { return _LightLevelRange; }
            set { _LightLevelRange = value; }
        }

        public bool hasRelativeLight
        {
            get { return _HasRelativeLight; }
            set { _HasRelativeLight = value; }
        }

        public double relativeLight
        {
            get { return _RelativeLight; }
            set { _RelativeLight = value; }
        }

        public bool hasLightColorTemperature
        {
            get { return _HasLightColorTemperature; }
            set { _HasLightColorTemperature = value; }
        }

        public long lightColorTemperature
        {
            get { return _LightColorTemperature; }
            set { _LightColorTemperature = value; }
        }

        public SOLNOTECRange colorTemperatureRange
        {
            get { return _ColorTemperatureRange; }
            set { _ColorTemperatureRange = value; }
        }

        public bool hasPressure
        {
            get { return _HasPressure; }
            set { _HasPressure = value; }
        }

        public double pressure
        {
            get { return _Pressure; }
            set { _Pressure = value; }
        }

        public string pressureUnits
        {
            get { return _PressureUnits; }
            set { _PressureUnits = value; }
        }

        public bool hasInternalPhotosensor
        {
            get { return _HasInternalPhotosensor; }
            set { _HasInternalPhotosensor = value; }
        }

        public long internalPhotosensor
        {
            get { return _InternalPhotosensor; }
            set { _InternalPhotosensor = value; }
        }

        public bool hasExternalPhotosensor
        {
            get { return _HasExternalPhotosensor; }
            set { _HasExternalPhotosensor = value; }
        }

        public long externalPhotosensor
        {
            get { return _ExternalPhotosensor; }
            set { _ExternalPhotosensor = value; }
        }

        public bool hasActiveTimeout
        {
            get { return _HasActiveTimeout; }
            set { _HasActiveTimeout = value; }
        }

        public long activeTimeout
        {
            get { return _ActiveTimeout; }
            set { _ActiveTimeout = value; }
        }

        public SOLNOTECAirQuality airQuality
        {
            get { return _AirQuality; }
            set { _AirQuality = value; }
        }

        public SOLNOTECPowerMeter powerMeter
        {
            get { return _PowerMeter; }
            set { _PowerMeter = value; }
        }

        /// <summary>
        /// Empty here, so a subclass that supports energy reset must override it. The powerMeter's
        /// canResetEnergy flag and onResetEnergy delegate are separate, and nothing in this class
        /// connects them to this method.
        /// </summary>
        public virtual void setResetEnergy() { }
    }
}
