namespace SOLNOTEC.BaseClass
{
    /// <summary>
    /// A device that moves between two end states and can be stopped on the way.
    /// </summary>
    public class SOLNOTECBaseDeviceOpenCloseStop : SOLNOTECBaseDevice
    {
        public bool isMoving { get; set; }
    }
}
