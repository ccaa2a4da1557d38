/*
 * Holds the state of one light channel inside a relay lights device. It records whether the
 * channel exists, whether it should be shown (true by default), whether it dims, its on state and
 * its level. It also has a scale for converting that level to and from the device's raw range, and
 * each instance gets its own scale object.
 */
using Crestron.SimplSharp;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECSubLight
    {
        private bool _IsPresent;
        private bool _IsShown = true;
        private bool _HasLevel;
        private bool _IsOn;
        private double _Level;
        private SOLNOTECScale _Scale = new SOLNOTECScale();

        public bool isPresent
        {
            get { return _IsPresent; }
            set { _IsPresent = value; }
        }

        public bool isShown
        {
            get { return _IsShown; }
            set { _IsShown = value; }
        }

        public bool hasLevel
        {
            get { return _HasLevel; }
            set { _HasLevel = value; }
        }

        public bool isOn
        {
            get { return _IsOn; }
            set { _IsOn = value; }
        }

        public double level
        {
            get { return _Level; }
            set { _Level = value; }
        }

        public SOLNOTECScale scale
        {
            get { return _Scale; }
            set { _Scale = value; }
        }
    }
}
