using System.Collections.Generic;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// A shade or curtain: its category, movement state, full-travel times, jog and speed. The
    /// virtual commands do nothing until a driver overrides them.
    /// </summary>
    public class SOLNOTECCoverDevice : SOLNOTECTriStateDevice
    {
        private SOLNOTECCoverCat _Category;
        private SOLNOTECMoveState _State;
        private bool _HasTransition;
        /// <summary>
        /// Full-travel times in milliseconds, one for opening and one for closing.
        /// </summary>
        private long _TransitionOpen;
        private long _TransitionClose;
        private bool _HasJog;
        private bool _HasSpeed;
        private long _Rpm;
        private long _DefaultRpm;
        private List<long> _Speeds = new List<long>();

        public SOLNOTECCoverCat Category
        {
            get { return _Category; }
            set { _Category = value; }
        }

        public SOLNOTECMoveState state
        {
            get { return _State; }
            set { _State = value; }
        }

        public bool hasTransition
        {
            get { return _HasTransition; }
            set { _HasTransition = value; }
        }

        public long transitionOpen
        {
            get { return _TransitionOpen; }
            set { _TransitionOpen = value; }
        }

        public long transitionClose
        {
            get { return _TransitionClose; }
            set { _TransitionClose = value; }
        }

        public bool hasJog
        {
            get { return _HasJog; }
            set { _HasJog = value; }
        }

        public bool hasSpeed
        {
            get { return _HasSpeed; }
            set { _HasSpeed = value; }
        }

        public long rpm
        {
            get { return _Rpm; }
            set { _Rpm = value; }
        }

        public long defaultRpm
        {
            get { return _DefaultRpm; }
            set { _DefaultRpm = value; }
        }

        /// <summary>The speeds the motor accepts; empty until a driver fills it.</summary>
        public List<long> speeds
        {
            get { return _Speeds; }
            set { _Speeds = value; }
        }

        public virtual void setJogOpen() { }
        public virtual void setJogClose() { }
        public virtual void setRpm(long rpm) { }
    }
}
