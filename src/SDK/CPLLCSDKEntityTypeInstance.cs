namespace SOLNOTEC.SDK
{
    using Crestron.DeviceDrivers.EntityModel.Data;
    using Crestron.DeviceDrivers.SDK.EntityModel;

    /// <summary>
    /// A type that the driver registered itself; its values are converted by reflection.
    /// </summary>
    public class CPLLCSDKEntityTypeInstance : EntityTypeInstance
    {
        public CPLLCSDKEntityTypeInstance(DriverEntityTypeDefinition definition) : base(definition, null)
        {
        }
    }
}
