namespace SOLNOTEC.SDK.Device
{
    public partial class CPLLCSDKDeviceWeather
    {
        /// <summary>
        /// Status text of the enabled state: the current condition with the temperature, or the
        /// unavailable text while the station is unavailable.
        /// </summary>
        private string enabledStatus()
        {
            if (weatherDevice().isAvailable != true) return af.ge(-111123699);
            var condition = weatherDevice().hasRain && weatherDevice().isRaining ? af.ge(-111129602)
                : (string.IsNullOrEmpty(weatherDevice().conditions) ? af.ge(-111116574) : weatherDevice().conditions);
            return weatherDevice().hasTemperature ? condition + af.ge(-111092490) + formatTemperature(weatherDevice().temperature) : condition;
        }
    }
}
