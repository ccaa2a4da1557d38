/*
 * Sends a push message for each configured button press through an SOLNOTECNtfy client. The
 * constructor wires a button list, a producer-consumer queue and the client together. A press
 * reaches onButton(int), which enqueues that button's values. The queue later hands them to
 * onButton(string[]), which links if needed and publishes. ApplyConfigurationItems reads the
 * endpoint, topic and access token through applyButton and records field errors in eDict. Only
 * when no errors remain does it finish the button list setup and raise the definition change.
 * tokenRejected carries a rejection from the client's callback back to applyButton.
 */
using System;
using System.Collections.Generic;
using SOLNOTEC.Devices;
using SOLNOTEC.Support;
namespace SOLNOTEC.SDK.Ntfy
{
    public class Extension : SOLNOTEC.SDK.Host.CPLLCSDKExtension
    {
        #region Overrides of AttributeExtensionWrapper

        SOLNOTEC.SDK.Device.CPLLCSDKDeviceButtonList btnList;
        SOLNOTECNtfy ntfy;
        PCQueue<string[]> queue;
        /// <summary>
        /// Set by tokenInvalid when the client reports a rejected token; applyButton clears it
        /// before each Link so it reflects only that attempt.
        /// </summary>
        bool tokenRejected;
        string endpoint = string.Empty;
        string topic = string.Empty;
        string accessToken = string.Empty;
        /// <summary>
        /// Endpoint, topic and token joined as they were when a link last succeeded. It lets
        /// applyButton skip relinking when nothing changed, and it stays as it was after a failed
        /// link so the next apply tries again.
        /// </summary>
        string appliedSignature = string.Empty;

        public Extension(Crestron.DeviceDrivers.EntityModel.DriverControllerCreationArgs args, Crestron.DeviceDrivers.SDK.DriverImplementationResources resources)
            : base(args, resources, getSOLNOTECDevice(), getCPLLCSDKDeviceSettings(), str.ge(-111143251))
        {
            try
            {
                onConsole?.Invoke(string.Format(str.ge(-111143208), str.ge(-111143251), isTesting));
                ntfy = new SOLNOTECNtfy();
                // Client console output follows the testing flag at start; debuggingChanged
                // switches it later.
                ntfy.onConsole = isTesting ? toConsole : null;
                ntfy.onException = onException;
                ntfy.onError = ntfyError;
                // tokenInvalid only raises a flag; applyButton turns it into a field error after
                // Link returns.
                ntfy.onInvalidToken = tokenInvalid;
                queue = new PCQueue<string[]>(str.ge(-111143251), System.Threading.ThreadPriority.Normal, 100);
                queue.onDequeued = onButton;
                queue.onException = onException;

                btnList = new SOLNOTEC.SDK.Device.CPLLCSDKDeviceButtonList(this, (SOLNOTEC.BaseClass.SOLNOTECListButtonsDevice)this.Device, str.ge(-111143172), 10);
                btnList.onConsole = toConsole;
                btnList.onException = onException;

                // onButton(string[]) reads the values at indexes 0, 2, 3, 4, 5 and 6 as message,
                // title, body, priority, tags and topic. The seventh key here is the same key
                // addAttributes uses for the topic attribute.
                btnList.Parameters = new string[] { str.ge(-111105333), str.ge(-111088843), str.ge(-111088665), str.ge(-111088651), str.ge(-111088877), str.ge(-111088894), str.ge(-111088695) };
                btnList.Example = str.ge(-111143186);

                btnList.addAttributes = addAttributes;
                btnList.onButtonPressed = onButton; 

                // Passes ApplyConfigurationItems as the handler for applied configuration values;
                // addAttributes and the press callback are already assigned by this point.
                btnList.establishAttributes(new Crestron.DeviceDrivers.SDK.EntityModel.DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc(ApplyConfigurationItems));
                btnList.establishProperties();
                btnList.Link();

            }
            catch (Exception e)
            {
                // A failure is reported, not thrown, so the object can exist with some fields
                // still null; Dispose uses null-conditional calls for that reason.
                onException(str.ge(-111143332), e);
            }
        }

        public override void Dispose()
        {
            onConsole?.Invoke(str.ge(-111143305));
            // The queue goes first, ahead of the client that its dequeue handler publishes
            // through.
            queue?.Dispose();
            ntfy?.Dispose();
            btnList?.Dispose();
            base.Dispose();
        }

