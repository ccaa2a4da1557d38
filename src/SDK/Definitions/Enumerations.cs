/*
 * Declares enums tagged with EntityDataType, each bound to an entity-model data type Id of the
 * form interface:Type. Member order fixes the underlying integers from 0 upward, so reordering
 * members changes every stored or cast value.
 */
using System;
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    #region Standard

    [EntityDataType(Id = "batteryInformation:BatterySize")]
    public enum BatteryInformationBatterySize
    {
        Aaa,
        Aa,
        C,
        D,
        N,
        NineVolt,
        Proprietary,
        Other
    }

    [EntityDataType(Id = "batteryInformation:BatteryState")]
    public enum BatteryInformationBatteryState
    {
        /// <summary>
        /// Listed first, so it has the value 0 and is the default of an unset
        /// BatteryInformationBatteryState.
        /// </summary>
        Unknown,
        Good,
        Low,
        Critical
    }

    /// <summary>
    /// This Id must stay equal to SOLNOTECCons.clEnumCmdFunc.
    /// </summary>
    [EntityDataType(Id = "crestron:CommandFunction")]
    public enum CommandFunction
    {
        Pulse,
        High,
        Low
    }

    /// <summary>
    /// Inside this namespace the name DayOfWeek resolves to this enum rather than System.DayOfWeek,
    /// despite the using System. The days follow the same Sunday-first order.
    /// </summary>
    [EntityDataType(Id = "crestron:DayOfWeek")]
    public enum DayOfWeek
    {
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }

    [EntityDataType(Id = "errorIndicator:DeviceErrorCodeSeverity")]
    public enum DeviceErrorCodeSeverity
    {
        Unknown,
        Error,
        Warning,
        Info
    }



    [EntityDataType(Id = "devicePower:State")]
    public enum DevicePowerState
    {
        Off,
        PoweringOn,
        On,
        PoweringOff
    }

    /// <summary>
    /// This Id equals SOLNOTECCons.ceEnumError, and EntryState's Id equals ceEnumState.
    /// </summary>
    [EntityDataType(Id = "entry:Error")]
    public enum EntryError
    {
        Jammed,
        ObjectInPath,
        ManuallyStopped,
        Unknown
    }

    [EntityDataType(Id = "entry:State")]
    public enum EntryState
    {
        Closed,
        Open,
        PartiallyOpen,
        Opening,
        Closing,
        Moving
    }



    #endregion
}
