using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.BaseClass;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Device;
using SOLNOTEC.SDK.Host;
using Xunit;

/// <summary>
/// The HVAC overview and the interlocked button list, run by an owner the way a driver runs them.
/// </summary>
public class HvacTests : IDisposable
{
	class Owner : CPLLCSDKExtension
	{
		public Action apply, init, update;

		public Owner(SOLNOTECBaseDevice d, CPLLCSDKDeviceSettings s) : base(new DriverControllerCreationArgs(), new DriverImplementationResources(), d, s, "Test") { }

		public DelegateDataDrivenConfigurationController.ApplyConfigurationItemValuesFunc func => ApplyConfigurationItems;

		protected override ConfigurationItemErrors ApplyConfigurationItems(DataDrivenConfigurationController.ApplyConfigurationAction action, string stepId, IDictionary<string, DriverEntityValue?> values)
		{
			base.ApplyConfigurationItems(action, stepId, values);
			apply?.Invoke();
			updateState();
			onEnd();
			return handleApplyConfigurationItemsReturn();
		}

		public override void onInitialize() => init?.Invoke();
		public override void onUpdate() => update?.Invoke();

		public ConfigurationItemErrors Configure(Dictionary<string, DriverEntityValue?> values = null) => ConfigurationController.ApplyConfigurationItemValues(ConfigurationController.Steps[0], values ?? new Dictionary<string, DriverEntityValue?>());
		public string V(string property) => GetPropertyValue(property)?.ToString();
		public void Invoke(string action, DriverEntityValue value) => InvokeAction(action, new Dictionary<string, DriverEntityValue> { ["value"] = value });
	}

	class Unit : CPLLCHVACDevice
	{
		public readonly List<string> sent = new List<string>();
		public override void sendModeCommand(string mode) => sent.Add("mode " + mode);
		public override void setHeatTemp(double temp) => sent.Add(FormattableString.Invariant($"heat {temp}"));
	}

	readonly Owner owner = new Owner(new SOLNOTECBaseDevice(), new CPLLCSDKDeviceSettings { isDevice = true, coverType = "Climate", uiTitle = "Climate" });
	CPLLCSDKDeviceHVACOverview ov;

	public void Dispose()
	{
		ov?.Dispose();
		owner.Dispose();
	}

	static Unit unit(string id, string name) => new Unit
	{
		ID = id, Name = name, isCentigrade = true, currentTemp = 21.5, currentMode = CPLLCHVACDevice.cCool,
		modes = new Dictionary<string, string> { [CPLLCHVACDevice.cCool] = "c", [CPLLCHVACDevice.cHeat] = "h" },
	};

	void runOverview(params Unit[] early)
	{
		ov = new CPLLCSDKDeviceHVACOverview(owner, owner.Device, 3);
		owner.apply = () => { ov.RetrieveAttributes(); ov.establishActions(); ov.establishEvents(); ov.handleInitialization(); };
		owner.init = ov.updateUIInitialize;
		owner.update = ov.updateUI;
		foreach(Unit u in early)
			Assert.True(ov.addDevice(u));
		ov.establishAttributes(owner.func);
		ov.establishProperties();
		ov.Link();
		Assert.Null(owner.Configure());
	}

	[Fact]
	public void Units_added_before_and_after_the_lifecycle_get_a_button_and_a_working_page()
	{
		Unit early = unit("1", "Lounge"), late = unit("2", "Office");
		runOverview(early);
		Assert.True(ov.addDevice(late));
		Assert.False(ov.addDevice(unit("2", "Again")));
		ov.update(early);
		ov.update(late);

		string page = owner.V("UIContent");
		foreach((Unit u, int i) in new[] { (early, 0), (late, 1) })
		{
			Assert.Equal((u.Name, "Cool 21.5°C", "Cool"), (owner.V($"ClimateStatus{100 + i}Text"), owner.V($"ClimateStatus{100 + i}Label"), owner.V($"ClimateStatus{100 + i}Icon")));
			Assert.Contains($"id=\"ClimateStatus{100 + i}Press\"", page);
			Assert.Contains($"navigation=\"Navigation:{i + 1}\"", page);
			Assert.Contains($"<page id=\"Navigation:{i + 1}\" onplay=\"onplay:{{system:{{subpageView:{{pageId:\"Device:{i + 1}\",", page);
			Assert.Contains($"id=\"{u.Name}HVAC{1000 + 100 * i}Mode\"", page);
			Assert.Equal("Cool", owner.V($"{u.Name}HVAC{1000 + 100 * i}ModeValue"));

			owner.InvokeAction($"ClimateStatus{100 + i}Press");
			owner.Invoke($"{u.Name}HVAC{1000 + 100 * i}Mode", new DriverEntityValue("Heat"));
			Assert.Equal(new[] { "mode Heat" }, u.sent);
		}
	}

