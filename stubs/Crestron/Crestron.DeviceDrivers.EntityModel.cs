// Stand-in for the host SDK, not the SDK: only what the project calls.
namespace Crestron.DeviceDrivers.EntityModel
{
    public class DriverControllerCreationArgs
    {
    }
}
