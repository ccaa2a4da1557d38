/*
 * Gathers the string keys the SDK matches against entity members, enum type Ids, UI items and
 * configuration fields. Colon-qualified values follow the interface:member form: a lowercase
 * member such as "entry:state" names a property or action, and a capitalised one such as
 * "entry:State" names a data type. Bare values name arguments, units or extension-defined items.
 * Every member is a const string, so its value is compiled into each caller, and editing one
 * requires rebuilding whatever references it. Only the value, never the field name, reaches a
 * comparison, and several values repeat under different fields.
 */
using System;
using System.Text;

namespace SOLNOTEC.SDK
{
    public static class SOLNOTECCons
    {
        /// <summary>
        /// Standard Constants
        /// </summary>
        #region SOLNOTECCons Standard - Onlne
        public const string cIsOnline = "onlineIndicator:isOnline";
        /// <summary>
        /// Same interface:member shape as cIsOnline. Used as a key in a Dictionary&lt;string, …&gt;
        /// with the default comparer, case counts, so "readyIndicator:IsReady" would be a different
        /// key.
        /// </summary>
        public const string cIsReady = "readyIndicator:isReady";
        /// <summary>
        /// Holds the same "value" as cfValueArg, so both fields produce one key.
        /// </summary>
        public const string cValue = "value";
        #endregion
        #region SOLNOTECCons Standard - Property Names
        /// <summary>
        /// The only colon-qualified value in this region, under an extension: prefix. The names
        /// that follow are bare item names.
        /// </summary>
        public const string cPropertyUI = "extension:uiDefinition";
        public const string cMainIcon = "mainIcon";
        public const string cSecIcon = "secIcon";
        public const string cMainTitle = "mainTitle";
        public const string cMainStatus = "mainStatus";
        public const string cControls = "controls";
        /// <summary>
        /// The value is lowercase "cpress", which matches the c-plus-word pattern of the visibility
        /// keys cclose, copen and cstop further down.
        /// </summary>
        public const string cPress = "cpress";
        public const string cPincode = "pinCode";
        public const string cKeypad = "pinKeypad";
        public const string cPin = "pinPin";
        /// <summary>
        /// Holds the same "pinSave" as caSave in the action region, so a lookup by string cannot
        /// tell which field produced it.
        /// </summary>
        public const string cSave = "pinSave";
        public const string cPollingSeconds = "pollingSeconds";
        public const string cPollingEnabled = "pollingEnabled";
        #endregion
        #region SOLNOTECCons Standard - Action Names
        /// <summary>
        /// Pin action values reuse the pin prefix of the property keys above; caSave is the only
        /// one whose string is identical to a property key.
        /// </summary>
        public const string caChange = "pinChange";
        public const string caCheck = "pinCheck";
        public const string caCancel = "pinCancel";
        public const string caSave = "pinSave";
        public const string caKeypress = "pinKeypress";
        #endregion
        #region SOLNOTECCons Standard - Event names
        /// <summary>
        /// Event values here are plain words with no interface prefix, unlike the ce-prefixed entry
        /// keys further down. The ce field prefix alone therefore does not separate event names
        /// from entity members.
        /// </summary>
        public const string ceEnabled = "enableThis";
        public const string ceDisabled = "disableThis";
        public const string cePinUnlocked = "pinUnlocked";
        public const string cePinLocked = "pinLocked";
        #endregion

