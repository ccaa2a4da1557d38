/*
 * Declares the entity-model data types for locks and entry user management. EntityDataType ties
 * each type to its identifier, and EntityValue ties each property to its own. The classes are
 * plain holders whose constructors copy every argument into the matching property. They nest: a
 * user holds a schedule, which holds a weekly access time and a time interval, and an add-user
 * result pairs a user id with an error code.
 */
using System.Collections.Generic;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// The members use default numbering, Locked 0 through Jammed 4, so inserting a member shifts
    /// the values of every member after it.
    /// </summary>
    [EntityDataType(Id = "lock:State")]
    public enum LockState
    {
        Locked,
        Unlocked,
        Locking,
        Unlocking,
        Jammed
    }

    [EntityDataType(Id = "lock:EventType")]
    public enum LockEventType
    {
        Locked,
        LockedRemotely,
        Unlocked,
        UnlockedRemotely
    }

    /// <summary>
    /// Default is 0, so an unassigned LockErrorCode reads as Default.
    /// </summary>
    [EntityDataType(Id = "lock:ErrorCode")]
    public enum LockErrorCode
    {
        Default,
        NotLicensed
    }

    /// <summary>
    /// The last lock event: its type and, when known, the user that caused it.
    /// </summary>
    [EntityDataType(Id = "lock:Event")]
    public class LockEvent
    {
        /// <summary>
        /// userId is stored as given, and a null is kept as null.
        /// </summary>
        public LockEvent(LockEventType eventType, string userId)
        {
            EventType = eventType;
            UserId = userId;
        }

        [EntityValue(Id = "eventType")]
        public LockEventType EventType { get; set; }

        [EntityValue(Id = "userId")]
        public string UserId { get; set; }
    }

    /// <summary>
    /// Default is 0, which is also the value of an unassigned field of this type.
    /// </summary>
    [EntityDataType(Id = "entryUserManagement:ErrorCode")]
    public enum EntryUserManagementErrorCode
    {
        Default,
        Other,
        InvalidPin,
        MaxUserLimitReached,
        UserNotFound
    }

    /// <summary>
    /// A schedule carries this access type together with both a weekly access time and a time
    /// interval; nothing in these types ties the access type to either of them.
    /// </summary>
    [EntityDataType(Id = "entryUserManagement:AccessType")]
    public enum EntryUserManagementAccessType
    {
        Weekly,
        WeeklyWithDuration,
        Temporary
    }

    /// <summary>
    /// Days of the week with a daily window in minutes from midnight.
    /// </summary>
    [EntityDataType(Id = "entryUserManagement:WeeklyAccessTime")]
    public class EntryUserManagementWeeklyAccessTime
    {
        /// <summary>
        /// The window is in minutes from midnight, so 8:00 to 17:30 is 480 to 1050; the constructor
        /// does not check that start comes before stop or that either lies in 0 to 1439. The list
        /// is stored by reference, so later changes to the caller's list show through ActiveDays.
        /// </summary>
        public EntryUserManagementWeeklyAccessTime(List<DayOfWeek> activeDays, long startTimeInMinutes, long stopTimeInMinutes)
        {
            ActiveDays = activeDays;
            StartTimeInMinutes = startTimeInMinutes;
            StopTimeInMinutes = stopTimeInMinutes;
        }

        /// <summary>
        /// Declared as ICollection although the constructor takes a List, so the setter accepts any
        /// collection of days.
        /// </summary>
        [EntityValue(Id = "activeDays")]
        public ICollection<DayOfWeek> ActiveDays { get; set; }

        [EntityValue(Id = "startTimeInMinutes")]
        public long StartTimeInMinutes { get; set; }

        [EntityValue(Id = "stopTimeInMinutes")]
        public long StopTimeInMinutes { get; set; }
    }

    [EntityDataType(Id = "entryUserManagement:TimeInterval")]
    public class EntryUserManagementTimeInterval
    {
        /// <summary>
        /// Start and stop are kept as the strings given; nothing here checks or parses their
        /// format.
        /// </summary>
        public EntryUserManagementTimeInterval(string startTime, string stopTime)
        {
            StartTime = startTime;
            StopTime = stopTime;
        }

        [EntityValue(Id = "startTime")]
        public string StartTime { get; set; }

        [EntityValue(Id = "stopTime")]
        public string StopTime { get; set; }
    }

    [EntityDataType(Id = "entryUserManagement:Schedule")]
    public class EntryUserManagementSchedule
    {
        public EntryUserManagementSchedule(EntryUserManagementAccessType accessType, EntryUserManagementWeeklyAccessTime weeklyAccessSchedule, EntryUserManagementTimeInterval timeInterval)
        {
            AccessType = accessType;
            WeeklyAccessSchedule = weeklyAccessSchedule;
            TimeInterval = timeInterval;
        }

        [EntityValue(Id = "accessType")]
        public EntryUserManagementAccessType AccessType { get; set; }

        [EntityValue(Id = "weeklyAccessSchedule")]
        public EntryUserManagementWeeklyAccessTime WeeklyAccessSchedule { get; set; }

        [EntityValue(Id = "timeInterval")]
        public EntryUserManagementTimeInterval TimeInterval { get; set; }
    }

    [EntityDataType(Id = "entryUserManagement:User")]
    public class EntryUserManagementUser
    {
        /// <summary>
        /// enabled is nullable, and null stays null instead of being read as false.
        /// </summary>
        public EntryUserManagementUser(string userId, string name, bool? enabled, EntryUserManagementSchedule schedule)
        {
            UserId = userId;
            Name = name;
            Enabled = enabled;
            Schedule = schedule;
        }

        [EntityValue(Id = "userId")]
        public string UserId { get; set; }

        [EntityValue(Id = "name")]
        public string Name { get; set; }

        [EntityValue(Id = "enabled")]
        public bool? Enabled { get; set; }

        [EntityValue(Id = "schedule")]
        public EntryUserManagementSchedule Schedule { get; set; }
    }

    [EntityDataType(Id = "entryUserManagement:AddUserResult")]
    public class EntryUserManagementAddUserResult
    {
        public EntryUserManagementAddUserResult(string userId, EntryUserManagementErrorCode errorCode)
        {
            UserId = userId;
            ErrorCode = errorCode;
        }

        [EntityValue(Id = "userId")]
        public string UserId { get; set; }

        [EntityValue(Id = "errorCode")]
        public EntryUserManagementErrorCode ErrorCode { get; set; }
    }
}
