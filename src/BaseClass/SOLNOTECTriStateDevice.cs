/*
 * Describes a device with open, close and stop commands, plus an optional position and optional
 * tilt, each advertised by a has-flag. positionScale lets a subclass turn raw device positions
 * into a 0..1 value with fromDevice and back with toDevice. All command methods are empty virtual
 * hooks for a subclass to override.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECTriStateDevice : SOLNOTECBaseDeviceOpenCloseStop
    {
        private double _Position;
        private bool _HasPosition;
        private bool _HasTilt;
        private double _Tilt;
        private bool _HasOpenTilt;
        private bool _HasCloseTilt;
        /// <summary>
        /// The default raw span is 0..100, so raw 40 maps to 0.4 and toDevice(0.4) returns 40. Tilt
        /// has no scale of its own.
        /// </summary>
        private SOLNOTECScale _PositionScale = new SOLNOTECScale();

        public double position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        public SOLNOTECScale positionScale
        {
            get { return _PositionScale; }
            set { _PositionScale = value; }
        }

        public bool hasPosition
        {
            get { return _HasPosition; }
            set { _HasPosition = value; }
        }

        public bool hasTilt
        {
            get { return _HasTilt; }
            set { _HasTilt = value; }
        }

        public double tilt
        {
            get { return _Tilt; }
            set { _Tilt = value; }
        }

        public bool hasOpenTilt
        {
            get { return _HasOpenTilt; }
            set { _HasOpenTilt = value; }
        }

        public bool hasCloseTilt
        {
            get { return _HasCloseTilt; }
            set { _HasCloseTilt = value; }
        }
        public virtual void setOpen() { }
        public virtual void setClose() { }
        public virtual void setStop() { }
        public virtual void setPosition(double value) { }

        public virtual void setTiltOpen() { }
        public virtual void setTiltClose() { }
        public virtual void setTiltPosition(double value) { }
    }
}
