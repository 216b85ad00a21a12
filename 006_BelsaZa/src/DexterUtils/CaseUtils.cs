namespace DexterUtils
{
	/// <summary>
	/// Names derived from a case name. A case's bundles are named after the case itself: its root
	/// bundle carries the case name and the others add a suffix (_Core, _Chapter_2…), which is how
	/// NavigationController.ListCaseBundles finds them by prefix and how a deep link's bundle name
	/// gives back the case.
	/// </summary>
	public static class CaseUtils
	{
		public static string GetBundleNameForCase(this string caseName)
		{
			return caseName;
		}

		public static string GetCaseNameForShortBundle(string shortBundleName)
		{
			return shortBundleName;
		}

		/// <summary>
		/// The name analytics events carry for a case: its world-map number, then its name.
		/// </summary>
		public static string GetCaseLogName(string caseName, int caseNumber)
		{
			return string.Format("{0}_{1}", caseNumber, caseName);
		}
	}
}
