/*
 * Declares serializable holders: each List class pairs one array of rows with an int count, and
 * the option classes carry per-site, per-user and per-service export and import choices. The enums
 * at the end name report kinds, statistic intervals, bandwidth groupings and secondary login
 * roles.
 */
using System;
using Minonex.ResourceManager;

namespace Minonex.WVH
{
	[Serializable] public class SiteDataList { public SiteData[] sites; public int totalCount; }
	[Serializable] public class SiteInfoList { public SiteInfo[] sites; public int totalCount; }
	[Serializable] public class ResellerDataList { public ResellerData[] resellers; public int totalCount; }
	[Serializable] public class ResellerInfoList { public ResellerInfo[] resellers; public int totalCount; }
	/// <summary>
	/// Its count field is spelled totalcount, unlike the others' totalCount, and code reading it
	/// must use that spelling.
	/// </summary>
	[Serializable] public class UserInfoList { public UserInfo[] users; public int totalcount; }
	[Serializable] public class UserPlanInfoList { public UserPlanInfo[] plans; public int totalCount; }
	[Serializable] public class SitePlanInfoList { public SitePlanInfo[] plans; public int totalCount; }
	/// <summary>
	/// Typed as the ServiceBundle base, so one array can mix user, site and reseller plans.
	/// </summary>
	[Serializable] public class PlanInfoList { public ServiceBundle[] plans; public int totalCount; }
	[Serializable] public class ResellerPlanInfoList { public ResellerPlanInfo[] plans; public int totalCount; }
	[Serializable] public class SystemServerList { public SystemServerData[] servers; public int totalCount; }
	[Serializable] public class ActionLogList { public ActionLogEntryData[] entries; public int totalCount; }
	[Serializable] public class EmailTemplateList { public EmailTemplateData[] entries; public int totalCount; }
	[Serializable] public class ExportList { public ExportImportData[] entries; public int totalCount; }
	[Serializable] public class MonitorLogDataList { public MonitorLogData[] monitorlogs; public int totalCount; }
	[Serializable] public class TemplateTypeDataList { public TemplateTypeData[] template_types; public int totalCount; }
	[Serializable] public class ResourceDetailsList { public ResourceDetails[] items; public int totalCount; }
	/// <summary>
	/// Has no count field, unlike the classes above it.
	/// </summary>
	[Serializable] public class HistoricalStatisticList { public DateTime from; public DateTime to; public HistoricalStatisticItem[] stats; }

	[Serializable]
	public class ResourceDetails
	{
		public ResourceData Resource;
		public ServiceData Service;
		public ServiceComponentInstanceData[] ServiceComponents;
		public QuotaData[] ServiceQuotas;
	}

	[Serializable]
	public class CapacityDetails
	{
		public CapacityDetails() {}
		/// <summary>
		/// Sets only CapacityData; Service and CapacityQuotas stay null.
		/// </summary>
		public CapacityDetails(CapacityData capacity) { CapacityData = capacity; }
		public CapacityData CapacityData;
		public ServiceData Service;
		public QuotaExtData[] CapacityQuotas;
	}

	[Serializable]
	public class SiteServiceOptions
	{
		public string ServiceName;
		public string ServiceVersion;
		public bool ConfigOnly;
		public int PoolID;
		public string Server;
	}

	[Serializable]
	public class ExportImportOptionsSite
	{
		public string SiteName;
		public string Description;
		/// <summary>On import, the site's export folder (ExportImport.Location: info.xml, Services\, Users\).</summary>
		public string SiteFolderLocation;
		public SiteServiceOptions[] SvcOptions;
		public bool WithAllServices;
		public bool WithAllUsers;
		public ExportImportOptionsSite() {}
		/// <summary>As 007 builds it: the second argument is the folder to import from ("" on export).</summary>
		public ExportImportOptionsSite(string siteName, string siteFolderLocation, SiteServiceOptions[] svcOptions, bool withAllServices)
		{
			// Description and WithAllUsers are not set here and keep their defaults, null and
			// false.
			SiteName = siteName;
			SiteFolderLocation = siteFolderLocation;
			SvcOptions = svcOptions;
			WithAllServices = withAllServices;
		}
	}

	[Serializable]
	public class ExportImportOptionsUser
	{
		public string UserName;
		public string Description;
		public string UserFolderLocation;
		public UserServiceOptions[] SvcOptions;
		public bool WithAllServices;
		public ExportImportOptionsUser() {}
		public ExportImportOptionsUser(string userName, string userFolderLocation, UserServiceOptions[] svcOptions, bool withAllServices)
		{
			// Description stays null, as in the site form.
			UserName = userName;
			UserFolderLocation = userFolderLocation;
			SvcOptions = svcOptions;
			WithAllServices = withAllServices;
		}
	}

	public enum ReportType { SiteStats, ResellerStats }
	/// <summary>
	/// Values follow declaration order: HOUR 0, DAY 1, WEEK 2, MONTH 3.
	/// </summary>
	public enum StatisticInterval { HOUR, DAY, WEEK, MONTH }
	public enum BandwidthAggregationType { T_all, T_reseller, T_site, T_service }

	public enum SecondaryLoginRole
	{
		/// <summary>
		/// Numbered by position (Invalid 0, NOROLE 1, Primary 2, admin 3 … READ 11), so its values
		/// don't line up with LoginRole's: SecondaryLoginRole.admin is 3 where LoginRole.admin is
		/// 1.
		/// </summary>
		Invalid, NOROLE, Primary, admin, ResellerAdmin, TopReseller, PlanAdmin, Developer, HELPDESK, ECOMMERCE, RATING, READ
	}
}
