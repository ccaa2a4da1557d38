namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// Schedule types of a lock user. Names match EntryUserManagementAccessType, ignoring case.
    /// </summary>
    public enum SOLNOTECLockAccess
    {
        weekly,
        weeklyWithDuration,
        temporary
    }

    /// <summary>
    /// Result of a user command on the lock. Names match EntryUserManagementErrorCode, ignoring
    /// case; @default is success.
    /// </summary>
    public enum SOLNOTECLockError
    {
        @default,
        other
    }
}
