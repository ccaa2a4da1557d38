/*
 * Collects the string keys of the fan entity model as constants, most of them taken from
 * SOLNOTECCons. Because they are const, each value is copied into the code that uses it at compile
 * time, so a changed SOLNOTECCons value reaches users only when they are rebuilt.
 */
namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Keys of the fan entity model's properties, actions and action arguments.
    /// </summary>
    public static class UI
    {
        public const string LOGPREFIX = "CPLLCSDKDeviceFanModel:";

        public const string DEVICE_ONLINE = SOLNOTECCons.cIsOnline;
        /// <summary>
        /// A literal, unlike the keys around it that come from SOLNOTECCons.
        /// </summary>
        public const string DEVICE_ENABLED = "deviceEnabled";

        public const string DEVICE_ON = SOLNOTECCons.cfIsOn;
        public const string DEVICE_ON_ACTION = SOLNOTECCons.cfOn;
        public const string DEVICE_OFF_ACTION = SOLNOTECCons.cfOff;

        public const string DEVICE_SPEEDS = SOLNOTECCons.cfSpeeds;
        public const string DEVICE_SPEED = SOLNOTECCons.cfSpeed;
        public const string DEVICE_SPEED_ACTION = SOLNOTECCons.cfSetSpeed;
        /// <summary>
        /// The action key and the key of its single argument are separate constants; the mode
        /// action's argument further down uses the generic cfValueArg.
        /// </summary>
        public const string DEVICE_SPEED_ACTION_PARAM = SOLNOTECCons.cfSpeedArg;

        public const string DEVICE_DIRECTION_REVERSE = SOLNOTECCons.cfIsReverse;
        public const string DEVICE_DIRECTION_FORWARD_ON = SOLNOTECCons.cfForward;
        public const string DEVICE_DIRECTION_REVERSE_ON = SOLNOTECCons.cfReverse;

        public const string DEVICE_ECO = SOLNOTECCons.cfIsEco;
        public const string DEVICE_ECO_ON = SOLNOTECCons.cfEcoOn;
        public const string DEVICE_ECO_OFF = SOLNOTECCons.cfEcoOff;

        public const string DEVICE_MODE_LIST = SOLNOTECCons.cfModes;
        public const string DEVICE_MODE = SOLNOTECCons.cfMode;
        public const string DEVICE_MODE_ACTION = SOLNOTECCons.cfSetMode;
        public const string DEVICE_MODE_ACTION_PARAM = SOLNOTECCons.cfValueArg;
    }
}
