using Crestron.DeviceDrivers.SDK.EntityModel.Attributes;

namespace SOLNOTEC.SDK.Definitions
{
    /// <summary>
    /// Celsius is 0 and Fahrenheit is 1.
    /// </summary>
    [EntityDataType(Id = "temperatureSensor:Units")]
    public enum TemperatureScaleUnits
    {
        Celsius,
        Fahrenheit
    }
}