        /// <summary>
        /// Contact
        /// </summary>
        #region SOLNOTECCons Contact - Action Names
        public const string caEnabled = "enabled";
        /// <summary>
        /// "disabled" mirrors caEnabled's "enabled", and cuEnabled holds that same "enabled" string
        /// as well.
        /// </summary>
        public const string caDisable = "disabled";
        /// <summary>
        /// The caUi* values are bare verbs, while the matching device actions below carry a device
        /// prefix. That keeps "open" and "deviceOpen" distinct keys.
        /// </summary>
        public const string caUiOpen = "open";
        public const string caUiClose = "close";
        public const string caUiToggle = "toggle";
        public const string caUiStop = "stop";
        public const string caOpen = "deviceOpen";
        public const string caClose = "deviceClose";
        public const string caToggle = "deviceToggle";
        public const string caStop = "deviceStop";
        #endregion
        #region SOLNOTECCons Contact - Property Names
        /// <summary>
        /// Icon keys use an ic prefix and label keys a label prefix, and each exists for close,
        /// open and stop.
        /// </summary>
        public const string cpIconClose = "icClose";
        public const string cpIconOpen = "icOpen";
        public const string cpIconStop = "icStop";
        public const string cpLabelClose = "labelClose";
        public const string cpLabelOpen = "labelOpen";
        public const string cpLabelStop = "labelStop";
        /// <summary>
        /// Visibility keys are the letter c followed by the action word, so "cclose" and "close"
        /// differ by that single letter.
        /// </summary>
        public const string cpVisibleClose = "cclose";
        public const string cpVisibleOpen = "copen";
        public const string cpVisibleStop = "cstop";
        /// <summary>
        /// Enable keys hold state words rather than action words: Close maps to "off", Open to "on"
        /// and Stop to "moving".
        /// </summary>
        public const string cpEnableClose = "off";
        public const string cpEnableOpen = "on";
        public const string cpEnableStop = "moving";
        /// <summary>
        /// Bare names, unlike the shadePosition:setPosition entity member held in cwPosSet; the
        /// range key has its own Range suffix.
        /// </summary>
        public const string cpSetPosition = "setPosition";
        public const string cpSetTiltPosition = "setTiltPosition";
        public const string cpSetPositionRange = "setPositionRange";
        /// <summary>
        /// Each tilt and position visibility key starts with "has", separate from the c-prefixed
        /// visibility keys above.
        /// </summary>
        public const string cpVisiblePosition = "hasPosition";
        public const string cpVisibleTiltOn = "hasTiltOpen";
        public const string cpVisibleTiltStop = "hasTiltStop";
        public const string cpVisibleTiltOff = "hasTiltClose";
        public const string cpVisibleTiltPosition = "hasTiltPosition";
        #endregion
        #region SOLNOTECCons Contact - Event names
        /// <summary>
        /// These two keys sit in the event region but use the ca field prefix; they are grouped by
        /// region, not by prefix.
        /// </summary>
        public const string caFeedbackOpen = "feedbackOpened";
        public const string caFeedbackClose = "feedbackClosed";
        /// <summary>
        /// Event values use past forms (opened, closed, stopped) for end states and -ing forms for
        /// motion in progress.
        /// </summary>
        public const string ceOpened = "opened";
        public const string ceOpening = "opening";
        public const string ceClosing = "closing";
        public const string ceClosed = "closed";
        public const string ceStop = "stopped";
        /// <summary>
        /// The ui prefix marks configuration item names. The icon, text and feedback triples that
        /// follow exist for close, open and stop alike.
        /// </summary>
        public const string cUiHome = "uiHome";
        public const string cUiRoom = "uiRoom";
        public const string cUiClick = "uiClick";
        public const string cUiFeedback = "uiFeedback";
        public const string cUiTile = "uiTile";
        public const string cUiPolling = "uiPolling";
        /// <summary>
        /// uiAutoEnabled is the switch and uiAutoSeconds the value that goes with it; uiStopEnabled
        /// stands alone.
        /// </summary>
        public const string cUiAuto = "uiAutoEnabled";
        public const string cUiAutoSeconds = "uiAutoSeconds";
        public const string cUiStop = "uiStopEnabled";
        /// <summary>
        /// Value word order is uiTime then Opening/Closing, the reverse of the field names, so
        /// building these keys from the field names would miss them.
        /// </summary>
        public const string cUiOpeningTime = "uiTimeOpening";
        public const string cUiClosingTime = "uiTimeClosing";
        public const string cUiControlsTitle = "uiControlsTitle";
        public const string cUiCloseIcon = "uiCloseIcon";
        public const string cUiCloseText = "uiCloseText";
        public const string cUiCloseFeedback = "uiCloseFeedback";
        public const string cUiOpenIcon = "uiOpenIcon";
        public const string cUiOpenText = "uiOpenText";
        public const string cUiOpenFeedback = "uiOpenFeedback";
        public const string cUiStopIcon = "uiStopIcon";
        public const string cUiStopText = "uiStopText";
        public const string cUiStopFeedback = "uiStopFeedback";
        #endregion
        #region SOLNOTECCons Contact - Driver Config 
        /// <summary>
        /// Driver-config keys share the ui prefix with the UI items above, except tempScale,
        /// treatAsLight and listName, which are bare.
        /// </summary>
        public const string ciInitialPin = "uiInitialPin";
        public const string ciPinSeconds = "uiPinSeconds";
        public const string ciTempScale = "tempScale";
        public const string ciAsLights = "treatAsLight";
        public const string ciListName = "listName";
        #endregion
        #region SOLNOTECCons Contact - Temperature Scaling
        /// <summary>
        /// Scale names are display text with capitals and, for "As Reported", an embedded space; a
        /// match must reproduce both exactly.
        /// </summary>
        public const string cScaleReported = "As Reported";
        public const string cScaleFahrenheit = "Fahrenheit";
        public const string cScaleCelsius = "Celsius";
        #endregion
        #region  Console Android Linking - Licensing
        /// <summary>
        /// Constants for linking with Extension properties.
        /// </summary>
        public const string cLicenseKey = "licenseKey";
        /// <summary>
        /// SOLNOTECCons Obtain License
        /// </summary>
        public const string cLMOB = "obtainLicense";
        #endregion
        #region Driver Connection Information
        /// <summary>
        /// Constants for retrieving configuration information.
        /// </summary>
        public const string csSOLNOTEC = "SOLNOTEC";
        /// <summary>
        /// csTCP and csSerial name the two connection kinds. The item keys below begin and end with
        /// an underscore, so "_Host_" and "Host" are different strings.
        /// </summary>
        public const string csTCP = "TCP";
        public const string csSerial = "Serial";
        public const string ciHost = "_Host_";
        public const string ciPort = "_Port_";
        public const string ciUsername = "_Username_";
        public const string ciPassword = "_Password_";
        /// <summary>
        /// Channel id and protocol sit between the credential keys and the serial framing keys that
        /// follow.
        /// </summary>
        public const string ciChannel = "_ChannelId_";
        public const string ciProtocol = "_Protocol_";
        /// <summary>
        /// Baud rate, data bits, stop bits, parity and the two handshake keys describe a serial
        /// link.
        /// </summary>
        public const string ciBaudRate = "_BaudRate_";
        public const string ciDataBits = "_DataBits_";
        public const string ciStopBits = "_StopBits_";
        public const string ciParity = "_Parity_";
        public const string ciHW = "_HardwareHandshake_";
        public const string ciSW = "_SoftwareHandshake_";

