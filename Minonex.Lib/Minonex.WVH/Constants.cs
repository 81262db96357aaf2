namespace Minonex.WVH
{
	/// <summary>
	/// The product's mode and the names of its registry keys and databases. This is the
	/// single-box appliance product (registry key WEBppliance), not the Unify product.
	/// </summary>
	public static class Constants
	{
		public const bool APPLIANCE_MODE = true;
		public const bool UNIFY_MODE = false;
		/// <summary>The skin (common/css/styles/&lt;skin&gt;/) of pages shown before a login chose one.</summary>
		public const string SYSTEMS_DEFAULT_SKIN = "blue";
		/// <summary>The OU "Settings" values of the applied and the default skin, and the Session value of the one previewed.</summary>
		public const string SKIN_CONFIG_CURRENT = "CurrentSkin", SKIN_CONFIG_DEFAULT = "DefaultSkin", SKIN_CONFIG_PREVIEW = "PreviewSkin";

		/// <summary>HKLM key of the product's settings (InstallPath, ServerFQDN, LicenseKey…).</summary>
		public const string SDPKEY = @"SOFTWARE\Minonex\WEBppliance";
		/// <summary>HKLM keys of the registered services and service components, one subkey each.</summary>
		public const string SVCKEY = SDPKEY + @"\Services";
		public const string SVCCOMPKEY = SDPKEY + @"\ServiceComponents";
		/// <summary>Appended to a service's key: its back end's values (assembly, handler).</summary>
		public const string BACKENDKEY = @"\backend";

		public const string WVHDB = "Minonex_WVH_Configuration";
		public const string LOGDB = "Minonex_WVH_Log";
		public const string STATISTICDB = "Minonex_WVH_Statistics";
		public const string RMDB = "Minonex_ResourceManager";
		/// <summary>Lock hint for reads that must hold the rows until the transaction ends (DBManager: FOR UPDATE).</summary>
		public const string LOCKHINT = "(UPDLOCK)";
		/// <summary>Name of the resource manager's quota group of the system quotas (a role's sites and resellers).</summary>
		public const string SYSTEM_TOP_QUOTA_GROUP_NAME = "System";

		/// <summary>The machine's login groups, one per role (LoginContext reads roles from them).</summary>
		public const string ISPGROUP = "ISPGroup";
		public const string RESELLERGROUP = "ResellerGroup";
		public const string ORGADMINGROUP = "OrgAdminGroup";
		public const string ORGUSERSGROUP = "OrgUsersGroup";
		/// <summary>ThreadStorage name of the engine's service identity (a WindowsIdentity).</summary>
		public const string PESERVICEACCOUNT = "PEServiceAccount";
	}
}
