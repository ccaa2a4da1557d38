/*
 * Each test gets a fresh Lock fake with tracking, auto-lock, volume and PIN codes, one user slot
 * and weekly schedules only. The constructor brings the helper up against an Owner, and Dispose
 * tears both down. read() and invoke() go through the owner's property and action entry points,
 * converting with SOLNOTECEntityConvert just as the host would. The fake records each command as a
 * string so tests can assert exactly what reached the device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Host;
using Xunit;

/// <summary>
/// The lock helper run as a driver runs it: the host reads its properties and invokes its actions.
/// </summary>
public class LockTests : IDisposable
{
	class Lock : SOLNOTECLockDevice
	{
		public readonly List<string> calls = new List<string>();
		public SOLNOTECLockError error = SOLNOTECLockError.@default;
		/// <summary>
		/// Lock and unlock also set isOn, so the next state refresh sees the new position.
		/// </summary>
		public override void setLock() { calls.Add("lock"); isOn = true; }
		public override void setUnlock() { calls.Add("unlock"); isOn = false; }
		public override void setAutoLockDelay(long seconds) => calls.Add("delay " + seconds);
		public override void setWrongPinCodeLimit(long limit) => calls.Add("limit " + limit);
		public override void setVolume(long level) => calls.Add("volume " + level);
		public override SOLNOTECLockError addUser(SOLNOTECLockUser user, string pin)
		{
			calls.Add("add " + user.name + " " + pin);
			// An id is only assigned on success and is taken from the running call count. In the
			// user test the failing device call is the first recorded one, so the successful add
			// becomes "u2".
			if (error == SOLNOTECLockError.@default) user.id = "u" + calls.Count;
			return error;
		}
	}

	class Owner : CPLLCSDKExtension
	{
		public Owner(SOLNOTECBaseDevice d, CPLLCSDKDeviceSettings s) : base(new DriverControllerCreationArgs(), new DriverImplementationResources(), d, s, "Test") { }
	}

	readonly Lock device = new Lock { hasTracking = true, hasAutoLock = true, hasVolume = true, hasPinCodes = true, maxUsers = 1, scheduleTypes = new[] { SOLNOTECLockAccess.weekly } };
	readonly Owner owner;
	readonly CPLLCSDKDeviceLock helper;

	public LockTests()
	{
		owner = new Owner(device, new CPLLCSDKDeviceSettings());
		helper = new CPLLCSDKDeviceLock(owner, device);
		// The configuration callback returns null for every apply; the steps follow the order the
		// helper is brought up in.
		helper.establishAttributes((action, step, values) => null);
		helper.RetrieveAttributes();
		helper.establishProperties();
		helper.Link();
		helper.handleInitialization();
	}

	public void Dispose()
	{
		// The helper is disposed before the owner it was linked to.
		helper.Dispose();
		owner.Dispose();
	}

	T read<T>(string property) => SOLNOTECEntityConvert.fromValue<T>(owner.GetPropertyValue(property).Value);

	/// <summary>
	/// The named parameters are turned into entity values (a repeated name would make ToDictionary
	/// throw), and a null result is replaced by an empty DriverEntityValue before conversion.
	/// </summary>
	T invoke<T>(string action, params (string, object)[] p) =>
		SOLNOTECEntityConvert.fromValue<T>(owner.InvokeAction(action, p.ToDictionary(x => x.Item1, x => SOLNOTECEntityConvert.toValue(x.Item2))) ?? new DriverEntityValue());

	/// <summary>
	/// Jammed takes precedence over the other flags. Moving gives Locking or Unlocking depending on
	/// isOn, and a device at rest is Locked or Unlocked.
	/// </summary>
	[Theory]
	[InlineData(false, false, false, LockState.Unlocked)]
	[InlineData(true, false, false, LockState.Locked)]
	[InlineData(true, true, false, LockState.Locking)]
	[InlineData(false, true, false, LockState.Unlocking)]
	[InlineData(true, true, true, LockState.Jammed)]
	public void Lock_state_follows_the_device_flags(bool on, bool moving, bool jammed, LockState expected)
	{
		device.isOn = on;
		device.isMoving = moving;
		device.isJammed = jammed;
		helper.Update();
		Assert.Equal(expected, read<LockState?>("PROPERTY_LOCK_STATE"));
		Assert.True(read<bool>("PROPERTY_LICENSE"));
	}

	[Fact]
	public void Lock_reaches_the_device_and_refreshes_the_state()
	{
		Assert.Equal(LockErrorCode.Default, invoke<LockErrorCode>("ACTION_LOCK"));
		Assert.Equal(new[] { "lock" }, device.calls);
		// The command returns at once, but the state property is refreshed asynchronously, so the
		// test waits up to five seconds.
		Assert.True(SpinWait.SpinUntil(() => read<LockState?>("PROPERTY_LOCK_STATE") == LockState.Locked, 5000));
	}

	[Fact]
	public void Commands_are_refused_without_licence_or_device()
	{
		owner.isLicensed = false;
		Assert.Equal(LockErrorCode.NotLicensed, invoke<LockErrorCode>("ACTION_UNLOCK"));
		owner.isLicensed = true;
		// With the device unavailable, Update publishes the licence property as false and commands
		// are refused with the same NotLicensed code, so the device sees no call.
		device.isAvailable = false;
		helper.Update();
		Assert.False(read<bool>("PROPERTY_LICENSE"));
		Assert.Equal(LockErrorCode.NotLicensed, invoke<LockErrorCode>("ACTION_LOCK"));
		Assert.Empty(device.calls);
	}

	[Fact]
	public void State_changes_raise_lock_events_remote_after_a_command()
	{
		invoke<LockErrorCode>("ACTION_LOCK");
		// The first state change after a command is reported as remote; a later change made on the
		// device itself and picked up by Update is reported as a plain Unlocked.
		Assert.True(SpinWait.SpinUntil(() => read<LockEvent>("PROPERTY_LOCK_EVENT")?.EventType == LockEventType.LockedRemotely, 5000));
		device.isOn = false;
		helper.Update();
		Assert.Equal(LockEventType.Unlocked, read<LockEvent>("PROPERTY_LOCK_EVENT").EventType);
	}

	/// <summary>
	/// Out-of-range values are clamped before they are sent: 99 becomes 10, -3 becomes 0 and 150
	/// becomes 100. The published property is then compared with the number taken from the recorded
	/// call.
	/// </summary>
	[Theory]
	[InlineData("ACTION_AUTO_LOCK_SET_DELAY", "VALUE_DELAY", 99, "PROPERTY_AUTO_LOCK_DELAY", "delay 10")]
	[InlineData("ACTION_WRONG_PIN_CODE_LIMIT_ENABLE", "VALUE_LIMIT", -3, "PROPERTY_WRONG_PIN_CODE_LIMIT", "limit 0")]
	[InlineData("ACTION_VOLUME", "VALUE_VOLUME", 150, "PROPERTY_VOLUME", "volume 100")]
	public void Settings_are_clamped_sent_and_republished(string action, string parameter, long value, string property, string call)
	{
		Assert.Equal(LockErrorCode.Default, invoke<LockErrorCode>(action, (parameter, value)));
		Assert.Equal(new[] { call }, device.calls);
		Assert.Equal(long.Parse(call.Split(' ')[1]), read<long>(property));
	}

	[Fact]
	public void Users_are_added_and_refused_by_the_rules_and_the_device()
	{
		// The weekly schedule is Monday from minute 60 to minute 120; the temporary one carries an
		// interval that only its type makes relevant.
		var weekly = new EntryUserManagementSchedule(EntryUserManagementAccessType.Weekly, new EntryUserManagementWeeklyAccessTime(new List<SOLNOTEC.SDK.Definitions.DayOfWeek> { SOLNOTEC.SDK.Definitions.DayOfWeek.Monday }, 60, 120), null);
		var temporary = new EntryUserManagementSchedule(EntryUserManagementAccessType.Temporary, null, new EntryUserManagementTimeInterval("a", "b"));
		EntryUserManagementAddUserResult add(string pin, EntryUserManagementSchedule s) => invoke<EntryUserManagementAddUserResult>("ACTION_USER_MANAGEMENT_ADD_USER", ("STRING_NAME", "Ann"), ("STRING_PIN", pin), ("STRUCT_SCHEDULE", s));

		// A PIN with a letter is refused, and so is a temporary schedule because the device lists
		// weekly only. Neither reaches the device; a device error is then mapped to Other.
		Assert.Equal(EntryUserManagementErrorCode.InvalidPin, add("12a4", weekly).ErrorCode);
		Assert.Equal(EntryUserManagementErrorCode.Other, add("1234", temporary).ErrorCode);
		device.error = SOLNOTECLockError.other;
		Assert.Equal(EntryUserManagementErrorCode.Other, add("1234", weekly).ErrorCode);
		device.error = SOLNOTECLockError.@default;
		var added = add("1234", weekly);
		Assert.Equal((EntryUserManagementErrorCode.Default, "u2"), (added.ErrorCode, added.UserId));
		// The SDK's own DayOfWeek is mapped to System.DayOfWeek on the stored user.
		Assert.Equal(new[] { System.DayOfWeek.Monday }, device.users.Single().schedule.days);
		var user = read<List<EntryUserManagementUser>>("PROPERTY_USER_MANAGEMENT_USERS").Single();
		Assert.Equal(("u2", "Ann", 120L), (user.UserId, user.Name, user.Schedule.WeeklyAccessSchedule.StopTimeInMinutes));
		// With maxUsers at 1 and one user stored, a further add is refused before its schedule is
		// looked at; deleting an unknown id gives UserNotFound.
		Assert.Equal(EntryUserManagementErrorCode.MaxUserLimitReached, add("1234", null).ErrorCode);
		Assert.Equal(EntryUserManagementErrorCode.UserNotFound, invoke<EntryUserManagementErrorCode>("ACTION_USER_MANAGEMENT_DELETE_USER", ("STRING_ID", "x")));
	}
}