        #endregion
        #region Console Driver Properties Not Yet Linked
        /// <summary>
        /// Constants for linking with Driver properties.
        /// </summary>
        public const string cUsername = "Username";
        /// <summary>
        /// The capitalised "Password" differs from ciPassword's underscore-wrapped "_Password_", so
        /// the two address different items.
        /// </summary>
        public const string cPassword = "Password";
        #endregion

        #region Console Door Definitions
        /// <summary>
        /// Constants for linking with Door properties.
        /// </summary>
        public const string csEnabled = "savedEnabled";
        /// <summary>
        /// The saved* keys, for enabled, pin code, state and auto-close, share one prefix and
        /// differ only in the suffix.
        /// </summary>
        public const string csPinCode = "savedPincode";
        public const string csState = "savedState";
        public const string csAutoClose = "savedAutoClose";
        #endregion

        #region  Door CrComLib Property Links
        /// <summary>
        ///     Constants for linking with CrestronEnumeratedAttribute properties.
        /// </summary>
        public const string cpRange = "autoRange";
        /// <summary>
        /// "autoClose", the action "setAutoClose" and caAutoClose's "closeAuto" are three distinct
        /// strings despite the shared words.
        /// </summary>
        public const string cpAutoClose = "autoClose";
        public const string caSetAutoClose = "setAutoClose";
        /// <summary>
        /// Holds the same "auto" as caUiAuto.
        /// </summary>
        public const string cpVisibleAuto = "auto";
        public const string cpLabelUnits = "units";
        public const string cpAutoOff = "autoOff";
        public const string caAutoClose = "closeAuto";
        public const string caUiAuto = "auto";
        /// <summary>
        /// Capitalised like unit names; caSeconds equals cunSeconds ("Seconds").
        /// </summary>
        public const string caMinutes = "Minutes";
        public const string caSeconds = "Seconds";
        #endregion

        #region Generic Value Link Constants
        /// <summary>
        ///  Licensing
        /// </summary>
        public const string cLMRequired = "LMRQ";
        #endregion

