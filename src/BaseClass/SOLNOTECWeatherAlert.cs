/*
 * Holds one weather alert as plain strings plus start and end times. Every string starts empty and
 * both times start at DateTime.MinValue, which ToString prints as-is when they are not set.
 */
using Newtonsoft.Json;
using System;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECWeatherAlert
    {
        private string _Id = string.Empty;
        private string _Event = string.Empty;
        private string _Headline = string.Empty;
        private string _Severity = string.Empty;
        private DateTime _Start = DateTime.MinValue;
        private DateTime _End = DateTime.MinValue;

        public string id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        public string eventName
        {
            get { return _Event; }
            set { _Event = value; }
        }

        public string headline
        {
            get { return _Headline; }
            set { _Headline = value; }
        }

        public string severity
        {
            get { return _Severity; }
            set { _Severity = value; }
        }

        public DateTime start
        {
            get { return _Start; }
            set { _Start = value; }
        }

        public DateTime end
        {
            get { return _End; }
            set { _End = value; }
        }

        public override string ToString()
        {
            // Output is the event name, the severity in parentheses, then start and end in the
            // current culture's default DateTime format; id and headline are left out.
            return string.Format("{0} ({1}) {2} - {3}", eventName, severity, start, end);
        }
    }
}
