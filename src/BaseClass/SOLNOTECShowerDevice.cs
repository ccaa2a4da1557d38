/*
 * Describes a shower controller: mode, temperature units, current and target temperature, a list
 * of preset names with the selected one, and an optional countdown. The command methods are empty
 * virtual hooks, and none of them update the state fields here. A subclass must therefore write
 * back mode, activePreset and the rest itself.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECShowerDevice : SOLNOTECBaseDevice
    {
        private SOLNOTECShowerMode _Mode;
        private bool _UseFahrenheit = true;
        private double _CurrentTemp;
        /// <summary>
        /// The default target span is 60..120 with 100 selected, matching useFahrenheit starting
        /// true; switching units does not rescale this range.
        /// </summary>
        private SOLNOTECRange _TargetTemp = new SOLNOTECRange { min = 60, max = 120, step = 1, value = 100 };
        private List<string> _Presets = new List<string>();
        /// <summary>
        /// -1 marks that no preset is selected; nothing checks that an assigned index falls inside
        /// presets.
        /// </summary>
        private int _ActivePreset = -1;
        private string _ActiveName = string.Empty;
        private bool _HasTimer;
        private int _TimeRemaining;

        public SOLNOTECShowerMode mode
        {
            get { return _Mode; }
            set { _Mode = value; }
        }

        public bool isRunning
        {
            // Both off and unknown count as not running, so any other mode value reads as running.
            get { return mode != SOLNOTECShowerMode.off && mode != SOLNOTECShowerMode.unknown; }
        }

        public bool useFahrenheit
        {
            get { return _UseFahrenheit; }
            set { _UseFahrenheit = value; }
        }

        public double currentTemp
        {
            get { return _CurrentTemp; }
            set { _CurrentTemp = value; }
        }

        public SOLNOTECRange targetTemp
        {
            get { return _TargetTemp; }
            set { _TargetTemp = value; }
        }

        public List<string> presets
        {
            get { return _Presets; }
            set { _Presets = value; }
        }

        public int activePreset
        {
            get { return _ActivePreset; }
            set { _ActivePreset = value; }
        }

        public string activeName
        {
            get { return _ActiveName; }
            set { _ActiveName = value; }
        }

        public bool hasTimer
        {
            get { return _HasTimer; }
            set { _HasTimer = value; }
        }

        public int timeRemaining
        {
            get { return _TimeRemaining; }
            set { _TimeRemaining = value; }
        }
        public virtual void setOn(int preset) { }
        public virtual void setOff() { }

        public virtual void setTargetTemp(double temp) { }
    }
}
