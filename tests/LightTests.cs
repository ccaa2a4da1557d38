using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Definitions;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Host;
using SOLNOTEC.Support;
using Xunit;

/// <summary>
/// The light device model, and the light entity model as far as its blank keys let it run.
/// </summary>
public class LightTests : IDisposable
{
	class Owner : CPLLCSDKExtension
	{
		/// <summary>
		/// isTesting is cleared after the base constructor has run, so the extension runs with
		/// testing switched off.
		/// </summary>
		public Owner(SOLNOTECBaseDevice d, CPLLCSDKDeviceSettings s) : base(new DriverControllerCreationArgs(), new DriverImplementationResources(), d, s, "LightTest") { isTesting = false; }
	}

	class Light : SOLNOTECLightDevice
	{
		public readonly List<string> Calls = new List<string>();
		/// <summary>
		/// Invariant formatting keeps doubles in the form "I=0.25" whatever the test machine's
		/// culture, so the expected strings match.
		/// </summary>
		void rec(string call) { lock(Calls) Calls.Add(FormattableString.Invariant($"{call} I={I} TT={TT}")); }
		public override void setOn() => rec("on");
		public override void setOff() => rec("off");
		public override void setI() => rec("i");
		public override void setH() => rec(FormattableString.Invariant($"h {H}"));
		public override void setS() => rec(FormattableString.Invariant($"s {S}"));
		public override void setT() => rec("t " + T);
		public override void setHSV() => rec(FormattableString.Invariant($"hsv {H} {S}"));
		public override void setTV() => rec("tv " + T);
		public override void setRGB() => rec($"rgb {R} {G} {B}");
	}

	/// <summary>
	/// Every Owner made by linked() is kept here so Dispose can release it after the test.
	/// </summary>
	readonly List<Owner> owners = new List<Owner>();
	/// <summary>
	/// Exceptions reported through the helper's onException end up here; the link test checks that
	/// none were raised.
	/// </summary>
	readonly List<Exception> errors = new List<Exception>();

	/// <summary>
	/// xUnit makes a new instance for each test and calls Dispose after it, so owners never carry
	/// over between tests.
	/// </summary>
	public void Dispose() => owners.ForEach(o => o.Dispose());

	(Owner, CPLLCSDKDeviceLight) linked(Light d, CPLLCSDKDeviceSettings s = null)
	{
		// When no settings are passed, a fresh default object is used; the calls below follow the
		// order the helper is brought up in every test here.
		var o = new Owner(d, s ?? new CPLLCSDKDeviceSettings());
		owners.Add(o);
		var l = new CPLLCSDKDeviceLight(o, d) { onException = (a, e) => errors.Add(e) };
		l.establishAttributes(null);
		l.RetrieveAttributes();
		l.Link();
		l.establishActions();
		l.establishEvents();
		l.handleInitialization();
		return (o, l);
	}

	[Fact]
	public void Category_follows_the_flags_and_mode_the_last_colour_written()
	{
		var d = new Light();
		// The category is worked out from the flags on each read: no flags means switched, and
		// colour without CCT or dimming gives colorHSV.
		Assert.Equal(SOLNOTECLightCat.switched, d.LightCategory);
		d.isDimmable = true;
		Assert.Equal(SOLNOTECLightCat.dimmable, d.LightCategory);
		d.isCCT = true;
		Assert.Equal(SOLNOTECLightCat.dimmableTunable, d.LightCategory);
		d.isColor = true;
		Assert.Equal(SOLNOTECLightCat.colorHSVTunable, d.LightCategory);
		d.isCCT = d.isDimmable = false;
		Assert.Equal(SOLNOTECLightCat.colorHSV, d.LightCategory);

		// Writing T switches the mode to cct; setRGB leaves it as it is, and writing S switches it
		// to hsv.
		d.T = 2700;
		Assert.Equal(SOLNOTECLightMode.cct, d.Mode);
		d.setRGB(1, 2, 3, 0);
		Assert.Equal(SOLNOTECLightMode.cct, d.Mode);
		d.S = 0.5;
		Assert.Equal(SOLNOTECLightMode.hsv, d.Mode);
	}

