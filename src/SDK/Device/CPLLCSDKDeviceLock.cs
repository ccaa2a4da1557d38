/*
 * Adapts a lock device object to an owner's driver entity model. It publishes the lock's state and
 * settings as owner properties, exposes lock, setting and user-management actions whose handlers
 * call back into the device, and raises per-user and optional doorbell and override events.
 * establishProperties must run before Link, because Link, Update and updateSettings cast entries
 * of owner.Properties by key and expect them to exist. Link registers actions and events, raises
 * the definition-changed event, and then runs Update to push the current device state. Lock and
 * unlock commands mark a transaction and schedule a delayed Update, so the next settled state is
 * reported as a remote lock event. User changes are mirrored into device.users and republished
 * only when a signature string of the list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.Support;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK.EntityModel;
using Crestron.DeviceDrivers.SDK;

namespace SOLNOTEC.SDK.Device
{
	public class CPLLCSDKDeviceLock : ICPLLCDevice
	{
		/// <summary>
		/// Raw console handler. establishActions and establishUsers hand this field to actions
		/// directly, so their logging bypasses the testing gate in the onConsole getter.
		/// </summary>
		private Action<string> consoleHandler;

		/// <summary>
		/// Receives a context message and the exception whenever a guarded method here catches one;
		/// it is also attached to the registered actions.
		/// </summary>
		public Action<string, Exception> onException;

		public Action<bool> onStateChanged;

		public Action<bool> onMoving;

		/// <summary>
		/// Pending timer that runs Update after a lock or unlock command. It is replaced on every
		/// command and disposed in Dispose.
		/// </summary>
		private SOLNOTECTimer change
		{
			get;
			set;
		}

		/// <summary>
		/// Set by startTransaction and read-and-cleared by the next trackEvent call. It marks the
		/// next settled state as the result of a command sent from here.
		/// </summary>
		private bool updated
		{
			get;
			set;
		}

		/// <summary>
		/// Last status published as a lock event. It stays null until the first event, so the first
		/// settled state is always published.
		/// </summary>
		private bool? lastUpdateLockingValue
		{
			get;
			set;
		}

		/// <summary>
		/// Signature of the user list last pushed to PROPERTY_USER_MANAGEMENT_USERS. It starts
		/// null, so the first updateProperty call always publishes, even for an empty list.
		/// </summary>
		private string users
		{
			get;
			set;
		}

		/// <summary>
		/// Returns the handler only when there is no owner or the owner is testing; otherwise it
		/// returns null. Every caller copies the result to a local and null-checks it, so logging
		/// is skipped outside testing.
		/// </summary>
		public Action<string> onConsole
		{
			get
			{
				ICPLLCOwner owner = this.owner;
				if (owner != null && !owner.isTesting)
				{
					return null;
				}
				return this.consoleHandler;
			}
			set
			{
				this.consoleHandler = value;
			}
		}

		internal SOLNOTECLockDevice device
		{
			get;
			set;
		}

		internal ICPLLCOwner owner
		{
			get;
			set;
		}

		internal CPLLCSDKDeviceSettings settings
		{
			get;
			set;
		}

		/// <summary>
		/// Reads owner.Settings immediately, so owner must be non-null. It also forces hasUi to
		/// false on the settings object shared with the owner.
		/// </summary>
		public CPLLCSDKDeviceLock(ICPLLCOwner owner, SOLNOTECLockDevice device)
		{
			this.owner = owner;
			this.settings = owner.Settings;
			this.device = device;
			this.settings.hasUi = false;
		}

		/// <summary>
		/// Disposes any earlier timer before creating a new one, so several commands in quick
		/// succession lead to a single delayed Update. The updated flag is consumed by whichever
		/// trackEvent runs first, whether it comes from this timer's Update or from another Update
		/// call.
		/// </summary>
		private void startTransaction()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1}{2} Detected change, finishing transaction", this, this.device.Name, 250));
			}
			this.updated = true;
			this.change?.Dispose();
			// The timer calls Update after the 250 interval; the console message above logs the
			// same number.
			this.change = new SOLNOTECTimer(new SOLNOTECTimer.onElapsed(this.Update), 250.0, false, true);
		}

		/// <summary>
		/// Publishes a lock event for a settled status. Repeats are suppressed unless a command
		/// from here is pending. For example, with last status true and updated false, another true
		/// returns early; after tLock sets updated, true publishes LockedRemotely even though the
		/// value did not change.
		/// </summary>
		private void trackEvent(bool status)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} tEvent {2} {3} {4}", this, this.device.Name, status, this.lastUpdateLockingValue, this.updated));
			}
			// The flag is captured and cleared before the tracking check. This way it affects
			// exactly one call even on devices without tracking, where PROPERTY_LOCK_EVENT is
			// never created.
			bool updated = this.updated;
			this.updated = false;
			if (!this.device.hasTracking)
			{
				return;
			}
			if (!updated)
			{
				bool? lastValue = this.lastUpdateLockingValue;
				// The non-short-circuit & matches nullable equality. When nothing has been
				// published yet, HasValue is false and the event goes out.
				if (lastValue.GetValueOrDefault() == status & lastValue.HasValue)
				{
					return;
				}
			}
			this.lastUpdateLockingValue = new bool?(status);
			// Commanded states map to the Remotely variants, and states observed without a pending
			// command map to plain Locked or Unlocked.
			LockEventType eventType;
			if (status)
			{
				eventType = (updated ? LockEventType.LockedRemotely : LockEventType.Locked);
			}
			else
			{
				eventType = (updated ? LockEventType.UnlockedRemotely : LockEventType.Unlocked);
			}
			((SOLNOTECProperty<LockEvent>)this.owner.Properties["PROPERTY_LOCK_EVENT"]).Value = new LockEvent(eventType, null);
		}

		/// <summary>
		/// Requires both the owner's license flag and PROPERTY_LICENSE to be true. Update writes
		/// device.isAvailable into that property, so an unavailable device also makes every action
		/// return NotLicensed.
		/// </summary>
		private bool isAllowed()
		{
			return this.owner.isLicensed && ((SOLNOTECProperty<bool>)this.owner.Properties["PROPERTY_LICENSE"]).Value;
		}

		/// <summary>
		/// Truncates min and max toward zero through long and raises the step to at least 1. For
		/// example, min 0.5, max 10.9 and step 0 become 0, 10 and 1.
		/// </summary>
		private static DriverEntityValueRange toRange(SOLNOTECRange range)
		{
			return new DriverEntityValueRange(new double?((double)(long)range.min), new double?((double)(long)range.max), new double?((double)(long)Math.Max(1.0, range.step)));
		}

		/// <summary>
		/// Limits a requested value to the range bounds. With a range of 5 to 60, 100 becomes 60
		/// and 2 becomes 5. The result is truncated through long if a bound is fractional.
		/// </summary>
		private static long clamp(long value, SOLNOTECRange range)
		{
			return (long)Math.Max(range.min, Math.Min(range.max, (double)value));
		}

		private void updateSettings()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} tLock {2} {3} {4} {5} {6}", new object[]
				{
					this,
					this.device.Name,
					this.device.autoLockEnabled,
					this.device.autoLockDelay.value,
					this.device.privacyModeEnabled,
					this.device.wrongPinCodeLimit.value,
					this.device.volume.value
				}));
			}
			// Each write is guarded by the same capability flag that decided in
			// establishProperties whether the property was created, so no missing key is looked
			// up.
			if (this.device.hasAutoLock)
			{
				((SOLNOTECProperty<bool>)this.owner.Properties["PROPERTY_AUTO_LOCK_ENABLED"]).Value = this.device.autoLockEnabled;
				((SOLNOTECProperty<long>)this.owner.Properties["PROPERTY_AUTO_LOCK_DELAY"]).Value = (long)this.device.autoLockDelay.value;
			}
			if (this.device.hasPrivacyMode)
			{
				((SOLNOTECProperty<bool>)this.owner.Properties["PROPERTY_PRIVACY_MODE_ENABLED"]).Value = this.device.privacyModeEnabled;
			}
			if (this.device.hasPinCodes)
			{
				((SOLNOTECProperty<long>)this.owner.Properties["PROPERTY_WRONG_PIN_CODE_LIMIT"]).Value = (long)this.device.wrongPinCodeLimit.value;
			}
			if (this.device.hasVolume)
			{
				((SOLNOTECProperty<long>)this.owner.Properties["PROPERTY_VOLUME"]).Value = (long)this.device.volume.value;
			}
		}

		/// <summary>
		/// Actions and events are registered before the definition-changed event is raised, so the
		/// raised definition includes them. Update then fills in current state. An exception at any
		/// step skips the remaining steps and is reported through onException.
		/// </summary>
		public void Link()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} Link Mid {2}", new object[]
				{
					this,
					this.device.Name,
					this.settings.isTesting
				}));
			}
			try
			{
				this.establishActions();
				this.establishEvents();
				((BaseDriverEntity)this.owner.Entity).RaiseDefinitionChangedEvent();
				this.Update();
			}
			catch (Exception e)
			{
				Action<string, Exception> onException = this.onException;
				if (onException != null)
				{
					onException("CPLLCSDKDevice " + this.device.Name + " Error in Link", e);
				}
			}
		}

		/// <summary>
		/// Only writes the license property; published lock state is not refreshed until the next
		/// Update.
		/// </summary>
		public void licenseStateChanged(bool state)
		{
			((SOLNOTECProperty<bool>)this.owner.Properties["PROPERTY_LICENSE"]).Value = state;
		}

		/// <summary>
		/// Disposes the pending Update timer, if there is one.
		/// </summary>
		public void Dispose()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole("CPLLCSDKDevice " + this.device.Name + " Dispose Mid");
			}
			this.change?.Dispose();
		}

		public void establishAttributes(DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func)
		{
			try
			{
				Action<string> onConsole = this.onConsole;
				if (onConsole != null)
				{
					onConsole(string.Format("{0}{1} establishAttributes {2} {3} {4} {5}", new object[]
					{
						this,
						this.device.Name,
						this.owner.isTesting,
						this.device.Model,
						this.device.ID,
						this.owner
					}));
				}
				// Configuration steps must sit between beginExtension and endExtension; the
				// caller's apply function is passed to endExtension.
				this.owner.beginExtension(false, false);
				this.owner.ConfigurationFields.addStep("factory");
				this.owner.standardPromptsExtension();
				this.owner.endExtension(func);
			}
			catch (Exception e)
			{
				Action<string, Exception> onException = this.onException;
				if (onException != null)
				{
					onException("CPLLCSDKDevice " + this.device.Name + " Error in establishAttributes", e);
				}
			}
		}

		public void RetrieveAttributes()
		{
		}

		public void establishProperties()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} establishProperties {2}", this, this.device.Name, this.owner));
			}
			// License and button-locked start true. The nullable lock state starts unset until the
			// first Update with an available device.
			this.owner.Properties["PROPERTY_LICENSE"] = new SOLNOTECProperty<bool>(this.owner, "PROPERTY_LICENSE", null, null, null, null, false, true, false, null, null, null, null)
			{
				Value = true
			};
			this.owner.Properties["PROPERTY_BUTTON_LOCKED"] = new SOLNOTECProperty<bool>(this.owner, "PROPERTY_BUTTON_LOCKED", null, null, null, null, false, true, false, null, null, null, null)
			{
				Value = true
			};
			this.owner.Properties["PROPERTY_LOCK_STATE"] = new SOLNOTECProperty<LockState?>(this.owner, "PROPERTY_LOCK_STATE", null, null, null, null, false, true, false, null, null, null, null);
			// Optional properties are created only for capabilities the device reports.
			// updateSettings, trackEvent and Update check the same flags before reading them.
			if (this.device.hasAutoLock)
			{
				this.owner.Properties["PROPERTY_AUTO_LOCK_ENABLED"] = new SOLNOTECProperty<bool>(this.owner, "PROPERTY_AUTO_LOCK_ENABLED", null, null, null, null, false, true, false, null, null, null, null);
			}
			if (this.device.hasPrivacyMode)
			{
				this.owner.Properties["PROPERTY_PRIVACY_MODE_ENABLED"] = new SOLNOTECProperty<bool>(this.owner, "PROPERTY_PRIVACY_MODE_ENABLED", null, null, null, null, false, true, false, null, null, null, null);
			}
			if (this.device.hasTracking)
			{
				// PROPERTY_LOCK_EVENT receives values only from trackEvent. The definition list
				// names the four event types trackEvent can produce.
				this.owner.Properties["PROPERTY_LOCK_EVENT"] = new SOLNOTECProperty<LockEvent>(this.owner, "PROPERTY_LOCK_EVENT", null, null, null, null, false, true, false, null, null, null, null);
				this.owner.Properties["PROPERTY_LOCK_EVENTS_DEFINITION"] = new SOLNOTECProperty<ICollection<LockEventType>>(this.owner, "PROPERTY_LOCK_EVENTS_DEFINITION", null, null, null, null, false, true, false, null, null, null, null)
				{
					Value = new List<LockEventType>
					{
						LockEventType.Locked,
						LockEventType.LockedRemotely,
						LockEventType.Unlocked,
						LockEventType.UnlockedRemotely
					}
				};
			}
			if (this.device.hasAutoLock)
			{
				// Each range property is filled from the device's range via toRange, and the
				// matching value property refers to it by name.
				this.owner.Properties["PROPERTY_AUTO_LOCK_DELAY_RANGE"] = new SOLNOTECProperty<DriverEntityValueRange>(this.owner, "PROPERTY_AUTO_LOCK_DELAY_RANGE", null, null, null, null, false, true, false, null, null, null, null);
				((SOLNOTECProperty<DriverEntityValueRange>)this.owner.Properties["PROPERTY_AUTO_LOCK_DELAY_RANGE"]).Value = CPLLCSDKDeviceLock.toRange(this.device.autoLockDelay);
				this.owner.Properties["PROPERTY_AUTO_LOCK_DELAY"] = new SOLNOTECProperty<long>(this.owner, "PROPERTY_AUTO_LOCK_DELAY", "PROPERTY_AUTO_LOCK_DELAY_RANGE", null, null, null, false, true, false, null, null, null, null);
			}
			if (this.device.hasPinCodes)
			{
				this.owner.Properties["PROPERTY_WRONG_PIN_CODE_LIMIT_ENABLED"] = new SOLNOTECProperty<bool>(this.owner, "PROPERTY_WRONG_PIN_CODE_LIMIT_ENABLED", null, null, null, null, false, true, false, null, null, null, null)
				{
					Value = false
				};
				this.owner.Properties["PROPERTY_WRONG_PIN_CODE_LIMIT_RANGE"] = new SOLNOTECProperty<DriverEntityValueRange>(this.owner, "PROPERTY_WRONG_PIN_CODE_LIMIT_RANGE", null, null, null, null, false, true, false, null, null, null, null);
				((SOLNOTECProperty<DriverEntityValueRange>)this.owner.Properties["PROPERTY_WRONG_PIN_CODE_LIMIT_RANGE"]).Value = CPLLCSDKDeviceLock.toRange(this.device.wrongPinCodeLimit);
				this.owner.Properties["PROPERTY_WRONG_PIN_CODE_LIMIT"] = new SOLNOTECProperty<long>(this.owner, "PROPERTY_WRONG_PIN_CODE_LIMIT", "PROPERTY_WRONG_PIN_CODE_LIMIT_RANGE", null, null, null, false, true, false, null, null, null, null);
				// Creates the user-management properties and publishes the current device.users,
				// so device.users must already be non-null here.
				this.setUsers();
			}
			if (this.device.hasVolume)
			{
				this.owner.Properties["PROPERTY_VOLUME_RANGE"] = new SOLNOTECProperty<DriverEntityValueRange>(this.owner, "PROPERTY_VOLUME_RANGE", null, null, null, null, false, true, false, null, null, null, null);
				((SOLNOTECProperty<DriverEntityValueRange>)this.owner.Properties["PROPERTY_VOLUME_RANGE"]).Value = CPLLCSDKDeviceLock.toRange(this.device.volume);
				this.owner.Properties["PROPERTY_VOLUME"] = new SOLNOTECProperty<long>(this.owner, "PROPERTY_VOLUME", "PROPERTY_VOLUME_RANGE", null, null, null, false, true, false, null, null, null, null);
			}
		}

		/// <summary>
		/// Returns early once ACTION_LOCK exists, so a repeated Link does not add a second set of
		/// onExecuted handlers to the same actions.
		/// </summary>
		public void establishActions()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} establishActions {2}", this, this.device.Name, this.owner));
			}
			if (this.owner.Actions.ContainsKey("ACTION_LOCK"))
			{
				return;
			}
			this.owner.Actions["ACTION_LOCK"] = new SOLNOTECAction(this.owner, "ACTION_LOCK", null);
			SOLNOTECAction lockAction = this.owner.Actions["ACTION_LOCK"];
			// Delegate.Combine keeps any handler already on the action and appends this one; a
			// null on either side yields the other.
			lockAction.onConsole = (Action<string>)Delegate.Combine(lockAction.onConsole, this.consoleHandler);
			this.owner.Actions["ACTION_LOCK"].onException += this.onException;
			// Lock, unlock and setting actions use void onExecuted handlers that report their
			// result through returnedValue. The user actions in establishUsers instead return it
			// from onExecute.
			this.owner.Actions["ACTION_LOCK"].AddReturn<LockErrorCode>(null);
			this.owner.Actions["ACTION_LOCK"].Create(false, false);
			this.owner.Actions["ACTION_LOCK"].onExecuted += this.tLock;
			this.owner.Actions["ACTION_UNLOCK"] = new SOLNOTECAction(this.owner, "ACTION_UNLOCK", null);
			SOLNOTECAction unlockAction = this.owner.Actions["ACTION_UNLOCK"];
			unlockAction.onConsole = (Action<string>)Delegate.Combine(unlockAction.onConsole, this.consoleHandler);
			this.owner.Actions["ACTION_UNLOCK"].onException += this.onException;
			this.owner.Actions["ACTION_UNLOCK"].AddReturn<LockErrorCode>(null);
			this.owner.Actions["ACTION_UNLOCK"].Create(false, false);
			this.owner.Actions["ACTION_UNLOCK"].onExecuted += this.tUnlock;
			if (this.device.hasAutoLock)
			{
				this.owner.Actions["ACTION_AUTO_LOCK_ENABLE"] = new SOLNOTECAction(this.owner, "ACTION_AUTO_LOCK_ENABLE", null);
				this.owner.Actions["ACTION_AUTO_LOCK_ENABLE"].AddParameter<bool>("BOOLEAN_ENABLE", null, null, null, false, false, null, null, null, null, default(DriverEntityValueType));
				this.owner.Actions["ACTION_AUTO_LOCK_ENABLE"].AddReturn<LockErrorCode>(null);
				this.owner.Actions["ACTION_AUTO_LOCK_ENABLE"].Create(false, false);
				this.owner.Actions["ACTION_AUTO_LOCK_ENABLE"].onExecuted += this.tAutoLock;
				this.owner.Actions["ACTION_AUTO_LOCK_SET_DELAY"] = new SOLNOTECAction(this.owner, "ACTION_AUTO_LOCK_SET_DELAY", null);
				// The delay parameter is tied by name to PROPERTY_AUTO_LOCK_DELAY_RANGE, which
				// establishProperties fills from the device's delay range.
				this.owner.Actions["ACTION_AUTO_LOCK_SET_DELAY"].AddParameter<long>("VALUE_DELAY", "PROPERTY_AUTO_LOCK_DELAY_RANGE", null, null, false, false, "TOOLTIP_AUTO_LOCK_SET_DELAY_VALUE_DELAY", null, null, null, default(DriverEntityValueType));
				this.owner.Actions["ACTION_AUTO_LOCK_SET_DELAY"].AddReturn<LockErrorCode>(null);
				this.owner.Actions["ACTION_AUTO_LOCK_SET_DELAY"].Create(false, false);
				this.owner.Actions["ACTION_AUTO_LOCK_SET_DELAY"].onExecuted += this.tDelay;
			}
			if (this.device.hasPrivacyMode)
			{
				this.owner.Actions["ACTION_PRIVACY_MODE_ENABLE"] = new SOLNOTECAction(this.owner, "ACTION_PRIVACY_MODE_ENABLE", null);
				this.owner.Actions["ACTION_PRIVACY_MODE_ENABLE"].AddParameter<bool>("BOOLEAN_ENABLE", null, null, null, false, false, null, null, null, null, default(DriverEntityValueType));
				this.owner.Actions["ACTION_PRIVACY_MODE_ENABLE"].AddReturn<LockErrorCode>(null);
				this.owner.Actions["ACTION_PRIVACY_MODE_ENABLE"].Create(false, false);
				this.owner.Actions["ACTION_PRIVACY_MODE_ENABLE"].onExecuted += this.tEnable;
			}
			if (this.device.hasPinCodes)
			{
				this.owner.Actions["ACTION_WRONG_PIN_CODE_LIMIT_ENABLE"] = new SOLNOTECAction(this.owner, "ACTION_WRONG_PIN_CODE_LIMIT_ENABLE", null);
				this.owner.Actions["ACTION_WRONG_PIN_CODE_LIMIT_ENABLE"].AddParameter<long>("VALUE_LIMIT", "PROPERTY_WRONG_PIN_CODE_LIMIT_RANGE", null, null, false, false, null, null, null, null, default(DriverEntityValueType));
				this.owner.Actions["ACTION_WRONG_PIN_CODE_LIMIT_ENABLE"].AddReturn<LockErrorCode>(null);
				this.owner.Actions["ACTION_WRONG_PIN_CODE_LIMIT_ENABLE"].Create(false, false);
				this.owner.Actions["ACTION_WRONG_PIN_CODE_LIMIT_ENABLE"].onExecuted += this.tLimit;
				// User-management actions exist only on devices with PIN codes, matching the
				// properties that setUsers creates in establishProperties.
				this.establishUsers();
			}
			if (this.device.hasVolume)
			{
				this.owner.Actions["ACTION_VOLUME"] = new SOLNOTECAction(this.owner, "ACTION_VOLUME", null);
				this.owner.Actions["ACTION_VOLUME"].AddParameter<long>("VALUE_VOLUME", "PROPERTY_VOLUME_RANGE", null, null, false, false, null, null, null, null, default(DriverEntityValueType));
				this.owner.Actions["ACTION_VOLUME"].AddReturn<LockErrorCode>(null);
				this.owner.Actions["ACTION_VOLUME"].Create(false, false);
				this.owner.Actions["ACTION_VOLUME"].onExecuted += this.tVolume;
			}
		}

		/// <summary>
		/// Publishes the device's user-management limits. The PIN length range comes from
		/// pinLength, the slot count is maxUsers, and the access types are scheduleTypes converted
		/// by name. The user list property is created empty and then filled by updateProperty.
		/// </summary>
		private void setUsers()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} setUsers {2} {3}", new object[]
				{
					this,
					this.device.Name,
					this.device.users.Count,
					this.device.maxUsers
				}));
			}
			this.owner.Properties["PROPERTY_USER_MANAGEMENT_PIN_LENGTH_RANGE"] = new SOLNOTECProperty<DriverEntityValueRange>(this.owner, "PROPERTY_USER_MANAGEMENT_PIN_LENGTH_RANGE", null, null, null, null, false, true, false, null, null, null, null)
			{
				Value = CPLLCSDKDeviceLock.toRange(this.device.pinLength)
			};
			this.owner.Properties["PROPERTY_USER_MANAGEMENT_SLOT_NUMBER"] = new SOLNOTECProperty<long>(this.owner, "PROPERTY_USER_MANAGEMENT_SLOT_NUMBER", null, null, null, null, false, true, false, null, null, null, null)
			{
				Value = this.device.maxUsers
			};
			this.owner.Properties["PROPERTY_USER_MANAGEMENT_ACCESS_ENABLE"] = new SOLNOTECProperty<ICollection<EntryUserManagementAccessType>>(this.owner, "PROPERTY_USER_MANAGEMENT_ACCESS_ENABLE", null, null, null, null, false, true, false, null, null, null, null)
			{
				Value = (from x in this.device.scheduleTypes
				select CPLLCSDKDeviceLock.toAccessType(x)).ToList<EntryUserManagementAccessType>()
			};
			this.owner.Properties["PROPERTY_USER_MANAGEMENT_USERS"] = new SOLNOTECProperty<ICollection<EntryUserManagementUser>>(this.owner, "PROPERTY_USER_MANAGEMENT_USERS", null, null, null, null, false, true, false, null, null, null, null);
			this.updateProperty();
		}

		private void establishUsers()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole("CPLLCSDKDevice " + this.device.Name + " establishActions Start");
			}
			// These actions get their console and exception handlers by plain assignment, which
			// replaces any handler already set rather than combining.
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"] = new SOLNOTECAction(this.owner, "ACTION_USER_MANAGEMENT_ADD_USER", null);
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"].onConsole = this.consoleHandler;
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"].onException = this.onException;
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"].AddParameter<string>("STRING_NAME", null, null, null, true, false, null, null, null, null, default(DriverEntityValueType));
			// The PIN parameter is tied to the PIN length range property that setUsers creates.
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"].AddParameter<string>("STRING_PIN", "PROPERTY_USER_MANAGEMENT_PIN_LENGTH_RANGE", null, null, false, false, null, null, null, null, default(DriverEntityValueType));
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"].AddParameter<EntryUserManagementSchedule>("STRUCT_SCHEDULE", null, null, null, true, false, null, null, null, null, default(DriverEntityValueType));
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"].AddParameter<bool>("BOOLEAN_ENABLE", null, null, null, true, false, null, null, null, null, default(DriverEntityValueType));
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"].AddReturn<EntryUserManagementAddUserResult>(null);
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"].Create(false, false);
			// The returned object becomes the action's result: an EntryUserManagementAddUserResult
			// here and an error code for delete and modify.
			this.owner.Actions["ACTION_USER_MANAGEMENT_ADD_USER"].onExecute = new Func<string, IDictionary<string, DriverEntityValue>, object>(this.tAddUser);
			this.owner.Actions["ACTION_USER_MANAGEMENT_DELETE_USER"] = new SOLNOTECAction(this.owner, "ACTION_USER_MANAGEMENT_DELETE_USER", null);
			this.owner.Actions["ACTION_USER_MANAGEMENT_DELETE_USER"].onConsole = this.consoleHandler;
			this.owner.Actions["ACTION_USER_MANAGEMENT_DELETE_USER"].onException = this.onException;
			this.owner.Actions["ACTION_USER_MANAGEMENT_DELETE_USER"].AddParameter<string>("STRING_ID", null, null, null, false, false, null, null, null, null, default(DriverEntityValueType));
			this.owner.Actions["ACTION_USER_MANAGEMENT_DELETE_USER"].AddReturn<EntryUserManagementErrorCode>(null);
			this.owner.Actions["ACTION_USER_MANAGEMENT_DELETE_USER"].Create(false, false);
			this.owner.Actions["ACTION_USER_MANAGEMENT_DELETE_USER"].onExecute = new Func<string, IDictionary<string, DriverEntityValue>, object>(this.tDeleteUser);
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"] = new SOLNOTECAction(this.owner, "ACTION_USER_MANAGEMENT_MODIFY_USER", null);
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].onConsole = this.consoleHandler;
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].onException = this.onException;
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].AddParameter<string>("STRING_ID", null, null, null, false, false, null, null, null, null, default(DriverEntityValueType));
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].AddParameter<string>("STRING_NAME", null, null, null, true, true, null, null, null, null, default(DriverEntityValueType));
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].AddParameter<string>("STRING_PIN", "PROPERTY_USER_MANAGEMENT_PIN_LENGTH_RANGE", null, null, false, true, null, null, null, null, default(DriverEntityValueType));
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].AddParameter<EntryUserManagementSchedule>("STRUCT_SCHEDULE", null, null, null, true, true, null, null, null, null, default(DriverEntityValueType));
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].AddParameter<bool>("BOOLEAN_ENABLE", null, null, null, true, true, null, null, null, null, default(DriverEntityValueType));
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].AddReturn<EntryUserManagementErrorCode>(null);
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].Create(false, false);
			this.owner.Actions["ACTION_USER_MANAGEMENT_MODIFY_USER"].onExecute = new Func<string, IDictionary<string, DriverEntityValue>, object>(this.tModifyUser);
		}

		/// <summary>
		/// The checks run in a fixed order, and the first failure decides the code. For example,
		/// with 6 of 6 slots used and the PIN "12a4", the result is InvalidPin, not
		/// MaxUserLimitReached. Any exception becomes Other.
		/// </summary>
		private EntryUserManagementErrorCode addUser(SOLNOTECLockUser user, string pin)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} tAddUser Mid {2} {3} {4} {5} {6} {7} {8}", new object[]
				{
					this,
					this.device.Name,
					user.name,
					pin?.Length,
					user.enabled,
					user.schedule?.access,
					this.device.users.Count,
					this.device.maxUsers,
					this.owner.isLicensed
				}));
			}
			EntryUserManagementErrorCode result;
			try
			{
				if (!this.isAllowed())
				{
					result = EntryUserManagementErrorCode.Other;
				}
				else if (!this.isValidPin(pin))
				{
					result = EntryUserManagementErrorCode.InvalidPin;
				}
				else if (this.device.users.Count >= this.device.maxUsers)
				{
					result = EntryUserManagementErrorCode.MaxUserLimitReached;
				}
				else if (!this.isValidSchedule(user.schedule))
				{
					result = EntryUserManagementErrorCode.Other;
				}
				else
				{
					// The device's result is mapped by enum name. Any code other than Default is
					// returned as is, and the local list is not touched.
					EntryUserManagementErrorCode errorCode = CPLLCSDKDeviceLock.toErrorCode(this.device.addUser(user, pin));
					if (errorCode != EntryUserManagementErrorCode.Default)
					{
						result = errorCode;
					}
					else if (string.IsNullOrEmpty(user.id))
					{
						result = EntryUserManagementErrorCode.Other;
					}
					else
					{
						// The id check avoids a second entry when the device call has already put
						// this user into device.users.
						if (this.findUser(user.id) == null)
						{
							this.device.users.Add(user);
						}
						this.updateProperty();
						result = errorCode;
					}
				}
			}
			catch (Exception e)
			{
				Action<string, Exception> onException = this.onException;
				if (onException != null)
				{
					onException("CPLLCSDKDevice " + this.device.Name + " Error in tAddUser", e);
				}
				result = EntryUserManagementErrorCode.Other;
			}
			return result;
		}

		/// <summary>
		/// An unknown id returns UserNotFound from the local list without contacting the device.
		/// </summary>
		private EntryUserManagementErrorCode deleteUser(string id)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} tDeleteUser Mid {2} {3}", new object[]
				{
					this,
					this.device.Name,
					id,
					this.owner.isLicensed
				}));
			}
			EntryUserManagementErrorCode result;
			try
			{
				if (!this.isAllowed())
				{
					result = EntryUserManagementErrorCode.Other;
				}
				else if (this.findUser(id) == null)
				{
					result = EntryUserManagementErrorCode.UserNotFound;
				}
				else
				{
					EntryUserManagementErrorCode errorCode = CPLLCSDKDeviceLock.toErrorCode(this.device.removeUser(id));
					if (errorCode != EntryUserManagementErrorCode.Default)
					{
						result = errorCode;
					}
					else
					{
						// RemoveAll drops every local entry with this id, not just the first.
						this.device.users.RemoveAll((SOLNOTECLockUser x) => x.id == id);
						this.updateProperty();
						result = errorCode;
					}
				}
			}
			catch (Exception e)
			{
				Action<string, Exception> onException = this.onException;
				if (onException != null)
				{
					onException("CPLLCSDKDevice " + this.device.Name + " Error in tDeleteUser", e);
				}
				result = EntryUserManagementErrorCode.Other;
			}
			return result;
		}

		/// <summary>
		/// A null name, pin, schedule or enabled means that field is left unchanged; pin and
		/// schedule are validated only when supplied.
		/// </summary>
		private EntryUserManagementErrorCode modifyUser(string id, string name, string pin, SOLNOTECLockSchedule schedule, bool? enabled)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} tModifyUser Mid {2} {3} {4} {5} {6} {7}", new object[]
				{
					this,
					this.device.Name,
					id,
					name,
					pin?.Length,
					schedule?.access,
					enabled,
					this.owner.isLicensed
				}));
			}
			EntryUserManagementErrorCode result;
			try
			{
				if (!this.isAllowed())
				{
					result = EntryUserManagementErrorCode.Other;
				}
				else if (this.findUser(id) == null)
				{
					result = EntryUserManagementErrorCode.UserNotFound;
				}
				else if (pin != null && !this.isValidPin(pin))
				{
					result = EntryUserManagementErrorCode.InvalidPin;
				}
				else if (schedule != null && !this.isValidSchedule(schedule))
				{
					result = EntryUserManagementErrorCode.Other;
				}
				else
				{
					EntryUserManagementErrorCode errorCode = CPLLCSDKDeviceLock.toErrorCode(this.device.modifyUser(id, name, pin, schedule, enabled));
					if (errorCode != EntryUserManagementErrorCode.Default)
					{
						result = errorCode;
					}
					else
					{
						// The user is looked up again after the device call. Only name, schedule
						// and enabled are mirrored locally; the PIN is never stored in
						// device.users.
						SOLNOTECLockUser user = this.findUser(id);
						if (user != null)
						{
							if (name != null)
							{
								user.name = name;
							}
							if (schedule != null)
							{
								user.schedule = schedule;
							}
							if (enabled != null)
							{
								user.enabled = enabled.Value;
							}
						}
						this.updateProperty();
						result = errorCode;
					}
				}
			}
			catch (Exception e)
			{
				Action<string, Exception> onException = this.onException;
				if (onException != null)
				{
					onException("CPLLCSDKDevice " + this.device.Name + " Error in tModifyUser", e);
				}
				result = EntryUserManagementErrorCode.Other;
			}
			return result;
		}

		/// <summary>
		/// Compares ids with string equality, so a null id matches a user whose id is also null.
		/// </summary>
		private SOLNOTECLockUser findUser(string id)
		{
			return this.device.users.FirstOrDefault((SOLNOTECLockUser x) => x.id == id);
		}

		private bool isValidPin(string pin)
		{
			// Accepts only PINs whose length lies inclusively within pinLength and whose every
			// character passes char.IsDigit, which also accepts non-ASCII decimal digits. With a
			// range of 4 to 8, "1234" passes and "123" and "12a4" fail.
			return pin != null && pin.Length >= this.device.pinLength.min && pin.Length <= this.device.pinLength.max && pin.All(new Func<char, bool>(char.IsDigit));
		}

		private bool isValidSchedule(SOLNOTECLockSchedule schedule)
		{
			// A null schedule is accepted, otherwise its access type must be one the device lists
			// in scheduleTypes.
			return schedule == null || this.device.scheduleTypes.Contains(schedule.access);
		}

		private void updateProperty()
		{
			// The signature holds each user's id, name, enabled flag and schedule key, joined by
			// commas. Any change among these, such as a rename, produces a new string and a
			// republish.
			string value = string.Join(",", from x in this.device.users
			select string.Format("{0} {1} {2} {3}", x.id, x.name, x.enabled, CPLLCSDKDeviceLock.scheduleKey(x.schedule)));
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} updateProperty Mid {2} {3}", new object[]
				{
					this,
					this.device.Name,
					this.device.users.Count,
					value != this.users
				}));
			}
			// An unchanged signature skips rebuilding the list, so repeated Update calls do not
			// re-raise the users property.
			if (value == this.users)
			{
				return;
			}
			this.users = value;
			((SOLNOTECProperty<ICollection<EntryUserManagementUser>>)this.owner.Properties["PROPERTY_USER_MANAGEMENT_USERS"]).Value = (from x in this.device.users
			select CPLLCSDKDeviceLock.toUser(x)).ToList<EntryUserManagementUser>();
		}

		/// <summary>
		/// Returns an empty string for a null schedule, so users without a schedule still produce a
		/// stable signature.
		/// </summary>
		private static string scheduleKey(SOLNOTECLockSchedule schedule)
		{
			if (schedule != null)
			{
				return string.Format("{0} {1} {2} {3} {4} {5}", new object[]
				{
					schedule.access,
					string.Join<System.DayOfWeek>(",", schedule.days),
					schedule.startMinutes,
					schedule.stopMinutes,
					schedule.start,
					schedule.stop
				});
			}
			return string.Empty;
		}

		/// <summary>
		/// All these conversions match enum member names case-insensitively. Enum.Parse throws when
		/// the name has no counterpart; in addUser, deleteUser and modifyUser that exception is
		/// caught and becomes Other.
		/// </summary>
		private static EntryUserManagementErrorCode toErrorCode(SOLNOTECLockError error)
		{
			return (EntryUserManagementErrorCode)Enum.Parse(typeof(EntryUserManagementErrorCode), error.ToString(), true);
		}

		private static EntryUserManagementAccessType toAccessType(SOLNOTECLockAccess access)
		{
			return (EntryUserManagementAccessType)Enum.Parse(typeof(EntryUserManagementAccessType), access.ToString(), true);
		}

		private static SOLNOTECLockAccess toLockAccess(EntryUserManagementAccessType access)
		{
			return (SOLNOTECLockAccess)Enum.Parse(typeof(SOLNOTECLockAccess), access.ToString(), true);
		}

		private static EntryUserManagementUser toUser(SOLNOTECLockUser user)
		{
			return new EntryUserManagementUser(user.id, user.name, new bool?(user.enabled), CPLLCSDKDeviceLock.toSchedule(user.schedule));
		}

		private static EntryUserManagementSchedule toSchedule(SOLNOTECLockSchedule schedule)
		{
			if (schedule == null)
			{
				return null;
			}
			// Only weekly and weeklyWithDuration carry a weekly day-and-minutes part, and only
			// weeklyWithDuration and temporary carry a start/stop interval. For example, temporary
			// yields no weekly part but does yield an interval.
			bool isWeekly = schedule.access == SOLNOTECLockAccess.weekly || schedule.access == SOLNOTECLockAccess.weeklyWithDuration;
			bool hasInterval = schedule.access == SOLNOTECLockAccess.weeklyWithDuration || schedule.access == SOLNOTECLockAccess.temporary;
			// Days are converted from System.DayOfWeek to the definitions' DayOfWeek by name.
			List<Definitions.DayOfWeek> activeDays = (from x in schedule.days
			select (Definitions.DayOfWeek)Enum.Parse(typeof(Definitions.DayOfWeek), x.ToString(), true)).ToList<Definitions.DayOfWeek>();
			return new EntryUserManagementSchedule(CPLLCSDKDeviceLock.toAccessType(schedule.access), isWeekly ? new EntryUserManagementWeeklyAccessTime(activeDays, schedule.startMinutes, schedule.stopMinutes) : null, hasInterval ? new EntryUserManagementTimeInterval(schedule.start, schedule.stop) : null);
		}

		/// <summary>
		/// Reverses toSchedule. A missing day list becomes an empty list and missing interval times
		/// become empty strings. Sections absent from the input leave the new object's defaults in
		/// place.
		/// </summary>
		private static SOLNOTECLockSchedule toLockSchedule(EntryUserManagementSchedule schedule)
		{
			if (schedule == null)
			{
				return null;
			}
			SOLNOTECLockSchedule result = new SOLNOTECLockSchedule
			{
				access = CPLLCSDKDeviceLock.toLockAccess(schedule.AccessType)
			};
			if (schedule.WeeklyAccessSchedule != null)
			{
				ICollection<Definitions.DayOfWeek> activeDays = schedule.WeeklyAccessSchedule.ActiveDays ?? new List<Definitions.DayOfWeek>();
				result.days = (from x in activeDays
				select (System.DayOfWeek)Enum.Parse(typeof(System.DayOfWeek), x.ToString(), true)).ToList<System.DayOfWeek>();
				result.startMinutes = schedule.WeeklyAccessSchedule.StartTimeInMinutes;
				result.stopMinutes = schedule.WeeklyAccessSchedule.StopTimeInMinutes;
			}
			if (schedule.TimeInterval != null)
			{
				result.start = (schedule.TimeInterval.StartTime ?? string.Empty);
				result.stop = (schedule.TimeInterval.StopTime ?? string.Empty);
			}
			return result;
		}

		public void establishEvents()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1} establishEvents {2} {3}", new object[]
				{
					this,
					this.device.Name,
					this.owner,
					this.device.users.Count
				}));
			}
			// Each event is removed before it is added again, so repeated calls replace events
			// instead of accumulating them.
			if (this.device.hasDoorbell)
			{
				SOLNOTECEvent.Remove(this.owner, "EVENT_RINGING");
				this.owner.Events["EVENT_RINGING"] = new SOLNOTECEvent(this.owner, "EVENT_RINGING", "STRING_EVENT_RINGING", true);
			}
			if (this.device.hasOverride)
			{
				SOLNOTECEvent.Remove(this.owner, "EVENT_OVERRIDE");
				this.owner.Events["EVENT_OVERRIDE"] = new SOLNOTECEvent(this.owner, "EVENT_OVERRIDE", "STRING_EVENT_OVERRIDE", true);
			}
			// One event per user, keyed by the user's id. The user's name goes in the argument
			// where the fixed events pass a string key.
			foreach (SOLNOTECLockUser user in this.device.users)
			{
				SOLNOTECEvent.Remove(this.owner, user.id);
				this.owner.Events[user.id] = new SOLNOTECEvent(this.owner, user.id, user.name, true);
			}
		}

		public void handleInitialization()
		{
			try
			{
				Action<string> onConsole = this.onConsole;
				if (onConsole != null)
				{
					onConsole("CPLLCSDKDevice " + this.device.Name + " SubmitInitializationRequests Mid");
				}
				// Polling is left to the owner; only a failure to start it is reported here.
				this.owner.startPolling();
			}
			catch (Exception e)
			{
				Action<string, Exception> onException = this.onException;
				if (onException != null)
				{
					onException("CPLLCSDKDevice " + this.device.Name + " SubmitInitializationRequests Mid", e);
				}
			}
		}

		/// <summary>
		/// Logs the device's on flag and changes no state; state publishing happens in Update.
		/// </summary>
		public void update()
		{
			try
			{
				Action<string> onConsole = this.onConsole;
				if (onConsole != null)
				{
					onConsole(string.Format("{0}{1} update Mid {2}", this, this.device.Name, this.device.isOn));
				}
			}
			catch (Exception e)
			{
				Action<string, Exception> onException = this.onException;
				if (onException != null)
				{
					onException("CPLLCSDKDevice " + this.device.Name + " Error in update", e);
				}
			}
		}

		public void Update()
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole(string.Format("{0}{1}{2} Update Mid {3} {4} {5} {6} {7}", new object[]
				{
					this,
					this.device.Name,
					this.device.Name,
					this.owner.isLicensed,
					this.device.isOn,
					this.device.isMoving,
					this.device.isAvailable,
					this.device.isJammed
				}));
			}
			// An unlicensed owner leaves every property as it was.
			if (!this.owner.isLicensed)
			{
				return;
			}
			try
			{
				((SOLNOTECProperty<bool>)this.owner.Properties["PROPERTY_LICENSE"]).Value = this.device.isAvailable;
				if (!this.device.isAvailable)
				{
					return;
				}
				this.updateSettings();
				if (this.device.hasPinCodes)
				{
					// Because of the signature check in updateProperty, polling republishes users
					// only after the list actually changed.
					this.updateProperty();
				}
				// Jammed takes priority over moving, and moving over the settled on/off state. A
				// moving device reports Locking when isOn is true and Unlocking otherwise.
				if (this.device.isJammed)
				{
					((SOLNOTECProperty<LockState?>)this.owner.Properties["PROPERTY_LOCK_STATE"]).Value = new LockState?(LockState.Jammed);
				}
				else if (this.device.isMoving)
				{
					if (this.device.isOn)
					{
						((SOLNOTECProperty<LockState?>)this.owner.Properties["PROPERTY_LOCK_STATE"]).Value = new LockState?(LockState.Locking);
					}
					else
					{
						((SOLNOTECProperty<LockState?>)this.owner.Properties["PROPERTY_LOCK_STATE"]).Value = new LockState?(LockState.Unlocking);
					}
				}
				else if (this.device.isOn)
				{
					((SOLNOTECProperty<LockState?>)this.owner.Properties["PROPERTY_LOCK_STATE"]).Value = new LockState?(LockState.Locked);
					// trackEvent runs only for settled states, so a pending updated flag survives
					// the moving phase and marks the final state as remote.
					this.trackEvent(true);
				}
				else
				{
					((SOLNOTECProperty<LockState?>)this.owner.Properties["PROPERTY_LOCK_STATE"]).Value = new LockState?(LockState.Unlocked);
					this.trackEvent(false);
				}
			}
			catch (Exception e)
			{
				Action<string, Exception> onException = this.onException;
				if (onException != null)
				{
					onException("CPLLCSDKDevice " + this.device.Name + " Error in Update", e);
				}
			}
		}

		private void tLock(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole("CPLLCSDKDevice " + this.device.Name + " tLock Start");
			}
			// returnedValue is set before the check, so an unlicensed call returns NotLicensed
			// without reaching the device.
			this.owner.Actions["ACTION_LOCK"].returnedValue = (this.isAllowed() ? LockErrorCode.Default : LockErrorCode.NotLicensed);
			if (!this.isAllowed())
			{
				return;
			}
			this.device.setLock();
			// Schedules a delayed Update and marks the coming state change as commanded.
			this.startTransaction();
		}

		private void tUnlock(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole("CPLLCSDKDevice " + this.device.Name + " tUnlock Start");
			}
			this.owner.Actions["ACTION_UNLOCK"].returnedValue = (this.isAllowed() ? LockErrorCode.Default : LockErrorCode.NotLicensed);
			if (!this.isAllowed())
			{
				return;
			}
			this.device.setUnlock();
			this.startTransaction();
		}

		private void tAutoLock(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole("CPLLCSDKDevice " + this.device.Name + " tAutoLock Start");
			}
			bool statusLock = SOLNOTECAction.getBool(parameters, "BOOLEAN_ENABLE");
			this.owner.Actions["ACTION_AUTO_LOCK_ENABLE"].returnedValue = (this.isAllowed() ? LockErrorCode.Default : LockErrorCode.NotLicensed);
			if (!this.isAllowed())
			{
				return;
			}
			// The local field is written before the device call, so updateSettings publishes the
			// requested value at once rather than waiting for the device to confirm it.
			this.device.autoLockEnabled = statusLock;
			this.device.setAutoLock(statusLock);
			this.updateSettings();
		}

		private void tDelay(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole("CPLLCSDKDevice " + this.device.Name + " tDelay Start");
			}
			// The value is clamped to the device's delay range before the license check. For
			// example, 120 in a range of 0 to 60 is stored as 60.
			long delayValue = CPLLCSDKDeviceLock.clamp(SOLNOTECAction.getLong(parameters, "VALUE_DELAY"), this.device.autoLockDelay);
			this.owner.Actions["ACTION_AUTO_LOCK_SET_DELAY"].returnedValue = (this.isAllowed() ? LockErrorCode.Default : LockErrorCode.NotLicensed);
			if (!this.isAllowed())
			{
				return;
			}
			this.device.autoLockDelay.value = delayValue;
			this.device.setAutoLockDelay(delayValue);
			this.updateSettings();
		}

		private void tEnable(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole("CPLLCSDKDevice " + this.device.Name + " tEnable Start");
			}
			bool statusEnable = SOLNOTECAction.getBool(parameters, "BOOLEAN_ENABLE");
			this.owner.Actions["ACTION_PRIVACY_MODE_ENABLE"].returnedValue = (this.isAllowed() ? LockErrorCode.Default : LockErrorCode.NotLicensed);
			if (!this.isAllowed())
			{
				return;
			}
			// As in tAutoLock, the local field is set first so the published value changes
			// immediately.
			this.device.privacyModeEnabled = statusEnable;
			this.device.setPrivacyMode(statusEnable);
			this.updateSettings();
		}

		private void tLimit(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole("CPLLCSDKDevice " + this.device.Name + " tLimit Start");
			}
			// Clamped to the wrong-PIN limit range, then stored locally and sent to the device.
			long limitValue = CPLLCSDKDeviceLock.clamp(SOLNOTECAction.getLong(parameters, "VALUE_LIMIT"), this.device.wrongPinCodeLimit);
			this.owner.Actions["ACTION_WRONG_PIN_CODE_LIMIT_ENABLE"].returnedValue = (this.isAllowed() ? LockErrorCode.Default : LockErrorCode.NotLicensed);
			if (!this.isAllowed())
			{
				return;
			}
			this.device.wrongPinCodeLimit.value = limitValue;
			this.device.setWrongPinCodeLimit(limitValue);
			this.updateSettings();
		}

		private void tVolume(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			Action<string> onConsole = this.onConsole;
			if (onConsole != null)
			{
				onConsole("CPLLCSDKDevice " + this.device.Name + " tVolume Start");
			}
			// Clamped to the device's volume range, then stored locally and sent to the device.
			long volumeValue = CPLLCSDKDeviceLock.clamp(SOLNOTECAction.getLong(parameters, "VALUE_VOLUME"), this.device.volume);
			this.owner.Actions["ACTION_VOLUME"].returnedValue = (this.isAllowed() ? LockErrorCode.Default : LockErrorCode.NotLicensed);
			if (!this.isAllowed())
			{
				return;
			}
			this.device.volume.value = volumeValue;
			this.device.setVolume(volumeValue);
			this.updateSettings();
		}

		private object tAddUser(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			// A null name becomes an empty string, a null enable flag becomes true, and a null
			// schedule stays null through toLockSchedule.
			SOLNOTECLockUser user = new SOLNOTECLockUser
			{
				name = (SOLNOTECAction.getType<string>(parameters, "STRING_NAME") ?? string.Empty),
				enabled = (SOLNOTECAction.getType<bool?>(parameters, "BOOLEAN_ENABLE") ?? true),
				schedule = CPLLCSDKDeviceLock.toLockSchedule(SOLNOTECAction.getType<EntryUserManagementSchedule>(parameters, "STRUCT_SCHEDULE"))
			};
			EntryUserManagementErrorCode errorCode = this.addUser(user, SOLNOTECAction.getType<string>(parameters, "STRING_PIN"));
			// The new id is returned only on Default. On any failure the id is null and the error
			// code explains why.
			return new EntryUserManagementAddUserResult((errorCode == EntryUserManagementErrorCode.Default) ? user.id : null, errorCode);
		}

		private object tDeleteUser(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			return this.deleteUser(SOLNOTECAction.getType<string>(parameters, "STRING_ID"));
		}

		private object tModifyUser(string id, IDictionary<string, DriverEntityValue> parameters)
		{
			// Parameters that come back null pass through as null, which modifyUser treats as
			// leave unchanged.
			return this.modifyUser(SOLNOTECAction.getType<string>(parameters, "STRING_ID"), SOLNOTECAction.getType<string>(parameters, "STRING_NAME"), SOLNOTECAction.getType<string>(parameters, "STRING_PIN"), CPLLCSDKDeviceLock.toLockSchedule(SOLNOTECAction.getType<EntryUserManagementSchedule>(parameters, "STRUCT_SCHEDULE")), SOLNOTECAction.getType<bool?>(parameters, "BOOLEAN_ENABLE"));
		}
	}
}
