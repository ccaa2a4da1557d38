/*
 * Runs the extension end to end through its configuration controller, against a local server built
 * on port 0 whose real port is read back from ntfy.Port. Each test builds values for the server,
 * topic and token fields and for the per-button items, then applies them. It then checks the
 * defined actions and events, the generated page, the messages the server received, or the
 * per-field errors. Presses are also checked while unlicensed, disabled or disposed, and across a
 * server restart on the same port. A second class polls licence files and flags to check that the
 * licence-key field and a debug flag file reach the licence check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using Crestron.DeviceDrivers.SDK.EntityModel;
using SOLNOTEC.License;
using SOLNOTEC.SDK;
using SOLNOTEC.SDK.Ntfy;
using Xunit;

/// <summary>
/// The extension run the way the host runs it, against the notification server replacement.
/// </summary>
public class ExtensionTests : IDisposable
{
	/// <summary>
	/// The only token the local server accepts; any other token gets the server's rejection on the
	/// token field.
	/// </summary>
	const string token = "tk_test";
	/// <summary>
	/// Configuration item ids for the server URL, topic and token fields, and the prefix shared by
	/// every per-button item id.
	/// </summary>
	static readonly string server = str.ge(-111144654), topic = str.ge(-111088695), tokenField = str.ge(-111091740), item = str.ge(-111143172);
	readonly NtfyServer.Server ntfy = new NtfyServer.Server(0, token) { onConsole = null };
	readonly Extension ext = new Extension(new DriverControllerCreationArgs(), new DriverImplementationResources());
	/// <summary>
	/// Built from the port the server reports, with a trailing slash.
	/// </summary>
	string url => "http://127.0.0.1:" + ntfy.Port + "/";

	/// <summary>
	/// xUnit creates a fresh instance for each test, so every test gets its own started server and
	/// extension.
	/// </summary>
	public ExtensionTests() => ntfy.Start();

	/// <summary>
	/// Runs after each test. One test disposes the extension itself first, so Dispose reaches it a
	/// second time here.
	/// </summary>
	public void Dispose()
	{
		ext.Dispose();
		ntfy.Stop();
	}

	/// <summary>
	/// Builds one step's values: the three connection fields, then, for button b, the ids starting
	/// with the item prefix and b+1 in the order the controller lists them, filled position by
	/// position from buttons[b]. For example, doorButton's seven strings fill the first seven ids
	/// of button 1. Each array must be no longer than its button's ids, or keys[p] throws.
	/// </summary>
	Dictionary<string, DriverEntityValue?> values(string serverUrl, string topicName, string accessToken, params string[][] buttons)
	{
		var v = new Dictionary<string, DriverEntityValue?> { [server] = new DriverEntityValue(serverUrl), [topic] = new DriverEntityValue(topicName), [tokenField] = new DriverEntityValue(accessToken) };
		for(int b = 0; b < buttons.Length; b++)
		{
			// The trailing space in the prefix keeps button 1 from also matching the ids of button
			// 10.
			var keys = ext.ConfigurationController.Items.Select(i => i.Id).Where(id => id.StartsWith($"{item} {b + 1} ")).ToList();
			for(int p = 0; p < buttons[b].Length; p++)
				v[keys[p]] = new DriverEntityValue(buttons[b][p]);
		}
		return v;
	}

	/// <summary>
	/// Applies the values to the first configuration step and returns the errors; the tests treat
	/// null as every field accepted.
	/// </summary>
	ConfigurationItemErrors apply(Dictionary<string, DriverEntityValue?> v) => ext.ConfigurationController.ApplyConfigurationItemValues(ext.ConfigurationController.Steps[0], v);

	/// <summary>
	/// Polls every 50 ms, up to 100 times (about 5 seconds), until at least count messages have
	/// arrived. It then returns whatever arrived, possibly fewer, so the asserts report any
	/// shortfall.
	/// </summary>
	NtfyServer.Message[] received(int count)
	{
		for(int i = 0; i < 100 && ntfy.Messages.Length < count; i++)
			Thread.Sleep(50);
		return ntfy.Messages;
	}

	/// <summary>
	/// Positional fields per button, in the controller's id order. From the asserts: doorButton
	/// sets a title and a message, a priority "urgent" that arrives as 5, and tags "door, warning"
	/// that arrive split in two. nightButton sets only its name, which arrives as the message, plus
	/// a topic override.
	/// </summary>
	static readonly string[] doorButton = { "Door", "", "Front door", "It opened", "urgent", "door, warning", "" };
	static readonly string[] nightButton = { "Good night", "", "", "", "", "", "bedroom" };

	[Fact]
	public void Construction_shows_the_configuration_screen()
	{
		var items = ext.ConfigurationController.Items;

		Assert.Contains(items, i => i.Id == server);
		Assert.Contains(items, i => i.Id == topic);
		Assert.Contains(items, i => i.Id == tokenField);
		Assert.Contains(items, i => i.Id == SOLNOTECCons.cLicenseKey);
		var buttons = items.Where(i => i.Id.StartsWith(item + " ")).ToList();
		Assert.Equal(70, buttons.Count);
		Assert.All(buttons, i => Assert.Equal(str.ge(-111143186), i.Description));
		// Equal compares the filtered sequence, so only home, room, pin and close-icon may appear
		// among these standard items, and in that order.
		var standard = new[] { SOLNOTECCons.cUiHome, SOLNOTECCons.cUiRoom, SOLNOTECCons.cUiClick, "Fields", "Pin", SOLNOTECCons.cUiAuto, SOLNOTECCons.cUiFeedback, SOLNOTECCons.cUiTile, SOLNOTECCons.cUiCloseIcon, SOLNOTECCons.cUiPolling };
		Assert.Equal(new[] { SOLNOTECCons.cUiHome, SOLNOTECCons.cUiRoom, "Pin", SOLNOTECCons.cUiCloseIcon }, items.Select(i => i.Id).Where(standard.Contains));
	}

	[Fact]
	public void Configure_links_establishes_buttons_and_builds_the_page()
	{
		// Taken before applying, so the test sees that applying raised the count whatever
		// construction already did.
		int changed = ext.DefinitionChangedCount;

		Assert.Null(apply(values(url, "alerts", token, doorButton, nightButton)));

		Assert.Equal(2, ext.DefinedActions.Count);
		Assert.Equal(2, ext.DefinedEvents.Count);
		Assert.True(ext.DefinitionChangedCount > changed);
		string page = ext.GetPropertyValue("UIContent").ToString();
		Assert.Contains(ext.DefinedActions[0].Name, page);
		Assert.Contains(ext.DefinedActions[1].Name, page);
		// Only two buttons were configured, so the page must not hold a third name: the first
		// action's name with its trailing 1 replaced by 3.
		Assert.DoesNotContain(ext.DefinedActions[0].Name.TrimEnd('1') + "3", page);
	}

	[Fact]
	public void Pressing_a_button_publishes_its_notification()
	{
		Assert.Null(apply(values(url, "alerts", token, doorButton, nightButton)));

		ext.InvokeAction(ext.DefinedActions[0].Name);
		ext.InvokeAction(ext.DefinedActions[1].Name);

		var m = received(2);
		Assert.Equal(("alerts", "Front door", "It opened", (int?)5), (m[0].topic, m[0].title, m[0].message, m[0].priority));
		Assert.Equal(new[] { "door", "warning" }, m[0].tags);
		Assert.Equal(("bedroom", null, "Good night", null), (m[1].topic, m[1].title, m[1].message, m[1].priority));
		// Comparing the sorted lists means every defined event was raised exactly once across the
		// two presses, and no other event was.
		Assert.Equal(ext.DefinedEvents.Keys.OrderBy(k => k), ext.RaisedEvents.OrderBy(k => k));
	}

	[Theory]
	[InlineData("http://[bad", "alerts", token, -111144654)]
	[InlineData(null, "bad topic!", token, -111088695)]
	public void A_bad_field_gets_its_error_and_no_buttons(string serverUrl, string topicName, string accessToken, int field)
	{
		// A null serverUrl stands for the working local URL, so the second case makes only the
		// topic wrong.
		var errors = apply(values(serverUrl ?? url, topicName, accessToken, doorButton));

		Assert.Equal(str.ge(field), Assert.Single(errors).Key);
		Assert.Empty(ext.DefinedActions);
	}

	[Fact]
	public void A_rejected_token_gets_the_servers_error_on_its_field()
	{
		var errors = apply(values(url, "alerts", "tk_wrong", doorButton));

		// Single with a predicate requires exactly one error on the token field, carrying the
		// server's text; other fields may still have errors.
		Assert.Equal("40301 forbidden", Assert.Single(errors, e => e.Key == tokenField).Value);
		Assert.Empty(ext.DefinedActions);
	}

	[Fact]
	public void Presses_are_ignored_while_unlicensed_disabled_or_disposed()
	{
		Assert.Null(apply(values(url, "alerts", token, doorButton, nightButton)));

		// Each of the first two presses is blocked by one condition; only the third, with licence
		// and enable both restored, should reach the server.
		ext.licenseStateChanged(false);
		ext.InvokeAction(ext.DefinedActions[0].Name);
		ext.licenseStateChanged(true);
		ext.isEnabled = false;
		ext.InvokeAction(ext.DefinedActions[0].Name);
		ext.isEnabled = true;
		ext.InvokeAction(ext.DefinedActions[1].Name);
		Assert.Equal("bedroom", Assert.Single(received(1)).topic);

		// After disposal a press must not publish; the fixed 300 ms wait gives a late message time
		// to arrive before counting.
		ext.Dispose();
		ext.InvokeAction(ext.DefinedActions[0].Name);
		Thread.Sleep(300);
		Assert.Single(ntfy.Messages);
	}

	[Fact]
	public void A_press_relinks_after_the_server_came_back_and_is_dropped_while_it_is_down()
	{
		// With the server stopped, apply still returns no errors and still defines the button.
		ntfy.Stop();
		Assert.Null(apply(values(url, "alerts", token, doorButton)));
		// This press finds no server; the one-second wait lets the attempt end before the server
		// returns.
		ext.InvokeAction(ext.DefinedActions[0].Name);
		Thread.Sleep(1000);

		// A new server on the same port with the same token. Only the next press may show up
		// there, so the press dropped while the server was down is not delivered later.
		var again = new NtfyServer.Server(ntfy.Port, token) { onConsole = null };
		again.Start();
		try
		{
			ext.InvokeAction(ext.DefinedActions[0].Name);
			for(int i = 0; i < 100 && again.Messages.Length == 0; i++)
				Thread.Sleep(50);
			Assert.Equal("Front door", Assert.Single(again.Messages).title);
		}
		finally
		{
			again.Stop();
		}
	}
}

/// <summary>
/// The extension's base and its licence check: the licence-key field and the debug flag.
/// </summary>
[Collection("licence root flags")]
public class ExtensionLicenceTests : IDisposable
{
	/// <summary>
	/// These tests share licence files on disk, and sharing one xUnit collection makes them run one
	/// after another rather than in parallel.
	/// </summary>
	readonly Extension ext = new Extension(new DriverControllerCreationArgs(), new DriverImplementationResources());

	public void Dispose() => ext.Dispose();

	/// <summary>
	/// Polls the condition every 50 ms for up to about 5 seconds and returns its final value,
	/// because the licence check reacts in the background.
	/// </summary>
	static bool within(Func<bool> condition)
	{
		for(int i = 0; i < 100 && !condition(); i++)
			Thread.Sleep(50);
		return condition();
	}

	[Fact]
	public void The_licence_key_field_reaches_the_licence_check()
	{
		// The key is entered as abcd-1234 but the entry is expected as ABCD-1234, then the
		// separator and the program name, under the licence root.
		string entry = Path.Combine(SOLNOTECLicensePaths.cRoot, "ABCD-1234" + SOLNOTECLicensePaths.cSep + "Program");
		// The bad server URL makes the apply fail, showing that the licence key is still handed on
		// when another field is rejected.
		var values = new Dictionary<string, DriverEntityValue?> { [SOLNOTECCons.cLicenseKey] = new DriverEntityValue("abcd-1234"), [str.ge(-111144654)] = new DriverEntityValue("http://[bad") };

		ext.ConfigurationController.ApplyConfigurationItemValues(ext.ConfigurationController.Steps[0], values);

		Assert.True(within(() => File.Exists(entry)));
		Assert.True(ext.isLicensed);
		// Disposing removes the entry again, which is checked at once without polling.
		ext.Dispose();
		Assert.False(File.Exists(entry));
	}

	[Fact]
	public void The_debug_flag_turns_testing_and_console_output_on_and_off()
	{
		// An empty file named after the program in the debug folder turns testing and console
		// output on, and deleting it turns both off; each change is awaited with within.
		string flag = Path.Combine(SOLNOTECLicensePaths.cDebug, "Program");
		File.WriteAllText(flag, string.Empty);
		try
		{
			Assert.True(within(() => ext.isTesting && ext.onConsole != null));
		}
		finally
		{
			File.Delete(flag);
		}
		Assert.True(within(() => !ext.isTesting && ext.onConsole == null));
	}
}
