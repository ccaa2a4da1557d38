/*
 * Plain struct of license fields: one flag and five strings.
 */
namespace SOLNOTEC.License {
	public struct SkuKey {
		public bool isEntry;
		public string sku;
		public string key;
		public string id;
		public string version;
		public string bundle;
	}
}
