/*
 * Describes one forecast day: its date, condition text, icon name, high and low temperatures, and
 * chance of precipitation.
 */
using System;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECWeatherForecast
    {
        public SOLNOTECWeatherForecast()
        {
        }
        public DateTime date { get; set; } = DateTime.MinValue;
        public string conditions { get; set; } = string.Empty;
        public string icon { get; set; } = string.Empty;
        public double high { get; set; }
        public double low { get; set; }
        /// <summary>
        /// -1 marks a chance that was not reported, so a real 0% stays distinguishable.
        /// </summary>
        public long precipChance { get; set; } = -1;
        /// <summary>
        /// Prints the date as year-month-day, and prints pop=-1 when no chance was reported; for
        /// example, high 71 and low 54 give H=71F L=54.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:yyyy-MM-dd} '{1}' H={2}F L={3} pop={4}", date, conditions, high, low, precipChance);
        }
    }
}
