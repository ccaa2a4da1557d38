/*
 * Describes one extra sensor reported by a weather station, with its kind, usage, presence and
 * readings.
 */
namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECWeatherSensor
    {
        public SOLNOTECWeatherSensor()
        {
        }
        public string id { get; set; } = string.Empty;
        public string name { get; set; } = string.Empty;
        public SOLNOTECWeatherSensorKind kind { get; set; }
        public SOLNOTECDeviceUsage usage { get; set; }
        public bool isPresent { get; set; }
        public double temperature { get; set; }
        /// <summary>
        /// Starts at -1 rather than 0, so a humidity that was never set reads -1.
        /// </summary>
        public long humidity { get; set; } = -1;
        public double value { get; set; }
        public bool isWet { get; set; }
        /// <summary>
        /// The presence slot is empty when isPresent is true, which leaves two spaces between the
        /// kind and t=; otherwise it shows (not present).
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} '{1}' {2} {3} t={4} h={5} v={6} wet={7}", id, name, kind, (isPresent ? string.Empty : "(not present)"), temperature, humidity, value, isWet);
        }
    }
}
