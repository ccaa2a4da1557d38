/*
 * Decides whether one driver assembly counts as licensed and reports changes to its host through
 * callbacks. The constructor reads the assembly's embedded version and licensing setting, reads
 * the processor MAC, starts a grace timer, a debug flag and a watcher on the license root, and
 * then runs update once. Later inputs from setID, setBundle, Changed, applyKey, watcher events and
 * a lost watcher all lead to update, and the grace timer leads to setLicensed, each under the lock
 * mx. update checks the debug flag, the no-prompt and forced-development cases, then the supplied
 * key and any stored site or bundle key. It writes a marker file that reflects the current state,
 * and either accepts the key or falls back on whether the grace period is still running.
 */
using System;
using Crestron.SimplSharp;

using System.Reflection;

using SOLNOTEC.Support;
using SOLNOTEC.License;

namespace SOLNOTEC.License {
	public class LicenseKey : IDisposable {
		public Action<string> onConsole;
		public Action<string, Exception> onException;

		public Action onLicensed;
		public Action onDebugging;
		public Action<string> onCommand;
		public Action onDispose;

		private readonly object mx = new object();
		private readonly string sender;

		/// <summary>
		/// Starts true, so the driver counts as licensed before the first update and during the
		/// grace period; setLicensed raises onLicensed only when the value changes.
		/// </summary>
		private bool licensed = true;
		private bool debugging;
		private bool testing;
		private bool unlicensed;
		private bool debugFlag;

		private string key = string.Empty;
		private string id = string.Empty;
		private string version = string.Empty;
		private string mac = string.Empty;
		/// <summary>
		/// Name of the marker file this instance has written in cRoot; writeEntry deletes the
		/// previous file when the name changes, and Dispose deletes it.
		/// </summary>
		private string flagName = string.Empty;
		private string bundle = string.Empty;
		private SOLNOTECFileWatcher forceFileW;
		private SOLNOTECFileFlag debugFileF;
		private SOLNOTECTimer graceTimer;
		private bool isGraceOver;
		private bool isNoPrompt;
		/// <summary>
		/// Set true by keyAccepted; afterwards update with no key found and the grace timer both
		/// leave the driver licensed.
		/// </summary>
		private bool isNoLicense;
		private bool isDisposing;
		/// <summary>
		/// Null when the embedded JSON has no Licensing field, in which case checkRequired never
		/// logs an error.
		/// </summary>
		private readonly bool? licenseRequired;
		private bool isComplained;