	[Fact]
	public void A_rename_reaches_a_unit_added_later_and_one_already_shown()
	{
		Unit early = unit("1", "Lounge"), late = unit("2", "Office");
		runOverview(early);
		ov.setName(late, " Study ");
		ov.addDevice(late);
		ov.setName(early, "Den");

		Assert.Equal(("Den", "Study"), (owner.V("Device:1"), owner.V("Device:2")));
		Assert.Equal(("Den", "Study"), (owner.V("ClimateStatus100Text"), owner.V("ClimateStatus101Text")));
	}

	[Fact]
	public void Updates_and_commands_are_dropped_while_unlicensed()
	{
		Unit u = unit("1", "Lounge");
		runOverview(u);

		owner.licenseStateChanged(false);
		u.currentTemp = 30;
		ov.update(u);
		owner.Invoke("LoungeHVAC1000Mode", new DriverEntityValue("Heat"));
		Assert.Equal("Cool 21.5°C", owner.V("ClimateStatus100Label"));
		Assert.Empty(u.sent);

		owner.licenseStateChanged(true);
		Assert.Equal("Cool 30°C", owner.V("ClimateStatus100Label"));
	}

	[Fact]
	public void A_units_capabilities_and_mode_shape_its_page_and_set_points_reach_its_driver()
	{
		Unit u = unit("1", "Lounge");
		u.hasThermostat = true;
		u.useSingleSetPoint = true;
		u.hasCurrentTemp = false;
		u.heat = new SOLNOTECRange { min = 10, max = 30, value = 20 };
		runOverview(u);
		bool shown(string control) => owner.GetPropertyValue($"LoungeHVAC1000{control}Visible").Value.GetValueAs<bool>();

		string page = owner.V("UIContent");
		Assert.Contains("items=\"Cool,Heat\"", page);
		Assert.Contains("min=\"10\" max=\"30\" step=\"1\"", page);
		Assert.DoesNotContain("LoungeHVAC1000Fan", page);
		Assert.Equal((false, true, false, false, false), (shown("Heat"), shown("Cool"), shown("Auto"), shown("Temperature"), shown("Fan")));
		Assert.Equal("Cool", owner.V("ClimateStatus100Label"));

		u.currentMode = CPLLCHVACDevice.cHeat;
		ov.update(u);
		Assert.Equal((true, false), (shown("Heat"), shown("Cool")));
		Assert.Equal(20, owner.GetPropertyValue("LoungeHVAC1000HeatValue").Value.GetValueAs<double>());

		owner.Invoke("LoungeHVAC1000Heat", new DriverEntityValue(22.5));
		Assert.Throws<KeyNotFoundException>(() => owner.Invoke("LoungeHVAC1000Fan", new DriverEntityValue("Low")));
		Assert.Equal(new[] { "heat 22.5" }, u.sent);
	}

	[Fact]
	public void Interlock_list_selects_one_button_by_press_and_by_mode()
	{
		var list = new CPLLCSDKDeviceListInterlock(owner, new SOLNOTECListButtonsDevice(), "Input", 3) { Parameters = new[] { "Label" } };
		var pressed = new List<int>();
		list.onButtonPressed = pressed.Add;
		owner.apply = () => { list.RetrieveAttributes(); list.establishActions(); list.establishEvents(); list.handleInitialization(); };
		owner.update = list.updateUI;
		list.establishAttributes(owner.func);
		list.establishProperties();
		list.Link();
		Assert.Null(owner.Configure(new Dictionary<string, DriverEntityValue?> { ["Input 1 Label"] = new DriverEntityValue("TV"), ["Input 2 Label"] = new DriverEntityValue("Radio") }));
		Assert.Equal("", list.Current);

		owner.InvokeAction("ClimateInput1002");
		Assert.Equal(("Radio", "Radio"), (list.Current, owner.V("ClimateInput100Current")));
		list.setMode("TV");
		Assert.Equal(("TV", "TV"), (list.Current, owner.V("ClimateInput100Current")));
		owner.licenseStateChanged(false);
		owner.InvokeAction("ClimateInput1002");
		Assert.Equal("TV", list.Current);
		list.setMode("DVD");
		Assert.Equal("", list.Current);
		Assert.Equal(new[] { 1 }, pressed);
		list.Dispose();
	}
}
