/*
 * Drives a configurable list of panel buttons for one owner. The constructor builds the inner
 * button list and links it to the owner. establishAttributes adds one text field per button and
 * parameter, RetrieveAttributes reads them back and uses each button's first value as its label,
 * and the establish methods then register properties, actions and events. A press from the panel
 * comes back through pressed, which checks the license and enabled state, raises the button's
 * event, passes the values to the list device and invokes onButtonPressed. RetrieveAttributes must
 * run before establishActions and establishEvents, because those read the labels it sets.
 */
namespace SOLNOTEC.SDK.Device
{
    using System;
    using System.Linq;
    using Crestron.DeviceDrivers.SDK.EntityModel;
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.SDK.Extension;

    /// <summary>
    /// A list of configurable buttons: each button has one configuration field per name in
    /// Parameters, a panel button and a press action; a press hands the button's index on.
    /// </summary>
    public class CPLLCSDKDeviceButtonList : ICPLLCDevice, ICPLLCDeviceExtension
    {
        public Action<string> onConsole;
        public Action<string, Exception> onException;
        public Action addAttributes;
        public Action<int> onButtonPressed;

        protected CPLLCSDKExtensionUIButtonList _list;

        private readonly ICPLLCOwner owner;
        private readonly SOLNOTECListButtonsDevice listDevice;
        private readonly string item;
        private readonly int number;
        /// <summary>
        /// One array per button, filled by RetrieveAttributes; entries stay null until then, and
        /// getValues turns a null entry into empty strings.
        /// </summary>
        private string[][] values;

        /// <summary>
        /// number defaults to 10, and a negative value throws when values is allocated; a null item
        /// becomes empty.
        /// </summary>
        public CPLLCSDKDeviceButtonList(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10)
        {
            this.owner = owner;
            this.listDevice = device;
            this.item = item ?? string.Empty;
            this.number = number;
            this.values = new string[number][];
            this._list = this.newList(this.item, number);
            this._list.Link(owner);
            // The inner list calls pressed from its sequence actions, so every panel press passes
            // through the license and enabled check.
            this._list.onButtonPressed = this.pressed;
        }

        public string[] Parameters { get; set; } = new string[0];

        public string Example { get; set; } = string.Empty;

        protected virtual CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            return new CPLLCSDKExtensionUIButtonList(this.device(), this.extension().coverType, 100, item, number);
        }

        protected Host.CPLLCSDKExtension ioOwner() => this.owner as Host.CPLLCSDKExtension;

        protected SOLNOTECListButtonsDevice device() => this.listDevice;

        protected CPLLCSDKDeviceSettings extension() => this.owner.Settings;

        /// <summary>
        /// Example: item "Scene", button 0 and Parameters { "Name", "Command" } give "Scene 1 Name"
        /// for parameter 0, because keys number buttons from 1. The same string is both the field
        /// key and its label, so renaming item or a parameter changes which fields
        /// RetrieveAttributes reads.
        /// </summary>
        private string key(int button, int parameter) => $"{this.item} {button + 1} {this.Parameters[parameter]}";

        /// <summary>
        /// The values configured for one button, in Parameters order; missing ones are empty.
        /// </summary>
        public string[] getValues(int button)
        {
            // An index out of range, or a button not yet read, yields Parameters.Length empty
            // strings (two for two parameters), so callers can index by parameter without a null
            // check.
            string[] v = button >= 0 && button < this.number ? this.values[button] : null;
            return v ?? Enumerable.Repeat(string.Empty, this.Parameters.Length).ToArray();
        }

