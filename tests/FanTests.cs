/*
 * Drives the fan support through a test owner extension and a fan subclass that records every
 * command it receives. The model tests link a CPLLCSDKDeviceFanModel and invoke its actions. They
 * check which commands reach an attached fan and how an unattached fan is only mirrored in its
 * fields and properties. The screen tests run the full establish, link, retrieve and initialize
 * order in screen(), then inspect the generated page and the control actions. The last test checks
 * the static mapping between native speed ranges and offered speed steps, and between preset,
 * breeze and oscillate flags and combined mode names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.Support;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Host;
using Xunit;

/// <summary>
/// The fan entity model, the fan panel screen and the speed/mode mapping, driven as a driver drives them.
/// </summary>
public class FanTests : IDisposable
{
	class Owner : CPLLCSDKExtension
	{
		public Owner(SOLNOTECBaseDevice d, CPLLCSDKDeviceSettings s) : base(new DriverControllerCreationArgs(), new DriverImplementationResources(), d, s, "FanTest") { }
	}

	/// <summary>
	/// Records each command as text in call order, so the asserts can check exactly what reached
	/// the fan and in what sequence.
	/// </summary>
	class Fan : SOLNOTECFanDevice
	{
		public readonly List<string> calls = new List<string>();
		public override void setOn() => calls.Add("on");
		public override void setOff() => calls.Add("off");
		public override void setFanSpeed(long speed) => calls.Add("speed " + speed);
		public override void setFanDirection(bool reverse) => calls.Add("reverse " + reverse);
		public override void setFanEco(bool on) => calls.Add("eco " + on);
		public override void setFanBreeze(bool on) => calls.Add("breeze " + on);
		public override void setLightOn(SOLNOTECSubLight target) => calls.Add("light on");
		public override void setLightLevel(SOLNOTECSubLight target, double level) => calls.Add("light " + level);
	}

	readonly List<Owner> owners = new List<Owner>();

	/// <summary>
	/// Disposes every owner a test created and deletes the file it saved in the SOLNOTEC directory,
	/// so later tests start without stored state.
	/// </summary>
	public void Dispose() => owners.ForEach(o => { o.Dispose(); SOLNOTECFile.Delete(SOLNOTECFile.getSOLNOTECDirectory, o.Base.SavedFile); });

	/// <summary>
	/// A fan named Den that is on, with set speed, direction, eco and breeze support, and a speed
	/// range from 0 to max in steps of step.
	/// </summary>
	static Fan fan(double max, double step = 1) => new Fan { Name = "Den", hasSetSpeed = true, hasDirection = true, hasEco = true, hasBreeze = true, isOn = true, speed = new SOLNOTECRange { min = 0, max = max, step = step } };

	Owner owner(Fan f, bool isDevice, bool hasEnableDisable = false)
	{
		// isDevice decides whether actions are sent to the fan (true) or only mirrored in its
		// fields and properties (false), as the model tests show.
		var o = new Owner(f, new CPLLCSDKDeviceSettings { isDevice = isDevice, hasEnableDisable = hasEnableDisable, coverType = "Fan", uiClose = "On", uiOpen = "Off", uiCloseFeedback = "1", uiOpenFeedback = "0" });
		owners.Add(o);
		return o;
	}

	static Dictionary<string, DriverEntityValue> arg(string name, DriverEntityValue value) => new Dictionary<string, DriverEntityValue> { [name] = value };

	static string prop(Owner o, string name) => o.GetPropertyValue(name).ToString();

	[Fact]
	public void Model_actions_reach_the_attached_device_and_are_ignored_while_unlicensed()
	{
		var f = fan(100, 25);
		var o = owner(f, true);
		new CPLLCSDKDeviceFanModel(o, f).Link();

		o.InvokeAction(UI.DEVICE_OFF_ACTION);
		// On this 0 to 100 range with step 25, mediumHigh reaches the fan as speed 75.
		o.InvokeAction(UI.DEVICE_SPEED_ACTION, arg(UI.DEVICE_SPEED_ACTION_PARAM, new DriverEntityValue("mediumHigh")));
		o.InvokeAction(UI.DEVICE_DIRECTION_REVERSE_ON);
		o.InvokeAction(UI.DEVICE_ECO_ON);
		o.InvokeAction(UI.DEVICE_MODE_ACTION, arg(UI.DEVICE_MODE_ACTION_PARAM, new DriverEntityValue("Breeze")));
		// With the licence withdrawn, the following on action is dropped, so no "on" appears in
		// the calls.
		o.isLicensed = false;
		o.InvokeAction(UI.DEVICE_ON_ACTION);

		Assert.Equal(new[] { "off", "speed 75", "reverse True", "eco True", "breeze True" }, f.calls);
		// Linking an attached model leaves the owner polling.
		Assert.True(o.isPolling);
	}

	[Fact]
	public void Model_mirrors_when_not_attached_raises_the_mode_event_and_republishes_a_poll()
	{
		var f = fan(2);
		var o = owner(f, false);
		var model = new CPLLCSDKDeviceFanModel(o, f);
		model.Link();
		Assert.Equal("low", prop(o, UI.DEVICE_SPEED));

		o.InvokeAction(UI.DEVICE_SPEED_ACTION, arg(UI.DEVICE_SPEED_ACTION_PARAM, new DriverEntityValue("high")));
		o.InvokeAction(UI.DEVICE_MODE_ACTION, arg(UI.DEVICE_MODE_ACTION_PARAM, new DriverEntityValue("Breeze")));

		// Unattached, nothing is sent, but the fan's own fields change: high sets the speed to its
		// max of 2, and Breeze sets breeze.
		Assert.Empty(f.calls);
		Assert.Equal((2.0, true), (f.speed.value, f.breeze));
		Assert.Equal(("high", "Breeze"), (prop(o, UI.DEVICE_SPEED), prop(o, UI.DEVICE_MODE)));
		// Only the mode change raises an event, named after the mode property with suffix 1; the
		// speed change raises none.
		Assert.Equal(new[] { UI.DEVICE_MODE + "1" }, o.RaisedEvents);

		f.isOn = false;
		f.isReverse = true;
		// Update copies the fan's fields back into the properties; a fan that is off shows speed
		// "off" whatever speed it has stored.
		model.Update();
		Assert.Equal(("False", "off", "True"), (prop(o, UI.DEVICE_ON), prop(o, UI.DEVICE_SPEED), prop(o, UI.DEVICE_DIRECTION_REVERSE)));
	}

	/// <summary>
	/// Runs the screen in the order a host uses: attributes (with a callback that reports no
	/// errors), properties, link, retrieve, actions, events, then initialization.
	/// </summary>
	CPLLCSDKDeviceFan screen(Owner o, Fan f)
	{
		var s = new CPLLCSDKDeviceFan(o, f);
		s.establishAttributes((a, step, v) => null);
		s.establishProperties();
		s.Link();
		s.RetrieveAttributes();
		s.establishActions();
		s.establishEvents();
		s.handleInitialization();
		return s;
	}

	/// <summary>
	/// Adds what the screen draws extra controls for: a minimum speed of 1, a sleep timer, one
	/// preset and a dimmable light.
	/// </summary>
	static Fan screenFan(double max)
	{
		var f = fan(max);
		f.speed.min = 1;
		f.hasSleepTimer = true;
		f.hasPresets = true;
		f.presets = new List<string> { "Sleep" };
		f.light.isPresent = f.light.hasLevel = true;
		return f;
	}

	[Fact]
	public void Direction_switch_has_reverse_on_its_on_side()
	{
		var f = screenFan(3);
		f.isReverse = true;
		var o = owner(f, true);
		screen(o, f);

		// Reverse is the switch's on side, so a reversed fan reads True. Forward sends reverse
		// False and Reverse sends reverse True.
		Assert.Contains("on=\"Reverse\" off=\"Forward\"", prop(o, "UIScreenAVunit"));
		Assert.Equal("True", prop(o, "+DirectionSwitch45Value"));
		f.calls.Clear();
		o.InvokeAction("+DirectionSwitch45Forward");
		o.InvokeAction("+DirectionSwitch45Reverse");
		Assert.Equal(new[] { "reverse False", "reverse True" }, f.calls);
	}

	[Fact]
	public void Screen_page_holds_its_controls_and_a_control_reaches_the_device()
	{
		var f = screenFan(3);
		var o = owner(f, true);
		// Setting a pin adds the pincode control to the page.
		o.ConfigurationFields.apply(new Dictionary<string, DriverEntityValue?> { [CPLLCSDKExtension.cPin] = new DriverEntityValue("1234") });
		screen(o, f);

		string page = prop(o, "UIScreenAVunit");
		foreach(var control in new[] { "pincode", "FanToggle30", "+SpeedSlider40", "+DirectionSwitch45", "+Eco ModeSwitch65", "+LightToggleSlider70", "+Sleep Timer", "+Preset Mode" })
			Assert.Contains(control, page);
		// Three speeds, 1 to 3, are drawn as a segmented slider.
		Assert.Contains("segmented=\"true\"", page);

		f.calls.Clear();
		o.InvokeAction("FanToggle30Press");
		o.InvokeAction("+SpeedSlider40", arg("+SpeedSlider40Value", new DriverEntityValue(2L)));
		o.InvokeAction("+LightToggleSlider70", arg("+LightToggleSlider70Value", new DriverEntityValue(75L)));
		// The toggle on a fan that is on sends off, and slider value 2 goes through as speed 2.
		// Light level 75 switches the light on and then reaches it as 0.75.
		Assert.Equal(new[] { "off", "speed 2", "light on", "light 0.75" }, f.calls);
	}

	[Fact]
	public void Screen_draws_more_than_five_speeds_continuous_and_sends_no_speed_to_an_unattached_fan()
	{
		// Eleven speeds, 1 to 11, are more than five, so the slider is drawn continuous.
		var f = screenFan(11);
		var o = owner(f, false);
		screen(o, f);

		Assert.Contains("segmented=\"false\"", prop(o, "UIScreenAVunit"));
		o.InvokeAction("+SpeedSlider40", arg("+SpeedSlider40Value", new DriverEntityValue(2L)));
		Assert.Empty(f.calls);
	}

	[Fact]
	public void A_disabled_device_shows_an_empty_page()
	{
		var f = screenFan(3);
		var o = owner(f, true, hasEnableDisable: true);
		screen(o, f);
		Assert.Contains("FanToggle30", prop(o, "UIScreenAVunit"));

		o.InvokeAction(af.ge(-111127569));

		// After that action the page loses its controls, the error reads "Device is disabled" and
		// the feedback is 0.
		Assert.DoesNotContain("FanToggle30", prop(o, "UIScreenAVunit"));
		Assert.Equal(("Device is disabled", "0"), (prop(o, "Error Message"), prop(o, "Fan_feedback")));
	}

	[Fact]
	public void Speeds_and_modes_map_both_ways()
	{
		var f = fan(100, 10);
		// The range 0 to 100 in steps of 10 holds eleven values, yet only five speeds are offered.
		Assert.Equal(5, CPLLCSDKDeviceFanModel.speedsOffered(f));
		var native = Enumerable.Range(0, 5).Select(i => CPLLCSDKDeviceFanModel.toDevice(f, i, 5)).ToList();
		// Speed indexes 0 to 4 of five map to 0, 20, 50, 80 and 100, and each native value maps
		// back to the index it came from.
		Assert.Equal(new long[] { 0, 20, 50, 80, 100 }, native);
		Assert.All(Enumerable.Range(0, 5), i => { f.speed.value = native[i]; Assert.Equal(i, CPLLCSDKDeviceFanModel.fromDevice(f, 5)); });
		// A reading above the max, here 150, maps to the top index 4.
		f.speed.value = 150;
		Assert.Equal(4, CPLLCSDKDeviceFanModel.fromDevice(f, 5));

		f.hasOscillate = f.hasPresets = true;
		f.presets = new List<string> { "Sleep" };
		// Modes are every combination of preset, breeze and oscillate: None first, with the parts
		// joined by " + " in that order.
		Assert.Equal(new[] { "None", "Sleep", "Breeze", "Sleep + Breeze", "Oscillate", "Sleep + Oscillate", "Breeze + Oscillate", "Sleep + Breeze + Oscillate" }, CPLLCSDKDeviceFanModel.modes(f));
		f.preset = "sleep";
		f.breeze = true;
		// The preset matches regardless of case, so "sleep" with breeze on reads as Sleep +
		// Breeze.
		Assert.Equal("Sleep + Breeze", CPLLCSDKDeviceFanModel.currentMode(f));
		Assert.True(CPLLCSDKDeviceFanModel.applyMode(f, "Oscillate", false));
		// Applying Oscillate clears the preset to an empty string and switches breeze off, leaving
		// only oscillate on.
		Assert.Equal(("", false, true), (f.preset, f.breeze, f.oscillate));
		Assert.False(CPLLCSDKDeviceFanModel.applyMode(f, "oscillate", false));
	}
}
