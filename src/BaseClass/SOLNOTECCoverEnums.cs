namespace SOLNOTEC.BaseClass
{
    public enum SOLNOTECCoverCat
    {
        shade,
        curtain
    }

    /// <summary>
    /// Movement of a cover. stopped comes first, so a cover that never reported is neither at an
    /// end nor moving.
    /// </summary>
    public enum SOLNOTECMoveState
    {
        stopped,
        opening,
        closing,
        opened,
        closed
    }
}
