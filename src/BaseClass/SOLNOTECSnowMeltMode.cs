namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// unknown comes first, so a mode the device never reported counts as disabled.
    /// </summary>
    public enum SOLNOTECSnowMeltMode
    {
        unknown,
        idle,
        melting
    }
}
