using Crestron.DeviceDrivers.SDK.EntityModel;

namespace SOLNOTEC.SDK
{
}
