/*
 * Relay device built on the open/close/stop base that maps on and off onto the contact verbs:
 * setOn logs and then calls setClose, and setOff logs and then calls setOpen, so a subclass
 * normally overrides only setOpen and setClose.
 */
using Crestron.SimplSharp;
using Newtonsoft.Json;

namespace SOLNOTEC.BaseClass
{
    public class SOLNOTECRelayDevice : SOLNOTECBaseDeviceOpenCloseStop
    {
        private bool _isReadOnly;

        public virtual bool isReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

        public virtual void setOpen() { }
        public virtual void setClose() { }
        public virtual void setOn()
        {
            onConsole?.Invoke(Name + ": SET ON");
            setClose();
        }
        public virtual void setOff()
        {
            onConsole?.Invoke(Name + ": SET OFF");
            setOpen();
        }
    }
}
