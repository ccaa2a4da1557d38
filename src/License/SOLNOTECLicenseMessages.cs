/*
 * Constant error-text tails, each starting with a colon, for mismatches between license
 * requirement and key field.
 */
namespace SOLNOTEC.License {
	public static class SOLNOTECLicenseMessages {
		public const string cErrStale = ": the driver requires a license but its configuration has no license key field";
		public const string cErrMissing = ": the configuration has a license key field but the driver does not require a license";
	}
}
