using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
	/// <summary> This class will contain basic data fields and WebHostingInfo object.</summary>
	public class SiteInformation
	{	
		/// <summary>
		/// A plain holder with no logic; all fields start as null.
		/// </summary>
		public String DisplayName;

		public String DomainName;

		public String ContactName;

		public String ShortName;

		public String ContactPhone;

		public String ContactEmail;

		public String AdminUserName;

		/// <summary>
		/// The hosting details hang off this reference, which stays null until it is assigned.
		/// </summary>
		public WebHostingInfo webhosting;

	}
}