        #region Light Definitions - lightTunable, lightColor, lightColorTemperature, lightDimmer, lightEmulatedColorTemperature, lightType, lightWarmDimMode
        /// <summary>
        /// The lightTunable mode member. clSetMode is its action, clModeArg the argument name and
        /// clTuningModes the supported-modes list.
        /// </summary>
        public const string clColorMode = "lightTunable:mode";
        public const string clTuningModes = "lightTunable:supportedTuningModes";
        public const string clSetMode = "lightTunable:setMode";
        public const string clModeArg = "mode";
        public const string clSetLevels = "lightTunable:setLevels";
        public const string clLevel = "level";
        public const string clLevelRange = "levelRange";
        /// <summary>
        /// Bare "hue" and "saturation" are argument or field names; the lightColor members are held
        /// in clHueLight and clSatLight.
        /// </summary>
        public const string clHue = "hue";
        public const string clHueLight = "lightColor:hue";
        public const string clHueRange = "lightColor:hueRange";
        public const string clHueSet = "lightColor:setHue";
        public const string clSat = "saturation";
        public const string clSatLight = "lightColor:saturation";
        public const string clSatRange = "lightColor:saturationRange";
        public const string clSatSet = "lightColor:setSaturation";
        /// <summary>
        /// Transition keys exist for hue and saturation here and for each level-based light
        /// interface below.
        /// </summary>
        public const string clHueTransition = "lightColor:hueTransition";
        public const string clSatTransition = "lightColor:saturationTransition";
        public const string clInt = "intensity";
        public const string clIntRange = "intensityRange";
        /// <summary>
        /// lightDimmer, lightColorTemperature and lightEmulatedColorTemperature each get level,
        /// setLevel, raise, lower and levelTransition. Only the dimmer's range is "levelRange"; the
        /// other two use "range".
        /// </summary>
        public const string clLDLevel = "lightDimmer:level";
        public const string clLDSet = "lightDimmer:setLevel";
        public const string clLDRange = "lightDimmer:levelRange";
        public const string clLDRaise = "lightDimmer:raise";
        public const string clLDLower = "lightDimmer:lower";
        public const string clLDTransition = "lightDimmer:levelTransition";
        public const string clTemp = "colorTemperature";
        public const string clTempRange = "lightColorTemperature:range";
        public const string clCTLevel = "lightColorTemperature:level";
        public const string clCTSet = "lightColorTemperature:setLevel";
        public const string clCTRaise = "lightColorTemperature:raise";
        public const string clCTLower = "lightColorTemperature:lower";
        public const string clCTTransition = "lightColorTemperature:levelTransition";
        public const string clEmTemp = "emulatedColorTemperature";
        public const string clEmTempRange = "lightEmulatedColorTemperature:range";
        public const string clEMLevel = "lightEmulatedColorTemperature:level";
        public const string clEMLevelSet = "lightEmulatedColorTemperature:setLevel";
        public const string clEMLevelRaise = "lightEmulatedColorTemperature:raise";
        public const string clEMLevelLower = "lightEmulatedColorTemperature:lower";
        public const string clEMTransition = "lightEmulatedColorTemperature:levelTransition";
        /// <summary>
        /// lightType exposes variant and isUtility; its Variant data type Id is clEnumVariant
        /// below.
        /// </summary>
        public const string clVariant = "lightType:variant";
        public const string clIsUtility = "lightType:isUtility";
        /// <summary>
        /// Warm dim has separate on and off actions plus an isOn state, with no toggle.
        /// </summary>
        public const string clWarmDimOn = "lightWarmDimMode:on";
        public const string clWarmDimOff = "lightWarmDimMode:off";
        public const string clWarmDimIsOn = "lightWarmDimMode:isOn";
        public const string clTransitionTime = "transitionTime";
        public const string clWarmDimMode = "warmDimMode";
        /// <summary>
        /// Unit names capitalised like the others, for color temperature and transition time.
        /// </summary>
        public const string clKelvin = "Kelvin";
        public const string clMilliseconds = "Milliseconds";
        #endregion
        #region Light Definitions - lightsIntegrationPack, light, basicIo
        public const string clAction = "action";
        public const string clIsOn = "light:isOn";
        public const string clOn = "light:on";
        public const string clOff = "light:off";
        /// <summary>
        /// Lowercase forms of CommandFunction's Pulse, High and Low members. Enum.Parse with
        /// ignoreCase maps them; a case-sensitive parse does not.
        /// </summary>
        public const string clPulse = "pulse";
        public const string clHigh = "high";
        public const string clLow = "low";
        /// <summary>
        /// Enum type Ids: a capitalised member after the colon marks a data type rather than a
        /// property.
        /// </summary>
        public const string clEnumTuningMode = "lightTunable:TuningMode";
        public const string clEnumVariant = "lightType:Variant";
        public const string clEnumTransition = "crestron:LevelTransition";
        /// <summary>
        /// Matches CommandFunction's EntityDataType Id character for character.
        /// </summary>
        public const string clEnumCmdFunc = "crestron:CommandFunction";
        #endregion

