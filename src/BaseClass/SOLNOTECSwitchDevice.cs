using Crestron.SimplSharp;
using Newtonsoft.Json;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// A switch or dimmer. Fade-aware overloads store TT and I, then call the parameterless virtual
    /// commands that subclasses override.
    /// </summary>
    public class SOLNOTECSwitchDevice : SOLNOTECBaseDevice
    {
        private SOLNOTECSwitchCat _Category;
        private bool _IsDimmable;
        private bool _HasIntRamp;
        private double _I;
        private SOLNOTECScale _IScale = new SOLNOTECScale();
        private long _TT;
        private long _TTunitMs = 1;

        public SOLNOTECSwitchCat Category
        {
            get { return _Category; }
            set { _Category = value; }
        }

        public bool isDimmable
        {
            get { return _IsDimmable; }
            set { _IsDimmable = value; }
        }

        public bool hasIntRamp
        {
            get { return _HasIntRamp; }
            set { _HasIntRamp = value; }
        }

        public double I
        {
            get { return _I; }
            set { _I = value; }
        }

        public SOLNOTECScale IScale
        {
            get { return _IScale; }
            set { _IScale = value; }
        }

        /// <summary>
        /// Transition time in milliseconds. setOn / setOff / setI with a
        /// fade value store it here.
        /// </summary>
        public long TT
        {
            get { return _TT; }
            set { _TT = value; }
        }

        /// <summary>
        /// Milliseconds per device tick.
        /// Left at 1 for protocols that work in milliseconds natively.
        /// </summary>
        public long TTunitMs
        {
            get { return _TTunitMs; }
            set { _TTunitMs = value; }
        }

        /// <summary>
        /// Transition time converted to the DEVICE's own tick unit:
        /// TT / TTunitMs. Read this in a bridge when filling a device
        /// command. Falls back to raw TT when TTunitMs is not set.
        /// </summary>
        public long TTdevice
        {
            // Integer division truncates. For example, TT 250 with TTunitMs 100 gives 2, and
            // setting 2 stores TT as 200. A zero or negative unit passes the value through
            // unchanged.
            get { return TTunitMs > 0 ? TT / TTunitMs : TT; }
            set { TT = TTunitMs > 0 ? value * TTunitMs : value; }
        }
        /// <summary>TT-based variants. Store the fade time then act.</summary>
        public void setOn(long fade) { onConsole?.Invoke(string.Format("{0}: SET ON @ {1}", Name, fade)); TT = fade; setOn(); }
        public void setOff(long fade) { onConsole?.Invoke(string.Format("{0}: SET OFF @ {1}", Name, fade)); TT = fade; setOff(); }
        public void setI(double i, long fade) { onConsole?.Invoke(string.Format("{0}: SET I: {1} @ {2}", Name, i, fade)); I = i; TT = fade; setI(); }
        public virtual void setOn() { }
        public virtual void setOff() { }
        public virtual void setI() { }
        public virtual void setIntUp() { }
        public virtual void setIntDown() { }
        public virtual void setIntStop() { }
    }
}
