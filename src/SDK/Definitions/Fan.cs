namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// The speeds a fan offers to queue control; Off is 0 and is the default.
    /// </summary>
    public enum FanSpeed
    {
        Off,
        Low,
        MediumLow,
        Medium,
        MediumHigh,
        High
    }
}