        #region Lock Definitions - entry, lock, entryUsers
        /// <summary>
        /// Entry actions, including holdOpen, which has no close counterpart.
        /// </summary>
        public const string ceOpen = "entry:open";
        public const string ceClose = "entry:close";
        public const string ceToggle = "entry:toggle";
        public const string ceHoldOpen = "entry:holdOpen";
        /// <summary>
        /// entry:state holds the current value and entry:supportedStates the set it may take.
        /// </summary>
        public const string ceState = "entry:state";
        public const string ceSupportedStates = "entry:supportedStates";
        public const string ceError = "entry:error";
        /// <summary>
        /// Equal to the EntityDataType Ids on EntryState and EntryError.
        /// </summary>
        public const string ceEnumState = "entry:State";
        public const string ceEnumError = "entry:Error";
        /// <summary>
        /// Lock data type Ids (State, EventType, ErrorCode) with no enum shown for them.
        /// </summary>
        public const string ckEnumState = "lock:State";
        public const string ckEnumEventType = "lock:EventType";
        public const string ckEnumErrorCode = "lock:ErrorCode";
        /// <summary>
        /// Lock actions; each set* action pairs with a state key below, for example
        /// setAutoLockDelay with autoLockDelay.
        /// </summary>
        public const string ckLock = "lock:lock";
        public const string ckUnlock = "lock:unlock";
        public const string ckSetAutoLock = "lock:setAutoLock";
        public const string ckSetAutoLockDelay = "lock:setAutoLockDelay";
        public const string ckSetPrivacyMode = "lock:setPrivacyMode";
        /// <summary>
        /// The value spells out "setWrongPinCodeEntryLimit", longer than the field name.
        /// </summary>
        public const string ckSetWrongPinCodeLimit = "lock:setWrongPinCodeEntryLimit";
        public const string ckSetVolumeLevel = "lock:setVolumeLevel";
        public const string ckState = "lock:state";
        public const string ckAutoLockEnabled = "lock:autoLockEnabled";
        public const string ckPrivacyModeEnabled = "lock:privacyModeEnabled";
        public const string ckLastLockEvent = "lock:lastLockEvent";
        public const string ckSupportedLastLockEvents = "lock:supportedLastLockEventTypes";
        /// <summary>
        /// Delay, wrong-pin limit and volume each have a matching Range key for bounds.
        /// </summary>
        public const string ckAutoLockDelay = "lock:autoLockDelay";
        public const string ckAutoLockDelayRange = "lock:autoLockDelayRange";
        public const string ckPinCodeAllChars = "lock:pinCodeSupportsAllCharacters";
        public const string ckWrongPinCodeLimit = "lock:wrongPinCodeEntryLimit";
        public const string ckWrongPinCodeLimitRange = "lock:wrongPinCodeEntryLimitRange";
        public const string ckVolumeLevel = "lock:volumeLevel";
        public const string ckVolumeLevelRange = "lock:volumeLevelRange";
        /// <summary>
        /// Argument names passed with the set* actions above.
        /// </summary>
        public const string ckEnable = "enable";
        public const string ckDelay = "delay";
        public const string ckLimit = "limit";
        /// <summary>
        /// entryUserManagement data type Ids for user, add result, error code and schedule.
        /// </summary>
        public const string cuEnumUser = "entryUserManagement:User";
        public const string cuEnumAddUserResult = "entryUserManagement:AddUserResult";
        public const string cuEnumErrorCode = "entryUserManagement:ErrorCode";
        public const string cuEnumSchedule = "entryUserManagement:Schedule";
        public const string cuPinRange = "entryUserManagement:pinRange";
        public const string cuMaxUsers = "entryUserManagement:maxNumberOfUsers";
        public const string cuUsers = "entryUserManagement:users";
        public const string cuAccessTypes = "entryUserManagement:supportedScheduleAccessTypes";
        /// <summary>
        /// User actions; the bare keys below are their argument names.
        /// </summary>
        public const string cuAddUser = "entryUserManagement:addUser";
        public const string cuRemoveUser = "entryUserManagement:removeUser";
        public const string cuModifyUser = "entryUserManagement:modifyUser";
        /// <summary>
        /// Holds the same "name" as ccSceneName.
        /// </summary>
        public const string cuName = "name";
        public const string cuPin = "pin";
        public const string cuUserId = "userId";
        public const string cuSchedule = "schedule";
        /// <summary>
        /// Holds the same "enabled" as caEnabled.
        /// </summary>
        public const string cuEnabled = "enabled";
        #endregion

