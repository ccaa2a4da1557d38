/*
 * Drives one cover device as a shade entity. Link defines the entity's properties and actions from
 * the device's capabilities, Update copies device state into them, and UI actions come back
 * through the delegateExecute handlers. Position commands go through executeShadePosition, which
 * sends open, close or set-position commands to the device. It can also start a timed move whose
 * progress is interpolated from elapsed time and ended by a one-shot timer. The move fields,
 * lastFeedback and lastShadeExtremeState are shared by the command path, the timer callback and
 * Update, so Link must run before Update or any action.
 */
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.Support;
using System;

namespace SOLNOTEC.SDK.Device
{
    /// <summary>
    /// Shade/curtain driver over one SOLNOTECCoverDevice. Position runs 0.0 (closed) to 1.0 (open);
    /// without real position feedback it is estimated by timing a move against the device's
    /// transition times.
    /// </summary>
    public class CPLLCSDKDeviceShade : ICPLLCDevice
    {
        #region PROPERTIES

        // DELEGATES
        public Action<string> onConsole { get { return (owner?.isTesting ?? true) ? onShadeConsole : null; } set { onShadeConsole = value; } }
        /// <summary>
        /// Backing field for onConsole. Its getter hands this out only while the owner reports
        /// testing, or when owner is null (the null-coalesce yields true); otherwise every
        /// onConsole?.Invoke sees null and no text is built for output.
        /// </summary>
        private Action<string> onShadeConsole = null;
        /// <summary>
        /// Receives a context message and the caught exception from each try/catch in this class;
        /// when unset, errors are swallowed silently.
        /// </summary>
        public Action<string, Exception> onException = null;
        /// <summary>
        /// Raised from Update only when the feedback code changes into 1 (passes true, fully
        /// closed) or into 4 (passes false, fully open), never while moving or at a partial
        /// position.
        /// </summary>
        public Action<bool> onStateChanged = null;

        // SHADE
        public  ShadeType Type { get; set; } = ShadeType.Shade;
        /// <summary>
        /// Read once by defineTypes: the direction property is created only if this is non-null at
        /// that moment.
        /// </summary>
        public ShadeMovementDirection? Direction { get; set; } = null;
        /// <summary>
        /// Read by hasTransition and executeShadePosition; since Link decides from hasTransition
        /// which position properties exist and Update casts those same entries, its value at Link
        /// time must match later use.
        /// </summary>
        public bool hasPosition { get; set; } = false;

        // INTERNAL
        internal SOLNOTECCoverDevice device { get; set; }
        internal ICPLLCOwner owner { get; set; }
        internal CPLLCSDKDeviceSettings settings { get; set; }

        /// <summary>
        /// One-shot timer whose callback endMove finishes a timed move; every path that starts or
        /// stops a move disposes it first.
        /// </summary>
        private SOLNOTECTimer moveTimer = null;
        /// <summary>
        /// The move fields below describe the current timed move and matter only while moveDuration
        /// is above zero; cleanupMove sets it back to zero, ending smooth tracking.
        /// </summary>
        private DateTime moveStarted = DateTime.UtcNow;
        private double moveStartPosition = 0;
        private double moveTargetPosition = 0;
        private long moveDuration = 0;

        /// <summary>
        /// Last code passed to setLastFeedback, where 1 is closed, 2 closing, 3 opening, 4 open and
        /// 5 partial; starting at 0 makes the first call report a change.
        /// </summary>
        private int lastFeedback = 0;
        /// <summary>
        /// Kept across moves and published as lastMovement, so it still shows the last direction
        /// after the shade goes idle.
        /// </summary>
        private ShadePositionLastMovementDirection lastMovementDirection = ShadePositionLastMovementDirection.Idle;
        /// <summary>
        /// Set only when a device without position feedback is sent open or close to reach an
        /// intermediate point, telling endMove it must send an explicit stop when the time runs
        /// out.
        /// </summary>
        private bool isTransition = false;
        /// <summary>
        /// The extreme (opened or closed) last applied or commanded, letting updateFixMoveState act
        /// once per reported extreme instead of on every poll.
        /// </summary>
        private SOLNOTECMoveState? lastShadeExtremeState = null;

        /// <summary>
        /// Joined speed list and default from the last push, compared by defineShadeSpeedState to
        /// skip unchanged writes.
        /// </summary>
        private string lastSpeedStatePayload = string.Empty;

        #endregion



        #region DEVICE LOGIC

