namespace Minonex.Services.w3svc
{
	/// <summary>
	/// Summary description for QuotaGroupID.
	/// </summary>
	public class QuotaGroupID
	{

		/// <summary>
		/// Quota Group ID for WebHosting
		/// </summary>
		public const string WebHosting			  = "A053B184-325C-4f0b-9F45-0A3E095667CE";

	}

    /// <summary>
    /// The list of IDs used
    /// </summary>
    public class GUIDs
    {
        /// <summary>
        /// Instance quota group. Applies to all sites, not per site
        /// </summary>
        public const string Instance = "8514373B-846E-4469-9808-8A4E913B1181";
        /// <summary>
        /// Normal Quota GUIDs
        /// </summary>
        public const string NumSubDomains = "E06C0486-DB98-466b-BF30-5F1BF5184CBB";

    }
}