        #region Video Source/Destination - panTilt, devicePower, imageZoom,imageFocus, cameraBrightness, cameraPrivacy, sceneController, mediaDevice, mediaStream
        /// <summary>
        /// Eight pan/tilt directions, four straight and four diagonal.
        /// </summary>
        public const string ccLeft = "panTilt:left";
        public const string ccRight = "panTilt:right";
        public const string ccUp = "panTilt:up";
        public const string ccDown = "panTilt:down";
        public const string ccUpLeft = "panTilt:upLeft";
        public const string ccUpRight = "panTilt:upRight";
        public const string ccDownLeft = "panTilt:downLeft";
        public const string ccDownRight = "panTilt:downRight";
        public const string ccCalibrate = "panTilt:calibrate";
        public const string ccSetOrientation = "panTilt:setOrientation";
        /// <summary>
        /// Current angles, with bounds keys giving the limits in each direction.
        /// </summary>
        public const string ccPanAngle = "panTilt:panAngle";
        public const string ccTiltAngle = "panTilt:tiltAngle";
        public const string ccLeftBound = "panTilt:leftBound";
        public const string ccRightBound = "panTilt:rightBound";
        public const string ccTopBound = "panTilt:topBound";
        public const string ccBottomBound = "panTilt:bottomBound";
        /// <summary>
        /// Pan and tilt speed ranges are separate, while zoom has one speedRange.
        /// </summary>
        public const string ccPanSpeedRange = "panTilt:panSpeedRange";
        public const string ccTiltSpeedRange = "panTilt:tiltSpeedRange";
        public const string ccZoomIn = "imageZoom:in";
        public const string ccZoomOut = "imageZoom:out";
        public const string ccZoomSet = "imageZoom:setLevel";
        public const string ccZoomLevel = "imageZoom:level";
        public const string ccZoomRange = "imageZoom:levelRange";
        public const string ccZoomSpeedRange = "imageZoom:speedRange";
        /// <summary>
        /// imageFocus moves with closer and farther, where zoom uses in and out.
        /// </summary>
        public const string ccFocusCloser = "imageFocus:closer";
        public const string ccFocusFarther = "imageFocus:farther";
        public const string ccFocusSet = "imageFocus:setLevel";
        public const string ccFocusTrigger = "imageFocus:trigger";
        /// <summary>
        /// Auto-adjust has enable, disable and an isAutoAdjustEnabled state, a trio repeated for
        /// cameraBrightness.
        /// </summary>
        public const string ccFocusAutoOn = "imageFocus:enableAutoAdjust";
        public const string ccFocusAutoOff = "imageFocus:disableAutoAdjust";
        public const string ccFocusLevel = "imageFocus:level";
        public const string ccFocusRange = "imageFocus:levelRange";
        public const string ccFocusAuto = "imageFocus:isAutoAdjustEnabled";
        public const string ccBrightRaise = "cameraBrightness:raise";
        public const string ccBrightLower = "cameraBrightness:lower";
        /// <summary>
        /// The action is "cameraBrightness:set", not setLevel as with imageZoom and imageFocus.
        /// </summary>
        public const string ccBrightSet = "cameraBrightness:set";
        public const string ccBrightAutoOn = "cameraBrightness:enableAutoAdjust";
        public const string ccBrightAutoOff = "cameraBrightness:disableAutoAdjust";
        public const string ccBrightLevel = "cameraBrightness:level";
        public const string ccBrightRange = "cameraBrightness:levelRange";
        public const string ccBrightAuto = "cameraBrightness:isAutoAdjustEnabled";
        public const string ccPrivacyOn = "cameraPrivacy:enable";
        public const string ccPrivacyOff = "cameraPrivacy:disable";
        public const string ccPrivacy = "cameraPrivacy:isEnabled";
        public const string ccPowerOn = "devicePower:on";
        public const string ccPowerOff = "devicePower:off";
        public const string ccPowerToggle = "devicePower:toggle";
        /// <summary>
        /// Lowercase "state" is the property, while DevicePowerState's Id is "devicePower:State".
        /// </summary>
        public const string ccPowerState = "devicePower:state";
        public const string ccRecallScene = "sceneController:recallScene";
        public const string ccSaveScene = "sceneController:saveScene";
        /// <summary>
        /// numberedScenes lists scenes; recall and save take the sceneId and name arguments below.
        /// </summary>
        public const string ccNumberedScenes = "sceneController:numberedScenes";
        public const string ccNodes = "mediaDevice:nodes";
        public const string ccConnectors = "mediaDevice:connectors";
        public const string ccEncoders = "mediaStream:encoders";
        /// <summary>
        /// Data type Ids for node, connector and encoder items in the lists above.
        /// </summary>
        public const string ccEnumNode = "mediaDevice:Node";
        public const string ccEnumConnector = "mediaDevice:Connector";
        public const string ccEnumEncoder = "mediaStream:Encoder";
        public const string ccNodeCamera = "camera";
        /// <summary>
        /// Holds the same "speed" as cwSpeedArg, cfSpeedArg and cpVisibleSpeed.
        /// </summary>
        public const string ccSpeed = "speed";
        public const string ccPanSpeed = "panSpeed";
        public const string ccTiltSpeed = "tiltSpeed";
        /// <summary>
        /// Bare argument names; the entity properties are the panTilt: keys above.
        /// </summary>
        public const string ccPanAngleArg = "panAngle";
        public const string ccTiltAngleArg = "tiltAngle";
        public const string ccSceneId = "sceneId";
        public const string ccSceneName = "name";
        public const string ccDegrees = "Degrees";
        #endregion

