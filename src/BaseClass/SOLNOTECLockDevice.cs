/*
 * Extends a tri-state device with lock features: capability flags, a jammed flag, a user list and
 * several SOLNOTECRange settings preloaded with min, max, step and a starting value. All commands
 * are virtual. The void ones do nothing here, and addUser, removeUser and modifyUser return
 * SOLNOTECLockError.other until overridden, so a device without user support reports an error
 * rather than silently succeeding. Neither the setters nor the commands in this class keep the
 * ranges, the enabled flags and the user list in step with each other.
 */
using System.Collections.Generic;
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECLockDevice : SOLNOTECTriStateDevice
    {
        private bool _hasAutoLock;

        private bool _hasPrivacyMode;

        private bool _hasVolume;

        private bool _hasTracking;

        private bool _hasPinCodes;

        private bool _hasDoorbell;

        private bool _hasOverride;

        private bool _isJammed;

        /// <summary>
        /// users starts empty rather than null, and maxUsers (10) is not checked against
        /// users.Count anywhere in this class.
        /// </summary>
        private List<SOLNOTECLockUser> _users = new List<SOLNOTECLockUser>();

        /// <summary>
        /// PIN length is bounded from 4 to 8 in steps of 1, starting at 4; addUser here does not
        /// check a pin against it.
        /// </summary>
        private SOLNOTECRange _pinLength = new SOLNOTECRange
        {
            min = 4.0,
            max = 8.0,
            step = 1.0,
            value = 4.0
        };

        private long _maxUsers = 10L;

        /// <summary>
        /// A one-element array whose only entry is the default (zero) value of SOLNOTECLockAccess
        /// until it is replaced.
        /// </summary>
        private SOLNOTECLockAccess[] _scheduleTypes = new SOLNOTECLockAccess[1];

        private bool _autoLockEnabled;

        /// <summary>
        /// Auto-lock delay runs from 0 to 10 in steps of 1 and starts at 0; setAutoLockDelay does
        /// not write this value in the base class.
        /// </summary>
        private SOLNOTECRange _autoLockDelay = new SOLNOTECRange
        {
            min = 0.0,
            max = 10.0,
            step = 1.0,
            value = 0.0
        };

        private bool _privacyModeEnabled;

        /// <summary>
        /// The wrong-PIN limit also runs from 0 to 10 and starts at 0.
        /// </summary>
        private SOLNOTECRange _wrongPinCodeLimit = new SOLNOTECRange
        {
            min = 0.0,
            max = 10.0,
            step = 1.0,
            value = 0.0
        };

        /// <summary>
        /// Volume runs from 0 to 100 in steps of 1 and starts at 0; setVolume leaves it unchanged
        /// in the base class.
        /// </summary>
        private SOLNOTECRange _volume = new SOLNOTECRange
        {
            min = 0.0,
            max = 100.0,
            step = 1.0,
            value = 0.0
        };

        public bool hasAutoLock
        {
            get
            {
                return _hasAutoLock;
            }
            set
            {
                _hasAutoLock = value;
            }
        }

        public bool hasPrivacyMode
        {
            get
            {
                return _hasPrivacyMode;
            }
            set
            {
                _hasPrivacyMode = value;
            }
        }

        public bool hasVolume
        {
            get
            {
                return _hasVolume;
            }
            set
            {
                _hasVolume = value;
            }
        }

        public bool hasTracking
        {
            get
            {
                return _hasTracking;
            }
            set
            {
                _hasTracking = value;
            }
        }

        public bool hasPinCodes
        {
            get
            {
                return _hasPinCodes;
            }
            set
            {
                _hasPinCodes = value;
            }
        }

        public bool hasDoorbell
        {
            get
            {
                return _hasDoorbell;
            }
            set
            {
                _hasDoorbell = value;
            }
        }

        public bool hasOverride
        {
            get
            {
                return _hasOverride;
            }
            set
            {
                _hasOverride = value;
            }
        }

        public bool isJammed
        {
            get
            {
                return _isJammed;
            }
            set
            {
                _isJammed = value;
            }
        }

        /// <summary>
        /// The setter keeps the caller's list by reference, so later changes to that list show up
        /// here.
        /// </summary>
        public List<SOLNOTECLockUser> users
        {
            get
            {
                return _users;
            }
            set
            {
                _users = value;
            }
        }

        public SOLNOTECRange pinLength
        {
            get
            {
                return _pinLength;
            }
            set
            {
                _pinLength = value;
            }
        }

        public long maxUsers
        {
            get
            {
                return _maxUsers;
            }
            set
            {
                _maxUsers = value;
            }
        }

        public SOLNOTECLockAccess[] scheduleTypes
        {
            get
            {
                return _scheduleTypes;
            }
            set
            {
                _scheduleTypes = value;
            }
        }

        public bool autoLockEnabled
        {
            get
            {
                return _autoLockEnabled;
            }
            set
            {
                _autoLockEnabled = value;
            }
        }

        public SOLNOTECRange autoLockDelay
        {
            get
            {
                return _autoLockDelay;
            }
            set
            {
                _autoLockDelay = value;
            }
        }

        public bool privacyModeEnabled
        {
            get
            {
                return _privacyModeEnabled;
            }
            set
            {
                _privacyModeEnabled = value;
            }
        }

        public SOLNOTECRange wrongPinCodeLimit
        {
            get
            {
                return _wrongPinCodeLimit;
            }
            set
            {
                _wrongPinCodeLimit = value;
            }
        }

        public SOLNOTECRange volume
        {
            get
            {
                return _volume;
            }
            set
            {
                _volume = value;
            }
        }

        public virtual void setLock()
        {
        }

        public virtual void setUnlock()
        {
        }

        public virtual void setAutoLock(bool enable)
        {
        }

        public virtual void setAutoLockDelay(long seconds)
        {
        }

        public virtual void setPrivacyMode(bool enable)
        {
        }

        public virtual void setWrongPinCodeLimit(long limit)
        {
        }

        public virtual void setVolume(long level)
        {
        }

        /// <summary>
        /// Returns other for any input, including a null user or pin, and never adds to users.
        /// </summary>
        public virtual SOLNOTECLockError addUser(SOLNOTECLockUser user, string pin)
        {
            return SOLNOTECLockError.other;
        }

        public virtual SOLNOTECLockError removeUser(string id)
        {
            return SOLNOTECLockError.other;
        }

        /// <summary>
        /// enabled is a nullable bool, so callers may pass null; the base ignores every argument
        /// and returns other.
        /// </summary>
        public virtual SOLNOTECLockError modifyUser(string id, string name, string pin, SOLNOTECLockSchedule schedule, bool? enabled)
        {
            return SOLNOTECLockError.other;
        }
    }
}
