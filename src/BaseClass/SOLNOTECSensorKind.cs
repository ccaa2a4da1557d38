namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// What a two-state sensor reports. none publishes no state and offers no set actions.
    /// </summary>
    public enum SOLNOTECSensorKind
    {
        none,
        contactClosure,
        occupancy,
        water,
        proximity
    }
}