	[Theory]
	[InlineData(0.0, 1.0, 1.0, 255, 0, 0)]
	[InlineData(30.0, 1.0, 1.0, 255, 128, 0)]
	[InlineData(60.0, 1.0, 1.0, 255, 255, 0)]
	[InlineData(360.0, 1.0, 1.0, 255, 0, 0)]
	[InlineData(240.0, 0.5, 0.8, 102, 102, 204)]
	[InlineData(300.0, 0.0, 0.5, 128, 128, 128)]
	public void HSV_converts_to_RGB(double hue, double s, double i, short r, short g, short b)
	{
		// Hue is given in degrees but stored as a fraction of a turn. Worked example: 240° at S
		// 0.5 and I 0.8 gives a top value of 0.8×255=204 and a floor of 204×0.5=102, so the result
		// is (102,102,204); at 30°, 0.5×255=127.5 gives green 128.
		var d = new Light { H = hue / 360.0, S = s, I = i };
		SOLNOTECLightDevice.HSVtoRGB(d);
		Assert.Equal((r, g, b), (d.R, d.G, d.B));
	}

	[Fact]
	public void RGB_converts_to_HSV_and_packs()
	{
		var d = new Light { R = 255, G = 0, B = 255 };
		SOLNOTECLightDevice.RGBtoHSV(d);
		// Hue is rounded to six places to absorb floating-point error in 300°; pure black comes
		// back as all zeros.
		Assert.Equal((300.0, 1.0, 1.0), (Math.Round(d.H * 360.0, 6), d.S, d.I));
		d.R = d.G = d.B = 0;
		SOLNOTECLightDevice.RGBtoHSV(d);
		Assert.Equal((0.0, 0.0, 0.0), (d.H, d.S, d.I));

		// Only the low 24 bits are read: 0x33=51, 0x66=102, 0x99=153, and the top byte 0x7F is
		// dropped, so packing back gives 0x336699.
		SOLNOTECLightDevice.extractRGB(d, 0x7F336699);
		Assert.Equal(((short)51, (short)102, (short)153), (d.R, d.G, d.B));
		Assert.Equal(0x336699, SOLNOTECLightDevice.createRGB(d));
	}

	[Fact]
	public void Fade_entry_points_store_the_fade_and_call_the_driver()
	{
		var d = new Light();
		d.setOn(100);
		d.setOff(200);
		d.setI(0.25, 300);
		d.setH(0.5, 400);
		d.setS(0.75, 500);
		d.setT(4000, 600);
		d.setHSV(0.1, 0.2, 0.3, 700);
		d.setTV(5000, 0.4, 800);
		d.setRGB(1, 2, 3, 900);
		Assert.Equal(new[] { "on I=0 TT=100", "off I=0 TT=200", "i I=0.25 TT=300", "h 0.5 I=0.25 TT=400", "s 0.75 I=0.25 TT=500", "t 4000 I=0.25 TT=600",
			"hsv 0.1 0.2 I=0.3 TT=700", "tv 5000 I=0.4 TT=800", "rgb 1 2 3 I=0.4 TT=900" }, d.Calls);

		// TTdevice expresses TT in device units: 250 ms in 100 ms units gives 2, and 3 units give
		// 300 ms. With a unit of 0, TTdevice is the millisecond value itself.
		d.TTunitMs = 100;
		d.TT = 250;
		Assert.Equal(2, d.TTdevice);
		d.TTdevice = 3;
		Assert.Equal(300, d.TT);
		d.TTunitMs = 0;
		Assert.Equal(300, d.TTdevice);
	}

	[Fact]
	public void Link_of_a_switched_light_registers_publishes_and_polls()
	{
		// Linking clears hasUi, raises one definition change and starts polling. The switched
		// light ends up with one property and one action, both under the blank key.
		var s = new CPLLCSDKDeviceSettings { hasUi = true };
		var (o, l) = linked(new Light { isOn = true }, s);

		Assert.False(s.hasUi);
		Assert.Equal(1, o.DefinitionChangedCount);
		Assert.True(o.isPolling);
		Assert.Equal("", Assert.Single(o.PropertyNames));
		Assert.Equal("", Assert.Single(o.DefinedActions).Name);
		Assert.Equal("True", o.GetNotifiedValue("").ToString());
		Assert.Empty(errors);
	}