		/// <summary>
		/// graceSeconds defaults to 7200, two hours; zero or less marks the grace period as already
		/// over, so without a key the first update reports unlicensed.
		/// </summary>
		public LicenseKey(Assembly sender, int graceSeconds = 7200) {
			try {
				this.sender = sender.GetName().Name;
				version = SOLNOTECLicenseFiles.driverVersion(sender);
				licenseRequired = SOLNOTECLicenseFiles.licenseRequired(sender);
				mac = SOLNOTECLicenseKey.MAC();

				isGraceOver = graceSeconds <= 0;
				// The interval is given in milliseconds: 7200 seconds becomes 7,200,000.
				graceTimer = new SOLNOTECTimer(graceTimer_onElapsed, graceSeconds * 1000.0, false, true);

				SOLNOTECLicenseFiles.ensureDirs();

				debugFileF = new SOLNOTECFileFlag(SOLNOTECLicensePaths.cDebug, this.sender);
				debugFileF.onConsole = flag_onConsole;
				debugFileF.onException = flag_onException;
				debugFileF.onChanged = flag_onChanged;
				debugFileF.Start();

				forceFileW = new SOLNOTECFileWatcher(SOLNOTECLicensePaths.cRoot, "*", true);
				forceFileW.onConsole = watcher_onConsole;
				forceFileW.onException = watcher_onException;
				forceFileW.onEvent = watcher_onEvent;
				// If the watcher is lost, the state is worked out again from the files on disk.
				forceFileW.onLost = update;
				forceFileW.Start();

				update();
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.LicenseKey) + '.' + nameof(LicenseKey), e);
			}
		}

		public bool isLicensed {
			get {
				return licensed;
			}
			set {
				licensed = value;
			}
		}
		public bool isDebugging {
			get {
				return debugging;
			}
			set {
				debugging = value;
			}
		}
		public bool isTesting {
			get {
				return testing;
			}
			set {
				testing = value;
			}
		}
		public bool noLicense {
			get {
				return unlicensed;
			}
			set {
				unlicensed = value;
			}
		}

		/// <summary>
		/// isDisposing is set under the lock, so a second call returns early, and update,
		/// writeEntry and the grace timer handler stop acting once it is set.
		/// </summary>
		public void Dispose() {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(Dispose)}:{sender}");
			lock(mx) {
				if(isDisposing) {
					return;
				}
				isDisposing = true;
			}
			try {
				onDispose?.Invoke();

				forceFileW?.Dispose();
				debugFileF?.Dispose();
				graceTimer?.Dispose();

				// Removes this instance's marker so no entry is left behind for a driver that has
				// stopped.
				if(!string.IsNullOrEmpty(flagName)) {
					SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cRoot, flagName);
				}
			} catch(Exception e) {
				onException?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(Dispose)}", e);
			}
		}

		/// <summary>
		/// The id is reduced by fileId to at most 32 ASCII letters and digits; update runs only
		/// when that reduced id changes.
		/// </summary>
		public void setID(string id) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(setID)}:{id}:{sender}");
			lock(mx) {
				string f = SOLNOTECLicenseFiles.fileId(id);
				if(f == this.id) {
					return;
				}
				this.id = f;
			}
			update();
		}

		public void setBundle(string bundle) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(setBundle)}:{bundle}:{sender}");
			lock(mx) {
				// Names that are not in cBundles are stored as empty, so "Ntfy" is kept and any
				// other name clears the bundle.
				string s = SOLNOTECLicenseFiles.isBundle(bundle) ? bundle : string.Empty;
				if(s == this.bundle) {
					return;
				}
				this.bundle = s;
			}
			update();
		}

		public void Changed(string key) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(Changed)}:{sender}");
			lock(mx) {
				// A null key is stored as empty. update runs even when the key is the same, unlike
				// setID and setBundle.
				this.key = key ?? string.Empty;
			}
			update();
		}

		/// <summary>
		/// Makes the licensed state permanent: disposing the grace timer stops it from revoking the
		/// licence, and the marker is written as a FREE entry.
		/// </summary>
		public void ignoreLicense() {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(ignoreLicense)}:{sender}");
			lock(mx) {
				isNoPrompt = true;
				noLicense = true;
				graceTimer?.Dispose();
				writeEntry(true, string.Empty, true);
				setLicensed(true);
			}
		}

		public void applyKey(bool hasPrompt, bool changed, string key) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(applyKey)}:{sender}~{hasPrompt}~{changed}");
			// Runs before the branch, so a mismatch between the host's prompt and the embedded
			// setting is logged in both cases.
			checkRequired(hasPrompt);
			if(!hasPrompt) {
				ignoreLicense();
				return;
			}
			// With a prompt, only a changed key triggers re-evaluation.
			if(changed) {
				Changed(key);
			}
		}

		/// <summary>
		/// Logs at most once per instance, and only when the embedded Licensing value disagrees
		/// with whether the host offers a prompt: required with no prompt gives cErrStale, not
		/// required with a prompt gives cErrMissing.
		/// </summary>
		private void checkRequired(bool required) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(checkRequired)}:{sender}~{required}~{licenseRequired}");
			if(!licenseRequired.HasValue || licenseRequired.Value == required || isComplained) {
				return;
			}
			isComplained = true;
			string e = licenseRequired.Value
				? sender + SOLNOTECLicenseMessages.cErrStale
				: sender + SOLNOTECLicenseMessages.cErrMissing;
			ErrorLog.Error(e);
			onConsole?.Invoke(e);
		}

		private void writeEntry(bool writeRequired, string key, bool isFree) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(writeEntry)}:{sender}~{writeRequired}~{isFree}");
			// An empty name means no marker is wanted, either because none is required or because
			// the instance is disposing; the previous marker is then deleted and flagName cleared.
			string s = !writeRequired || isDisposing
				? string.Empty
				: (isFree
					? SOLNOTECLicenseFiles.freeName(sender, id, version)
					: SOLNOTECLicenseFiles.entryName(sender, key, id, version, bundle));
			// Same name but the file is missing, for example after an outside deletion: execution
			// falls through and the file is written again.
			if(s == flagName) {
				if(s == string.Empty || SOLNOTECFile.Exists(SOLNOTECLicensePaths.cRoot, s)) {
					return;
				}
			}
			if(!string.IsNullOrEmpty(flagName) && flagName != s) {
				SOLNOTECLicenseFiles.delete(SOLNOTECLicensePaths.cRoot, flagName);
			}
			flagName = s;
			if(s == string.Empty) {
				return;
			}
			SOLNOTECLicenseFiles.ensureDirs();
			SOLNOTECLicenseFiles.writeFlag(SOLNOTECLicensePaths.cRoot, s);
		}

		private void watcher_onEvent(SOLNOTECFileEvent args) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(watcher_onEvent)}:{args}");
			// Files directly in cRoot matter only if the new or old name parses as an entry;
			// directory events and events in subfolders such as force and debug always trigger
			// update.
			if(args.isDirectory == false && args.folder == SOLNOTECLicensePaths.cRoot) {
				if(!isEntryName(args.name) && !isEntryName(args.oldName)) {
					return;
				}
			}
			update();
		}

		private bool isEntryName(string name) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(isEntryName)}:{name}");
			return !string.IsNullOrEmpty(name) && SOLNOTECLicenseFiles.parse(name).isEntry;
		}

		/// <summary>
		/// Once the grace period ends, the licence is revoked unless licensing was ignored, a key
		/// was accepted, or the instance is disposing.
		/// </summary>
		private void graceTimer_onElapsed() {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(graceTimer_onElapsed)}:{sender}");
			lock(mx) {
				isGraceOver = true;
				if(isNoPrompt || isNoLicense || isDisposing) {
					return;
				}
				setLicensed(false);
			}
		}

		private void update() {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(update)}:{sender}");
			lock(mx) {
				if(isDisposing) {
					return;
				}
				try {
					// Checked before the no-prompt return, so debug changes are still reported for
					// drivers that ignore licensing.
					bool isDebugging = SOLNOTECLicenseFiles.flagExists(SOLNOTECLicensePaths.cDebug, sender);
					if(isDebugging != this.debugFlag) {
						this.debugFlag = isDebugging;
						this.isDebugging = isDebugging;
						onDebugging?.Invoke();
					}
					if(isNoPrompt) {
						writeEntry(true, string.Empty, true);
						return;
					}
					// On a development system, a force flag for this sender or for cAll makes the
					// driver unlicensed whatever key it has; the marker then has an empty key
					// field, for example "~sender~id~version".
					if(SOLNOTECLicenseFiles.isDevelopment()) {
						if(SOLNOTECLicenseFiles.flagExists(SOLNOTECLicensePaths.cForce, sender)) {
							writeEntry(true, string.Empty, false);
							setLicensed(false);
							return;
						}
					}
					// A supplied key that matches a computed key wins; otherwise a matching stored
					// site or bundle entry is used. The marker records the found key, or the
					// supplied one when nothing matched.
					string s = isKeyValid() ? key : findStoredKey();
					writeEntry(true, string.IsNullOrEmpty(s) ? key : s, false);
					if(!string.IsNullOrEmpty(s)) {
						keyAccepted();
					}
					else {
						// With no usable key, the driver stays licensed only while the grace
						// period runs or after an earlier accepted key.
						setLicensed(isNoLicense || !isGraceOver);
					}
					return;
				} catch(Exception e) {
					onException?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(update)}", e);
					return;
				}
			}
		}

		/// <summary>
		/// Compares the key, ignoring case, against keys derived from this processor's MAC for the
		/// sender's name, then for the site sku, then for the bundle sku when a bundle is set.
		/// </summary>
		private bool isKeyValid() {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(isKeyValid)}:{sender}");
			if(string.IsNullOrEmpty(key)) {
				return false;
			}
			if(string.Equals(SOLNOTECLicenseKey.getKey(sender, mac), key, StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			if(string.Equals(SOLNOTECLicenseKey.getKey(SOLNOTECLicensePaths.cSiteSku, mac), key, StringComparison.OrdinalIgnoreCase)) {
				return true;
			}
			return bundle != string.Empty && string.Equals(SOLNOTECLicenseKey.getKey(SOLNOTECLicenseFiles.bundleSku(bundle), mac), key, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A site entry takes priority; the bundle is searched only when no site key is found and a
		/// bundle is set.
		/// </summary>
		private string findStoredKey() {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(findStoredKey)}:{sender}");

			var r = SOLNOTECLicenseFiles.list(SOLNOTECLicensePaths.cRoot);
			string k = findKey(r, SOLNOTECLicensePaths.cSiteSku);
			if(k != string.Empty || bundle == string.Empty) {
				return k;
			}
			return findKey(r, SOLNOTECLicenseFiles.bundleSku(bundle));
		}

		/// <summary>
		/// An entry counts only if its sku matches exactly and its key equals the key computed for
		/// this MAC, so an entry made for a different MAC does not match.
		/// </summary>
		private string findKey(System.Collections.Generic.List<SkuKey> r, string sku) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(findKey)}:{sku}");
			string k = SOLNOTECLicenseKey.getKey(sku, mac);
			foreach(SkuKey s in r) {
				if(!s.isEntry) {
					continue;
				}
				if(!string.Equals(s.sku, sku, StringComparison.Ordinal)) {
					continue;
				}
				if(!string.Equals(s.key, k, StringComparison.OrdinalIgnoreCase)) {
					continue;
				}
				return k;
			}
			return string.Empty;
		}

		private void keyAccepted() {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(keyAccepted)}:{sender}");
			isNoLicense = true;
			// Disposing the timer here stops it from revoking the licence later.
			graceTimer?.Dispose();
			setLicensed(true);
		}

		private void setLicensed(bool isLicensed) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.LicenseKey)}.{nameof(setLicensed)}:{sender}~{isLicensed}");
			if(this.isLicensed == isLicensed) {
				return;
			}
			this.isLicensed = isLicensed;
			onLicensed?.Invoke();
		}

		private void flag_onConsole(string message) {
			onConsole?.Invoke(message);
		}

		private void flag_onException(string message, Exception exception) {
			onException?.Invoke(message, exception);
		}

		/// <summary>
		/// The debug flag's change callback drives isTesting, which is separate from isDebugging,
		/// the value update sets from the same folder.
		/// </summary>
		private void flag_onChanged(bool isTesting) {
			this.isTesting = isTesting;
		}

		private void watcher_onConsole(string message) {
			onConsole?.Invoke(message);
		}

		private void watcher_onException(string message, Exception exception) {
			onException?.Invoke(message, exception);
		}
	}
}
