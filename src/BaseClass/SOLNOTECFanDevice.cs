using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// A fan with up to three lights. The has-flags tell callers which controls the fan supports,
    /// the show-flags whether a supported control is drawn on the panel.
    /// </summary>
    public class SOLNOTECFanDevice : SOLNOTECRelayLightsDevice
    {
        private bool _HasSetSpeed;
        private bool _HasDirection;
        private bool _HasBreezeSpeed;
        private bool _HasEco;
        private bool _HasSleepTimer;
        private bool _HasPresets;
        private bool _HasBreeze;
        private bool _HasOscillate;
        private bool _ShowSpeed = true;
        private bool _ShowDirection = true;
        private bool _ShowBreezeSpeed = true;
        private bool _ShowPresets = true;
        private bool _ShowSleepTimer = true;
        private bool _IsReverse;
        private bool _Eco;
        private bool _Breeze;
        private bool _Oscillate;
        private string _Preset = string.Empty;
        private List<string> _Presets = new List<string>();
        private long _SleepTimer;
        /// <summary>
        /// Native speed and breeze speed, each on the device's own min..max grid.
        /// </summary>
        private SOLNOTECRange _Speed = new SOLNOTECRange();
        private SOLNOTECRange _BreezeSpeed = new SOLNOTECRange();

        public bool hasSetSpeed
        {
            get { return _HasSetSpeed; }
            set { _HasSetSpeed = value; }
        }

        public bool hasDirection
        {
            get { return _HasDirection; }
            set { _HasDirection = value; }
        }

        public bool hasBreezeSpeed
        {
            get { return _HasBreezeSpeed; }
            set { _HasBreezeSpeed = value; }
        }

        public bool hasEco
        {
            get { return _HasEco; }
            set { _HasEco = value; }
        }

        public bool hasSleepTimer
        {
            get { return _HasSleepTimer; }
            set { _HasSleepTimer = value; }
        }

        public bool hasPresets
        {
            get { return _HasPresets; }
            set { _HasPresets = value; }
        }

        public bool hasBreeze
        {
            get { return _HasBreeze; }
            set { _HasBreeze = value; }
        }

        public bool hasOscillate
        {
            get { return _HasOscillate; }
            set { _HasOscillate = value; }
        }

        public bool showSpeed
        {
            get { return _ShowSpeed; }
            set { _ShowSpeed = value; }
        }

        public bool showDirection
        {
            get { return _ShowDirection; }
            set { _ShowDirection = value; }
        }

        public bool showBreezeSpeed
        {
            get { return _ShowBreezeSpeed; }
            set { _ShowBreezeSpeed = value; }
        }

        public bool showPresets
        {
            get { return _ShowPresets; }
            set { _ShowPresets = value; }
        }

        public bool showSleepTimer
        {
            get { return _ShowSleepTimer; }
            set { _ShowSleepTimer = value; }
        }

        public bool isReverse
        {
            get { return _IsReverse; }
            set { _IsReverse = value; }
        }

        public bool eco
        {
            get { return _Eco; }
            set { _Eco = value; }
        }

        public bool breeze
        {
            get { return _Breeze; }
            set { _Breeze = value; }
        }

        public bool oscillate
        {
            get { return _Oscillate; }
            set { _Oscillate = value; }
        }

        /// <summary>
        /// The active preset, empty when none is active.
        /// </summary>
        public string preset
        {
            get { return _Preset; }
            set { _Preset = value; }
        }

        public List<string> presets
        {
            get { return _Presets; }
            set { _Presets = value; }
        }

        /// <summary>
        /// Remaining sleep timer in seconds; 0 when no timer runs.
        /// </summary>
        public long sleepTimer
        {
            get { return _SleepTimer; }
            set { _SleepTimer = value; }
        }

        public SOLNOTECRange speed
        {
            get { return _Speed; }
            set { _Speed = value; }
        }

        public SOLNOTECRange breezeSpeed
        {
            get { return _BreezeSpeed; }
            set { _BreezeSpeed = value; }
        }

        /// <summary>Set the native speed.</summary>
        public virtual void setFanSpeed(long speed) { }

        /// <summary>Set the direction; reverse=true selects reverse.</summary>
        public virtual void setFanDirection(bool reverse) { }

        /// <summary>Turn eco mode on or off.</summary>
        public virtual void setFanEco(bool on) { }

        /// <summary>Set the native breeze speed.</summary>
        public virtual void setFanBreezeSpeed(long speed) { }

        /// <summary>Start a sleep timer of this many seconds; 0 stops it.</summary>
        public virtual void setFanSleepTimer(long seconds) { }

        /// <summary>Activate a preset by name.</summary>
        public virtual void setFanPreset(string preset) { }

        /// <summary>Turn breeze on or off.</summary>
        public virtual void setFanBreeze(bool on) { }

        /// <summary>Turn oscillation on or off.</summary>
        public virtual void setFanOscillate(bool on) { }
    }
}