	[Fact]
	public void Switched_light_power_reaches_the_device_only_while_licensed_and_shown_on()
	{
		var d = new Light { isOn = true, TT = 500 };
		var (o, l) = linked(d);
		bool? state = null;
		l.onStateChanged = b => state = b;

		// While unlicensed, the action does not reach the device at all.
		o.isLicensed = false;
		o.InvokeAction("");
		Assert.Empty(d.Calls);

		o.isLicensed = true;
		o.InvokeAction("");
		// The off call carries TT=0 even though the device's TT was 500, and the new state is
		// passed to onStateChanged and notified.
		Assert.Equal("off I=0 TT=0", Assert.Single(d.Calls));
		Assert.False(state);
		Assert.Equal("False", o.GetNotifiedValue("").ToString());

		// Now that the light shows off, a second invocation makes no further device call.
		o.InvokeAction("");
		Assert.Single(d.Calls);
	}

	static readonly BindingFlags priv = BindingFlags.NonPublic | BindingFlags.Instance;

	/// <summary>
	/// Arguments are the blank key, the target, the duration in ms and a nullable double of 0.0,
	/// boxed to the nullable types the private signature expects.
	/// </summary>
	static void startTransition(CPLLCSDKDeviceLight l, double target, long ms) =>
		typeof(CPLLCSDKDeviceLight).GetMethod("startTransition", priv).Invoke(l, new object[] { "", target, (long?)ms, (double?)0.0 });

	/// <summary>
	/// Polls up to 200 times at 25 ms, about five seconds, then reports the final check.
	/// </summary>
	static bool until(Func<bool> done)
	{
		for(int i = 0; i < 200 && !done(); i++)
			Thread.Sleep(25);
		return done();
	}

	[Fact]
	public void Dispose_stops_polling_the_ramp_and_pending_transitions()
	{
		var (o, l) = linked(new Light { isDimmable = true });
		int ticks = 0;
		// A repeating 10 ms timer is installed as the ramp, so Dispose can be shown to stop it.
		var ramp = new SOLNOTECTimer(() => Interlocked.Increment(ref ticks), 10, true, true);
		typeof(CPLLCSDKDeviceLight).GetMethod("setRampTimer", priv).Invoke(l, new object[] { ramp });
		Assert.True(until(() => ticks > 0));
		startTransition(l, 1.0, 100);

		l.Dispose();
		// The first pause lets a tick already in progress finish; the tick count taken after it
		// must not change over the next 250 ms.
		Thread.Sleep(50);
		int at = ticks;
		Thread.Sleep(250);

		Assert.False(o.isPolling);
		Assert.Equal(at, ticks);
		Assert.NotEqual("", o.GetNotifiedValue("").ToString());
	}

	[Fact]
	public void A_finished_transition_leaves_a_newer_one_on_the_same_key()
	{
		var (o, l) = linked(new Light { isDimmable = true });
		// The dictionary of pending transition timers is read by reflection so the test can hold
		// its monitor.
		var timers = typeof(CPLLCSDKDeviceLight).GetField("transitionTimers", priv).GetValue(l);
		var transition = (SOLNOTECProperty<LevelTransition>)o.Properties[""];
		startTransition(l, 0.5, 10);
		Assert.True(until(() => transition.Value == null));

		startTransition(l, 1.0, 10);
		// Holding this lock for 200 ms lets the 10 ms transition come due while the test starts a
		// 400 ms one on the same key. C# locks are re-entrant, so startTransition can take the
		// same lock on this thread.
		lock(timers)
		{
			Thread.Sleep(200);
			startTransition(l, 2.0, 400);
		}
		Thread.Sleep(100);

		// The newer target is still shown after the older timer was allowed through, and is
		// cleared only when its own 400 ms run ends.
		Assert.Equal(2.0, transition.Value?.Target);
		Assert.True(until(() => transition.Value == null));
		l.Dispose();
	}
}
