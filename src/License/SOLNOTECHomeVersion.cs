/*
 * Finds and caches the control system firmware version by running the console command ver -m and
 * parsing its reply. version and atLeast both load it lazily under one lock, so only one attempt
 * runs at a time. A failed read is retried on later calls, up to three attempts in all.
 */
using Crestron.SimplSharp;
using System;
using System.Text.RegularExpressions;

namespace SOLNOTEC.License
{
    public static class SOLNOTECHomeVersion
    {
        public static Action<string> onConsole;
        public static Action<string, Exception> onException;
        public static string version()
        {
            onConsole?.Invoke("SOLNOTECHomeVersion.version");
            lock (syncRoot)
            {
                load();
                return value;
            }
        }
        /// <summary>
        /// Compares major first, then minor, and ignores the third number. With version 2.8.1,
        /// atLeast(2, 7) and atLeast(2, 8) are true and atLeast(3, 0) is false. It returns unknown
        /// while no version could be read.
        /// </summary>
        public static bool atLeast(int major, int minor, bool unknown = false)
        {
            onConsole?.Invoke($"SOLNOTECHomeVersion.atLeast: {major}.{minor}");
            lock (syncRoot)
            {
                load();
                if (value == string.Empty)
                {
                    return unknown;
                }
                if (vMajor > major)
                {
                    return true;
                }
                if (vMajor < major)
                {
                    return false;
                }
                if (vMinor < minor)
                {
                    return false;
                }

                return true;
            }
        }
        // ---------------------------- private ---------------------------------------
        static readonly object syncRoot = new object();
        static string value = "";
        static int vMajor, vMinor;
        static int tries;
        static void load()
        {
            // Once value is set, or three attempts have passed, whether they failed on parsing or
            // threw, the command is not sent again and an unread version stays empty.
            if (value != string.Empty || tries >= 3)
            {
                return;
            }
            tries++;
            onConsole?.Invoke($"SOLNOTECHomeVersion.load: {tries}");
            try
            {
                string res = string.Empty;
                bool sent = CrestronConsole.SendControlSystemCommand("ver -m", ref res);
                Match m = parseVersion(res);
                onConsole?.Invoke($"SOLNOTECHomeVersion.load: sent={sent} matched={m.Success}");
                if (! m.Success)
                {
                    return;
                }
                vMajor = int.Parse(m.Groups[2].Value);
                vMinor = int.Parse(m.Groups[3].Value);
                value = m.Groups[1].Value;
            }
            catch (Exception e)
            {
                onException?.Invoke("SOLNOTECHomeVersion.load", e);
            }
        }
        /// <summary>
        /// Tries the Product: prefix before Version: and keeps the first match. An optional V,
        /// underscore or hyphen may precede three numbers joined by dots or underscores. So
        /// Version: v2.8.1 gives group 1 '2.8.1', group 2 '2' and group 3 '8'. No match returns an
        /// unsuccessful Match.
        /// </summary>
        static Match parseVersion(string text)
        {
            onConsole?.Invoke("SOLNOTECHomeVersion.parseVersion");
            Match found = Match.Empty;
            string[] prefixes = new string[] { "Product: ", "Version: " };
            foreach (string prefix in prefixes)
            {
                found = Regex.Match(text ?? string.Empty, Regex.Escape(prefix) + @"(?:V|v|_|-)?((\d+)[._](\d+)[._]\d+)");
                if (found.Success)
                {
                    break;
                }
            }

            return found;
        }
    }
}
