/*
 * Drives the shared UI parts (drop-down, enable/disable and feedback actions) through a
 * ValuesTests.Owner and reads the results back from the owner's property values, raised events and
 * defined actions. Each part is set up in one order: attributes, then available choices,
 * properties, actions and events. Saved state goes to a file named after the owner in the shared
 * SOLNOTEC directory, and Dispose deletes it so no later test restores values left here.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Crestron.DeviceDrivers.EntityModel.Data;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Extension;
using SOLNOTEC.Support;
using Xunit;

/// <summary>
/// The shared UI parts on an owner, driven the way a device helper drives them.
/// </summary>
public class UIPartsTests : IDisposable
{
	readonly ValuesTests.Owner owner = new ValuesTests.Owner();

	public void Dispose()
	{
		owner.Dispose();
		SOLNOTECFile.Delete(SOLNOTECFile.getSOLNOTECDirectory, owner.Base.SavedFile);
	}

	/// <summary>
	/// Passing another owner lets a test put the drop-down on a second driver instance, as the
	/// restart test does; id 7 appears in the generated markup.
	/// </summary>
	CPLLCSDKExtensionUIDropDown dropDown(bool useSaveState, ValuesTests.Owner on = null)
	{
		var d = new CPLLCSDKExtensionUIDropDown(on ?? owner, "Mode", 7, new CPLLCSDKDeviceSettings { useSaveState = useSaveState }) { hasSave = true, hasChoiceEvents = true, SequenceName = "Pick" };
		d.establishAttributes();
		d.setAvailable(new[] { "low", "high" });
		d.establishProperties();
		d.establishActions();
		d.establishEvents();
		return d;
	}

	/// <summary>
	/// Returns the first quoted value of the named attribute, or an empty string when there is
	/// none.
	/// </summary>
	static string attribute(string markup, string name) => Regex.Match(markup, name + "=\"([^\"]*)\"").Groups[1].Value;

	[Fact]
	public void Drop_down_selects_reports_and_raises_the_choice_event()
	{
		var d = dropDown(false);
		var got = new List<string>();
		d.onValueChanged = got.Add;
		d.retrieveAttributes("low");
		// The markup names the property ids that hold the value and the visibility, so the test
		// reads them from there.
		string markup = d.createUI(2), value = attribute(markup, "value"), visible = attribute(markup, "visible");
		Assert.StartsWith("  <" + af.ge(-111128459) + " id=\"7\"", markup);
		Assert.Equal(("low", true), (owner.GetPropertyValue(value).ToString(), owner.GetPropertyValue(visible).Value.GetValueAs<bool>()));

		// The action named by SequenceName sets the value, and with choice events on it also
		// raises one event.
		owner.InvokeAction("Pick", new Dictionary<string, DriverEntityValue> { [value] = new DriverEntityValue("high") });
		Assert.Equal("high", owner.GetPropertyValue(value).ToString());
		// Exactly one event is raised, and it must be one the part defined.
		Assert.Contains(Assert.Single(owner.RaisedEvents), owner.DefinedEvents.Keys);

		// select reports every change through onValueChanged, even a value that is not in the
		// list, but it raises no choice event.
		d.select("other");
		d.select("low");
		Assert.Single(owner.RaisedEvents);
		Assert.Equal(new[] { "high", "other", "low" }, got);
		owner.isLicensed = false;
		// Without a license the action is ignored: the value stays "low" and no change is
		// reported.
		owner.InvokeAction("Pick", new Dictionary<string, DriverEntityValue> { [value] = new DriverEntityValue("high") });
		Assert.Equal(("low", 3), (d.Value, got.Count));
		owner.isLicensed = true;

		// With no choices left, the update hides the drop-down.
		d.setAvailable(new string[0]);
		d.updateUI();
		Assert.False(owner.GetPropertyValue(visible).Value.GetValueAs<bool>());
	}

	[Fact]
	public void Drop_down_restores_its_saved_value_only_when_the_settings_ask()
	{
		// The first part saves "high" to the owner's file.
		dropDown(true).select("high");
		var restored = dropDown(true);
		var supplied = dropDown(false);
		restored.retrieveAttributes("low");
		supplied.retrieveAttributes("low");
		// With useSaveState the saved "high" wins over the supplied "low"; without it the supplied
		// value is kept.
		Assert.Equal(("high", "low"), (restored.Value, supplied.Value));
	}

	[Fact]
	public void Enable_disable_saves_and_announces_only_real_licensed_changes()
	{
		// The action names to enable and disable and the events announcing each state.
		string enable = af.ge(-111109620), disable = af.ge(-111127569), enabled = af.ge(-111127604), disabled = af.ge(-111127586);
		var e = new CPLLCSDKExtensionUIEnableDisable(owner, "Ext", 0);
		var got = new List<bool>();
		e.onValueChanged = got.Add;
		e.establishAttributes();
		e.establishActions();
		e.establishEvents();
		owner.isLicensed = true;

		owner.InvokeAction(disable);
		// The second disable changes nothing, so only one change and one event result.
		owner.InvokeAction(disable);
		owner.isLicensed = false;
		// Unlicensed, the enable action is ignored and the owner stays disabled.
		owner.InvokeAction(enable);
		Assert.False(owner.isEnabled);
		Assert.Equal(new[] { false }, got);
		Assert.Equal(new[] { disabled }, owner.RaisedEvents);

		owner.isEnabled = true;
		// Retrieving attributes restores the saved disabled state over the owner's current true
		// and announces it again.
		e.retrieveAttributes();
		Assert.False(e.State);
		Assert.Equal(new[] { disabled, disabled }, owner.RaisedEvents);

		owner.isLicensed = true;
		// Licensed again, enable is a real change: it is reported, saved and announced.
		owner.InvokeAction(enable);
		Assert.True(owner.isEnabled);
		Assert.Equal(new[] { false, true }, got);
		Assert.Equal(new[] { disabled, disabled, enabled }, owner.RaisedEvents);
	}

	[Fact]
	public void Saved_values_outlive_a_restart_of_the_driver()
	{
		// A unique name shared by both owners makes the second one read the file the first one
		// saved.
		string name = "Restart" + Guid.NewGuid().ToString("N");
		static CPLLCSDKExtensionUIEnableDisable part(ValuesTests.Owner o)
		{
			var e = new CPLLCSDKExtensionUIEnableDisable(o, "Ext", 0);
			e.establishAttributes();
			e.establishActions();
			e.establishEvents();
			return e;
		}
		var first = new ValuesTests.Owner(null, name);
		part(first);
		first.InvokeAction(af.ge(-111127569));
		dropDown(true, first).select("high");
		// Disposing the first owner before the second is built acts as the restart.
		first.Dispose();

		var restarted = new ValuesTests.Owner(null, name);
		try
		{
			part(restarted).retrieveAttributes();
			var d = dropDown(true, restarted);
			d.retrieveAttributes("low");
			Assert.Equal((false, "high"), (restarted.isEnabled, d.Value));
			// Only the restored disabled state is announced; the drop-down restore raises no
			// event.
			Assert.Equal(new[] { af.ge(-111127586) }, restarted.RaisedEvents);
		}
		finally
		{
			restarted.Dispose();
			SOLNOTECFile.Delete(SOLNOTECFile.getSOLNOTECDirectory, restarted.Base.SavedFile);
		}
	}

	[Fact]
	public void Feedback_actions_report_on_and_off_and_are_removed_when_turned_off()
	{
		var s = new CPLLCSDKDeviceSettings { coverType = "Garage Door", hasFeedbackActions = true };
		var f = new CPLLCSDKExtensionUIFeedback(owner, owner.Device, s, 3, new CPLLCSDKUIXButton { text = "Open" }, new CPLLCSDKUIXButton { text = "Close" });
		var got = new List<bool>();
		f.onValueChanged = got.Add;
		f.establishActions();

		// Feedback actions report true or false on every call, repeats included, unlike
		// enable/disable.
		owner.InvokeAction(f.caOn);
		owner.InvokeAction(f.caOff);
		owner.InvokeAction(f.caOff);
		Assert.Equal(new[] { true, false, false }, got);

		s.hasFeedbackActions = false;
		// Re-establishing with hasFeedbackActions off removes the actions defined before.
		f.establishActions();
		Assert.Empty(owner.DefinedActions);
	}
}
