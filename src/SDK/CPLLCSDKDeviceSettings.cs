/*
 * Holds one device's or extension's settings as plain settable properties: which configuration
 * prompts are shown, their defaults, the has flags that other parts read when building the page,
 * and the cover texts and icons. The only logic is isCelsius, which settles the temperature scale
 * from the installer's choice and the device's own report.
 */
namespace SOLNOTEC.SDK
{
    /// <summary>
    /// Settings of a device or extension: which prompts the configuration screen shows, their
    /// defaults, the values the installer chose, and the cover image texts.
    /// </summary>
    public class CPLLCSDKDeviceSettings
    {
        public bool isExtension { get; set; }
        public bool isDevice { get; set; }
        public bool isTesting { get; set; }
        public bool useSaveState { get; set; }

        public string licenseKey { get; set; } = string.Empty;
        public string licenseBundle { get; set; } = string.Empty;

        public string coverType { get; set; } = string.Empty;
        public string uiTitle { get; set; } = string.Empty;
        public string iconClose { get; set; } = string.Empty;
        public string iconOpen { get; set; } = string.Empty;
        public string uiClose { get; set; } = string.Empty;
        public string uiOpen { get; set; } = string.Empty;
        public string uiCloseFeedback { get; set; } = string.Empty;
        public string uiOpenFeedback { get; set; } = string.Empty;
        /// <summary>
        /// Empty means no choice was made, and isCelsius treats it the same as the As Reported
        /// value.
        /// </summary>
        public string tempScale { get; set; } = string.Empty;

        public bool promptScreen { get; set; }
        public bool promptClick { get; set; }
        public bool promptFields { get; set; }
        public bool promptPin { get; set; }
        public bool promptAuto { get; set; }
        public bool promptFeedback { get; set; }
        public bool promptTileOnly { get; set; }
        public bool promptPolling { get; set; }
        public bool promptIcons { get; set; }
        public bool promptTransition { get; set; }

        public bool defClick { get; set; }
        public bool defFeedback { get; set; }
        public bool defHome { get; set; }
        public bool defRoom { get; set; }
        public bool defTileOnly { get; set; }

        /// <summary>
        /// hasUi, hasOpen, hasClose and hasEvents start true; every other flag starts false until
        /// it is set.
        /// </summary>
        public bool hasUi { get; set; } = true;
        public bool hasHome { get; set; }
        public bool hasRoom { get; set; }
        public bool hasClick { get; set; }
        public bool hasTileOnly { get; set; }
        public bool hasPin { get; set; }
        public bool hasOpen { get; set; } = true;
        public bool hasClose { get; set; } = true;
        public bool hasEnableDisable { get; set; }
        public bool hasActions { get; set; }
        public bool hasEvents { get; set; } = true;
        public bool hasFeedbackActions { get; set; }
        public bool hasMultiState { get; set; }
        public bool useOnlyFeedback { get; set; }
        public bool inOverview { get; set; }

        /// <summary>
        /// The scale chosen on the configuration screen decides; without a choice, or As Reported,
        /// the device's own scale is kept.
        /// </summary>
        public bool isCelsius(bool deviceIsCelsius)
        {
            // Example: with tempScale empty and a device that reports Fahrenheit (false), false is
            // returned. With tempScale equal to cScaleCelsius, the device's own scale is ignored
            // and true is returned.
            if (string.IsNullOrEmpty(tempScale) || tempScale == SOLNOTECCons.cScaleReported)
                return deviceIsCelsius;
            // Any other non-empty value returns false (not Celsius), including one that matches
            // neither constant.
            return tempScale == SOLNOTECCons.cScaleCelsius;
        }
    }
}