        // INITIALIZE
        public CPLLCSDKDeviceShade(ICPLLCOwner owner, SOLNOTECCoverDevice device)
        {
            // Settings are taken from the owner and written here (hasUi, coverType), so the
            // constructor changes shared owner settings, not a private copy.
            this.owner = owner;
            this.settings = owner.Settings;
            this.device = device;
            settings.hasUi = false;

            // Category picks both the entity type and the coverType text; any unlisted category
            // becomes Type Other but is still labelled "Blind".
            switch (device.Category)
            {
                case SOLNOTECCoverCat.shade:
                    Type = ShadeType.Shade;
                    settings.coverType = "Blind";
                    break;
                case SOLNOTECCoverCat.curtain:
                    Type = ShadeType.Drape;
                    settings.coverType = "Curtain";
                    break;
                default:
                    Type = ShadeType.Other;
                    settings.coverType = "Blind";
                    break;
            }
        }

        /// <summary>
        /// Either tilt direction counts, so a device with only one of them still gets all three
        /// tilt actions.
        /// </summary>
        private bool hasTilt
        {
            get
            {
                return device.hasOpenTilt || device.hasCloseTilt;
            }
        }

        /// <summary>
        /// True when not bound to a real device, or when the device has neither multi-state nor
        /// feedback-only mode; in that case this class simulates motion locally instead of waiting
        /// for device reports.
        /// </summary>
        private bool isDirectDevice
        {
            get
            {
                return !settings.isDevice || (!settings.hasMultiState && !settings.useOnlyFeedback);
            }
        }

        /// <summary>
        /// Decides whether the continuous position, transition and position-set entries exist, and
        /// whether positions come from device.position or from opened/closed state.
        /// </summary>
        private bool hasTransition
        {
            get
            {
                return hasPosition || (device.hasTransition && isDirectDevice);
            }
        }

        /// <summary>
        /// Reads moveDuration rather than the timer, so it turns false as soon as cleanupMove runs,
        /// even if the timer object still exists.
        /// </summary>
        private bool isSmoothTracking
        {
            get
            {
                return moveDuration > 0;
            }
        }

        // LINK
        public void Link()
        {
            // Definitions must happen in this order: the limit properties first (licenseValid and
            // Update read them), then the capability-dependent groups, then one definition-changed
            // event for all of them, then Update to fill initial values, then polling.
            onConsole?.Invoke($"{this.GetType().Name}: INITIALIZE {device.Name}, {Type}, {hasPosition}, {hasTilt}, {settings.isDevice}");

            try
            {
                // DEFINE EXTENSIONS LIMIT PROPERTIES
                owner.Properties["eiscv.extension.limit.available"] = new SOLNOTECProperty<bool>(owner, "eiscv.extension.limit.available");
                // Enabled starts true, while available stays unset until licenseStateChanged or
                // Update writes it.
                owner.Properties["eiscv.extension.limit.enabled"] = new SOLNOTECProperty<bool>(owner, "eiscv.extension.limit.enabled") { Value = true };

                // INITALIZE DEFINITION
                defineTypes();
                if (hasTransition) defineShadePosition();
                if (hasTilt) defineShadeTilt();
                if (device.hasJog) defineShadeJog();
                if (device.hasSpeed) defineShadeSpeed();
                // Raised once after all definitions, so listeners see the complete property and
                // action set.
                owner.Entity.RaiseDefinitionChangedEvent();

                // UPDATE FIRST
                Update();

                // START POLLING
                owner.startPolling();
            }
            catch (Exception e)
            {
                // Any failure aborts the rest of Link, including the first Update and the start of
                // polling.
                onException?.Invoke($"{this.GetType().Name}: INITIALIZE {device.Name} ERROR", e);
            }
        }


        // LICENSE STATE
        public void licenseStateChanged(bool state)
        {
            ((SOLNOTECProperty<bool>)owner.Properties["eiscv.extension.limit.available"]).Value = state;
        }

        // ATTRIBUTES - LIE REGISTER
        public void RetrieveAttributes()
        {
            // Only logs; no attributes are read here.
            onConsole?.Invoke($"{this.GetType().Name}: RETRIEVE ATTRIBUTES {device.Name}");
        }

        // UN-REGISTER
        public void Dispose()
        {
            // The timer is disposed so a pending endMove cannot fire on a disposed shade.
            moveTimer?.Dispose();
            owner.stopPolling();
        }

