/*
 * Holds fixed identifiers for the coldfusion service component: GUID strings for a quota group and
 * an instance, plus its name, version and display name.
 */
namespace Minonex.Services.Coldfusion
{
	public class QuotaGroupID
	{
        public const string WebHosting			= "A053B184-325C-4f0b-9F45-0A3E095667CE";
    }

	public class ColdfusionConstants
	{
		public static string	ComponentName
		{
			get { return "coldfusion"; }
		}

		public static string	ComponentVersion
		{
			get { return "1.0.0"; }
		}

		public static string	DisplayName
		{
			get { return "Coldfusion"; }
		}

		/// <summary>
		/// Each read builds a new ServiceComponentID from the name and version above.
		/// </summary>
		public static Minonex.WVH.ServiceComponentID	ServiceComponentID
		{
			get
			{
				return new Minonex.WVH.ServiceComponentID(ComponentName,
												 ComponentVersion);
			}
		}
    }

	public struct GUIDs
	{
        public const string Instance        = "528B9F81-91FA-4ad4-B2A2-BD8F4876AA02";
    }
}
