/*
 * A base for a positionable mount with elevation and azimuth ranges, a position-units string,
 * capability flags and a preset count. Each movement command (jog, stop, home, position, preset
 * recall and save) is an empty virtual method that subclasses override. No flag is checked before
 * a command, so setJogUp can be called even when hasJog is false.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECMountDevice : SOLNOTECBaseDevice
    {
        private bool _hasPosition;

        /// <summary>
        /// Both ranges are created up front, so elevation and azimuth are never null on a new
        /// device.
        /// </summary>
        private SOLNOTECRange _elevation = new SOLNOTECRange();

        private SOLNOTECRange _azimuth = new SOLNOTECRange();

        private string _positionUnits = string.Empty;

        private bool _hasJog;

        private bool _hasStop;

        private bool _hasHome;

        /// <summary>
        /// presets is only a count; this class sets no rule for how setPresetRecall and
        /// setPresetSave number a preset or check it against the count.
        /// </summary>
        private int _presets;

        private bool _hasPresetSave;

        public bool hasPosition
        {
            get
            {
                return _hasPosition;
            }
            set
            {
                _hasPosition = value;
            }
        }

        public SOLNOTECRange elevation
        {
            get
            {
                return _elevation;
            }
            set
            {
                _elevation = value;
            }
        }

        public SOLNOTECRange azimuth
        {
            get
            {
                return _azimuth;
            }
            set
            {
                _azimuth = value;
            }
        }

        public string positionUnits
        {
            get
            {
                return _positionUnits;
            }
            set
            {
                _positionUnits = value;
            }
        }

        public bool hasJog
        {
            get
            {
                return _hasJog;
            }
            set
            {
                _hasJog = value;
            }
        }

        public bool hasStop
        {
            get
            {
                return _hasStop;
            }
            set
            {
                _hasStop = value;
            }
        }

        public bool hasHome
        {
            get
            {
                return _hasHome;
            }
            set
            {
                _hasHome = value;
            }
        }

        public int presets
        {
            get
            {
                return _presets;
            }
            set
            {
                _presets = value;
            }
        }

        public bool hasPresetSave
        {
            get
            {
                return _hasPresetSave;
            }
            set
            {
                _hasPresetSave = value;
            }
        }

        public virtual void setJogUp()
        {
        }

        public virtual void setJogDown()
        {
        }

        public virtual void setJogLeft()
        {
        }

        public virtual void setJogRight()
        {
        }

        public virtual void setStop()
        {
        }

        public virtual void setHome()
        {
        }

        /// <summary>
        /// Elevation comes first, then azimuth; neither is clamped to its range in this class.
        /// </summary>
        public virtual void setPosition(double elev, double azim)
        {
        }

        public virtual void setPresetRecall(int preset)
        {
        }

        public virtual void setPresetSave(int preset)
        {
        }
    }
}