        public override void debuggingChanged(bool on)
        {
            onConsole?.Invoke(string.Format(str.ge(-111143318), str.ge(-111143251), on));
            if (ntfy != null)
            {
                // Same rule as in the constructor: client logging is on only while debugging is
                // on.
                ntfy.onConsole = on ? toConsole : null;
            }
        }

        static SOLNOTEC.BaseClass.SOLNOTECListButtonsDevice getSOLNOTECDevice() => new SOLNOTEC.BaseClass.SOLNOTECListButtonsDevice { Name = str.ge(-111143251), URL = str.ge(-111144571) };

        static CPLLCSDKDeviceSettings getCPLLCSDKDeviceSettings() => new CPLLCSDKDeviceSettings
        {
            #region extension or device flag

            isExtension = true,

            #endregion

            #region license

            licenseKey = str.ge(-111143251),
            licenseBundle = str.ge(-111090879),

            #endregion

            #region save state

            isDevice = false, useSaveState = false,

            #endregion

            #region cover image defaults

            coverType = str.ge(-111144487),
            uiTitle = str.ge(-111144504),
            iconClose = str.ge(-111144452),

            #endregion

            #region default prompt values

            promptScreen = true,
            promptClick = false,
            promptFields = false,
            promptPin = true,
            promptAuto = false,
            promptFeedback = false,
            promptTileOnly = false,
            promptPolling = false,
            promptIcons = true,

            #endregion

            #region default config values

            defClick = false,
            defFeedback = false,
            defHome = false,
            defRoom = true,
            defTileOnly = false,
            
            #endregion

        };

        void addAttributes()
        {
            onConsole?.Invoke(str.ge(-111144683));

            //add custom attributes to the screen
            mgr.addString(str.ge(-111144654), str.ge(-111144641), str.ge(-111144664), string.Empty, false, false);
            // Only the topic field passes true as the fifth argument. applyButton reads all three
            // fields back by these same keys.
            mgr.addString(str.ge(-111088695), str.ge(-111144766), str.ge(-111144754), string.Empty, true, false);
            mgr.addString(str.ge(-111091740), str.ge(-111143990), str.ge(-111143943), string.Empty, false, false);
        }


        void onButton(int button)
        {
            onConsole?.Invoke(string.Format(str.ge(-111144079), str.ge(-111143251), button));
            // If the queue refuses the button's values, the press is logged and dropped, never
            // retried.
            if (!queue.TryEnqueue(btnList.getValues(button)))
            {
                onConsole?.Invoke(string.Format(str.ge(-111144085), str.ge(-111143251), button));
            };
        }

        void onButton(string[] values)
        {
            onConsole?.Invoke(str.ge(-111144265) + string.Join(str.ge(-111092530), values));

            // Links lazily with the last applied endpoint and token, so a press can still go out
            // after a link failed at configuration time. If linking fails here too, the press is
            // dropped.
            if (!ntfy.isLinked && !ntfy.Link(endpoint, accessToken))
            {
                onConsole?.Invoke(str.ge(-111144284));
                return;
            }

            // btnValue turns missing or blank positions into empty strings, which drive the
            // fallbacks below. A blank title is sent as null, a blank body falls back to the index
            // 0 value, and a blank per-button topic falls back to the configured topic field.
            string message = btnValue(values, 0);
            string title = btnValue(values, 2);
            string body = btnValue(values, 3);
            // This local shadows the topic field, hence this.topic below.
            string topic = btnValue(values, 6);

            NtfyResponse response = ntfy.Publish(new NtfyMessage
            {
                topic = topic.Length > 0 ? topic : this.topic,
                title = title.Length > 0 ? title : null,
                message = body.Length > 0 ? body : message,
                priority = SOLNOTECNtfy.ParsePriority(btnValue(values, 4)),
                tags = SOLNOTECNtfy.SplitTags(btnValue(values, 5)),
            });

            // On a null response the client's LastError text is logged instead of an id.
            onConsole?.Invoke(str.ge(-111144265) + message + str.ge(-111088712) + (response != null
                ? str.ge(-111144443) + response.id
                : str.ge(-111144427) + ntfy.LastError?.text));
        }

