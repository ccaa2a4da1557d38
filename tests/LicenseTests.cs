/*
 * These tests cover the licence support. Each licence test gets its own dynamic assembly, so the
 * root entry and debug flag file named after it are unique to that test. State changes arrive off
 * the test thread, so the tests poll until the watchers react and count callbacks with
 * Interlocked. The version tests reach private static members of SOLNOTECHomeVersion by
 * reflection: they test the regex directly and fake a failed read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text.RegularExpressions;
using System.Threading;
using SOLNOTEC.License;
using Xunit;

namespace LicenseSupportTests
{
    /// <summary>
    /// xUnit runs tests that share a named collection one after another, so these tests never write
    /// to the shared root and debug folders at the same time.
    /// </summary>
    [Collection("licence root flags")]
    public class LicenseKeyTests
    {
        /// <summary>
        /// The GUID in "N" form is 32 hex digits with no dashes, so every call gives an assembly
        /// name that no other test or run uses.
        /// </summary>
        internal static Assembly Driver() =>
            AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("LicTest" + Guid.NewGuid().ToString("N")), AssemblyBuilderAccess.Run);

        /// <summary>
        /// Only the top level of the licence root is checked, which is where LicenseKey writes its
        /// entry files.
        /// </summary>
        static bool Entry(string name) => File.Exists(Path.Combine(SOLNOTECLicensePaths.cRoot, name));

        [Fact]
        public void GraceEndUnlicensesAndFiresOnLicensedEntryRemovedOnDispose()
        {
            // With no key applied, the entry name is built from the assembly name and an empty
            // key.
            Assembly a = Driver();
            string entry = SOLNOTECLicenseFiles.entryName(a.GetName().Name, "");
            int fired = 0;
            // The explicit Dispose below lets the test check that the entry is removed; the using
            // declaration disposes the key again when the method ends.
            using var k = new LicenseKey(a, 1);
            k.onLicensed = () => Interlocked.Increment(ref fired);
            Assert.True(k.isLicensed);
            Assert.True(Entry(entry));
            // The callback runs on another thread, so the test waits for exactly one firing before
            // checking that the key has become unlicensed.
            Assert.True(Poll.Until(() => fired == 1));
            Assert.False(k.isLicensed);
            k.Dispose();
            Assert.False(Entry(entry));
        }

        [Fact]
        public void InvalidKeyStaysUnlicensedAfterGrace()
        {
            Assembly a = Driver();
            string key = "0000-0000-0000-0000-0000-0000-0000";
            using var k = new LicenseKey(a, 1);
            // Applying the key replaces the empty-key entry with one named after this key, and the
            // key stays licensed until the poll sees it drop.
            k.applyKey(true, true, key);
            Assert.True(k.isLicensed);
            Assert.True(Entry(SOLNOTECLicenseFiles.entryName(a.GetName().Name, key)));
            Assert.False(Entry(SOLNOTECLicenseFiles.entryName(a.GetName().Name, "")));
            Assert.True(Poll.Until(() => !k.isLicensed));
        }

        [Fact]
        public void DebugFlagFileTurnsDebuggingAndTestingOnAndOff()
        {
            Assembly a = Driver();
            string flag = Path.Combine(SOLNOTECLicensePaths.cDebug, a.GetName().Name);
            int calls = 0;
            using var k = new LicenseKey(a);
            k.onDebugging = () => Interlocked.Increment(ref calls);
            Assert.False(k.isDebugging || k.isTesting);
            // The finally deletes the flag even if the first wait fails, so the file cannot stay
            // behind and switch debugging on for later tests.
            try
            {
                File.WriteAllText(flag, "");
                Assert.True(Poll.Until(() => k.isDebugging && k.isTesting && calls == 1));
            }
            finally { File.Delete(flag); }
            // Deleting the flag turns both flags off and fires onDebugging a second time, so the
            // count goes from 1 to 2.
            Assert.True(Poll.Until(() => !k.isDebugging && !k.isTesting && calls == 2));
        }

        [Fact]
        public void DebugSwitchLogsOnlyWhileItsFlagIsSet()
        {
            Assembly a = Driver();
            // This switch watches its own folder, not the licence debug folder used by the test
            // above.
            string flag = Path.Combine(Names.folderChris, a.GetName().Name);
            var shown = new List<string>();
            var changes = new List<bool>();
            using var sw = new SOLNOTECDebugSwitch(a, "M", false);
            // Both hooks can run on the watcher thread, so the lists are only touched under a
            // lock.
            sw.Logger.displayMessage = m => { lock (shown) shown.Add(m); };
            sw.onChanged = on => { lock (changes) changes.Add(on); };
            sw.Start();
            // This message is dropped because the flag file does not exist yet, so only "after" is
            // expected.
            sw.Log("before");
            try
            {
                File.WriteAllText(flag, "");
                Assert.True(Poll.Until(() => sw.isOn));
                sw.Log("after");
            }
            finally { File.Delete(flag); }
            Assert.True(Poll.Until(() => !sw.isOn));
            lock (shown) Assert.Equal(new[] { "after" }, shown);
            lock (changes) Assert.Equal(new[] { true, false }, changes);
        }
    }

    public class LicenseNamesTests
    {
        [Fact]
        public void EntryNamesBuildAndParse()
        {
            // Worked example: "ab-12" becomes "AB-12", "id-1 x" loses its dash and space to become
            // "id1x", and "V1.2.3" loses its V; the parts are joined with "~" in the order key,
            // sku, id, version, bundle.
            string n = SOLNOTECLicenseFiles.entryName("Sku", "ab-12", "id-1 x", "V1.2.3", "Ntfy");
            Assert.Equal("AB-12~Sku~id1x~1.2.3~Ntfy", n);
            SkuKey k = SOLNOTECLicenseFiles.parse(n);
            Assert.Equal((true, "Sku", "AB-12", "id1x", "1.2.3", "Ntfy"), (k.isEntry, k.sku, k.key, k.id, k.version, k.bundle));
            // A key like "xyz" is written as INVALID, an empty id still keeps its empty slot, and
            // this name ends after the version with no bundle part.
            Assert.Equal("INVALID~Sku~~2", SOLNOTECLicenseFiles.entryName("Sku", "xyz", "", "2", "Other"));
            Assert.True(SOLNOTECLicenseFiles.isFree(SOLNOTECLicenseFiles.parse(SOLNOTECLicenseFiles.freeName("Sku", "i"))));
            Assert.False(SOLNOTECLicenseFiles.parse("plain").isEntry);
            // A string with no separators and one with six parts are both rejected as entries.
            Assert.False(SOLNOTECLicenseFiles.parse("a~b~c~d~e~f").isEntry);
        }
    }

    public class HomeVersionTests
    {
        static readonly Type T = typeof(SOLNOTECHomeVersion);

        /// <summary>
        /// The private parser returns the regex Match itself, so the tests can inspect its groups.
        /// </summary>
        static Match Parse(string text) =>
            (Match)T.GetMethod("parseVersion", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { text });

        [Fact]
        public void VersionComesFromTheControllerAnswer()
        {
            // The expected text is major.minor.build of the Crestron.SimplSharp assembly version;
            // atLeast passes for that major and minor but fails for the next minor or the next
            // major.
            Version v = typeof(Crestron.SimplSharp.CrestronConsole).Assembly.GetName().Version;
            Assert.Equal($"{v.Major}.{v.Minor}.{v.Build}", SOLNOTECHomeVersion.version());
            Assert.True(SOLNOTECHomeVersion.atLeast(v.Major, v.Minor));
            Assert.False(SOLNOTECHomeVersion.atLeast(v.Major, v.Minor + 1));
            Assert.False(SOLNOTECHomeVersion.atLeast(v.Major + 1, 0));
        }

        [Fact]
        public void ParsingTakesPrefixesAndAFailedReadGivesUnknown()
        {
            // Each input has a "Version:" or "Product:" prefix, an optional V, v, _ or - before
            // the digits, and "." or "_" between parts; group 1 holds the whole number and groups
            // 2 and 3 hold major and minor.
            foreach (string s in new[] { "Version: V2.3.4", "Product: _2_3_4x", "x Version: -2.3.4", "Version: v2_3.4" })
            {
                Match m = Parse(s);
                Assert.Equal(("2", "3"), (m.Groups[2].Value, m.Groups[3].Value));
                Assert.Matches("^2[._]3[._]4$", m.Groups[1].Value);
            }
            // Null, a two-part number and a number without a prefix all fail to match.
            Assert.False(Parse(null).Success || Parse("Version: 2.3").Success || Parse("2.3.4").Success);

            FieldInfo value = T.GetField("value", BindingFlags.NonPublic | BindingFlags.Static);
            FieldInfo tries = T.GetField("tries", BindingFlags.NonPublic | BindingFlags.Static);
            object v = value.GetValue(null), t = tries.GetValue(null);
            // An empty value plus a try count of 3 stands for a read that gave up: atLeast then
            // answers with its third argument, and version() returns an empty string.
            value.SetValue(null, "");
            tries.SetValue(null, 3);
            Assert.True(SOLNOTECHomeVersion.atLeast(0, 0, true));
            Assert.Equal("", SOLNOTECHomeVersion.version());
            // Both fields are static and shared by every test in the process, so their real values
            // are put back.
            value.SetValue(null, v);
            tries.SetValue(null, t);
        }
    }
}