        #region Window Coverings Shade Value Constants
        // shadeController.
        public const string cwOpen = "shade:open";
        /// <summary>
        /// Shade close and stop complete the open/close/stop set; state, type and movementDirection
        /// are readings.
        /// </summary>
        public const string cwClose = "shade:close";
        public const string cwStop = "shade:stop";
        public const string cwState = "shade:state";
        public const string cwType = "shade:type";
        public const string cwDirection = "shade:movementDirection";
        /// <summary>
        /// shadePosition takes the bare "position" argument held in cwPositionArg.
        /// </summary>
        public const string cwPosSet = "shadePosition:setPosition";
        public const string cwPosition = "shadePosition:position";
        public const string cwPosRange = "shadePosition:positionRange";
        public const string cwFullyOpen = "shadePosition:isFullyOpen";
        public const string cwFullyClosed = "shadePosition:isFullyClosed";
        public const string cwLastDirection = "shadePosition:lastMovementDirection";
        public const string cwPosTransition = "shadePosition:levelTransition";
        /// <summary>
        /// Tilt offers open, close and stop only, with no position member.
        /// </summary>
        public const string cwTiltOpen = "shadeTiltPosition:open";
        public const string cwTiltClose = "shadeTiltPosition:close";
        public const string cwTiltStop = "shadeTiltPosition:stop";
        public const string cwPositionArg = "position";
        /// <summary>
        /// Jog open and close are the only shadeJog members.
        /// </summary>
        public const string cwJogOpen = "shadeJog:open";
        public const string cwJogClose = "shadeJog:close";
        /// <summary>
        /// shadeSpeed sets rpm with the "speed" argument; supportedSpeeds and defaultSpeed describe
        /// the choices.
        /// </summary>
        public const string cwSetRpm = "shadeSpeed:setRpm";
        public const string cwRpm = "shadeSpeed:rpm";
        public const string cwSpeeds = "shadeSpeed:supportedSpeeds";
        public const string cwDefaultSpeed = "shadeSpeed:defaultSpeed";
        public const string cwSpeedArg = "speed";
        #endregion

        #region Fan Properties
        /// <summary>
        /// Fan actions; setSpeed and setMode take the "speed" and "value" arguments below.
        /// </summary>
        public const string cfOn = "fan:on";
        public const string cfOff = "fan:off";
        public const string cfSetSpeed = "fan:setSpeed";
        public const string cfForward = "fan:setDirectionForward";
        public const string cfReverse = "fan:setDirectionReverse";
        public const string cfSetMode = "fan:setMode";
        /// <summary>
        /// State keys: isOn, speed, isDirectionReverse and mode, with supportedSpeeds and
        /// supportedModes as lists.
        /// </summary>
        public const string cfIsOn = "fan:isOn";
        public const string cfSpeed = "fan:speed";
        public const string cfSpeeds = "fan:supportedSpeeds";
        public const string cfIsReverse = "fan:isDirectionReverse";
        public const string cfMode = "fan:mode";
        public const string cfModes = "fan:supportedModes";
        public const string cfSpeedArg = "speed";
        public const string cfValueArg = "value";
        /// <summary>
        /// Eco mode follows the enable/disable plus isEnabled pattern.
        /// </summary>
        public const string cfEcoOn = "fan:enableEcoMode";
        public const string cfEcoOff = "fan:disableEcoMode";
        public const string cfIsEco = "fan:isEcoModeEnabled";
        #endregion
        #region Sensors and Meters - Sensors 
        /// <summary>
        /// Boolean sensor readings, one per sensor interface.
        /// </summary>
        public const string cnIsClosed = "contactClosure:isClosed";
        public const string cnIsOccupied = "occupancySensor:isOccupied";
        public const string cnIsWet = "waterSensor:isWet";
        public const string cnIsDetected = "proximitySensor:isObjectDetected";
        /// <summary>
        /// contactClosure has a single cancelForceState, while occupancySensor cancels occupied and
        /// vacant forcing separately.
        /// </summary>
        public const string cnForceClosed = "contactClosure:setForceClosed";
        public const string cnForceOpened = "contactClosure:setForceOpened";
        public const string cnCancelForce = "contactClosure:cancelForceState";
        public const string cnForceOccupied = "occupancySensor:setForceOccupied";
        public const string cnCancelOccupied = "occupancySensor:cancelForceOccupied";
        public const string cnForceVacant = "occupancySensor:setForceVacant";
        public const string cnCancelVacant = "occupancySensor:cancelForceVacant";
        #endregion
        #region SOLNOTECCons Properties - CrComLib
        /// <summary>
        /// Bare sensor item names, no interface prefix.
        /// </summary>
        public const string cnSetOn = "sensorSetOn";
        public const string cnSetOff = "sensorSetOff";
        public const string cnTrue = "sensorTrue";
        public const string cnFalse = "sensorFalse";
        public const string cnTemperature = "temperatureSensor:temperature";
        public const string cnTempUnits = "temperatureSensor:units";
        /// <summary>
        /// Humidity has both relativeLevel and absoluteLevel.
        /// </summary>
        public const string cnHumidity = "humiditySensor:relativeLevel";
        public const string cnAbsHumidity = "humiditySensor:absoluteLevel";
        /// <summary>
        /// Light sensor readings, with range keys for light level and color temperature.
        /// </summary>
        public const string cnLightLevel = "lightSensor:lightLevel";
        public const string cnLightRange = "lightSensor:lightLevelRange";
        public const string cnRelativeLight = "lightSensor:relativeLightLevel";
        public const string cnLightCT = "lightSensor:colorTemperatureLevel";
        public const string cnLightCTRange = "lightSensor:colorTemperatureRange";
        public const string cnPressure = "pressureSensor:level";
        public const string cnPressureUnits = "pressureSensor:units";
        /// <summary>
        /// Internal and external photosensor levels and active-device timeout on occupancySensor.
        /// </summary>
        public const string cnInternalPhoto = "occupancySensor:internalPhotosensorLevel";
        public const string cnExternalPhoto = "occupancySensor:externalPhotosensorLevel";
        public const string cnActiveTimeout = "occupancySensor:activeDeviceTimeout";
        /// <summary>
        /// Air quality readings per pollutant, plus activeWarnings and supportedWarnings lists.
        /// </summary>
        public const string cnAqIndex = "airQualitySensor:airQualityIndex";
        public const string cnAqVoc = "airQualitySensor:vocLevel";
        public const string cnAqCo2 = "airQualitySensor:carbonDioxideLevel";
        public const string cnAqCo = "airQualitySensor:carbonMonoxideLevel";
        public const string cnAqRadon = "airQualitySensor:radonLevel";
        public const string cnAqPm10 = "airQualitySensor:pm10Level";
        public const string cnAqPm2p5 = "airQualitySensor:pm2p5Level";
        public const string cnAqActive = "airQualitySensor:activeWarnings";
        public const string cnAqSupported = "airQualitySensor:supportedWarnings";
        /// <summary>
        /// Power readings; resetEnergy is the only action among them.
        /// </summary>
        public const string cmVoltage = "powerMetering:voltage";
        public const string cmAmperage = "powerMetering:amperage";
        public const string cmPower = "powerMetering:power";
        public const string cmEnergy = "powerMetering:energy";
        public const string cmFrequency = "powerMetering:frequency";
        public const string cmResetEnergy = "powerMetering:resetEnergy";
        #endregion
        #region SOLNOTECCons Units and Attributes
        /// <summary>
        /// Unit names written out in full, such as "PartsPerMillion" rather than an abbreviation.
        /// </summary>
        public const string cunPercentage = "Percentage";
        public const string cunGramsPerM3 = "GramsPerCubicMeter";
        public const string cunLux = "Lux";
        public const string cunPpm = "PartsPerMillion";
        public const string cunBqPerM3 = "BecquerelsPerCubicMeter";
        public const string cunUgPerM3 = "MicrogramsPerCubicMeter";
        public const string cunVolts = "Volts";
        public const string cunAmps = "Amps";
        public const string cunWatts = "Watts";
        public const string cunKwh = "KilowattHours";
        public const string cunHertz = "Hertz";
        /// <summary>
        /// Equal to caSeconds.
        /// </summary>
        public const string cunSeconds = "Seconds";
        #endregion
        #region Fan Control Properties

