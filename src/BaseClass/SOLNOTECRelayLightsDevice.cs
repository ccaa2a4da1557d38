/*
 * Extends the relay device with three independent sub-lights, each created up front so the
 * properties are non-null unless a caller assigns null. The three set methods take the sub-light
 * to act on and do nothing here, so a subclass must override them to reach hardware. Each target
 * object carries its own scale and on/level state.
 */
using SOLNOTEC.BaseClass;
using Crestron.SimplSharp;
using Newtonsoft.Json;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECRelayLightsDevice : SOLNOTECRelayDevice
    {
        private SOLNOTECSubLight _Light = new SOLNOTECSubLight();
        private SOLNOTECSubLight _UpLight = new SOLNOTECSubLight();
        private SOLNOTECSubLight _DownLight = new SOLNOTECSubLight();

        public SOLNOTECSubLight light
        {
            get { return _Light; }
            set { _Light = value; }
        }

        public SOLNOTECSubLight upLight
        {
            get { return _UpLight; }
            set { _UpLight = value; }
        }

        public SOLNOTECSubLight downLight
        {
            get { return _DownLight; }
            set { _DownLight = value; }
        }

        /// <summary>Turn a sub-light on.</summary>
        public virtual void setLightOn(SOLNOTECSubLight target) { }

        /// <summary>Turn a sub-light off.</summary>
        public virtual void setLightOff(SOLNOTECSubLight target) { }

        /// <summary>Set a light to a specific level.</summary>
        public virtual void setLightLevel(SOLNOTECSubLight target, double level) { }
    }
}
