/*
 * Acts as the driver entity that hosts an extension and holds the shared state its helpers reach
 * through ICPLLCOwner: the settings, the field collection mgr, and the dictionaries of properties,
 * actions, events and type definitions. The constructor wires up the licence and the debug switch,
 * and their callbacks drive isLicensed and isTesting. A subclass calls beginExtension, then
 * standardPromptsExtension or its own fields, then endExtension, which publishes the fields to a
 * configuration controller and by default raises the definition-changed event. Each apply copies
 * the values into mgr, passes on the licence key, updates cover transitions and turns eDict into
 * the returned errors, while onEnd rebuilds the UI settings and calls the subclass hooks.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.SimplSharp;
using SOLNOTEC.BaseClass;
using SOLNOTEC.License;
using SOLNOTEC.SDK.Extension;

namespace SOLNOTEC.SDK.Host
{
    /// <summary>
    /// The host entity of an extension: it owns the device, settings, configuration screen,
    /// properties, actions, events and the licence check, and runs the configuration lifecycle
    /// its helpers call.
    /// </summary>
    public class CPLLCSDKExtension : ReflectedAttributeDriverEntity, ICPLLCOwner, ICPLLCConfigurable, IDisposable
    {
        /// <summary>
        /// These are the names under which standardPromptsExtension adds the fields and PIN
        /// prompts, and initializeUISettings reads the PIN back under the same name.
        /// </summary>
        public const string cFields = "Fields";
        public const string cPin = "Pin";

        /// <summary>
        /// The configuration field collection that every lifecycle step shares. ConfigurationFields
        /// exposes this same reference, so assigning that property changes which collection later
        /// adds, applies and reads use.
        /// </summary>
        protected CPLLCIO mgr;

        private readonly LicenseKey license;
        private readonly SOLNOTECDebugSwitch debugSwitch;
        /// <summary>
        /// Set only when beginExtension adds the licence key field, and ApplyConfigurationItems
        /// hands the key to the licence only then.
        /// </summary>
        private bool hasLicensePrompt;
        /// <summary>
        /// Decides whether endExtension raises the definition-changed event. It stays true unless
        /// beginExtension is called with link false.
        /// </summary>
        private bool linkOnEnd = true;

        /// <summary>
        /// Any exception while setting up the licence or debug switch is only logged, so the entity
        /// is still built with either of them possibly unset and isLicensed left false. That is why
        /// Dispose and toConsole reach them through null checks.
        /// </summary>
        public CPLLCSDKExtension(DriverControllerCreationArgs args, DriverImplementationResources resources, SOLNOTECBaseDevice device, CPLLCSDKDeviceSettings settings, string name)
        {
            Args = args;
            Resources = resources;
            Device = device;
            // A null settings argument becomes a fresh default instance, so the prompt and default
            // flags can be read without checks.
            Settings = settings ?? new CPLLCSDKDeviceSettings();
            Name = name;
            // SOLNOTECAction and SOLNOTECEvent register through owner.Entity, so they add their
            // members to this entity.
            Entity = this;
            // The base gets a name built from the extension name and device id, for example Shade
            // and D1 give Shade.D1.json; a null device leaves the id part empty.
            Base = new CPLLCSDKExtensionBase(this, name + "." + device?.ID + ".json");
            mgr = new CPLLCIO();
            isEnabled = true;
            initializing = true;
            try
            {
                Assembly assembly = GetType().Assembly;
                license = new LicenseKey(assembly);
                // The callbacks are attached before the bundle is set, so they are in place for
                // anything setBundle reports.
                license.onException = onException;
                license.onLicensed = licenseChanged;
                license.onDebugging = debuggingFlagChanged;
                license.setBundle(Settings.licenseBundle);
                isLicensed = license.isLicensed;
                // Debugging also counts as testing here, and this flag is what makes onConsole
                // hand out toConsole.
                isTesting = license.isTesting || license.isDebugging;

                debugSwitch = new SOLNOTECDebugSwitch(assembly, name, false);
                debugSwitch.onException = onException;
                debugSwitch.Start();
            }
            catch (Exception e)
            {
                onException(nameof(CPLLCSDKExtension), e);
            }
        }

        #region ICPLLCOwner

        public string Name { get; }
        public SOLNOTECBaseDevice Device { get; }
        public bool isTesting { get; set; }
        public bool isLicensed { get; set; }
        public bool isInitialized { get; set; }
        public bool initializing { get; set; }
        public bool isEnabled { get; set; }
        public bool isPolling { get; private set; }
        public CPLLCIO ConfigurationFields { get => mgr; set => mgr = value; }
        public DriverControllerCreationArgs Args { get; set; }
        public DriverImplementationResources Resources { get; set; }
        public DataDrivenConfigurationController ConfigurationController { get; set; }
        public DataDrivenConfigurationControllerArgs cfgArgs { get; set; }
        public ReflectedAttributeDriverEntity Entity { get; set; }
        public CPLLCSDKExtensionBase Base { get; set; }
        public CPLLCSDKDeviceSettings Settings { get; set; }
        public IComponentLogger Logger { get; set; }
        public DriverEntityTransportTxChannel Transport { get; set; }
        public Dictionary<string, ICPLLCAttribute> Attributes { get; set; } = new Dictionary<string, ICPLLCAttribute>();
        public Dictionary<string, ICPLLCProperty> Properties { get; set; } = new Dictionary<string, ICPLLCProperty>();
        public Dictionary<string, ICPLLCTypeDefinition> TypeDefinitions { get; set; } = new Dictionary<string, ICPLLCTypeDefinition>();
        public Dictionary<string, SOLNOTECEvent> Events { get; set; } = new Dictionary<string, SOLNOTECEvent>();
        public Dictionary<string, SOLNOTECAction> Actions { get; set; } = new Dictionary<string, SOLNOTECAction>();
        public Dictionary<string, string> eDict { get; set; } = new Dictionary<string, string>();

        #endregion

        #region Console

        /// <summary>
        /// Console output is only handed out while testing.
        /// </summary>
        public Action<string> onConsole => isTesting ? toConsole : (Action<string>)null;

        public void toConsole(string message)
        {
            // Each message goes to the processor console and, when the debug switch has a logger,
            // to that logger as well, both prefixed with the entity name.
            CrestronConsole.PrintLine(Name + ": " + message);
            debugSwitch?.Logger?.Log(Name + ": " + message);
        }

        public void onException(string area, Exception e)
        {
            // Exceptions go to the error log whatever isTesting is, prefixed with the entity name
            // and the calling area.
            ErrorLog.Error(Name + ": " + area + ": " + e);
        }

        #endregion

        #region Lifecycle

        public virtual void beginExtension(bool establishSOLNOTEC = false, bool link = true)
        {
            onConsole?.Invoke($"beginExtension {establishSOLNOTEC} {link}");
            linkOnEnd = link;
            if (establishSOLNOTEC)
            {
                // Recorded so that ApplyConfigurationItems passes the applied key to the licence;
                // without this field there is no key to read.
                hasLicensePrompt = true;
                mgr.addString(SOLNOTECCons.cLicenseKey, Settings.licenseKey, Settings.licenseBundle, string.Empty, false, false);
            }
        }

        public virtual void standardPromptsExtension()
        {
            onConsole?.Invoke("standardPromptsExtension");
            // Both screen fields are added under one switch, and initializeUISettings reads them
            // back under the same switch, falling back to the defaults when it is off.
            if (Settings.promptScreen)
            {
                mgr.addBool(SOLNOTECCons.cUiHome, SOLNOTECCons.cUiHome, Settings.uiTitle, Settings.defHome);
                mgr.addBool(SOLNOTECCons.cUiRoom, SOLNOTECCons.cUiRoom, Settings.uiTitle, Settings.defRoom);
            }
            // Each optional field is added only when its prompt flag is set, and the same flags
            // later decide whether a value is read from mgr or taken from the defaults.
            if (Settings.promptClick) mgr.addBool(SOLNOTECCons.cUiClick, SOLNOTECCons.cUiClick, null, Settings.defClick);
            if (Settings.promptFields) mgr.addBool(cFields, cFields, null, false);
            if (Settings.promptPin) mgr.addString(cPin, cPin, null, string.Empty, false, false);
            if (Settings.promptAuto) mgr.addBool(SOLNOTECCons.cUiAuto, SOLNOTECCons.cUiAuto, null, false);
            if (Settings.promptFeedback) mgr.addBool(SOLNOTECCons.cUiFeedback, SOLNOTECCons.cUiFeedback, null, Settings.defFeedback);
            if (Settings.promptTileOnly) mgr.addBool(SOLNOTECCons.cUiTile, SOLNOTECCons.cUiTile, null, Settings.defTileOnly);
            if (Settings.promptIcons) mgr.addString(SOLNOTECCons.cUiCloseIcon, SOLNOTECCons.cUiCloseIcon, null, Settings.iconClose, false, false);
            // Goes through the virtual pollingExtension, so a subclass can replace the polling
            // fields.
            if (Settings.promptPolling) pollingExtension();
        }

        public virtual void pollingExtension()
        {
            mgr.addPolling(Device);
        }

        /// <summary>
        /// Hands every field added so far to a configuration controller that applies through func.
        /// </summary>
        public virtual void endExtension(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            onConsole?.Invoke("endExtension");
            // ConfigurationController is replaced on every call, so calling endExtension again
            // builds a fresh controller from the current fields.
            var controller = new DelegateDataDrivenConfigurationController(func);
            mgr.publish(controller);
            ConfigurationController = controller;
            if (linkOnEnd)
            {
                extensionLink();
            }
        }

        public virtual void extensionLink()
        {
            // Raises the entity's definition-changed event. endExtension calls this only when
            // linkOnEnd is set.
            RaiseDefinitionChangedEvent();
        }

        public virtual void beginProperties(string item = "")
        {
            // beginProperties, beginActions and beginEvents are virtual and only log their section
            // here.
            onConsole?.Invoke("beginProperties " + item);
        }

        public virtual void beginActions(string item = "")
        {
            onConsole?.Invoke("beginActions " + item);
        }

        public virtual void beginEvents(string item = "")
        {
            onConsole?.Invoke("beginEvents " + item);
        }

        /// <summary>
        /// Applies the standard prompts' values to the settings.
        /// </summary>
        public virtual void initializeUISettings()
        {
            // When a prompt was added, its applied field value wins; otherwise the setting keeps
            // its configured default, so a field that was never added is never read.
            Settings.hasHome = Settings.promptScreen ? mgr.getBool(SOLNOTECCons.cUiHome) : Settings.defHome;
            Settings.hasRoom = Settings.promptScreen ? mgr.getBool(SOLNOTECCons.cUiRoom) : Settings.defRoom;
            Settings.hasClick = Settings.promptClick ? mgr.getBool(SOLNOTECCons.cUiClick) : Settings.defClick;
            Settings.hasTileOnly = Settings.promptTileOnly ? mgr.getBool(SOLNOTECCons.cUiTile) : Settings.defTileOnly;
            // A PIN counts only when its prompt exists and the applied text is non-empty, so an
            // empty PIN turns hasPin off.
            Settings.hasPin = Settings.promptPin && !string.IsNullOrEmpty(mgr.getString(cPin));
            // Without the icon prompt, iconClose keeps its configured value.
            if (Settings.promptIcons) Settings.iconClose = mgr.getString(SOLNOTECCons.cUiCloseIcon);
        }

        /// <summary>
        /// Copies the applied opening and closing times (seconds) to the cover device (milliseconds).
        /// </summary>
        public virtual void updateTransition()
        {
            onConsole?.Invoke("updateTransition");
            // Only a cover device has transition times; any other device is left unchanged.
            if (Device is SOLNOTECCoverDevice cover)
            {
                // For example, an applied opening time of 12 becomes 12000.
                cover.transitionOpen = mgr.getLong(SOLNOTECCons.cUiOpeningTime) * 1000;
                cover.transitionClose = mgr.getLong(SOLNOTECCons.cUiClosingTime) * 1000;
            }
        }

        public virtual void updateState()
        {
            // Marks the end of setup: initializing turns off and isInitialized turns on.
            initializing = false;
            isInitialized = true;
        }

        public virtual bool initializeHasAuto()
        {
            // Auto has no configured default, so without its prompt the answer is false, unlike
            // feedback below, which falls back to defFeedback.
            return Settings.promptAuto && mgr.getBool(SOLNOTECCons.cUiAuto);
        }

        public virtual bool initializeFeedbackOnly()
        {
            return Settings.promptFeedback ? mgr.getBool(SOLNOTECCons.cUiFeedback) : Settings.defFeedback;
        }

        public virtual void startPolling()
        {
            // Only the isPolling flag changes here, and Dispose calls stopPolling first.
            isPolling = true;
        }

        public virtual void stopPolling()
        {
            isPolling = false;
        }

        public virtual void licenseStateChanged(bool state)
        {
            onConsole?.Invoke("licenseStateChanged " + state);
            // isLicensed is updated before onUpdate runs, so the hook sees the new state.
            isLicensed = state;
            onUpdate();
        }

        /// <summary>
        /// debuggingChanged, onInitialize and onUpdate are empty virtual hooks and do nothing
        /// unless a subclass overrides them.
        /// </summary>
        public virtual void debuggingChanged(bool on)
        {
        }

        public virtual void onInitialize()
        {
        }

        public virtual void onUpdate()
        {
        }

        /// <summary>
        /// The UI is rebuilt once configuration ended without errors.
        /// </summary>
        protected void onEnd()
        {
            // Settings are refreshed from the applied fields first, so onInitialize and onUpdate
            // work from the current values.
            initializeUISettings();
            onInitialize();
            onUpdate();
        }

        #endregion

        #region Configuration

        protected virtual ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
        {
            // Errors from an earlier apply are dropped before this one collects its own into
            // eDict.
            eDict.Clear();
            // The values are copied into the fields first, and the returned list is then checked
            // for the licence key's name.
            List<string> changed = mgr.apply(values);
            if (hasLicensePrompt)
            {
                // The second argument tells the licence whether the key field changed in this
                // apply, and the third passes the key's current text.
                license?.applyKey(true, changed.Contains(SOLNOTECCons.cLicenseKey), mgr.getString(SOLNOTECCons.cLicenseKey));
            }
            if (Settings.promptTransition)
            {
                // Runs on every apply while transitions are prompted, so the cover times follow
                // the latest values.
                updateTransition();
            }
            return handleApplyConfigurationItemsReturn();
        }

        protected ConfigurationItemErrors handleApplyConfigurationItemsReturn()
        {
            // The error flag on the base is set from eDict on every return, and a null result
            // means the apply had no errors. For example, one entry for cPin yields an error set
            // with that single key.
            Base._hasError = eDict.Count > 0;
            if (eDict.Count == 0)
            {
                return null;
            }
            var errors = new ConfigurationItemErrors();
            foreach (var e in eDict)
            {
                errors[e.Key] = e.Value;
            }
            return errors;
        }

        #endregion

        #region Licence

        private void licenseChanged()
        {
            // Reads the licence's current state rather than a value passed in.
            licenseStateChanged(license.isLicensed);
        }

        private void debuggingFlagChanged()
        {
            // From here on, isTesting follows the debugging flag alone, which switches onConsole
            // output on or off for every later call.
            isTesting = license.isDebugging;
            onConsole?.Invoke("debugging " + license.isDebugging);
            debuggingChanged(license.isDebugging);
        }

        #endregion

        public virtual void Dispose()
        {
            // Polling is stopped before the debug switch and licence are released, and either of
            // those may be unset if the constructor failed.
            stopPolling();
            debugSwitch?.Dispose();
            license?.Dispose();
        }
    }
}
