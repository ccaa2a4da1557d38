using System;
namespace SOLNOTEC.Support
{
    /// <summary>
    /// Passes logged messages to displayMessage while started; messages logged while stopped are
    /// dropped.
    /// </summary>
    public class SOLNOTECLogger
    {
        public Action<string> displayMessage;

        volatile bool started;

        public SOLNOTECLogger()
        {
        }

        public void Start()
        {
            started = true;
        }

        public void Stop()
        {
            started = false;
        }

        public void Log(string message)
        {
            if (started)
                displayMessage?.Invoke(message);
        }
    }
}
