namespace SOLNOTEC.SDK
{
    using System;

    /// <summary>
    /// An event of the driver entity, raised by Trigger.
    /// </summary>
    public class SOLNOTECEvent
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;

        private readonly ICPLLCOwner owner;

        public SOLNOTECEvent(ICPLLCOwner owner, string key, string name, bool create)
        {
            this.owner = owner;
            Key = key;
            Name = name;
            if (create)
                Create();
        }

        public string Key { get; }

        public string Name { get; }

        public void Create()
        {
            onConsole?.Invoke("Create event " + Key);
            owner?.Entity?.AddEvent(Key, Name);
        }

        public void Trigger()
        {
            try
            {
                onConsole?.Invoke("Trigger event " + Key);
                owner?.Entity?.RaiseEvent(Key);
            }
            catch (Exception ex)
            {
                onException?.Invoke("Trigger Exception: " + Key, ex);
            }
        }

        /// <summary>
        /// Removes the event from the owner and from the entity; a missing one is ignored.
        /// </summary>
        public static void Remove(ICPLLCOwner owner, string key)
        {
            owner?.Events?.Remove(key);
            owner?.Entity?.RemoveEvent(key);
        }
    }
}
