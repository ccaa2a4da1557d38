/*
 * Compile-time constants: a folder under the license root and a file name.
 */
namespace SOLNOTEC.License {
	public static class Names {
		public const string folderChris = SOLNOTECLicensePaths.cRoot + "/chris";
		public const string fileLog = "log";
	}
}
