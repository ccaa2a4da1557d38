/*
 * Sensor and shade helpers are linked to an Owner that exposes the host's property read,
 * configuration apply and single-value action invoke. Fakes stand in for the devices: Meter counts
 * energy resets, and Cover records every movement call. Sensor keys come from the aliased A
 * constants, while shade keys are literal strings. Each test builds its own owner, disposed by
 * using, so published state never carries over.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Host;
using Xunit;
using A = District.A;

namespace SensorShadeTests
{
	class Owner : CPLLCSDKExtension
	{
		public Owner(SOLNOTECBaseDevice d, CPLLCSDKDeviceSettings s = null) : base(new DriverControllerCreationArgs(), new DriverImplementationResources(), d, s, "Test") { }

		/// <summary>
		/// Reads the published value and converts it to the requested type.
		/// </summary>
		public T get<T>(string key) => GetPropertyValue(key).Value.GetValueAs<T>();

		/// <summary>
		/// Forwards to the protected apply, so it can be passed as the configuration callback.
		/// </summary>
		public ConfigurationItemErrors apply(DataDrivenConfigurationController.ApplyConfigurationAction action, string step, IDictionary<string, DriverEntityValue?> values) => ApplyConfigurationItems(action, step, values);

		/// <summary>
		/// A single argument is sent under "value": a long stays a long, and anything else is
		/// unboxed as a double, so a boxed int would fail the cast.
		/// </summary>
		public void invoke(string action, object value = null) => InvokeAction(action, value == null ? null : new Dictionary<string, DriverEntityValue> { ["value"] = value is long l ? new DriverEntityValue(l) : new DriverEntityValue((double)value) });
	}

	class Meter : SOLNOTECSensorDevice
	{
		public int resets;
		/// <summary>
		/// The energy is zeroed so the republished reading can be checked after a reset.
		/// </summary>
		public override void setResetEnergy() { resets++; powerMeter.energy = 0; }
	}

	class Cover : SOLNOTECCoverDevice
	{
		public readonly List<string> calls = new List<string>();
		public override void setOpen() => calls.Add("open");
		public override void setClose() => calls.Add("close");
		public override void setStop() => calls.Add("stop");
		public override void setPosition(double value) => calls.Add("position " + value);
		public override void setTiltOpen() => calls.Add("tilt open");
		public override void setJogClose() => calls.Add("jog close");
		public override void setRpm(long rpm) => calls.Add("rpm " + rpm);
	}

	public class SensorTests
	{
		[Fact]
		public void Contact_sensor_publishes_isOn_or_the_force_and_set_state_reaches_the_device()
		{
			var relay = new SOLNOTECRelayDevice { Name = "door", hasPolling = true };
			using var owner = new Owner(relay);
			var sensor = new CPLLCSDKDeviceSensor(owner, relay, SOLNOTECSensorKind.contactClosure) { hasForce = true, hasSetState = true };
			sensor.establishAttributes((a, s, v) => null);
			sensor.Link();

			// Because the relay has polling, the configuration gains the polling item.
			Assert.Contains(owner.ConfigurationController.Items, i => i.Id == SOLNOTECCons.cUiPolling);
			Assert.False(owner.get<bool>(A.nh82));
			owner.invoke(A.nh349);
			owner.invoke(A.nh399);
			Assert.True(owner.get<bool>(A.nh82));
			owner.invoke(A.nh354);
			Assert.False(owner.get<bool>(A.nh82));
			owner.invoke(A.nh395);
			// The last action reaches the relay itself and sets isOn, and the published value
			// follows it.
			Assert.True(relay.isOn);
			Assert.True(owner.get<bool>(A.nh82));
		}

		[Fact]
		public void Occupancy_release_clears_only_its_own_force_and_commands_wait_for_licence_and_device()
		{
			var relay = new SOLNOTECRelayDevice();
			using var owner = new Owner(relay);
			var sensor = new CPLLCSDKDeviceSensor(owner, relay, SOLNOTECSensorKind.occupancy) { hasForce = true, hasSetState = true };
			sensor.Link();

			owner.invoke(A.nh360);
			owner.invoke(A.nh358);
			// After these two actions Forced is false; A.nh362 then clears it back to null.
			Assert.False(sensor.Forced);
			owner.invoke(A.nh362);
			Assert.Null(sensor.Forced);

			owner.isLicensed = false;
			// This action is ignored while unlicensed.
			owner.invoke(A.nh356);
			owner.isLicensed = true;
			relay.isAvailable = false;
			sensor.Update();
			// With the device marked unavailable and picked up by Update, the set-state action
			// does nothing: Forced stays null and the relay stays off.
			owner.invoke(A.nh395);
			Assert.Null(sensor.Forced);
			Assert.False(relay.isOn);
			Assert.False(owner.get<bool>(A.nh38));
		}

		static Meter meter(double lightStep)
		{
			// The humidity of 130 and the fractional range are chosen to show clamping and
			// rounding when the values are published.
			var m = new Meter { hasTemperature = true, temperature = 21.5, hasHumidity = true, humidity = 130, hasLightLevel = true, lightLevel = 300, lightLevelRange = new SOLNOTECRange { min = 0.7, max = 99.9, step = lightStep } };
			m.airQuality.hasVoc = true;
			m.airQuality.voc = 7;
			m.airQuality.supportedWarnings.Add("smoke");
			m.airQuality.activeWarnings.Add("smoke");
			m.powerMeter.hasEnergy = true;
			m.powerMeter.energy = 12.5;
			m.powerMeter.canResetEnergy = true;
			return m;
		}

		[Fact]
		public void Readings_are_published_by_their_flags_and_republished_by_update()
		{
			var m = meter(0);
			using var owner = new Owner(m);
			var sensor = new CPLLCSDKDeviceSensor(owner, m, SOLNOTECSensorKind.none);
			sensor.Link();

			// With isCelsius false, the unit is published as fahrenheit.
			Assert.Equal("fahrenheit", owner.get<string>(A.nh112));
			// Humidity 130 is published as 100, and light 300 and VOC 7 are published as whole
			// numbers.
			Assert.Equal((21.5, 100L, 300L, 7L, 12.5), (owner.get<double>(A.nh115), owner.get<long>(A.nh118), owner.get<long>(A.nh187), owner.get<long>(A.nh219), owner.get<double>(A.nh320)));
			var range = owner.get<DriverEntityValueRange>(A.nh175);
			// Min 0.7 becomes 0.0, max 99.9 becomes 99.0, and a step of 0 is published as 1.0.
			Assert.Equal((0.0, 99.0, 1.0), (range.Minimum, range.Maximum, range.StepSize));
			Assert.Equal(new[] { "smoke" }, owner.GetPropertyValue(A.nh257).Value.GetValueAsList<string>());
			// Properties whose flags are not set on the meter are not published.
			Assert.DoesNotContain(A.nh147, owner.PropertyNames);
			Assert.DoesNotContain(A.nh82, owner.PropertyNames);

			m.isCelsius = true;
			m.temperature = 19;
			m.airQuality.activeWarnings.Clear();
			// Update republishes the unit, the temperature and the now empty warning list.
			sensor.Update();
			Assert.Equal(("celsius", 19.0), (owner.get<string>(A.nh112), owner.get<double>(A.nh115)));
			Assert.Empty(owner.GetPropertyValue(A.nh257).Value.GetValueAsList<string>());
		}

		[Fact]
		public void A_fractional_light_step_never_becomes_a_zero_step()
		{
			var m = meter(0.5);
			using var owner = new Owner(m);
			new CPLLCSDKDeviceSensor(owner, m, SOLNOTECSensorKind.none).Link();

			// A step of 0.5 is published as 1.0, just like a step of 0.
			Assert.Equal(1.0, owner.get<DriverEntityValueRange>(A.nh175).StepSize);
		}

		[Fact]
		public void Energy_reset_reaches_the_device_and_its_hook_and_republishes()
		{
			var m = meter(1);
			int hooked = 0;
			m.powerMeter.onResetEnergy = () => hooked++;
			using var owner = new Owner(m);
			new CPLLCSDKDeviceSensor(owner, m, SOLNOTECSensorKind.water).Link();

			// One reset calls the device override once, runs the onResetEnergy hook once, and
			// republishes the energy of 0 set by the fake.
			owner.invoke(A.nh85);

			Assert.Equal((1, 1, 0.0), (m.resets, hooked, owner.get<double>(A.nh320)));
		}
	}

	public class ShadeTests
	{
		static Owner link(Cover cover, CPLLCSDKDeviceSettings settings = null, bool hasPosition = false)
		{
			// Unless settings are passed, the shade is linked as a device; hasPosition is set
			// before Link.
			var owner = new Owner(cover, settings ?? new CPLLCSDKDeviceSettings { isDevice = true });
			new CPLLCSDKDeviceShade(owner, cover) { hasPosition = hasPosition }.Link();
			return owner;
		}

		/// <summary>
		/// Polls every 10 ms for up to ten seconds, then reports the final check.
		/// </summary>
		static bool until(Func<bool> done)
		{
			var sw = Stopwatch.StartNew();
			while (!done() && sw.ElapsedMilliseconds < 10000)
				Thread.Sleep(10);
			return done();
		}

		[Fact]
		public void A_timed_move_interpolates_stops_where_it_got_to_and_ends_on_its_own()
		{
			// Opening takes 100 s and closing 1 s, so a short open can be stopped early and a
			// close ends by itself within the wait.
			var cover = new Cover { hasTransition = true, transitionOpen = 100000, transitionClose = 1000 };
			using (var owner = link(cover))
			{
				Assert.Equal("idle", owner.get<string>("eiscv.shade.state"));
				// Without a position capability, moving up to 0.5 from closed is sent as an open
				// call and starts a transition.
				owner.invoke("eiscv.shade.position.set", 0.5);
				Assert.Equal("opening", owner.get<string>("eiscv.shade.state"));
				Assert.NotNull(owner.GetPropertyValue("eiscv.shade.transition"));
				Thread.Sleep(20);
				owner.invoke("eiscv.shade.stop");
				double stopped = owner.get<double>("eiscv.shade.position");
				// After about 20 ms of a 100 s open, the interpolated position is near 0.0002; the
				// range allows for timing slack.
				Assert.InRange(stopped, 0.0001, 0.4);
				Assert.Equal(("idle", "open"), (owner.get<string>("eiscv.shade.state"), owner.get<string>("eiscv.shade.position.lastMovement")));

				owner.invoke("eiscv.shade.close");
				Assert.True(until(() => owner.get<bool>("eiscv.shade.position.closed")));
				// The close finishes on its own timer without a further stop call, leaving the
				// position at 0.
				Assert.Equal(new[] { "open", "stop", "close" }, cover.calls);
				Assert.Equal(0.0, owner.get<double>("eiscv.shade.position"));
			}
		}

		[Fact]
		public void Travel_times_applied_on_the_configuration_screen_reach_the_cover_in_milliseconds()
		{
			var cover = new Cover { hasTransition = true };
			using (var owner = new Owner(cover, new CPLLCSDKDeviceSettings { isDevice = true, promptTransition = true }))
			{
				new CPLLCSDKDeviceShade(owner, cover).establishAttributes(owner.apply);
				var values = new Dictionary<string, DriverEntityValue?> { [SOLNOTECCons.cUiOpeningTime] = new DriverEntityValue(12L), [SOLNOTECCons.cUiClosingTime] = new DriverEntityValue(3L) };
				// Travel times are entered in seconds; applying them returns no errors and stores
				// 12000 and 3000 ms on the cover.
				Assert.Null(owner.ConfigurationController.ApplyConfigurationItemValues(owner.ConfigurationController.Steps[0], values));
				Assert.Equal((12000L, 3000L), (cover.transitionOpen, cover.transitionClose));
			}
		}

		[Fact]
		public void Position_tilt_jog_and_listed_speeds_reach_the_device()
		{
			var cover = new Cover { hasOpenTilt = true, hasJog = true, hasSpeed = true, rpm = 20, speeds = new List<long> { 20, 30 } };
			using (var owner = link(cover, new CPLLCSDKDeviceSettings { isDevice = true, hasMultiState = true }, true))
			{
				owner.invoke("eiscv.shade.position.set", 1.5);
				owner.invoke("eiscv.shade.position.set", 0.4);
				owner.invoke("eiscv.shade.tilt.open");
				owner.invoke("eiscv.shade.jog.close");
				owner.invoke("eiscv.shade.rpm.set", 25L);
				owner.invoke("eiscv.shade.rpm.set", 30L);

				// A target of 1.5 is sent as an open, 0.4 as a real position, and 25 rpm is
				// dropped because it is not in the speed list. 30 is sent and published.
				Assert.Equal(new[] { "open", "position 0.4", "tilt open", "jog close", "rpm 30" }, cover.calls);
				Assert.Equal(30L, owner.get<long>("eiscv.shade.rpm"));
			}
		}

		[Fact]
		public void Stop_reaches_a_moving_direct_shade_without_transition_times()
		{
			var cover = new Cover();
			using (var owner = link(cover))
			{
				owner.invoke("eiscv.shade.open");
				cover.isMoving = true;
				// With no transition times, stop reaches the device because the cover itself
				// reports that it is moving.
				owner.invoke("eiscv.shade.stop");

				Assert.Equal(new[] { "open", "stop" }, cover.calls);
			}
		}
	}
}
