/*
 * Two data classes for lock access. SOLNOTECLockSchedule holds an access kind, a list of days and
 * a time window stored both as minute counts and as strings. SOLNOTECLockUser holds id, name, an
 * enabled flag and an optional schedule. No code links the minute and string forms of the window;
 * each is set on its own.
 */
using System;
using System.Collections.Generic;
using Crestron.SimplSharp;
using Newtonsoft.Json.Linq;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECLockSchedule
    {
        private SOLNOTECLockAccess _access;

        /// <summary>
        /// days starts as an empty list, so a new schedule names no days until some are added.
        /// </summary>
        private List<DayOfWeek> _days = new List<DayOfWeek>();

        private long _startMinutes;

        /// <summary>
        /// 1440 is 24 × 60, so with startMinutes at 0 the default window spans a whole day in
        /// minutes.
        /// </summary>
        private long _stopMinutes = 1440L;

        private string _start = string.Empty;

        private string _stop = string.Empty;

        public SOLNOTECLockAccess access
        {
            get
            {
                return _access;
            }
            set
            {
                _access = value;
            }
        }

        public List<DayOfWeek> days
        {
            get
            {
                return _days;
            }
            set
            {
                _days = value;
            }
        }

        public long startMinutes
        {
            get
            {
                return _startMinutes;
            }
            set
            {
                _startMinutes = value;
            }
        }

        public long stopMinutes
        {
            get
            {
                return _stopMinutes;
            }
            set
            {
                _stopMinutes = value;
            }
        }

        public string start
        {
            get
            {
                return _start;
            }
            set
            {
                _start = value;
            }
        }

        public string stop
        {
            get
            {
                return _stop;
            }
            set
            {
                _stop = value;
            }
        }
    }

    public class SOLNOTECLockUser
    {
        private string _id = string.Empty;

        private string _name = string.Empty;

        /// <summary>
        /// A new user is enabled and has no schedule: schedule is null until assigned, so readers
        /// must check it.
        /// </summary>
        private bool _enabled = true;

        private SOLNOTECLockSchedule _schedule;

        public string id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public bool enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
            }
        }

        public SOLNOTECLockSchedule schedule
        {
            get
            {
                return _schedule;
            }
            set
            {
                _schedule = value;
            }
        }

        public override string ToString()
        {
            // Places the string returned by af.ge(-111088558) between id and name; with both
            // fields empty, only that string is returned.
            return id + af.ge(-111088558) + name;
        }
    }
}
