/*
 * Declares the entity-model enums for shades, each tied to its identifier by EntityDataType; note
 * that ShadeMovementState is registered as shade:State.
 */
using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    [EntityDataType(Id = "shade:Type")]
    public enum ShadeType
    {
        Shade,
        Drape,
        Other
    }

    [EntityDataType(Id = "shade:MovementDirection")]
    public enum ShadeMovementDirection
    {
    }

    [EntityDataType(Id = "shade:State")]
    public enum ShadeMovementState
    {
        Idle,
        Opening,
        Closing
    }

    [EntityDataType(Id = "shadePosition:LastMovementDirection")]
    public enum ShadePositionLastMovementDirection
    {
        Idle,
        Open,
        Close
    }
}
