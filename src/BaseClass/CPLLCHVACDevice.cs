/*
 * Holds the state and capabilities of a climate-control device as plain properties, with string
 * constants for mode names. Subclasses override the empty virtual command methods
 * (sendModeCommand, setHeatTemp, setFanSpeed, sync and the rest) to reach real hardware. Setting a
 * property sends nothing and calling a command method updates no property in this class, so the
 * two are kept in step only by the caller or an override. The flags hasModes, hasFan, hasSwing and
 * hasSmart are worked out from whether the matching dictionary has entries, so filling a
 * dictionary is what advertises that feature.
 */
using System.Collections.Generic;
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.BaseClass
{
    public class CPLLCHVACDevice : SOLNOTECBaseDevice
    {
        /// <summary>
        /// Nothing in this class checks acMode, currentMode, currentFanMode or the other mode
        /// strings against these constants, so any string is stored as given.
        /// </summary>
        public const string cOff = "Off";
        public const string cOn = "On";
        public const string cAuto = "Auto";

        public const string cCool = "Cool";

        public const string cHeat = "Heat";

        public const string cFan = "Fan";

        public const string cDry = "Dry";

        public const string cDual = "Dual";

        /// <summary>
        /// String fields start as string.Empty rather than null, so their properties can be read
        /// and compared without a null check on a new device.
        /// </summary>
        private string _acMode = string.Empty;

        private bool _isCentigrade;

        private double _currentTemp;

        private string _currentMode = string.Empty;

        private string _currentFanMode = string.Empty;

        private string _currentSwing = string.Empty;

        private string _currentSmart = string.Empty;

        private int _fanSpeed;

        /// <summary>
        /// This is the one capability flag that starts as true; the other has/use flags start
        /// false, so a device reports a current temperature unless a subclass clears it.
        /// </summary>
        private bool _hasCurrentTemp = true;

        private bool _hasHumidity;
        private double _humidity;
        private bool _hasSlab;

        private bool _hasSlabSwitch;

        private bool _slabOn;

        private bool _hasFloorTemp;

        private double _floorTemp;

        private bool _useSingleSetPoint;

        private bool _hasThermostat;

        private bool _hasSync;

        /// <summary>
        /// Each range is created up front, so heat, cool, auto and slab are never null on a new
        /// device; their bounds are SOLNOTECRange's own defaults until a subclass fills them or
        /// swaps the object.
        /// </summary>
        private SOLNOTECRange _heat = new SOLNOTECRange();

        private SOLNOTECRange _cool = new SOLNOTECRange();

        private SOLNOTECRange _auto = new SOLNOTECRange();

        private SOLNOTECRange _slab = new SOLNOTECRange();

        /// <summary>
        /// The four dictionaries map string to string; this class gives the key and value no
        /// meaning beyond counting entries for the hasModes, hasFan, hasSwing and hasSmart getters.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> _modes = new System.Collections.Generic.Dictionary<string, string>();

        private System.Collections.Generic.Dictionary<string, string> _fanModes = new System.Collections.Generic.Dictionary<string, string>();

        private System.Collections.Generic.Dictionary<string, string> _swingModes = new System.Collections.Generic.Dictionary<string, string>();

        private System.Collections.Generic.Dictionary<string, string> _smartModes = new System.Collections.Generic.Dictionary<string, string>();

        public string acMode
        {
            get
            {
                return _acMode;
            }
            set
            {
                _acMode = value;
            }
        }

        public bool isCentigrade
        {
            get
            {
                return _isCentigrade;
            }
            set
            {
                _isCentigrade = value;
            }
        }

        public double currentTemp
        {
            get
            {
                return _currentTemp;
            }
            set
            {
                _currentTemp = value;
            }
        }

        public string currentMode
        {
            get
            {
                return _currentMode;
            }
            set
            {
                _currentMode = value;
            }
        }

        public string currentFanMode
        {
            get
            {
                return _currentFanMode;
            }
            set
            {
                _currentFanMode = value;
            }
        }

        public string currentSwing
        {
            get
            {
                return _currentSwing;
            }
            set
            {
                _currentSwing = value;
            }
        }

        public string currentSmart
        {
            get
            {
                return _currentSmart;
            }
            set
            {
                _currentSmart = value;
            }
        }

        public int fanSpeed
        {
            get
            {
                return _fanSpeed;
            }
            set
            {
                _fanSpeed = value;
            }
        }

        public bool hasCurrentTemp
        {
            get
            {
                return _hasCurrentTemp;
            }
            set
            {
                _hasCurrentTemp = value;
            }
        }

        public bool hasHumidity
        {
            get
            {
                return _hasHumidity;
            }
            set
            {
                _hasHumidity = value;
            }
        }

        public double humidity
        {
            get
            {
                return _humidity;
            }
            set
            {
                _humidity = value;
            }
        }

        public bool hasSlab
        {
            get
            {
                return _hasSlab;
            }
            set
            {
                _hasSlab = value;
            }
        }

        public bool hasSlabSwitch
        {
            get
            {
                return _hasSlabSwitch;
            }
            set
            {
                _hasSlabSwitch = value;
            }
        }

        public bool slabOn
        {
            get
            {
                return _slabOn;
            }
            set
            {
                _slabOn = value;
            }
        }

        public bool hasFloorTemp
        {
            get
            {
                return _hasFloorTemp;
            }
            set
            {
                _hasFloorTemp = value;
            }
        }

        public double floorTemp
        {
            get
            {
                return _floorTemp;
            }
            set
            {
                _floorTemp = value;
            }
        }

        public bool useSingleSetPoint
        {
            get
            {
                return _useSingleSetPoint;
            }
            set
            {
                _useSingleSetPoint = value;
            }
        }

        public bool hasThermostat
        {
            get
            {
                return _hasThermostat;
            }
            set
            {
                _hasThermostat = value;
            }
        }

        public bool hasSync
        {
            get
            {
                return _hasSync;
            }
            set
            {
                _hasSync = value;
            }
        }

        public SOLNOTECRange heat
        {
            get
            {
                return _heat;
            }
            set
            {
                _heat = value;
            }
        }

        public SOLNOTECRange cool
        {
            get
            {
                return _cool;
            }
            set
            {
                _cool = value;
            }
        }

        public SOLNOTECRange auto
        {
            get
            {
                return _auto;
            }
            set
            {
                _auto = value;
            }
        }

        public SOLNOTECRange slab
        {
            get
            {
                return _slab;
            }
            set
            {
                _slab = value;
            }
        }

        /// <summary>
        /// The setter stores the caller's dictionary by reference, so entries the caller adds or
        /// removes later change hasModes too; assigning null makes hasModes throw
        /// NullReferenceException when read.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> modes
        {
            get
            {
                return _modes;
            }
            set
            {
                _modes = value;
            }
        }

        public System.Collections.Generic.Dictionary<string, string> fanModes
        {
            get
            {
                return _fanModes;
            }
            set
            {
                _fanModes = value;
            }
        }

        public System.Collections.Generic.Dictionary<string, string> swingModes
        {
            get
            {
                return _swingModes;
            }
            set
            {
                _swingModes = value;
            }
        }

        public System.Collections.Generic.Dictionary<string, string> smartModes
        {
            get
            {
                return _smartModes;
            }
            set
            {
                _smartModes = value;
            }
        }

        /// <summary>
        /// Worked out again on every read: with one entry in modes this is true, and after
        /// modes.Clear() it becomes false with nothing else to update.
        /// </summary>
        public bool hasModes
        {
            get
            {
                return modes.Count > 0;
            }
        }

        public bool hasFan
        {
            get
            {
                return fanModes.Count > 0;
            }
        }

        public bool hasSwing
        {
            get
            {
                return swingModes.Count > 0;
            }
        }

        public bool hasSmart
        {
            get
            {
                return smartModes.Count > 0;
            }
        }

        /// <summary>
        /// Formats ten values: ID and Name, the heat, cool and auto ranges through their own
        /// ToString, then currentTemp and the four current mode strings; slab, fanSpeed and
        /// humidity are not included.
        /// </summary>
        public override string ToString()
        {
            return string.Format(af.ge(-111088141), ID, Name, heat, cool, auto, currentTemp, currentMode, currentFanMode, currentSwing, currentSmart);
        }

        /// <summary>
        /// All command methods below have empty bodies, so on a subclass that doesn't override one,
        /// a call does nothing and raises no error.
        /// </summary>
        public virtual void sendModeCommand(string mode)
        {
        }

        public virtual void sendFanCommand(string command)
        {
        }

        public virtual void sendSwingCommand(string command)
        {
        }

        public virtual void sendSmartCommand(string command)
        {
        }

        /// <summary>
        /// The set*Temp methods don't write the matching range's value in this class; any change to
        /// heat, cool, auto or slab after a command is up to the override.
        /// </summary>
        public virtual void setHeatTemp(double temp)
        {
        }

        public virtual void setCoolTemp(double temp)
        {
        }

        public virtual void setAutoTemp(double temp)
        {
        }

        public virtual void setSlabTemp(double temp)
        {
        }

        public virtual void setSlabOn(bool on)
        {
        }

        public virtual void setFanSpeed(int speed)
        {
        }

        /// <summary>
        /// hasSync is a separate flag that this class never reads; sync is callable whether or not
        /// it is set.
        /// </summary>
        public virtual void sync()
        {
        }

        /// <summary>
        /// The constructor adds nothing; every default comes from the field initialisers above.
        /// </summary>
        public CPLLCHVACDevice()
        {
        }
    }
}