        /// <summary>
        /// Bounds-checked, trimmed read: for a 5-element array, index 6 returns an empty string
        /// instead of throwing, and a null entry also becomes empty.
        /// </summary>
        static string btnValue(string[] values, int i) => i < values.Length ? (values[i] ?? string.Empty).Trim() : string.Empty;

        protected override Crestron.DeviceDrivers.SDK.EntityModel.ConfigurationItemErrors ApplyConfigurationItems(Crestron.DeviceDrivers.SDK.EntityModel.DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue?> values)
        {
            try
            {
                onConsole?.Invoke(string.Format(str.ge(-111144399), str.ge(-111143251), action, stepId));

                // This one step is accepted without running the base handler or any validation.
                if (stepId == str.ge(-111099048)) return null;

                base.ApplyConfigurationItems(action, stepId, values);
                // applyButton runs only if the base step recorded no errors. eDict is tested again
                // afterwards because applyButton can add endpoint, topic or token errors of its
                // own.
                if (eDict.Count == 0) applyButton();

                if (eDict.Count == 0)
                {
                    // Actions, events and initialization are set up only after a clean apply; then
                    // the changed definition is announced and onEnd runs.
                    btnList.RetrieveAttributes();
                    btnList.establishActions();
                    btnList.establishEvents();
                    btnList.handleInitialization();

                    RaiseDefinitionChangedEvent();
                    onEnd();

                    onConsole?.Invoke(str.ge(-111144381));
                }
            }
            catch (Exception e)
            {
                onException(str.ge(-111144341), e);
            }

            // The result always comes from handleApplyConfigurationItemsReturn, also after an
            // exception was reported above.
            return handleApplyConfigurationItemsReturn();
        }

        void applyButton()
        {
            onConsole?.Invoke(str.ge(-111022706));
            // Missing values read as empty, and surrounding whitespace is removed before
            // validation.
            endpoint = (mgr.getString(str.ge(-111144654)) ?? string.Empty).Trim();
            topic = (mgr.getString(str.ge(-111088695)) ?? string.Empty).Trim();
            accessToken = (mgr.getString(str.ge(-111091740)) ?? string.Empty).Trim();

            // An empty normalized endpoint returns before the topic is checked, so at most one of
            // these two errors is recorded per apply.
            if (SOLNOTECNtfy.NormalizeServer(endpoint).Length == 0)
            {
                onError(str.ge(-111144654), str.ge(-111022686));
                return;
            }

            if (!SOLNOTECNtfy.IsValidTopic(topic))
            {
                onError(str.ge(-111088695), str.ge(-111022633));
                return;
            }

            // Unchanged endpoint, topic and token with a live link give the same joined string,
            // and the apply returns without relinking. A topic change alone also relinks, even
            // though Link receives only endpoint and token.
            string signature = endpoint + str.ge(-111022645) + topic + str.ge(-111022645) + accessToken;
            if (signature == appliedSignature && ntfy.isLinked)
                return;

            // Cleared before Link so that a rejection reported through onInvalidToken during this
            // attempt can be told apart from other link failures.
            tokenRejected = false;
            if (!ntfy.Link(endpoint, accessToken))
            {
                if (tokenRejected)
                {
                    // A rejected token becomes an error on the token field. Other link failures
                    // are only logged, so configuration still completes.
                    invalidToken();
                    return;
                }

                onConsole?.Invoke(str.ge(-111022605) + ntfy.Server + str.ge(-111022619));
                return;
            }

            // Recorded only after a successful link.
            appliedSignature = signature;
        }

        void onError(string field, string message)
        {
            onConsole?.Invoke(str.ge(-111022788) + field + str.ge(-111088003) + message);
            // The first error for a field wins; later ones for the same field are ignored.
            if (!eDict.ContainsKey(field))
                eDict.Add(field, message);
        }
        public override void onInitialize()
        {
            onConsole?.Invoke(str.ge(-111022767));

            btnList.updateUIInitialize();
        }

        public override void onUpdate()
        {
            onConsole?.Invoke(str.ge(-111022775));
            btnList.updateUI();
        }

        void ntfyError(string reason)
        {
            onConsole?.Invoke(str.ge(-111089605) + reason);
        }

        void tokenInvalid()
        {
            tokenRejected = true;
        }

        void invalidToken()
        {
            // The error text is the client's last error text, which may be null.
            onError(str.ge(-111091740), ntfy.LastError?.text);
        }

        #endregion
    }
}
