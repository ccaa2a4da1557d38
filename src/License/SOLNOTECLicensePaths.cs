/*
 * Constants for the license folder layout, special marker names, the name separator and the site
 * and bundle skus. Every folder path is built on cRoot, except the development flag, which is
 * looked up in cToolkit.
 */
namespace SOLNOTEC.License {
	public static class SOLNOTECLicensePaths {
		public const string cBundlePrefix = "SOLNOTEC.SOLNOTEC.";
		public const string cToolkit = "Toolkit";
		public const string cRoot = "/user/Data/ThirdParty/SOLNOTEC";
		public const string cExtensions = cRoot + "/extensions";
		public const string cForce = cRoot + "/force";
		public const string cDebug = cRoot + "/debug";
		public const string cDevelopment = "SOLNOTEC.Development.flag";
		public const string cSiteSku = "SOLNOTEC.SOLNOTEC.Site";
		public const string cAll = "ALL";
		/// <summary>
		/// Separates the parts of marker names; fileId and fileVersion strip it, and fileKey
		/// rejects keys that contain it.
		/// </summary>
		public const char cSep = '~';
		public const string cBadKey = "INVALID";
		public const string cFreeKey = "FREE";
		public static readonly string[] cBundles = new string[] {
			"Ntfy",
		};
	}
}
