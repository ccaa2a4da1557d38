/*
 * Checks the plain device models through direct calls. A relay subclass records which low-level
 * switch its on and off calls reach. A scale converts readings between a device range and
 * fractions. The snow-melt device derives its flags and text from its mode and readings, and the
 * power meter reports presence from its reading flags.
 */
using System.Collections.Generic;
using System.Globalization;
using SOLNOTEC.BaseClass;
using Xunit;

namespace DeviceModelTests
{
	/// <summary>
	/// Records each setOpen and setClose call in order, so the test can see which of them setOn and
	/// setOff reach.
	/// </summary>
	class Relay : SOLNOTECRelayDevice
	{
		public readonly List<string> calls = new List<string>();
		public override void setOpen() => calls.Add("open");
		public override void setClose() => calls.Add("close");
	}

	public class ModelTests
	{
		[Fact]
		public void Relay_on_closes_and_off_opens()
		{
			var relay = new Relay();
			relay.setOn();
			relay.setOff();

			Assert.Equal(new[] { "close", "open" }, relay.calls);
		}

		[Fact]
		public void Scale_maps_clamped_both_ways_and_equal_bounds_give_zero()
		{
			var scale = new SOLNOTECScale { deviceMax = 255 };

			// With deviceMax 255: 51/255 gives 0.2, 300 is clamped to 1.0, 0.5 × 255 = 127.5 comes
			// out as 128, and 2 is clamped to 255.
			Assert.Equal((0.2, 1.0, 128L, 255L), (scale.fromDevice(51), scale.fromDevice(300), scale.toDevice(0.5), scale.toDevice(2)));
			// When both bounds are 0 there is no range to divide by, and the expected result is 0.
			Assert.Equal(0.0, new SOLNOTECScale { deviceMax = 0 }.fromDevice(7));
		}

		[Fact]
		public void Snow_melt_state_and_text_follow_its_mode_and_readings()
		{
			// The invariant culture fixes the decimal point, so the slab reading 30.04 prints as
			// 30.0.
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			var melt = new SOLNOTECSnowMeltDevice { ID = "7", Name = "Drive", hasSlabTemp = true, slabTemp = 30.04 };

			Assert.False(melt.isEnabled);
			Assert.Equal("ID: 7, Name: Drive, Mode: unknown, SlabTemp: 30.0, OutdoorTemp: --", melt.ToString());
			melt.mode = SOLNOTECSnowMeltMode.melting;
			Assert.True(melt.isEnabled && melt.isMelting);
			melt.mode = SOLNOTECSnowMeltMode.idle;
			Assert.True(melt.isEnabled && !melt.isMelting);
		}

		[Fact]
		public void Power_meter_is_present_only_with_a_reading()
		{
			Assert.False(new SOLNOTECPowerMeter { canResetEnergy = true }.isPresent);
			Assert.True(new SOLNOTECPowerMeter { hasFrequency = true }.isPresent);
		}
	}
}
