/*
 * Static helpers that build, parse, write and delete the empty marker files under the license
 * root. Each marker name encodes its state as parts joined by cSep in the order key, sku, id,
 * version, bundle. The normalizers limit each part to a small character set, so parse can split
 * the name again. Other helpers read the driver version and the licensing setting from a JSON
 * resource embedded in the assembly. Most of the file-system and resource helpers report errors
 * through onException and return empty, false or null instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

using SOLNOTEC.Support;

namespace SOLNOTEC.License {
	public static class SOLNOTECLicenseFiles {
		public static Action<string> onConsole;
		public static Action<string, Exception> onException;

		public static void ensureDirs() {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(ensureDirs));
			try {
				SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cRoot);
				SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cForce);
				SOLNOTECFile.EnsureDirectory(SOLNOTECLicensePaths.cDebug);
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(ensureDirs), e);
			}
		}

		public static void clearFolder(string folder) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(clearFolder)}:{folder}");
			try {
				foreach(string name in SOLNOTECFile.List(folder, "*")) {
					delete(folder, name);
				}
			} catch(Exception e) {
				onException?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(clearFolder)}", e);
			}
		}

		/// <summary>
		/// Later parts are written only when a part after them is present, which keeps positions
		/// fixed for parse: key "ab-12", sku "X", no id, version "1.2" gives "AB-12~X~~1.2", and
		/// with bundle "Ntfy" added it gives "AB-12~X~~1.2~Ntfy".
		/// </summary>
		public static string entryName(string sku, string key, string id = "", string version = "", string bundle = "") {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(entryName)}:{sku}~{id}~{version}~{bundle}");
			string s = string.Format("{0}{1}{2}", fileKey(key), SOLNOTECLicensePaths.cSep, sku);
			string i = fileId(id);
			string v = fileVersion(version);
			string b = isBundle(bundle) ? bundle : string.Empty;
			if(b != string.Empty) {
				return string.Format(
					"{0}{1}{2}{1}{3}{1}{4}",
					s,
					SOLNOTECLicensePaths.cSep,
					i,
					v,
					b
				);
			}
			if(v != string.Empty) {
				return string.Format("{0}{1}{2}{1}{3}", s, SOLNOTECLicensePaths.cSep, i, v);
			}
			if(i != string.Empty) {
				return string.Format("{0}{1}{2}", s, SOLNOTECLicensePaths.cSep, i);
			}
			return s;
		}

		/// <summary>
		/// Keeps only digits and dots, up to 16 characters: "v1.2.3-beta" becomes "1.2.3".
		/// </summary>
		public static string fileVersion(string version) {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(fileVersion));
			string r = string.Empty;
			string s = (version ?? string.Empty).Trim();
			for(int i = 0; i < s.Length; i++) {
				char c = s[i];
				if(r.Length == 16) {
					break;
				}
				if(c == '.' || (c >= '0' && c <= '9')) {
					r += c;
				}
			}
			return r;
		}

		/// <summary>
		/// Keeps only ASCII letters and digits, up to 32 characters: " Room 1! " becomes "Room1".
		/// </summary>
		public static string fileId(string id) {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(fileId));
			string r = string.Empty;
			string s = (id ?? string.Empty).Trim();
			for(int i = 0; i < s.Length; i++) {
				char c = s[i];
				if(r.Length == 32) {
					break;
				}
				if((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z')) {
					r += c;
				}
			}
			return r;
		}

		/// <summary>
		/// Upper-cases the trimmed key and accepts only hex digits and hyphens up to 64 characters;
		/// anything else becomes cBadKey. For example "ab-12" becomes "AB-12", "xy" becomes
		/// "INVALID", and an empty or null key stays empty.
		/// </summary>
		public static string fileKey(string key) {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(fileKey));
			string s = (key ?? string.Empty).Trim().ToUpper();
			if(s.Length > 64) {
				return SOLNOTECLicensePaths.cBadKey;
			}
			foreach(char c in s) {
				if(c == '-') {
					continue;
				}
				if(c >= '0' && c <= '9') {
					continue;
				}
				if(c >= 'A' && c <= 'F') {
					continue;
				}
				return SOLNOTECLicensePaths.cBadKey;
			}
			return s;
		}

		public static string freeName(string sku, string id = "", string version = "") {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(freeName)}:{sku}~{id}~{version}");
			// The empty key leaves the name starting with the separator, so prefixing cFreeKey
			// gives "FREE~sku~id~version", which parse reads back with key FREE.
			return SOLNOTECLicensePaths.cFreeKey + entryName(sku, string.Empty, id, version, string.Empty);
		}

		public static bool isFree(SkuKey sk) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(isFree)}:{sk.sku}");
			return sk.isEntry && string.Equals(sk.key, SOLNOTECLicensePaths.cFreeKey, StringComparison.Ordinal);
		}

		public static string siteName(string key) {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(siteName));
			return entryName(SOLNOTECLicensePaths.cSiteSku, key);
		}

		public static bool isBundle(string bundle) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(isBundle)}:{bundle}");
			// Matching is exact and case-sensitive, so "ntfy" is not accepted.
			return !string.IsNullOrEmpty(bundle) && Array.IndexOf(SOLNOTECLicensePaths.cBundles, bundle) >= 0;
		}

		public static string bundleSku(string bundle) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(bundleSku)}:{bundle}");
			if(!isBundle(bundle)) {
				return string.Empty;
			}
			// For example "Ntfy" gives "SOLNOTEC.SOLNOTEC.Ntfy"; bundleOfSku reverses this
			// mapping.
			return SOLNOTECLicensePaths.cBundlePrefix + bundle;
		}

		public static string bundleOfSku(string sku) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(bundleOfSku)}:{sku}");
			foreach(string bundle in SOLNOTECLicensePaths.cBundles) {
				if(string.Equals(sku, SOLNOTECLicensePaths.cBundlePrefix + bundle, StringComparison.Ordinal)) {
					return bundle;
				}
			}
			return string.Empty;
		}

		public static string bundleName(string bundle, string key) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(bundleName)}:{bundle}");
			return entryName(bundleSku(bundle), key);
		}

		public static void writeFlag(string folder, string name) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(writeFlag)}:{folder}~{name}");
			writeEmpty(folder, name);
		}

		/// <summary>
		/// An existing file is left untouched; otherwise an empty file is written through
		/// WriteAtomic.
		/// </summary>
		private static void writeEmpty(string folder, string name) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(writeEmpty)}:{folder}~{name}");
			try {
				if(SOLNOTECFile.Exists(folder, name)) {
					return;
				}
				SOLNOTECFile.WriteAtomic(folder, name, string.Empty);
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(writeEmpty), e);
			}
		}

		public static void delete(string folder, string name) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(delete)}:{folder}~{name}");
			try {
				SOLNOTECFile.Delete(folder, name);
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(delete), e);
			}
		}

		/// <summary>
		/// A name with 2 to 5 parts is an entry: "AB-12~X~~1.2" gives key "AB-12", sku "X", empty
		/// id and version "1.2". A name with no separator, or with more than five parts, is kept
		/// whole as the sku, with isEntry false.
		/// </summary>
		public static SkuKey parse(string name) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(parse)}:{name}");
			string[] n = (name ?? string.Empty).Split(SOLNOTECLicensePaths.cSep);
			bool e = (n.Length >= 2 && n.Length <= 5);
			SkuKey r = default(SkuKey);
			r.sku = e ? n[1] : name ?? string.Empty;
			r.key = e ? n[0] : string.Empty;
			r.id = (e && n.Length >= 3 ? n[2] : string.Empty);
			r.version = (e && n.Length >= 4 ? n[3] : string.Empty);
			r.bundle = (e && n.Length == 5 ? n[4] : string.Empty);
			r.isEntry = e;
			return r;
		}

		/// <summary>
		/// If listing fails, the entries parsed so far, possibly none, are returned.
		/// </summary>
		public static List<SkuKey> list(string folder) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(list)}:{folder}");
			List<SkuKey> r = new List<SkuKey>();
			try {
				foreach(string name in SOLNOTECFile.List(folder, "*")) {
					r.Add(parse(name));
				}
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(list), e);
			}
			return r;
		}

		public static string driverVersion(Assembly assembly) {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(driverVersion));
			// A text match rather than a JSON parse: the first "softwareVersionNumber" string
			// value is returned, or empty if there is none.
			Match m = Regex.Match(readJson(assembly), "\\\"softwareVersionNumber\\\"\\s*:\\s*\\\"([^\\\"]*)\\\"");
			if(!m.Success) {
				return string.Empty;
			}
			return m.Groups[1].Value;
		}

		public static bool? licenseRequired(Assembly assembly) {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(licenseRequired));
			// The field name is matched ignoring case; a value of "true" in any case gives true,
			// any other value gives false, and no field gives null.
			Match m = Regex.Match(readJson(assembly), "\\\"Licensing\\\"\\s*:\\s*\\\"([^\\\"]*)\\\"", RegexOptions.IgnoreCase);
			if(!m.Success) {
				return null;
			}
			return string.Equals(m.Groups[1].Value, "TRUE", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Reads the first embedded resource whose name ends with the assembly name plus ".json",
		/// ignoring case; it returns empty if none is found or reading fails.
		/// </summary>
		private static string readJson(Assembly assembly) {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(readJson));
			try {
				string e = assembly.GetName().Name + ".json";
				foreach(string resource in assembly.GetManifestResourceNames()) {
					if(!resource.EndsWith(e, StringComparison.OrdinalIgnoreCase)) {
						continue;
					}
					using(Stream stream = assembly.GetManifestResourceStream(resource))
					using(StreamReader reader = new StreamReader(stream)) {
						return reader.ReadToEnd();
					}
				}
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(readJson), e);
			}
			return string.Empty;
		}

		public static bool isDevelopment() {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(isDevelopment));
			try {
				return SOLNOTECFile.Exists(SOLNOTECLicensePaths.cToolkit, SOLNOTECLicensePaths.cDevelopment);
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(isDevelopment), e);
			}
			return false;
		}

		/// <summary>
		/// True when the folder holds a file named for the sku, or the cAll file that applies to
		/// every driver.
		/// </summary>
		public static bool flagExists(string folder, string sku) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseFiles)}.{nameof(flagExists)}:{folder}~{sku}");
			try {
				if(SOLNOTECFile.Exists(folder, sku)) {
					return true;
				}
				if(SOLNOTECFile.Exists(folder, SOLNOTECLicensePaths.cAll)) {
					return true;
				}
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseFiles) + '.' + nameof(flagExists), e);
			}
			return false;
		}
	}
}