        // ATTRIBUTES - POLL
        public void establishAttributes(Crestron.DeviceDrivers.SDK.EntityModel.DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
        {
            // The configuration step is opened only if at least one item (polling or transition)
            // will be added; otherwise returns before beginExtension.
            try
            {
                if (!device.hasPolling && !settings.promptTransition) return;

                onConsole?.Invoke($"{this.GetType().Name}: ESTABLISH ATTRIBUTES - POLLING {device.Name}, {owner.isTesting}, {device.Model}, {device.ID}, {owner}");

                // beginExtension and endExtension bracket the added fields; a thrown exception
                // skips endExtension and is reported instead.
                owner.beginExtension();
                owner.ConfigurationFields.addStep("Shades");


                if (device.hasPolling)
                {
                    owner.ConfigurationFields.addPolling(device);
                }

                if (settings.promptTransition)
                {
                    owner.ConfigurationFields.addTransition(5, 5);
                }

                owner.endExtension(func);
            }
            catch (Exception e)
            {
                onException?.Invoke($"{this.GetType().Name}: ESTABLISH ATTRIBUTES - POLLING {device.Name} ERROR", e);
            }
        }
        #endregion


        #region POLLING LOGIC
        public void establishEvents()
        {
            // Clears any event bindings registered for these property keys; nothing new is
            // subscribed here.
            onConsole?.Invoke($"{this.GetType().Name}: ESTABLISH EVENTS {device.Name}");
            
            SOLNOTECEvent.Remove(owner, "eiscv.extension.limit.available");
            SOLNOTECEvent.Remove(owner, "eiscv.shade.type");
            SOLNOTECEvent.Remove(owner, "eiscv.shade.direction");
            SOLNOTECEvent.Remove(owner, "eiscv.shade.state");
        }

        public void establishActions()
        {
            onConsole?.Invoke($"{this.GetType().Name}: ESTABLISH ACTIONS {device.Name}");
        }

        // INITIALIZATION
        public void handleInitialization()
        {
            try
            {
                // Only restarts polling; the first Update already ran in Link.
                onConsole?.Invoke($"{this.GetType().Name}: INITIALIZATION POLLING {device.Name}");

                // POLL STATE
                owner.startPolling();
            }
            catch (Exception e)
            {
                onException?.Invoke($"{this.GetType().Name}: INITIALIZATION POLLING {device.Name}", e);
            }
        }
        #endregion



        #region SHADE LOGIC

        // DEFINE
        private void defineTypes()
        {
            // Always-present group: state and type properties plus open, close and stop actions,
            // which all route into the position and stop logic.
            onConsole?.Invoke($"{this.GetType().Name}: DEFINE TYPES {device.Name}");

            // Nullable so the state has no value until the first Update writes it.
            owner.Properties["eiscv.shade.state"] = new SOLNOTECProperty<ShadeMovementState?>(owner, "eiscv.shade.state");
            owner.Properties["eiscv.shade.type"] = new SOLNOTECProperty<ShadeType>(owner, "eiscv.shade.type") { Value = Type };

            if (Direction != null)
            {
                owner.Properties["eiscv.shade.direction"] = new SOLNOTECProperty<ShadeMovementDirection>(owner, "eiscv.shade.direction") { Value = (ShadeMovementDirection)Direction };
            }

            SOLNOTECAction.UI(owner, "eiscv.shade.open").onExecuted += delegateExecuteShadeOpen;
            SOLNOTECAction.UI(owner, "eiscv.shade.close").onExecuted += delegateExecuteShadeClose;
            SOLNOTECAction.UI(owner, "eiscv.shade.stop").onExecuted += delegateExecuteShadeStop;
        }

        /// <summary>
        /// Created only when hasTransition holds; Update, executeShadeMove and cleanupMove write
        /// these entries under the same check.
        /// </summary>
        private void defineShadePosition()
        {
            onConsole?.Invoke($"{this.GetType().Name}: DEFINE SHADE P {device.Name}");
            // A relative tolerance of 0.01 is shared by the position property and the position-set
            // parameter, so both are compared at that precision.
            owner.Properties["eiscv.shade.position.tolerance"] = new SOLNOTECProperty<DriverEntityValueRelativeRange>(owner, "eiscv.shade.position.tolerance") { Value = new DriverEntityValueRelativeRange(0.01) };
            owner.Properties["eiscv.shade.position"] = new SOLNOTECProperty<double>(owner, "eiscv.shade.position", tolerance: "eiscv.shade.position.tolerance");
            owner.Properties["eiscv.shade.position.opened"] = new SOLNOTECProperty<bool>(owner, "eiscv.shade.position.opened");
            owner.Properties["eiscv.shade.position.closed"] = new SOLNOTECProperty<bool>(owner, "eiscv.shade.position.closed");
            // Seeded with the current lastMovementDirection, which is Idle unless an earlier
            // Update recorded a movement.
            owner.Properties["eiscv.shade.position.lastMovement"] = new SOLNOTECProperty<ShadePositionLastMovementDirection>(owner, "eiscv.shade.position.lastMovement") { Value = lastMovementDirection };
            owner.Properties["eiscv.shade.transition"] = new SOLNOTECProperty<LevelTransition>(owner, "eiscv.shade.transition");

            owner.Actions["eiscv.shade.position.set"] = new SOLNOTECAction(owner, "eiscv.shade.position.set");
            owner.Actions["eiscv.shade.position.set"].AddParameter<double>("value", tolerance: "eiscv.shade.position.tolerance");
            // Create is called with the parameter already added, before the handler is attached.
            owner.Actions["eiscv.shade.position.set"].Create(false);
            owner.Actions["eiscv.shade.position.set"].onExecuted += delegateExecuteShadePosition;
        }

        private void defineShadeTilt()
        {
            onConsole?.Invoke($"{this.GetType().Name}: DEFINE SHADE T {device.Name}, {device.hasOpenTilt}, {device.hasCloseTilt}");

            SOLNOTECAction.UI(owner, "eiscv.shade.tilt.open").onExecuted += delegateExecuteShadeTiltOpen;
            SOLNOTECAction.UI(owner, "eiscv.shade.tilt.close").onExecuted += delegateExecuteShadeTiltClose;
            SOLNOTECAction.UI(owner, "eiscv.shade.tilt.stop").onExecuted += delegateExecuteShadeTiltStop;
        }


        private void defineShadeJog()
        {
            onConsole?.Invoke($"{this.GetType().Name}: DEFINE SHADE J {device.Name}");

            SOLNOTECAction.UI(owner, "eiscv.shade.jog.open").onExecuted += delegateExecuteShadeJogOpen;
            SOLNOTECAction.UI(owner, "eiscv.shade.jog.close").onExecuted += delegateExecuteShadeJogClose;
        }

        private void defineShadeSpeed()
        {
            onConsole?.Invoke($"{this.GetType().Name}: DEFINE SHADE S {device.Name}, {device.rpm}, {device.defaultRpm}, {device.speeds.Count}");

            // The current rpm is set now; the speed list and default are filled by
            // defineShadeSpeedState just below.
            owner.Properties["eiscv.shade.rpm"] = new SOLNOTECProperty<long>(owner, "eiscv.shade.rpm") { Value = device.rpm };
            owner.Properties["eiscv.shade.rpm.speeds"] = new SOLNOTECProperty<System.Collections.Generic.ICollection<long>>(owner, "eiscv.shade.rpm.speeds");
            owner.Properties["eiscv.shade.rpm.default"] = new SOLNOTECProperty<long>(owner, "eiscv.shade.rpm.default");

            defineShadeSpeedState();

            owner.Actions["eiscv.shade.rpm.set"] = new SOLNOTECAction(owner, "eiscv.shade.rpm.set");
            owner.Actions["eiscv.shade.rpm.set"].AddParameter<long>("value");
            owner.Actions["eiscv.shade.rpm.set"].Create(false);
            owner.Actions["eiscv.shade.rpm.set"].onExecuted += delegateExecuteShadeSpeed;
        }

        private void defineShadeSpeedState()
        {
            // Example: speeds 10 and 20 with default 15 give "10,20:15"; any change in the list,
            // its order or the default yields a new string.
            var payload = $"{string.Join(",", device.speeds)}:{device.defaultRpm}"; 

            onConsole?.Invoke($"{this.GetType().Name}: DEFINE SHADE SPEED {device.Name} {payload} != {lastSpeedStatePayload}");

            // An equal payload means the list and default were already published, so the property
            // writes are skipped.
            if (payload == lastSpeedStatePayload) return;

            lastSpeedStatePayload = payload;
            ((SOLNOTECProperty<System.Collections.Generic.ICollection<long>>)owner.Properties["eiscv.shade.rpm.speeds"]).Value = new System.Collections.Generic.List<long>(device.speeds);
            ((SOLNOTECProperty<long>)owner.Properties["eiscv.shade.rpm.default"]).Value = device.defaultRpm;
        }
        #endregion



        #region FEEDBACK LOGIC

        // UPDATE
        public void Update()
        {
            // Called from Link, from executeShadePosition, executeShadeStop, endMove and polling;
            // all property writes share one batched update.
            onConsole?.Invoke($"{this.GetType().Name}: UPDATE {device.Name}, {owner.isLicensed}, {device.state}, {device.position}, {device.isOn}, {device.isAvailable}");

            // Without a license nothing is published, not even availability.
            if (!owner.isLicensed) return;

            try
            {
                using (owner.Entity.PropertyChangeTracker.StartBatchedUpdate())
                {
                    ((SOLNOTECProperty<bool>)owner.Properties["eiscv.extension.limit.available"]).Value = device.isAvailable;

                    // Returning inside the using still ends the batch, so only the availability
                    // flag is committed for an unavailable device.
                    if (!device.isAvailable) return;

                    // FIX MISSING FEEDBACK
                    if (!isSmoothTracking && isDirectDevice && settings.isDevice && !hasPosition) updateFixMoveState();

                    // During a timed move the direction comes from target versus start, since
                    // device.state may not report motion; otherwise the reported state is used as
                    // is.
                    SOLNOTECMoveState effectiveState = isSmoothTracking ? (moveTargetPosition > moveStartPosition ? SOLNOTECMoveState.opening : SOLNOTECMoveState.closing) : device.state;
                    ShadeMovementState shadeState = ShadeMovementState.Idle;

                    // Only opening and closing change lastMovementDirection; every other state
                    // maps to Idle and keeps the previous direction.
                    switch (effectiveState)
                    {
                        case SOLNOTECMoveState.opening:
                            shadeState = ShadeMovementState.Opening;
                            lastMovementDirection = ShadePositionLastMovementDirection.Open;
                            break;
                        case SOLNOTECMoveState.closing:
                            shadeState = ShadeMovementState.Closing;
                            lastMovementDirection = ShadePositionLastMovementDirection.Close;
                            break;
                    }

                    ((SOLNOTECProperty<ShadeMovementState?>)owner.Properties["eiscv.shade.state"]).Value = shadeState;

                    // The speed list and default are re-checked on each update because the device
                    // may report new values; unchanged payloads cost only a string compare.
                    if (device.hasSpeed)
                    {
                        ((SOLNOTECProperty<long>)owner.Properties["eiscv.shade.rpm"]).Value = device.rpm;
                        defineShadeSpeedState();
                    }

                    // POSITION
                    bool isClosed = false, isOpened = false;
                    // Example: during a timed move from 0.2 to 0.8 over 6000 ms, an update after
                    // 3000 ms publishes 0.5; the clamp keeps values within 0 to 1 even if the
                    // device reports outside.
                    if (hasTransition)
                    {
                        double current = Math.Max(0.0, Math.Min(1.0, isSmoothTracking ? getInterpolatedPosition() : device.position));
                        isClosed = current <= 0.0;
                        isOpened = current >= 1.0;

                        ((SOLNOTECProperty<double>)owner.Properties["eiscv.shade.position"]).Value = current;
                        ((SOLNOTECProperty<bool>)owner.Properties["eiscv.shade.position.opened"]).Value = isOpened;
                        ((SOLNOTECProperty<bool>)owner.Properties["eiscv.shade.position.closed"]).Value = isClosed;
                        ((SOLNOTECProperty<ShadePositionLastMovementDirection>)owner.Properties["eiscv.shade.position.lastMovement"]).Value = lastMovementDirection;
                    }
                    else
                    {
                        // Without continuous position the value is 0 or 1, and every non-zero
                        // value counts as opened, so this branch never ends in the partial code 5.
                        double current = getFeedbackPosition();
                        isClosed = current <= 0.0;
                        isOpened = !isClosed;
                    }

                    // Movement takes priority over position; when idle, fully closed is checked
                    // before fully open, and the state-changed event fires only on entering either
                    // extreme.
                    switch (shadeState)
                    {
                        case ShadeMovementState.Opening:
                            setLastFeedback(3);
                            break;
                        case ShadeMovementState.Closing:
                            setLastFeedback(2);
                            break;
                        default:
                            if (isClosed) { if (setLastFeedback(1)) onStateChanged?.Invoke(true); }
                            else if (isOpened) { if (setLastFeedback(4)) onStateChanged?.Invoke(false); }
                            else setLastFeedback(5);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                onException?.Invoke($"{this.GetType().Name}: UPDATE {device.Name} FEEDBACK ERROR", e);
            }
        }

        /// <summary>
        /// Open and close reuse the position path with 1.0 and 0.0, so they get the same timing and
        /// feedback as a position-set request.
        /// </summary>
        private void delegateExecuteShadeOpen(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param) { executeShadePosition(1.0); }

        private void delegateExecuteShadeClose(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param) { executeShadePosition(0.0); }

        private void delegateExecuteShadeJogOpen(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param) {
            onConsole?.Invoke($"{this.GetType().Name}: EXECUTE ACTION {device.Name}, {"eiscv.shade.jog.open"}");
            executeShadeJogOpen();
        }

        private void delegateExecuteShadeJogClose(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param) {
            onConsole?.Invoke($"{this.GetType().Name}: EXECUTE ACTION {device.Name}, {"eiscv.shade.jog.close"}");
            executeShadeJogClose();
        }

        private void delegateExecuteShadeStop(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param) { executeShadeStop(); }

        // POSITION
        private void delegateExecuteShadePosition(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param)
        {
            // The requested value is clamped before use, so for example 1.3 becomes 1.0 and is
            // handled as a full open.
            try
            {
                double shadePosition = Math.Max(0.0, Math.Min(1.0, SOLNOTECAction.getDouble(param, "value")));
                onConsole?.Invoke($"{this.GetType().Name}: EXECUTE ACTION {device.Name}, {"eiscv.shade.position.set"}, {shadePosition}");
                executeShadePosition(shadePosition);
            }
            catch (Exception e)
            {
                onException?.Invoke($"{this.GetType().Name}: EXECUTE ACTION {device.Name} POSITION ERROR", e);
            }
        }

        private void delegateExecuteShadeTiltOpen(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param) {
            onConsole?.Invoke($"{this.GetType().Name}: EXECUTE ACTION {device.Name}, {"eiscv.shade.tilt.open"}");
            executeShadeTiltOpen(); 
        }

        private void delegateExecuteShadeTiltClose(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param) {
            onConsole?.Invoke($"{this.GetType().Name}: EXECUTE ACTION {device.Name}, {"eiscv.shade.tilt.close"}");
            executeShadeTiltClose();
        }

        private void delegateExecuteShadeTiltStop(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param) {
            onConsole?.Invoke($"{this.GetType().Name}: EXECUTE ACTION {device.Name}, {"eiscv.shade.tilt.stop"}");
            executeShadeTiltStop();
        }

        // SPEED
        private void delegateExecuteShadeSpeed(string id, System.Collections.Generic.IDictionary<string, Crestron.DeviceDrivers.EntityModel.Data.DriverEntityValue> param)
        {
            // Requests are dropped without a license or when the rpm is not one of the device's
            // listed speeds.
            try
            {
                long rpm = SOLNOTECAction.getLong(param, "value");
                onConsole?.Invoke($"{this.GetType().Name}: EXECUTE {device.Name}, {"eiscv.shade.rpm.set"}, {rpm}, {owner.isLicensed}");
                if (!licenseValid || !device.speeds.Contains(rpm)) return;

                // SET SPEED
                device.rpm = rpm;
                // The local rpm is updated even when not bound to a real device; the command is
                // sent only when it is.
                if (settings.isDevice) device.setRpm(rpm);

                // RESPONSE
                ((SOLNOTECProperty<long>)owner.Properties["eiscv.shade.rpm"]).Value = device.rpm;
            }
            catch (Exception e)
            {
                onException?.Invoke($"{this.GetType().Name}: EXECUTE ACTION {device.Name} SPEED ERROR", e);
            }
        }

        // START SMOOTH MOVE
        private void executeShadeMove(double position, double current)
        {
            // Full-travel time is chosen by direction: transitionOpen when moving up,
            // transitionClose when moving down.
            long fullTravel = position > current ? device.transitionOpen : device.transitionClose;
            // Scales full travel by the fraction to move, for example a transitionOpen of 20000
            // moving from 0.25 to 0.75 gives 10000 ms; with no transition support the duration is
            // 0.
            long duration = device.hasTransition ? (long)Math.Round(fullTravel * Math.Abs(position - current)) : 0;

            onConsole?.Invoke($"{this.GetType().Name}: EXECUTE {device.Name} MOVE [{current} => {position}] {duration}ms");

            // Any earlier move is cancelled first, so only one timer can ever call endMove.
            moveTimer?.Dispose();
            moveTimer = null;

            // Zero time or no distance finishes the move immediately at the target, with no timer
            // and no transition value.
            if (duration <= 0 || current == position)
            {
                stopSmoothTrack(position);
                return;
            }

            moveStarted = DateTime.UtcNow;
            moveStartPosition = current;
            moveTargetPosition = position;
            moveDuration = duration;

            // isOn marks closed here, matching getFeedbackPosition, which maps isOn to 0.0.
            device.isOn = position <= 0;
            device.state = position > current ? SOLNOTECMoveState.opening : SOLNOTECMoveState.closing;

            // The transition value tells listeners the target, duration and start point so they
            // can animate the move.
            if (hasTransition)
            {
                ((SOLNOTECProperty<LevelTransition>)owner.Properties["eiscv.shade.transition"]).Value = new LevelTransition(position, duration, current);
            }

            moveTimer = new SOLNOTECTimer(endMove, duration, repeat: false, autoStart: true);
        }

        private void stopSmoothTrack(double position)
        {
            onConsole?.Invoke($"{this.GetType().Name}: EXECUTE {device.Name} POSITION [{position}], {isTransition}");

            // Writes the final position and derives state: 0 or below is closed, 1 or above is
            // opened, anything between is stopped.
            device.position = position;
            device.isOn = position <= 0;
            device.state = position <= 0 ? SOLNOTECMoveState.closed : position >= 1 ? SOLNOTECMoveState.opened : SOLNOTECMoveState.stopped;
            // cleanupMove ends smooth tracking; the timer is not disposed here, so callers handle
            // it.
            cleanupMove();
        }

        private double getInterpolatedPosition()
        {
            // With no timed move it falls back to the device-based position.
            if (moveDuration <= 0) return getFeedbackPosition();

            // Elapsed fraction is capped at 1, so a late call returns the target instead of
            // overshooting.
            double elapsed = Math.Min(1.0, (DateTime.UtcNow - moveStarted).TotalMilliseconds / moveDuration);
            return moveStartPosition + (moveTargetPosition - moveStartPosition) * elapsed;
        }

        private double getFeedbackPosition()
        {
            if (hasTransition) return device.position;
            // Without transitions the position is 0 or 1, taken from an extreme state if reported,
            // otherwise from isOn, where isOn means closed.
            if (device.state == SOLNOTECMoveState.closed) return 0.0;
            if (device.state == SOLNOTECMoveState.opened) return 1.0;
            return !device.isOn ? 1.0 : 0.0;
        }

        private void updateFixMoveState() 
        {
            // Only extreme reports are acted on, and the same extreme only once in a row, so
            // repeated polls do not keep rewriting the position.
            if (device.state == SOLNOTECMoveState.closed || device.state == SOLNOTECMoveState.opened)
            {
                if (lastShadeExtremeState == device.state) return;

                onConsole?.Invoke($"{this.GetType().Name}: UPDATE FIX STATE {device.Name}, {device.state}, {lastShadeExtremeState}");
                lastShadeExtremeState = device.state;
                // Snaps the position to 1 or 0 to match the reported extreme.
                stopSmoothTrack(device.state == SOLNOTECMoveState.opened ? 1.0 : 0.0);
            }
        }

        private void cleanupMove()
        {
            moveDuration = 0;
            // The transition value is cleared only when set, avoiding a redundant property write
            // on every move end.
            if (hasTransition && ((SOLNOTECProperty<LevelTransition>)owner.Properties["eiscv.shade.transition"]).Value != null) { ((SOLNOTECProperty<LevelTransition>)owner.Properties["eiscv.shade.transition"]).Value = null; }
        }


        private void endMove()
        {
            // Read before clearing, since stopSmoothTrack and Update must see the flag as false.
            bool wasMoving = isTransition;
            isTransition = false;
            stopSmoothTrack(moveTargetPosition);
            // The stop command goes out only for intermediate moves of a device without position
            // feedback; moves to 0 or 1 leave isTransition false, so no stop is sent.
            if (wasMoving && settings.isDevice && licenseValid) { device.setStop(); }
            // Publishes the final state after the timer runs out, because no device event may
            // report it.
            Update();
        }

        // TILT
        private void executeShadeTiltOpen() { if (licenseValid && settings.isDevice) device.setTiltOpen(); }
        /// <summary>
        /// Tilt and jog only forward a command to the real device; they change no local position or
        /// state.
        /// </summary>
        private void executeShadeTiltClose() { if (licenseValid && settings.isDevice) device.setTiltClose(); }
        private void executeShadeTiltStop() { if (licenseValid && settings.isDevice) device.setStop(); }

        // JOG
        private void executeShadeJogOpen() { if (licenseValid && settings.isDevice) device.setJogOpen(); }
        private void executeShadeJogClose() { if (licenseValid && settings.isDevice) device.setJogClose(); }
        #endregion


        #region IO

        // POSITION
        private void executeShadePosition(double position)
        {
            // Returns early without a license, so neither commands nor local simulation happen.
            onConsole?.Invoke($"{this.GetType().Name}: EXECUTE POSITION {device.Name}, {position}, {device.position}, {owner.isLicensed}");

            if (!licenseValid) return;

            try
            {
                // While moving, the start point is the interpolated position, so a new target
                // mid-move starts from where the shade is estimated to be.
                double current = (device.isMoving || isSmoothTracking) ? getInterpolatedPosition() : getFeedbackPosition();
                isTransition = false;

                // Extremes use open and close and record the extreme. With position feedback,
                // intermediate targets use setPosition. Otherwise the shade is driven toward the
                // target and stopped by endMove. Example: from 0.3 to 0.6 sends open and the timer
                // stops it after 0.3 of transitionOpen.
                if (settings.isDevice)
                {
                    if (position >= 1.0)
                    {
                        lastShadeExtremeState = SOLNOTECMoveState.opened;
                        device.setOpen();
                    }
                    else if (position <= 0.0)
                    {
                        lastShadeExtremeState = SOLNOTECMoveState.closed;
                        device.setClose();
                    }
                    else if (hasPosition)
                    {
                        device.setPosition(position);
                    }
                    else if (position != current)
                    {
                        lastShadeExtremeState = position > current ? SOLNOTECMoveState.opened : SOLNOTECMoveState.closed;
                        isTransition = true;
                        if (position > current) device.setOpen();
                        else device.setClose();
                    }

                    // When the device is not handled directly, state comes only from device
                    // feedback, so no local move is simulated.
                    if (!isDirectDevice) return;
                }

                // Reached for direct devices and for entities not bound to a device, where the
                // timed move alone produces the motion seen by listeners.
                executeShadeMove(position, current);
                Update();
            }
            catch (Exception e)
            {
                onException?.Invoke($"{this.GetType().Name}: EXECUTE POSITION {device.Name} ERROR", e);
            }
        }

        // STOP
        private void executeShadeStop()
        {
            onConsole?.Invoke($"{this.GetType().Name}: EXECUTE STOP {device.Name}, {device.isMoving}, {owner.isLicensed}");

            if (!licenseValid) return;

            try
            {
                // Both values are read before anything changes, because stopping clears tracking
                // and the position must freeze where the move had reached.
                bool wasTracking = isSmoothTracking;
                double current = getInterpolatedPosition();

                if (settings.isDevice)
                {
                    // When not handled directly, stop is always sent and the local state is left
                    // for device feedback to update.
                    if (!isDirectDevice)
                    {
                        device.setStop();
                        return;
                    }
                    if (wasTracking || device.isMoving) device.setStop();
                }

                // When nothing is moving the stop ends here, leaving the position and state
                // untouched.
                if (!wasTracking && !device.isMoving) return;

                moveTimer?.Dispose();
                moveTimer = null;
                isTransition = false;
                // Freezes at the estimated position, for example 0.5 when halfway through a move
                // from 0.2 to 0.8, and marks it stopped.
                device.position = current;
                device.state = SOLNOTECMoveState.stopped;
                cleanupMove();
                Update();
            }
            catch (Exception e)
            {
                onException?.Invoke($"{this.GetType().Name}: EXECUTE STOP {device.Name} ERROR", e);
            }
        }
        #endregion


        #region HELPERS
        /// <summary>
        /// Requires both the owner license and the availability flag, which licenseStateChanged
        /// sets and each Update overwrites with device availability.
        /// </summary>
        private bool licenseValid { get { return owner.isLicensed && ((SOLNOTECProperty<bool>)owner.Properties["eiscv.extension.limit.available"]).Value; } }

        private bool setLastFeedback(int fb) 
        {
            onConsole?.Invoke($"{this.GetType().Name}: SET FEEDBACK {device.Name}, {fb}, {lastFeedback}");

            // Reports whether the code differs from the previous one, so Update raises
            // onStateChanged only on real transitions.
            bool response = (lastFeedback != fb);
            lastFeedback = fb;
            return response;
        }

        #endregion
    }
}
