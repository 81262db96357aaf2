namespace Minonex.WVH
{
	/// <summary>
	/// The role of a logged-in user: the provider's administrator, a reseller, a site
	/// (organisation) administrator or a site's user. The files spell each role several ways;
	/// every spelling is the same value.
	/// </summary>
	public enum LoginRole
	{
		NoRole = 0, UNKNOWN = NoRole,

		Admin = 1, admin = Admin, Administrator = Admin, LEVEL_ADMINISTRATOR = Admin,
		ISP = Admin, ISPADMIN = Admin, ISPAdmin = Admin, ISPROLE = Admin, ISPAPPADMIN = Admin,
		ISPSuperUser = Admin, SuperAdmin = Admin, ProducerAdmin = Admin,

		Reseller = 2, reseller = Reseller, RESELLER = Reseller, RESELLERROLE = Reseller,
		ResellerAdmin = Reseller, TopReseller = Reseller,

		SiteAdmin = 3, siteadmin = SiteAdmin, SITE = SiteAdmin, Domain = SiteAdmin,
		ORGANIZATION = SiteAdmin, ORGADMINROLE = SiteAdmin, OrgAdmin = SiteAdmin, ServerAdmin = SiteAdmin,

		User = 4, user = User, USER = User, ORGUSERROLE = User, UserAdmin = User,
		// A site's user that is no administrator (MinonexProvengine._AddUser): a plain user.
		NONE = User
	}
}