        public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            try
            {
                this.onConsole?.Invoke($"[{this.item}]  establish attributes buttons = {this.number}");
                this.owner.ConfigurationFields.addStep(this.item);
                this.owner.beginExtension(true, true);
                this.owner.standardPromptsExtension();
                // Every button gets the same set of fields, number times Parameters.Length in all;
                // for example, 10 buttons with 2 parameters make 20 fields.
                for (int b = 0; b < this.number; b++)
                {
                    for (int p = 0; p < this.Parameters.Length; p++)
                    {
                        this.owner.ConfigurationFields.addString(this.key(b, p), this.key(b, p), this.Example, string.Empty, false, false);
                    }
                }
                // addAttributes lets the caller add its own fields before endExtension closes the
                // step with func.
                this.addAttributes?.Invoke();
                this.owner.endExtension(func);
            }
            catch (Exception e)
            {
                // The exception is reported, not rethrown, and any step after the failing one is
                // skipped, including endExtension.
                this.onException?.Invoke("CPLLCSDKDeviceButtonList.establishAttributes", e);
            }
        }

        public void RetrieveAttributes()
        {
            this.onConsole?.Invoke($"[{this.item}]  retrieve attributes");
            for (int b = 0; b < this.number; b++)
            {
                // Each value is trimmed, and a missing field reads as empty.
                this.values[b] = Enumerable.Range(0, this.Parameters.Length).Select(p => (this.owner.ConfigurationFields.getString(this.key(b, p)) ?? string.Empty).Trim()).ToArray();
            }
            // The first parameter is the label. A button whose first value is empty counts as
            // unconfigured and gets no action, no event and no UI line. With no Parameters at all,
            // every label is empty.
            this._list.setLabels(this.values.Select(v => v.Length > 0 ? v[0] : string.Empty).ToArray());
        }

        public void establishProperties()
        {
            this.onConsole?.Invoke($"[{this.item}]  establish properties");
            this.owner.beginProperties(this.item);
            this.owner.Base.establishPropertiesUI();
            this.owner.Base.establishPropertiesMain();
            this._list.establishProperties();
        }

        public void Link()
        {
            this.onConsole?.Invoke($"[{this.item}]  link");
            // The handlers are copied at Link time, so assigning onConsole or onException later
            // does not reach the inner list.
            this._list.onConsole = this.onConsole;
            this._list.onException = this.onException;
            this.owner.extensionLink();
        }

        public void establishActions()
        {
            this.owner.beginActions(this.item);
            this._list.establishActions();
        }

        public void establishEvents()
        {
            this.owner.beginEvents(this.item);
            this._list.establishEvents();
        }

        public void handleInitialization()
        {
            this.owner.updateState();
        }

        public void update()
        {
            this.updateUI();
        }

        public void updateUIInitialize()
        {
            using (this.owner.Base.PropertyChangeTracker.StartBatchedUpdate())
            {
                // The page is the header, one page holding the button group, and the footer. The
                // casts need establishProperties to have created these three properties as strings
                // first.
                string ui = CPLLCSDKUIX.uiHeader(this.owner.Settings.hasHome, this.owner.Settings.hasRoom, this.owner.Settings.hasClick, this.owner.Settings.hasTileOnly, this.owner.Settings.hasPin)
                    + CPLLCSDKUIX.uiPageBegin(this.item, false)
                    + this._list.createUI()
                    + CPLLCSDKUIX.uiPageEnd()
                    + CPLLCSDKUIX.uiFooter(this.owner.Settings.uiTitle);
                ((SOLNOTECProperty<string>)this.owner.Properties["UIContent"]).Value = ui;
                ((SOLNOTECProperty<string>)this.owner.Properties["UIPageHeader"]).Value = this.owner.Settings.uiTitle;
                ((SOLNOTECProperty<string>)this.owner.Properties["UIPageHeaderIcon"]).Value = this.owner.Settings.iconClose;
            }
            this.updateUI();
        }

        public void updateUI()
        {
            // ready requires no error, finished initialization and a license. The inner list takes
            // ready && isEnabled as visible and ready as enabled. Example: with no error,
            // initialization done and a license, but disabled, the list gets visible false and
            // enabled true, so the buttons are hidden.
            bool ready = !this.owner.Base._hasError && !this.owner.initializing && this.owner.isLicensed;
            this._list.updateUI(ready && this.owner.isEnabled, ready);
        }

        public void licenseStateChanged(bool state)
        {
            this.updateUI();
        }

        /// <summary>
        /// Presses are ignored while the owner is not licensed or not enabled.
        /// </summary>
        private void pressed(int index)
        {
            this.onConsole?.Invoke($"[{this.item}]  pressed {index} licensed {this.owner.isLicensed} enabled {this.owner.isEnabled}");
            // A press that arrives while unlicensed or disabled returns before any event, device
            // call or callback.
            if (!this.owner.isLicensed || !this.owner.isEnabled)
            {
                return;
            }
            // Order: the button's Pressed event, then the list device with the button's values
            // (skipped when there is no device), then the caller's callback.
            this._list.raisePressed(index);
            this.listDevice?.setPress(index, this.getValues(index));
            this.onButtonPressed?.Invoke(index);
        }

        public void Dispose()
        {
            this.onConsole?.Invoke($"[{this.item}]  dispose");
            // Clearing onButtonPressed stops any later press from reaching the caller.
            this.onButtonPressed = null;
            this._list.Dispose();
        }
    }
}
