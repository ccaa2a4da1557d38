/*
 * Drives the extension the way a host would, from the command line. It builds the extension and
 * prints every configuration item. With no arguments it stops there. With a server argument it
 * fills a value map with server, token and topic, plus seven fields for each of two buttons, and
 * applies the map to the first step. Only if that apply succeeds does it press every action and
 * wait before disposing. The exit code tells whether apply returned errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Crestron.DeviceDrivers.EntityModel;
using Crestron.DeviceDrivers.EntityModel.Data;
using Crestron.DeviceDrivers.SDK;
using SOLNOTEC.SDK.Ntfy;

namespace Example
{
    /// <summary>
    /// Does the host's part for the extension: constructs it, prints its configuration screen,
    /// and, given a server, applies the configuration, presses two buttons and prints the outcome.
    /// Usage: Example [server [token [topic]]]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var ext = new Extension(new DriverControllerCreationArgs(), new DriverImplementationResources());
            Console.WriteLine("Configuration items:");
            foreach (var item in ext.ConfigurationController.Items)
            {
                Console.WriteLine($"  [{item.Step}] {item.Id} ({item.ValueType}) label '{item.Label}' hint '{item.Description}' default '{item.DefaultValue}'");
            }
            // With no arguments only the item list is printed, and the program exits with 0.
            if (args.Length == 0)
            {
                ext.Dispose();
                return 0;
            }

            // The host's debug switch: the extension prints its console output while testing.
            ext.isTesting = true;
            // Button field keys begin with this text, followed by the button number and a space.
            string button = str.ge(-111143172);
            var values = new Dictionary<string, DriverEntityValue?>
            {
                [str.ge(-111144654)] = new DriverEntityValue(args[0]),
                [str.ge(-111091740)] = new DriverEntityValue(args.Length > 1 ? args[1] : string.Empty),
                [str.ge(-111088695)] = new DriverEntityValue(args.Length > 2 ? args[2] : "example"),
            };
            // Seven values per button, assigned in order to that button's keys; an empty string
            // leaves that field blank.
            string[] first = { "Door opened", "", "Front door", "The front door was opened", "4", "door, warning", "" };
            string[] second = { "Good night", "", "", "", "2", "moon", "bedroom" };
            foreach (var (b, v) in new[] { (1, first), (2, second) })
            {
                var keys = ext.ConfigurationController.Items.Select(i => i.Id).Where(id => id.StartsWith($"{button} {b} ")).ToList();
                // The p-th matching key takes v[p], so the order of Items decides which field gets
                // which text: with keys 'X 1 a' then 'X 1 b', 'Door opened' goes to the first.
                for (int p = 0; p < keys.Count; p++) values[keys[p]] = new DriverEntityValue(v[p]);
            }

            var errors = ext.ConfigurationController.ApplyConfigurationItemValues(ext.ConfigurationController.Steps[0], values);
            Console.WriteLine("Apply result: " + (errors == null ? "no errors" : string.Join("; ", errors.Select(e => $"{e.Key}: {e.Value}"))));
            if (errors == null)
            {
                foreach (var action in ext.Actions.Keys.ToList())
                {
                    Console.WriteLine("Press " + action);
                    ext.InvokeAction(action);
                }
                Thread.Sleep(2000);
            }
            ext.Dispose();
            return errors == null ? 0 : 1;
        }
    }
}
