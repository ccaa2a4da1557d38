/*
 * Derives the expected license key for a sku from the processor's MAC address. createHash joins
 * the upper-cased sku, a fixed string and the upper-cased MAC, encodes the result as UTF-16, and
 * hashes it with MD5 into 32 hex digits. createLicenseKey keeps the first 28 digits in seven
 * groups of four separated by hyphens. Errors produce an empty MAC or key.
 */
using System;
using System.Text;
using System.Security.Cryptography;

using Crestron.SimplSharp;

using SOLNOTEC.Support;

namespace SOLNOTEC.License {
	public static class SOLNOTECLicenseKey {
		public static Action<string> onConsole;
		public static Action<string, Exception> onException;

		public static string MAC() {
			onConsole?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseKey) + '.' + nameof(MAC));
			try {
				return CrestronEthernetHelper.GetEthernetParameter(
					CrestronEthernetHelper.ETHERNET_PARAMETER_TO_GET.GET_MAC_ADDRESS,
					0
				).ToUpperInvariant();
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseKey) + '.' + nameof(MAC), e);
				return string.Empty;
			}
		}

		/// <summary>
		/// Because both inputs are upper-cased, the result does not depend on their case.
		/// </summary>
		public static string getKey(string dll, string mac) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseKey)}.{nameof(getKey)}:{dll}");
			try {
				return createLicenseKey(createHash(dll, mac));
			} catch(Exception e) {
				onException?.Invoke(nameof(SOLNOTEC.License.SOLNOTECLicenseKey) + '.' + nameof(getKey), e);
			}
			return string.Empty;
		}

		private static string createHash(string dllFile, string macString) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseKey)}.{nameof(createHash)}:{dllFile}");
			string s = dllFile.ToUpperInvariant() + "_Aej!W0ud2" + macString.ToUpperInvariant();
			Encoder e = Encoding.Unicode.GetEncoder();
			// Encoding.Unicode uses two bytes for each character, so the buffer holds exactly the
			// encoded text.
			byte[] d = new byte[s.Length * 2];
			e.GetBytes(s.ToCharArray(), 0, s.Length, d, 0, true);
			MD5 m = new MD5CryptoServiceProvider();
			using(m) {
				d = m.ComputeHash(d, 0, d.Length);
				StringBuilder sb = new StringBuilder();
				foreach(byte b in d) {
					sb.Append(b.ToString("X2"));
				}
				return sb.ToString();
			}
		}

		private static string createLicenseKey(string hash) {
			onConsole?.Invoke($"{nameof(SOLNOTEC.License.SOLNOTECLicenseKey)}.{nameof(createLicenseKey)}");
			StringBuilder sb = new StringBuilder();
			// i takes the values 0, 4, …, 24; after the group starting at 24, j reaches 28 and the
			// loop stops without a trailing hyphen. Hash "0123456789ABCDEF…" gives
			// "0123-4567-89AB-CDEF-…", 34 characters.
			for(int i = 0; i < 28; i += 4) {
				int j;
				for(j = i; j < 4 + i; j++) {
					sb.Append(hash[j]);
				}
				if(j == 28) {
					break;
				}
				sb.Append('-');
			}
			return sb.ToString();
		}
	}
}
