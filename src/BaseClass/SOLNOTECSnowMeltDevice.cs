/*
 * Describes a snow-melt controller: its mode, optional slab and outdoor temperatures each guarded
 * by a has-flag, and an optional melt-group selector held as a range. isMelting and isEnabled are
 * derived only from mode. ToString prints a temperature only when its flag is set. The start, stop
 * and melt-group methods are empty virtual hooks that a subclass fills in.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECSnowMeltDevice : SOLNOTECBaseDevice
    {
        private SOLNOTECSnowMeltMode _Mode;
        /// <summary>
        /// Unlike the other has-flags, this one starts true, so start/stop is treated as available
        /// unless a caller clears it.
        /// </summary>
        private bool _HasStartStop = true;
        private bool _UseFahrenheit = true;
        private bool _HasSlabTemp;
        private double _SlabTemp;
        private bool _HasOutdoorTemp;
        private double _OutdoorTemp;
        private bool _HasMeltGroup;
        /// <summary>
        /// Covers groups 1..12 with group 1 selected. setMeltGroup takes an int while this range
        /// stores a double, so a subclass converts between them.
        /// </summary>
        private SOLNOTECRange _MeltGroup = new SOLNOTECRange { min = 1, max = 12, step = 1, value = 1 };

        public SOLNOTECSnowMeltMode mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        /// <summary>True if the device reports that snow melting is occurring.</summary>
        public bool isMelting
        {
            get { return mode == SOLNOTECSnowMeltMode.melting; }
        }

        /// <summary>True if the device is either idle or melting.</summary>
        public bool isEnabled
        {
            // Every other mode value reads as disabled.
            get { return mode == SOLNOTECSnowMeltMode.idle || mode == SOLNOTECSnowMeltMode.melting; }
        }

        /// <summary>True if the device has Start and Stop commands.</summary>
        public bool hasStartStop
        {
            get { return _HasStartStop; }
            set { _HasStartStop = value; }
        }
        public bool useFahrenheit
        {
            get { return _UseFahrenheit; }
            set { _UseFahrenheit = value; }
        }
        public bool hasSlabTemp
        {
            get { return _HasSlabTemp; }
            set { _HasSlabTemp = value; }
        }

        /// <summary>Current surface temperature.</summary>
        public double slabTemp
        {
            get { return _SlabTemp; }
            set { _SlabTemp = value; }
        }
        public bool hasOutdoorTemp
        {
            get { return _HasOutdoorTemp; }
            set { _HasOutdoorTemp = value; }
        }

        /// <summary>Current outdoor temperature.</summary>
        public double outdoorTemp
        {
            get { return _OutdoorTemp; }
            set { _OutdoorTemp = value; }
        }
        public bool hasMeltGroup
        {
            get { return _HasMeltGroup; }
            set { _HasMeltGroup = value; }
        }

        /// <summary>Melt group of an on-site device.</summary>
        public SOLNOTECRange meltGroup
        {
            get { return _MeltGroup; }
            set { _MeltGroup = value; }
        }

        public override string ToString()
        {
            // Each present temperature is formatted with one decimal, so 33.46 prints as 33.5 (N1
            // also adds group separators). An absent temperature prints as -- whatever value is
            // stored.
            return string.Format("ID: {0}, Name: {1}, Mode: {2}, SlabTemp: {3}, OutdoorTemp: {4}",
                ID, Name, mode,
                hasSlabTemp ? string.Format("{0:N1}", slabTemp) : "--",
                hasOutdoorTemp ? string.Format("{0:N1}", outdoorTemp) : "--");
        }

        public virtual void setStart() { }
        public virtual void setStop() { }

        /// <summary>Select which on-site melt group to control.</summary>
        public virtual void setMeltGroup(int group) { }
    }
}
