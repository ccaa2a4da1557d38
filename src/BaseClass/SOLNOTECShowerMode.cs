namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// unknown comes first, so a mode the device never reported is unknown.
    /// </summary>
    public enum SOLNOTECShowerMode
    {
        unknown,
        off
    }
}
