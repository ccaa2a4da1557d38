/*
 * Builds an overview UI for up to a fixed number of HVAC devices. Each added device gets a status
 * button on an "Overview" page and a numbered page that hosts its own HVAC extension UI. The owner
 * runs setup in stages (properties, linking, attribute retrieval, actions, then initialization and
 * updates), and flags record which stages have run so addDevice can replay them for devices added
 * later. _overviewItems is shared under a lock, and a device's position in it selects its button,
 * its "Device:n" and "Navigation:n" names and its extension's numeric base. Updates pass from each
 * extension to its matching button, and extension callbacks refresh that button and the style
 * values.
 */
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Extension;
using Crestron.DeviceDrivers.SDK.EntityModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SOLNOTEC.SDK.Device
{
    public class CPLLCSDKDeviceHVACOverview : ICPLLCDevice, ICPLLCDeviceExtension, IDisposable
    {
        /// <summary>
        /// Default button count when the constructor gets no maximum; the pin-code extension is
        /// also built with this value, whatever maximum is passed.
        /// </summary>
        public const int cMaximum = 20;

        /// <summary>
        /// Backing store for onConsole. Link and connectOverviewItem hand this field to child
        /// extensions directly, so the children get it even when the onConsole getter would return
        /// null.
        /// </summary>
        private Action<string> _consoleActivity;
        /// <summary>
        /// Called from each catch block with the failing method's name. Its current value is copied
        /// into children during Link and connectOverviewItem, so reassigning it later does not
        /// reach children already linked.
        /// </summary>
        public Action<string, Exception> onException;

        private readonly ICPLLCOwner _owner;
        private readonly CPLLCSDKDeviceSettings _settings;
        private readonly CPLLCSDKExtensionUIScreen _uiScreen;
        private readonly CPLLCSDKExtensionUIPinCode _uiPinCode;
        /// <summary>
        /// One status button per overview slot, all created in the constructor; its count is
        /// Maximum and never changes afterwards.
        /// </summary>
        private readonly List<CPLLCSDKExtensionUIStatusButton> _buttons = new List<CPLLCSDKExtensionUIStatusButton>();
        /// <summary>
        /// Device and extension pairs in the order they were added; a pair's list index is its
        /// slot. Every access locks on this list.
        /// </summary>
        private readonly List<(CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension)> _overviewItems = new List<(CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension)>();
        /// <summary>
        /// Display-name overrides from setName, keyed case-insensitively by device ID. Entries may
        /// exist for devices not yet added, and a later addDevice picks them up through
        /// resolveOverviewItemName.
        /// </summary>
        private readonly Dictionary<string, string> _labelsByDeviceID = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The four flags below are set by Link, establishProperties, establishActions and
        /// RetrieveAttributes; nothing shown clears them. addDevice reads them to catch a new
        /// device up.
        /// </summary>
        private bool _connected;
        private bool _establishedProperties;
        private bool _establishedActions;
        private bool _establishedAttributes;

        /// <summary>
        /// A maximum below 1 still yields one button. Button i gets navigation "Navigation:{i+1}"
        /// and the number 100 + i, so maximum 3 gives 100, 101 and 102 with Navigation:1 to
        /// Navigation:3.
        /// </summary>
        public CPLLCSDKDeviceHVACOverview(ICPLLCOwner owner, SOLNOTECBaseDevice device, int maximum = cMaximum)
        {
            _owner = owner;
            _settings = owner.Settings;

            _uiScreen = new CPLLCSDKExtensionUIScreen(_owner, device, _settings, 10);
            _uiPinCode = new CPLLCSDKExtensionUIPinCode(_owner, device, _settings, cMaximum);

            for (int i = 0; i < Math.Max(1, maximum); i++)
            {
                CPLLCSDKUIXButton uiButton = new CPLLCSDKUIXButton()
                {
                    index = i,
                    hasAction = true,
                    hasNavigation = true,
                    navigation = generateButtonNavigation(i),
                    hasStatusIcon = true,
                    text = "Unknown Device",
                    uiText = "---",
                    uiFeedback = string.Empty,
                    icon = string.Empty,
                };

                CPLLCSDKExtensionUIStatusButton button = new CPLLCSDKExtensionUIStatusButton(_owner, _settings.coverType, 100 + i, uiButton)
                {
                    hasSequence = false,
                    hasEvent = false,
                };

                _buttons.Add(button);
            }
        }

        public Action<string> onConsole
        {
            // Returns the console delegate only while the owner reports testing; a null owner
            // counts as testing through the ?? true fallback.
            get { return (_owner?.isTesting ?? true) ? _consoleActivity : null; }
            set
            {
                _consoleActivity = value;
            }
        }

        /// <summary>
        /// Read under the list lock, so it matches the list at a single moment.
        /// </summary>
        public int Count
        {
            get
            {
                lock (_overviewItems)
                    return _overviewItems.Count;
            }
        }

        /// <summary>
        /// Slot capacity equals the number of buttons built in the constructor.
        /// </summary>
        public int Maximum
        {
            get { return _buttons.Count; }
        }

        /// <summary>
        /// One-based: index 0 gives "Navigation:1". Used as the button's navigation target, the
        /// device page ID in getContent and the key for the page subtitle property.
        /// </summary>
        private static string generateButtonNavigation(int index)
        {
            return string.Format("Navigation:{0}", index + 1);
        }

        /// <summary>
        /// One-based: index 0 gives "Device:1". Names the property holding the slot's display name
        /// and the subpage opened when that device page plays.
        /// </summary>
        private static string generateSubPage(int index)
        {
            return string.Format("Device:{0}", index + 1);
        }

        /// <summary>
        /// Children are disposed before the list is cleared, so Count reads 0 afterwards and
        /// updateOverviewButton finds no index for old items.
        /// </summary>
        public void Dispose()
        {
            _uiScreen?.Dispose();
            _uiPinCode?.Dispose();

            foreach (CPLLCSDKExtensionUIStatusButton button in _buttons)
                button.Dispose();

            lock (_overviewItems)
            {
                foreach ((CPLLCHVACDevice _, CPLLCSDKExtensionUIHVAC extension) in _overviewItems)
                    extension.Dispose();

                _overviewItems.Clear();
            }
        }

        /// <summary>
        /// Wires console, exception and press callbacks into the pin code and every button, then
        /// links each existing overview item. Devices added after this point are linked by
        /// addDevice instead.
        /// </summary>
        public void Link()
        {
            try
            {
                onConsole?.Invoke(string.Format("{0}() isTesting:{1}", MethodBase.GetCurrentMethod().Name, _settings.isTesting));

                _uiScreen.onConsole = _consoleActivity;
                _uiScreen.onException = onException;

                _uiPinCode.onConsole = _consoleActivity;
                _uiPinCode.onException = onException;
                _uiPinCode.Link(_settings.isTesting);
                _uiPinCode.onPinLocked = pinLocked;
                _uiPinCode.onPinUnLocked = pinUnLocked;

                foreach (CPLLCSDKExtensionUIStatusButton button in _buttons)
                {
                    button.onConsole = _consoleActivity;
                    button.onException = onException;
                    // Every status-button press extends the pin-code timer through buttonPressed.
                    button.onButtonPressed = buttonPressed;
                }

                lock (_overviewItems)
                {
                    foreach ((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) in _overviewItems)
                        connectOverviewItem((device, extension));

                    // Set inside the same lock as the loop, so an item added to the list after
                    // this lock is released sees the flag and gets linked by addDevice.
                    _connected = true;
                }
            }
            catch (Exception ex)
            {
                onException?.Invoke($"{nameof(Link)}()", ex);
            }
        }

        /// <summary>
        /// The lambdas capture this item tuple, so a press or state change on the extension
        /// refreshes the button found by looking the tuple up in the list again.
        /// </summary>
        private void connectOverviewItem((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item)
        {
            onConsole?.Invoke("connectOverviewItem() name:" + item.device.Name);

            item.extension.onConsole = _consoleActivity;
            item.extension.onException = onException;
            item.extension.onButtonPressed = () => itemButtonPressed(item);
            item.extension.onStateChanged = (label, icon) => itemStateChanged(item);
            item.extension.Link(_settings.isTesting);
        }

        /// <summary>
        /// Returns false for a null device, an ID already present (compared case-insensitively) or
        /// a full list. The new slot index is the current count, so the first device takes slot 0
        /// and the third slot 2.
        /// </summary>
        public bool addDevice(CPLLCHVACDevice device)
        {
            try
            {
                onConsole?.Invoke("addDevice() ID:" + device?.ID + " name:" + device?.Name);

                if (device == null)
                    return false;

                (CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item;
                int index;

                lock (_overviewItems)
                {
                    if (_overviewItems.Any(existing => string.Equals(existing.device.ID, device.ID, StringComparison.OrdinalIgnoreCase)) || _overviewItems.Count >= Maximum)
                        return false;

                    index = _overviewItems.Count;

                    // Each extension gets its own settings: cover type set to the device name,
                    // save state, actions and events turned off, and marked as shown in the
                    // overview. Display flags are copied from the overview's settings.
                    CPLLCSDKDeviceSettings newSettings = new CPLLCSDKDeviceSettings
                    {
                        coverType = device.Name,
                        isDevice = _settings.isDevice,
                        isTesting = _settings.isTesting,
                        tempScale = _settings.tempScale,
                        useSaveState = false,
                        hasActions = false,
                        hasEvents = false,
                        inOverview = true
                    };

                    // Extension bases step by 100 from 1000: slot 0 gets 1000, slot 2 gets 1200.
                    item = (device, new CPLLCSDKExtensionUIHVAC(_owner, device, newSettings, 1000 + (index * 100), false));
                    _overviewItems.Add(item);
                }

                // A device added late has to catch up on every setup stage that already ran. These
                // checks replay properties, linking, attribute retrieval and actions in the same
                // order the owner runs them for devices added early.
                if (_establishedProperties)
                    establishOverviewItemProperties(index, item);

                if (_connected)
                    connectOverviewItem(item);

                if (_establishedAttributes)
                    item.extension.retrieveAttributes();

                if (_establishedActions)
                    item.extension.establishActions();

                // After initialization the new item needs its own UI initialized, UIContent
                // rebuilt so its button and page appear, its button filled in and the room count
                // style refreshed.
                if (_owner.isInitialized)
                {
                    item.extension.initializeUI();
                    enableDisableUI(true);
                    updateOverviewButton(item);
                    updateOverviewStyleValues();
                }

                return true;
            }
            catch (Exception ex)
            {
                onException?.Invoke($"{nameof(addDevice)}()", ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the default tuple, with both members null, when nothing matches; callers compare
        /// against default. A null device matches only an item whose ID is null.
        /// </summary>
        private (CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) getOverviewItem(SOLNOTECBaseDevice device)
        {
            lock (_overviewItems)
                return _overviewItems.FirstOrDefault(item => string.Equals(item.device.ID, device?.ID, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns -1 when the tuple is not in the list.
        /// </summary>
        private int getOverviewItemIndex((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item)
        {
            lock (_overviewItems)
                return _overviewItems.IndexOf(item);
        }

        /// <summary>
        /// An override wins only if it is not blank. setName with "  " stores an empty string, so
        /// the device's own Name is shown.
        /// </summary>
        private string resolveOverviewItemName((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item)
        {
            lock (_labelsByDeviceID)
            {
                if (_labelsByDeviceID.TryGetValue(item.device.ID, out string overrideLabel) && !string.IsNullOrWhiteSpace(overrideLabel))
                    return overrideLabel;
            }

            return item.device.Name;
        }

        /// <summary>
        /// Stores the trimmed label even when the device is not in the overview yet. For a listed
        /// device it rewrites the Device:n property once properties exist and refreshes the button
        /// once initialized.
        /// </summary>
        public void setName(SOLNOTECBaseDevice device, string name)
        {
            try
            {
                onConsole?.Invoke($"{nameof(setName)}() ID:{device?.ID} name:{name}");

                if (device == null)
                    return;

                lock (_labelsByDeviceID)
                    _labelsByDeviceID[device.ID] = (name ?? string.Empty).Trim();

                (CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item = getOverviewItem(device);
                if (item == default((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension)))
                    return;

                int index = getOverviewItemIndex(item);

                if (_establishedProperties && index >= 0)
                    ((SOLNOTECProperty<string>)_owner.Properties[generateSubPage(index)]).Value = resolveOverviewItemName(item);

                if (_owner.isInitialized)
                    updateOverviewButton(item);
            }
            catch (Exception ex)
            {
                onException?.Invoke($"{nameof(setName)}()", ex);
            }
        }

        /// <summary>
        /// Relies on the "Licensed" property created in establishProperties.
        /// </summary>
        public void licenseStateChanged(bool state)
        {
            ((SOLNOTECProperty<bool>)_owner.Properties["Licensed"]).Value = state;
        }

        /// <summary>
        /// Only the screen and pin-code attributes are registered here, between beginExtension and
        /// endExtension; func is handed to endExtension.
        /// </summary>
        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                onConsole?.Invoke($"{nameof(establishAttributes)}()");

                _owner.beginExtension();

                _uiScreen.establishAttributes();
                _uiPinCode.establishAttributes();

                _owner.endExtension(func);
            }
            catch (Exception ex)
            {
                onException?.Invoke($"{nameof(establishAttributes)}()", ex);
            }
        }

        /// <summary>
        /// The pin code is read first so _settings.hasPin is current before enableDisableUI builds
        /// the header, which takes hasPin.
        /// </summary>
        public void RetrieveAttributes()
        {
            onConsole?.Invoke($"{nameof(RetrieveAttributes)}()");

            _uiPinCode.retrieveAttributes();
            _settings.hasPin = _uiPinCode.hasPinCode;

            _uiScreen.retrieveAttributes();

            lock (_overviewItems)
            {
                foreach ((CPLLCHVACDevice _, CPLLCSDKExtensionUIHVAC extension) in _overviewItems)
                    extension.retrieveAttributes();
            }

            // Set before rebuilding content; devices added afterwards retrieve their attributes in
            // addDevice.
            _establishedAttributes = true;
            enableDisableUI(true);
        }

        /// <summary>
        /// Order is base UI and main properties, then Licensed defaulting to true, then pin code
        /// and buttons, then the per-slot properties. Slots are configured from a copy taken under
        /// the lock, with list position as the index.
        /// </summary>
        public void establishProperties()
        {
            try
            {
                onConsole?.Invoke($"{nameof(establishProperties)}()");

                _owner.Base.establishPropertiesUI();
                _owner.Base.establishPropertiesMain();

                _owner.Properties["Licensed"] = new SOLNOTECProperty<bool>(_owner, "Licensed", null, null, null, null, false, true, false, null, null, null)
                {
                    Value = true,
                };

                _uiPinCode.establishProperties();

                foreach (CPLLCSDKExtensionUIStatusButton button in _buttons)
                    button.establishProperties();

                _establishedProperties = true;

                List<(CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension)> items;

                lock (_overviewItems)
                    items = _overviewItems.ToList();

                for (int i = 0; i < items.Count; i++)
                    establishOverviewItemProperties(i, items[i]);
            }
            catch (Exception ex)
            {
                onException?.Invoke($"{nameof(establishProperties)}()", ex);
            }
        }

        /// <summary>
        /// Creates the slot's Device:n name property and an empty subtitle property for its
        /// Navigation:n page, then the extension's own properties. Called either from
        /// establishProperties or from addDevice for late devices.
        /// </summary>
        private void establishOverviewItemProperties(int index, (CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item)
        {
            onConsole?.Invoke($"{nameof(establishOverviewItemProperties)}() index:{index} name:{item.device.Name}");
            _owner.Properties[generateSubPage(index)] = new SOLNOTECProperty<string>(_owner, generateSubPage(index), null, null, null, null, false, true, false, null, null, null)
            {
                Value = resolveOverviewItemName(item)
            };

            _owner.Properties[CPLLCSDKUIX.uiPageSubTitle(generateButtonNavigation(index))] = new SOLNOTECProperty<string>(_owner, CPLLCSDKUIX.uiPageSubTitle(generateButtonNavigation(index)), null, null, null, null, false, true, false, null, null, null)
            {
                Value = string.Empty
            };

            item.extension.establishProperties();
        }

        /// <summary>
        /// Pin code and buttons first, then the flag, then each existing item; devices added later
        /// run establishActions in addDevice.
        /// </summary>
        public void establishActions()
        {
            onConsole?.Invoke($"{nameof(establishActions)}()");

            _uiPinCode.establishActions();

            foreach (CPLLCSDKExtensionUIStatusButton button in _buttons)
                button.establishActions();

            _establishedActions = true;

            lock (_overviewItems)
            {
                foreach ((CPLLCHVACDevice _, CPLLCSDKExtensionUIHVAC extension) in _overviewItems)
                    extension.establishActions();
            }
        }

        /// <summary>
        /// Only the pin code registers events; overview extensions are built with events turned
        /// off.
        /// </summary>
        public void establishEvents()
        {
            onConsole?.Invoke("establishEvents()");
            _uiPinCode.establishEvents();
        }

        /// <summary>
        /// Does nothing beyond logging; initialization happens lazily in updateUIInitialize.
        /// </summary>
        public void handleInitialization()
        {
            onConsole?.Invoke("handleInitialization()");
        }

        /// <summary>
        /// The state argument only appears in the log; the content is rebuilt and written to
        /// UIContent either way.
        /// </summary>
        public void enableDisableUI(bool state)
        {
            onConsole?.Invoke($"{nameof(enableDisableUI)}() state:{state}");

            string uiContent = getContent();

            using (this._owner.Base.PropertyChangeTracker.StartBatchedUpdate())
                ((SOLNOTECProperty<string>)_owner.Properties["UIContent"]).Value = uiContent;

            onConsole?.Invoke("enableDisableUI() content" + Environment.NewLine + uiContent);
        }

        /// <summary>
        /// Emits one button per occupied slot, not per created button. With one device the button
        /// uses width 12 and sits directly on the Overview page; with several, each uses 15 inside
        /// a "Devices" group. Each device also gets a Navigation:n page whose play action opens its
        /// Device:n subpage "Overview".
        /// </summary>
        private string getContent()
        {
            onConsole?.Invoke($"{nameof(getContent)}() hasHome:{_settings.hasHome} hasRoom:{_settings.hasRoom} hasClick:{_settings.hasClick} hasPin:{_settings.hasPin}");

            List<(CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension)> items;

            lock (_overviewItems)
                items = _overviewItems.ToList();

            StringBuilder content = new StringBuilder();

            // i stays below Maximum because addDevice refuses items past the button count, so
            // _buttons[i] always exists.
            for (int i = 0; i < items.Count; i++)
                content.Append(_buttons[i].createUI(items.Count > 1 ? 15 : 12));

            StringBuilder devicePages = new StringBuilder();

            for (int i = 0; i < items.Count; i++)
            {
                devicePages.Append(
                    CPLLCSDKUIX.uiPageBegin(generateButtonNavigation(i), "onplay:{system:{subpageView:{pageId:\"" + generateSubPage(i) + "\",subPageId:\"Overview\"}}}") +
                        CPLLCSDKUIX.uiControlGroupBegin(12) +
                            items[i].extension.createUI(15) +
                        CPLLCSDKUIX.uiControlGroupEnd(12) +
                    CPLLCSDKUIX.uiPageEnd());
            }

            // Final layout: header built from the settings flags, the Overview page with the pin
            // code and the buttons, the device pages, then the footer.
            return
                CPLLCSDKUIX.uiHeader(_settings.hasHome, _settings.hasRoom, _settings.hasClick, _settings.hasTileOnly, _settings.hasPin) +
                    CPLLCSDKUIX.uiPageBegin("Overview", true) +
                        _uiPinCode.createUI(15) +
                        (items.Count > 1 ? CPLLCSDKUIX.uiControlGroupBegin("Devices", 12) + content.ToString() + CPLLCSDKUIX.uiControlGroupEnd(12) : content.ToString()) +
                    CPLLCSDKUIX.uiPageEnd() +
                    devicePages.ToString() +
                CPLLCSDKUIX.uiFooter(string.Empty);
        }

        /// <summary>
        /// Ignores unknown devices, and any device while the owner has an error, is initializing or
        /// is unlicensed. The first accepted call runs updateUIInitialize before refreshing this
        /// one item and its button.
        /// </summary>
        public void update(SOLNOTECBaseDevice device)
        {
            try
            {
                onConsole?.Invoke($"{nameof(update)}() ID:{device?.ID}");

                (CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item = getOverviewItem(device);
                if (item == default((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension)) || _owner.Base._hasError || _owner.initializing || !_owner.isLicensed)
                    return;

                if (!_owner.isInitialized)
                    updateUIInitialize();

                if (_settings.isDevice)
                    item.extension.updateDeviceValues();

                item.extension.updateUI(true);
                updateOverviewButton(item);
            }
            catch (Exception ex)
            {
                onException?.Invoke($"{nameof(update)}()", ex);
            }
        }

        /// <summary>
        /// Full refresh of every slot; the guards are in updateUI.
        /// </summary>
        public void update()
        {
            onConsole?.Invoke($"{nameof(update)}()");
            updateUI();
        }

        /// <summary>
        /// Sets the header and initializes every child inside one batched update, then marks the
        /// owner initialized and fills the style values, which read the current count.
        /// </summary>
        public void updateUIInitialize()
        {
            onConsole?.Invoke($"{nameof(updateUIInitialize)}()");

            using (this._owner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                ((SOLNOTECProperty<string>)_owner.Properties["UIPageHeader"]).Value = _settings.uiTitle;

                _uiPinCode.initializeUI();

                foreach (CPLLCSDKExtensionUIStatusButton button in _buttons)
                    button.initializeUI();

                lock (_overviewItems)
                {
                    foreach ((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) in _overviewItems)
                        extension.initializeUI();
                }
            }

            _owner.isInitialized = true;
            updateOverviewStyleValues();
        }

        /// <summary>
        /// Same guards as update(device). Items are copied under the lock, and all child updates go
        /// into one batched property change before the style values are refreshed.
        /// </summary>
        public void updateUI()
        {
            try
            {
                onConsole?.Invoke($"{nameof(updateUI)}() hasError:{_owner.Base._hasError} initializing:{_owner.initializing} isLicensed:{_owner.isLicensed}");
                if (_owner.Base._hasError || _owner.initializing || !_owner.isLicensed)
                    return;

                if (!_owner.isInitialized)
                    updateUIInitialize();

                List<(CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension)> items;

                lock (_overviewItems)
                    items = _overviewItems.ToList();

                using (this._owner.Base.PropertyChangeTracker.StartBatchedUpdate())
                {
                    _uiPinCode.updateUI(true);

                    foreach ((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item in items)
                    {
                        if (_settings.isDevice)
                            item.extension.updateDeviceValues();

                        item.extension.updateUI(true);
                        updateOverviewButton(item);
                    }
                }

                updateOverviewStyleValues();
            }
            catch (Exception ex)
            {
                onException?.Invoke($"{nameof(updateUI)}()", ex);
            }
        }

        /// <summary>
        /// Returns quietly when the item is no longer in the list. Otherwise the slot's button
        /// shows the resolved name with the extension's label and icon, and a fixed "---".
        /// </summary>
        private void updateOverviewButton((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item)
        {
            int index = getOverviewItemIndex(item);
            if (index < 0)
                return;

            string resolvedName = resolveOverviewItemName(item);

            onConsole?.Invoke($"{nameof(updateOverviewButton)}() index:{index} name:{resolvedName}");

            _buttons[index].updateUI(resolvedName, item.extension.getLabel(), item.extension.getIcon(), "---", true, true);
        }

        /// <summary>
        /// With one item both style properties get the long sizing hint; any other count gives
        /// "{count} Rooms", so 3 items give "3 Rooms" and an empty list "0 Rooms". The same text
        /// goes to the width and height properties.
        /// </summary>
        private void updateOverviewStyleValues()
        {
            int itemCount = Count;

            onConsole?.Invoke($"{nameof(updateOverviewStyleValues)}() count:{itemCount}");

            string singleSuggestion = itemCount == 1 
                ? "This should be sized appropriately for the number of rooms in your project to provide a one click command" 
                : $"{itemCount} Rooms";

            using (this._owner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                ((SOLNOTECProperty<string>)_owner.Properties["UIPageHeaderIcon"]).Value = _settings.iconClose;
                ((SOLNOTECProperty<string>)_owner.Properties["UIStyleMainSuggestionWidth2"]).Value = singleSuggestion;
                ((SOLNOTECProperty<string>)_owner.Properties["UIStyleMainSuggestionHeight2"]).Value = singleSuggestion;
            }
        }

        /// <summary>
        /// Both lock callbacks copy the pin code's current state into hasPin, which getContent
        /// reads the next time the content is rebuilt.
        /// </summary>
        private void pinLocked()
        {
            _settings.hasPin = _uiPinCode.hasPinCode;
        }

        private void pinUnLocked()
        {
            _settings.hasPin = _uiPinCode.hasPinCode;
        }

        /// <summary>
        /// Pressing any overview status button extends the pin-code timer.
        /// </summary>
        private void buttonPressed()
        {
            _uiPinCode?.timerExtend();
        }

        /// <summary>
        /// The button is refreshed only after initialization, but the style values are refreshed on
        /// every press.
        /// </summary>
        private void itemButtonPressed((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item)
        {
            onConsole?.Invoke("itemButtonPressed() name:" + item.device.Name);

            if (_owner.isInitialized)
                updateOverviewButton(item);

            updateOverviewStyleValues();
        }

        /// <summary>
        /// Refreshes the slot's button on each extension state change; the label and icon passed by
        /// the callback are ignored in favour of the extension's getters.
        /// </summary>
        private void itemStateChanged((CPLLCHVACDevice device, CPLLCSDKExtensionUIHVAC extension) item)
        {
            onConsole?.Invoke("itemStateChanged() label:" + item.extension.getLabel() + " icon:" + item.extension.getIcon());
            updateOverviewButton(item);
        }
    }
}