        /// <summary>
        /// Speed and breeze each have a range, a level, a set action, a level action and a
        /// visibility key.
        /// </summary>
        public const string cpSpeedRange = "speedRange";
        public const string cpSpeedLevel = "speedLevel";
        public const string caSetSpeedLevel = "setSpeedLevel";
        public const string caSpeedLevel = "levelSpeed";
        /// <summary>
        /// Holds the same "speed" as the fan and shade argument keys.
        /// </summary>
        public const string cpVisibleSpeed = "speed";
        public const string caSpeed = "Speed";
        public const string cpBreezeRange = "breezeRange";
        public const string cpBreezeLevel = "breezeLevel";
        public const string caSetBreezeLevel = "setBreezeLevel";
        public const string caBreezeLevel = "levelBreeze";
        public const string cpVisibleBreeze = "breeze";
        /// <summary>
        /// caBreeze and cpVisibleBreeze both hold "breeze".
        /// </summary>
        public const string caBreeze = "breeze";
        public const string cpSpeedVisible = "fancontrols";
        public const string cpBreezeVisible = "breezecontrols";
        /// <summary>
        /// Breeze on/off state keys and their icon keys.
        /// </summary>
        public const string cpBreezeOn = "breezeOn";
        public const string cpBreezeOff = "breezeOff";
        public const string cpBreezeIconOn = "breezeIconOn";
        public const string cpBreezeIconOff = "breezeIconOff";
        /// <summary>
        /// Icon key values differ from the field names; only the value strings are matched.
        /// </summary>
        public const string cpForwardIcon = "onFanRIcon";
        public const string cpReverseIcon = "offFanFIcon";
        /// <summary>
        /// Bare action names, separate from the fan:setDirection* entity members.
        /// </summary>
        public const string caFanForward = "fanforward";
        public const string caFanReverse = "fanreverse";
        #endregion
    }
}
