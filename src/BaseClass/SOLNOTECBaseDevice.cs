using System;

namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Root of the device model: identity, availability and on state shared by every device.
    /// </summary>
    public class SOLNOTECBaseDevice
    {
        public Action<string> onConsole;

        public string ID { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string Model { get; set; } = string.Empty;

        public string Manufacturer { get; set; } = string.Empty;

        public string URL { get; set; } = string.Empty;

        public bool isOn { get; set; }

        public bool hasPolling { get; set; }

        public bool isAvailable { get; set; } = true;
    }
}
