namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// How a device is used; the default shows it, hidden leaves it out of the page and its events.
    /// </summary>
    public enum SOLNOTECDeviceUsage
    {
        normal,
        hidden
    }
}
