/*
 * Turns debug logging on and off for a module, either from the start or when either of two flag
 * files changes. Start reads the driver version and begins watching a per-assembly flag and a
 * shared log flag. Each flag change runs check, which recomputes the state, prints it and starts
 * the Logger when the state turns on. Log forwards messages to the Logger.
 */
using SOLNOTEC.Support;
using Crestron.SimplSharp;
using System;
using System.Reflection;

namespace SOLNOTEC.License
{
    public class SOLNOTECDebugSwitch : IDisposable
    {
        /// <summary>
        /// When atStart is true, the switch is on at once and stays on, because check ORs atStart
        /// into its result.
        /// </summary>
        public SOLNOTECDebugSwitch(Assembly assembly, string module, bool atStart)
        {
            this.assembly = assembly;
            this.module = module;
            this.atStart = atStart;
            this.isOn = atStart;
            if (this.isOn)
            {
                start();
            }
        }
        public Action<bool> onChanged;
        public Action<string, Exception> onException;
        public Action<string> onConsole;
        public SOLNOTECLogger Logger { get; private set; } = new SOLNOTECLogger();
        public bool isOn { get; private set; } = false;
        public string driverVersion { get; private set; } = "unknown";
        public void Dispose()
        {
            onConsole?.Invoke("Dispose");
            onFile?.Dispose();
            loggerFile?.Dispose();
            Logger?.Stop();
        }
        /// <summary>
        /// The flag files are only created and watched here, so the switch follows them only after
        /// Start; a version that reads as empty becomes unknown.
        /// </summary>
        public void Start()
        {
            string a = assembly.GetName().Name;
            this.driverVersion = SOLNOTECLicenseFiles.driverVersion(assembly);
            if (this.driverVersion == string.Empty)
            {
                this.driverVersion = "unknown";
            }
            onConsole?.Invoke("SOLNOTECDebugSwitch.Start: " + a);
            if (this.atStart)
            {
                CrestronConsole.PrintLine(this.module + " " + this.driverVersion + " by Jordan Avery");
            }

            this.onFile = new SOLNOTECFileFlag(Names.folderChris, a);
            this.loggerFile = new SOLNOTECFileFlag(Names.folderChris, Names.fileLog);
            foreach (SOLNOTECFileFlag f in new SOLNOTECFileFlag[] { this.onFile, this.loggerFile })
            {
                f.onException = flagException;
                f.onChanged = debugChanged;
                f.Start();
            }
        }
        public void Log(string message)
        {
            Logger.Log(message);
        }
        /////////////////////// private ////////////////////////////////////
        void check()
        {
            onConsole?.Invoke("SOLNOTECDebugSwitch.check");
            // The switch is on when it started on or when either flag file is set, so it can turn
            // off only without atStart, after both flags clear.
            bool on = this.atStart || (onFile?.isSet ?? false) || (this.loggerFile?.isSet ?? false);

            if (on != this.isOn)
            {
                CrestronConsole.PrintLine(this.module + " " + this.driverVersion + " by Jordan Avery" + (on ? " is ON" : " is off"));
                this.isOn = on;
                if (on)
                {
                    start();
                }
                onChanged?.Invoke(on);
            }
        }
        /// <summary>
        /// Starts the Logger and, unless a display handler is already set, routes its output to the
        /// console prefixed with the module name.
        /// </summary>
        void start()
        {
			Logger.Start();
            if (Logger.displayMessage == null)
            {
                Logger.displayMessage = displayMessage;
            }
		}
        void flagException(string name, Exception e)
        {
            onException?.Invoke(name, e);
        }
        void debugChanged(bool on)
        {
            check();
        }
        void displayMessage(string message)
        {
            CrestronConsole.PrintLine(this.module + " " + message);
        }
        SOLNOTECFileFlag onFile;
        SOLNOTECFileFlag loggerFile;
        Assembly assembly;
        string module;
        bool atStart;
    }
}
