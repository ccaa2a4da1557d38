/*
 * Converts between a device's raw range and a normalised 0..1 value, clamping in both directions;
 * the default raw range is 0..100.
 */
using Crestron.SimplSharp;
using System;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECScale
    {
        private double _DeviceMin;
        private double _DeviceMax = 100;

        public double deviceMin
        {
            get { return _DeviceMin; }
            set { _DeviceMin = value; }
        }

        public double deviceMax
        {
            get { return _DeviceMax; }
            set { _DeviceMax = value; }
        }

        /// <summary>Map a raw device value to the normalised 0..1 UI value.</summary>
        public double fromDevice(double raw)
        {
            // Equal bounds would divide by zero, so a degenerate scale maps every raw value to 0.
            if (deviceMax == deviceMin)
                return 0;
            // For example, with deviceMin 0 and deviceMax 255, raw 128 gives about 0.502, and raw
            // 300 is clamped to 1.
            double n = (raw - deviceMin) / (deviceMax - deviceMin);
            if (n < 0)
                return 0;
            if (n > 1)
                return 1;
            return n;
        }

        /// <summary>Map a normalised 0..1 UI value back to the raw device scale.</summary>
        public long toDevice(double value)
        {
            if (value < 0)
                value = 0;
            if (value > 1)
                value = 1;
            // Rounds half away from zero, so on 0..255 an input of 0.5 gives 127.5, which becomes
            // 128. An inverted scale (max below min) also round-trips: on 100..0, raw 25 maps to
            // 0.75 and back to 25.
            return (long)Math.Round(deviceMin + (value * (deviceMax - deviceMin)), MidpointRounding.AwayFromZero);
        }
    }
}
