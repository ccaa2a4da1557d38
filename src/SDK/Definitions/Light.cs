using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// This Id must stay equal to SOLNOTECCons.clEnumVariant.
    /// </summary>
    [EntityDataType(Id = "lightType:Variant")]
    public enum LightTypeVariant
    {
    }

    /// <summary>
    /// This Id must stay equal to SOLNOTECCons.clEnumTuningMode.
    /// </summary>
    [EntityDataType(Id = "lightTunable:TuningMode")]
    public enum LightTunableTuningMode
    {
        Color,
        White
    }
}
