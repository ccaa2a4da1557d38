/*
 * Holds the latest readings of one weather station on top of the sensor base, with a has-flag
 * beside each group of values that says whether the station supplies it. The forecast, alert and
 * sensor lists start empty rather than null, and the date fields start at DateTime.MinValue, so
 * readers can use them before any update without null checks.
 */
using SOLNOTEC.Devices;
using System;
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECWeatherDevice : SOLNOTECSensorDevice
    {
        public SOLNOTECWeatherDevice()
        {
        }
        /// <summary>
        /// Each has-flag gates its group: ToString prints n/a for a group whose flag is false,
        /// whatever values that group holds.
        /// </summary>
        public bool hasWind { get; set; }
        public double windSpeed { get; set; }
        public double windGust { get; set; }
        public double windLull { get; set; }
        public long windDirection { get; set; }
        public bool hasRain { get; set; }
        public bool isRaining { get; set; }
        public double rainRate { get; set; }
        public double rainToday { get; set; }
        public bool hasUV { get; set; }
        public double uv { get; set; }
        public bool hasSolarRadiation { get; set; }
        public long solarRadiation { get; set; }
        public bool hasLightning { get; set; }
        public long lightningDistance { get; set; }
        public long lightningCount { get; set; }
        public DateTime lightningTime { get; set; } = DateTime.MinValue;
        public bool hasBattery { get; set; }
        public double batteryVolts { get; set; }
        public bool hasForecast { get; set; }
        public string conditions { get; set; } = string.Empty;
        public List<SOLNOTECWeatherForecast> forecast { get; set; } = new List<SOLNOTECWeatherForecast>();
        public DateTime updated { get; set; } = DateTime.MinValue;
        public bool hasAlerts { get; set; }
        public List<SOLNOTECWeatherAlert> alerts { get; set; } = new List<SOLNOTECWeatherAlert>();
        public bool hasSensors { get; set; }
        public List<SOLNOTECWeatherSensor> sensors { get; set; } = new List<SOLNOTECWeatherSensor>();
        public bool isStationPressure { get; set; }
        public bool hasElevation { get; set; }
        public double elevation { get; set; }
        /// <summary>
        /// Builds a one-line summary of ID, quoted Name, temperature, humidity, wind, rain and
        /// lightning, each shown as n/a when its flag is off. It ends with the forecast day count
        /// even when hasForecast is false. For example, speed 5, gust 12 and direction 270 give
        /// 5/12mph 270', and 3 strikes at 8 with 5 forecast days give 3Lx 8mi 5-day.
        /// </summary>
        public override string ToString()
        {
            return ""
                + ID
                + " '"
                + Name
                + "':"
                + (hasTemperature ? string.Format(" {0}", temperature) : " n/a")
                + ", "
                + (hasHumidity ? string.Format(" {0}", humidity) : " n/a")
                + ", "
                + (hasWind ? string.Format("{0}/{1}mph {2}'", windSpeed, windGust, windDirection) : " n/a")
                + ", "
                + (hasRain ? string.Format("{0} {1}in", isRaining, rainToday) : " n/a")
                + ", "
                + string.Format("{0} {1}-day", (hasLightning ? string.Format("{0}Lx {1}mi", lightningCount, lightningDistance) : " n/a"), forecast.Count);
        }
    }
}
