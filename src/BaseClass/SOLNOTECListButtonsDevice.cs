/*
 * A base device for a list of buttons with three flags (hasActive, hasInactive, usePress) and a
 * virtual setPress. The base setPress only logs the device name and index through onConsole;
 * subclasses override it to act on the press.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECListButtonsDevice : SOLNOTECBaseDevice
    {
        private bool _hasActive;

        private bool _hasInactive;

        private bool _usePress;

        public bool hasActive
        {
            get
            {
                return _hasActive;
            }
            set
            {
                _hasActive = value;
            }
        }

        public bool hasInactive
        {
            get
            {
                return _hasInactive;
            }
            set
            {
                _hasInactive = value;
            }
        }

        public bool usePress
        {
            get
            {
                return _usePress;
            }
            set
            {
                _usePress = value;
            }
        }

        /// <summary>
        /// values is ignored here; an override that calls base still gets the log line.
        /// </summary>
        public virtual void setPress(int index, string[] values)
        {
            onConsole?.Invoke(string.Format(af.ge(-111088581), Name, index));
        }
    }
}
