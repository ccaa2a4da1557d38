// Stand-in for the host SDK, not the SDK: only what the project calls.
namespace Crestron.DeviceDrivers.SDK
{
    public class DriverImplementationResources
    {
    }

    public interface IComponentLogger
    {
    }

    public class DriverEntityTransportTxChannel
    {
    }
}
