/*
 * Runs the weather helper through the path a driver uses: building Owner sets up attributes and
 * properties and links the helper, and applying configuration values then retrieves them, defines
 * actions and events, updates state and initialises the helper. Tests change the station's fields
 * directly, call update and compare the events raised during just that change, with ids and event
 * names taken from af.ge through k. Each owner has a unique name, and its saved file is deleted on
 * disposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.Support;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Host;
using Xunit;

/// <summary>
/// The weather helper driven the way a driver drives it, with the host stand-in as the host.
/// </summary>
public class WeatherTests : IDisposable
{
	class Owner : CPLLCSDKExtension
	{
		public readonly CPLLCSDKDeviceWeather Weather;

		public Owner(SOLNOTECWeatherDevice d, CPLLCSDKDeviceSettings s) : base(new DriverControllerCreationArgs(), new DriverImplementationResources(), d, s, "WeatherTest" + Guid.NewGuid().ToString("N"))
		{
			Weather = new CPLLCSDKDeviceWeather(this, d);
			Weather.establishAttributes(ApplyConfigurationItems);
			Weather.establishProperties();
			Weather.Link();
		}

		/// <summary>
		/// The base is applied first so the settings are stored before the helper reads them back.
		/// </summary>
		protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			base.ApplyConfigurationItems(action, stepId, values);
			Weather.RetrieveAttributes();
			Weather.establishActions();
			Weather.establishEvents();
			updateState();
			Weather.handleInitialization();
			return handleApplyConfigurationItemsReturn();
		}

		public override void Dispose()
		{
			Weather.Dispose();
			base.Dispose();
		}
	}

	static string k(int id) => af.ge(id);

	/// <summary>
	/// The station reports 20 °C, 50 % humidity, rain and wind; tests adjust it before calling
	/// start.
	/// </summary>
	readonly SOLNOTECWeatherDevice station = new SOLNOTECWeatherDevice { Name = "Roof", isCelsius = true, conditions = "Sunny", hasTemperature = true, temperature = 20, hasHumidity = true, humidity = 50, hasRain = true, hasWind = true };
	Owner owner;

	public void Dispose()
	{
		owner?.Dispose();
		if(owner != null)
			SOLNOTECFile.Delete(SOLNOTECFile.getSOLNOTECDirectory, owner.Base.SavedFile);
	}

	void start(CPLLCSDKDeviceSettings settings = null, params (int key, string value)[] values)
	{
		owner = new Owner(station, settings ?? new CPLLCSDKDeviceSettings());
		// The values are applied to the first configuration step, and a null result means no item
		// was rejected.
		Assert.Null(owner.ConfigurationController.ApplyConfigurationItemValues(owner.ConfigurationController.Steps[0], values.ToDictionary(v => k(v.key), v => (DriverEntityValue?)new DriverEntityValue(v.value))));
	}

	List<string> raisedBy(Action change)
	{
		// Events raised before the change are counted and skipped, so only those from this change
		// and update are returned.
		int n = owner.RaisedEvents.Count;
		change();
		owner.Weather.update();
		return owner.RaisedEvents.Skip(n).ToList();
	}

	/// <summary>
	/// The lines property id is a key with "40Lines" appended, read back as a string list.
	/// </summary>
	List<string> lines() => owner.GetPropertyValue(k(-111116564) + "40Lines").Value.GetValueAsList<string>().ToList();

	string prop(int id) => owner.GetPropertyValue(k(id)).ToString();

	[Fact]
	public void Configuration_reads_back_the_scale_and_supported_thresholds_which_then_fire()
	{
		// Set before start so the first state update already sees 30 °C, which is 86 °F and above
		// the 80 °F limit.
		station.temperature = 30;
		// scale, high temperature, humidity-high limit
		start(null, (-111098042, SOLNOTECCons.cScaleFahrenheit), (-111118664, "80"), (-111119410, "70"));

		var ids = owner.ConfigurationController.Items.Select(i => i.Id).ToList();
		Assert.Contains(k(-111098042), ids);
		Assert.Contains(k(-111119410), ids);
		Assert.DoesNotContain(k(-111129310), ids); // UV: not supported
		Assert.Equal(SOLNOTECCons.cScaleFahrenheit, owner.Settings.tempScale);
		Assert.Contains(k(-111130177), owner.RaisedEvents); // 30 °C is above 80 °F
		// Humidity 75 crosses the 70 limit and raises exactly one event.
		Assert.Equal(new[] { k(-111119730) }, raisedBy(() => station.humidity = 75));
	}

	[Fact]
	public void Rain_and_wind_events_fire_past_blank_threshold_limits()
	{
		// wind limit 50 km/h; the humidity limits, updated before wind, stay blank
		start(null, (-111119052, "50"));

		Assert.Equal(new[] { k(-111128995) }, raisedBy(() => station.isRaining = true));
		Assert.Equal(new[] { k(-111128975) }, raisedBy(() => station.isRaining = false));
		// At the same rate as the figure below, 15 gives 54 km/h, above the 50 km/h limit.
		Assert.Equal(new[] { k(-111130213) }, raisedBy(() => station.windGust = 15));
		Assert.Empty(raisedBy(() => station.windGust = 12)); // 43 km/h, not below 80 % of the limit
		// 10 gives 36 km/h, below 40 km/h, which is 80 % of the limit, so the falling event fires.
		Assert.Equal(new[] { k(-111130231) }, raisedBy(() => station.windGust = 10));
	}

	[Fact]
	public void An_aliased_alert_fires_its_standard_names_event()
	{
		station.hasAlerts = true;
		start();

		var raised = raisedBy(() => station.alerts.Add(new SOLNOTECWeatherAlert { id = "a1", eventName = k(-111118302) }));
		// One alert raises three events in this order.
		Assert.Equal(new[] { k(-111130351), k(-111130363), k(-111130525) + k(-111118155).TrimStart('-') }, raised);
	}

	[Fact]
	public void The_first_strike_after_start_fires_the_lightning_event()
	{
		station.hasLightning = true;
		start();

		Assert.Equal(new[] { k(-111128987) }, raisedBy(() => { station.lightningTime = DateTime.Now; station.lightningDistance = 3; }));
	}

	[Fact]
	public void The_page_refreshes_while_enabled_and_licensed_and_freezes_while_disabled()
	{
		start(new CPLLCSDKDeviceSettings { hasEnableDisable = true });
		Assert.Contains("textlist", prop(-111094411));
		Assert.StartsWith("Sunny", prop(-111094656));
		station.conditions = "Hail";
		owner.Weather.update();
		Assert.StartsWith("Hail", prop(-111094656));
		Assert.StartsWith("Hail", lines()[0]);
		// Unlicensed, an update no longer refreshes the lines, so "Hail" stays.
		owner.isLicensed = false;
		station.conditions = "Fog";
		owner.Weather.update();
		Assert.StartsWith("Hail", lines()[0]);
		owner.isLicensed = true;

		owner.InvokeAction(k(-111127569)); // disable
		Assert.DoesNotContain("textlist", prop(-111094411));
		Assert.Empty(raisedBy(() => station.isRaining = true));
		// Disabled, the page loses its text list, changes raise nothing, and the conditions show
		// fixed text.
		Assert.Equal(k(-111094459), prop(-111094656));

		owner.InvokeAction(k(-111109620)); // enable
		Assert.Contains("textlist", prop(-111094411));
		Assert.StartsWith(k(-111129602), prop(-111094656));
		// Enabling re-raises the rain event for the change made while disabled, with no new change
		// needed.
		Assert.Equal(new[] { k(-111128995) }, raisedBy(() => { }));
	}

	[Fact]
	public void A_forecast_day_without_a_precipitation_chance_leaves_it_out()
	{
		station.hasForecast = true;
		station.forecast.Add(new SOLNOTECWeatherForecast { date = DateTime.Today, conditions = "Fog" });
		station.forecast.Add(new SOLNOTECWeatherForecast { date = DateTime.Today, conditions = "Rain", precipChance = 40 });
		start();

		// The last two lines hold the two forecast days.
		var days = lines().Skip(lines().Count - 2).ToList();
		Assert.StartsWith(k(-111131632) + k(-111088712) + "Fog", days[0]);
		// The second day keeps its precipitation chance, while the first day's line leaves it out.
		Assert.Equal(k(-111131620), days[1]);
	}
}
