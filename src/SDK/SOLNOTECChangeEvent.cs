namespace SOLNOTEC.SDK
{
    using System;

    /// <summary>
    /// A pair of events of the driver entity for one state: Update raises the on event when the
    /// state turns true and the off event when it turns false.
    /// </summary>
    public class SOLNOTECChangeEvent
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;

        private readonly SOLNOTECEvent onEvent;
        private readonly SOLNOTECEvent offEvent;
        private bool? state;

        public SOLNOTECChangeEvent(ICPLLCOwner owner, string onKey, string onName, string offKey, string offName)
        {
            onEvent = new SOLNOTECEvent(owner, onKey, onName, true);
            offEvent = new SOLNOTECEvent(owner, offKey, offName, true);
        }

        /// <summary>
        /// Forgets the last state, so the next Update raises the event of its state.
        /// </summary>
        public void Reset()
        {
            state = null;
        }

        /// <summary>
        /// Raises the event of the new state only when it differs from the last one.
        /// </summary>
        public void Update(bool state)
        {
            if (this.state == state)
                return;
            this.state = state;
            var e = state ? onEvent : offEvent;
            e.onConsole = onConsole;
            e.onException = onException;
            e.Trigger();
        }
    }
}
