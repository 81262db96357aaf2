/*
 * Groups a row with the rows that belong to it: an owner row with its services, and a service row
 * with its components. ServiceBundle and ComponentBundle keep each pair in two untyped base
 * fields. Every subclass adds properties that only cast those fields to its own row and array
 * types, so a value set through a subclass property is what the base fields, Name and ServiceID
 * then read. The reseller classes near the end are plain field holders with no shared base.
 */
using System;
using System.Xml.Serialization;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;

namespace Minonex.WVH
{
	/// <summary>An owner (site, user, plan) with its services; the subclasses name both by their own words.</summary>
	[Serializable]
	public class ServiceBundle
	{
		[XmlIgnore] public Data Data;
		[XmlIgnore] public ComponentBundle[] ServiceList;

		/// <summary>
		/// Copies by serializing and then deserializing the whole object through MinonexFormatter,
		/// so the copy holds what that round trip carries. The cast throws InvalidCastException if
		/// Deserialize returns anything that is not a ServiceBundle.
		/// </summary>
		public ServiceBundle Clone()
		{
			return (ServiceBundle)MinonexFormatter.Deserialize(MinonexFormatter.Serialize(this));
		}
	}

	/// <summary>A service with its components; the subclasses name both by their own words.</summary>
	[Serializable]
	public class ComponentBundle
	{
		[XmlIgnore] public GenericServiceData Data;
		[XmlIgnore] public ComponentData[] ComponentList;

		/// <summary>
		/// Both read through Data, so they give null rather than throwing until a service row is
		/// set.
		/// </summary>
		public string Name { get { return Data == null ? null : Data.ServiceName; } }
		public ServiceKey ServiceID { get { return Data == null ? null : Data.ServiceID; } }
	}

	[Serializable]
	public class SiteInfo : ServiceBundle
	{
		public SiteInfo() {}
		/// <summary>
		/// Starts with an empty services array rather than null; the parameterless constructor
		/// leaves both Site and Services null.
		/// </summary>
		public SiteInfo(SiteData site) : this(site, new VirtualServiceInfo[0]) {}
		public SiteInfo(SiteData site, VirtualServiceInfo[] services) { Site = site; Services = services; }
		public SiteData Site { get { return (SiteData)Data; } set { Data = value; } }
		/// <summary>
		/// The setter stores the typed array in ServiceList by array covariance, and the getter's
		/// cast succeeds only while that array's runtime type is VirtualServiceInfo[]. A
		/// ComponentBundle[] holding VirtualServiceInfo items throws InvalidCastException here.
		/// Every typed array property in this file follows the same pattern.
		/// </summary>
		public VirtualServiceInfo[] Services { get { return (VirtualServiceInfo[])ServiceList; } set { ServiceList = value; } }
	}

	[Serializable]
	public class UserInfo : ServiceBundle
	{
		public UserInfo() {}
		public UserInfo(UserData user) : this(user, new VirtualServiceUserInfo[0]) {}
		public UserInfo(UserData user, VirtualServiceUserInfo[] services) { User = user; Services = services; }
		public UserData User { get { return (UserData)Data; } set { Data = value; } }
		public VirtualServiceUserInfo[] Services { get { return (VirtualServiceUserInfo[])ServiceList; } set { ServiceList = value; } }
	}

	[Serializable]
	public class PlanDefInfo : ServiceBundle
	{
		/// <summary>
		/// Leaves Plan null, unlike the plan-kind subclasses, which go through the protected
		/// constructor and start with a new PlanDefData whose Type is their kind.
		/// </summary>
		public PlanDefInfo() {}
		/// <summary>A new plan of the kind (PlanDefData.Type "User", "Site", "Reseller").</summary>
		protected PlanDefInfo(string type) { Plan = new PlanDefData(); Plan.Type = type; }
		public ServicePlanConfigInfo[] ServicePlanConfigs { get { return (ServicePlanConfigInfo[])ServiceList; } set { ServiceList = value; } }
		public PlanDefData Plan { get { return (PlanDefData)Data; } set { Data = value; } }
	}

	[Serializable]
	public class UserPlanInfo : PlanDefInfo
	{
		public UserPlanInfo() : base("User") {}
		/// <summary>
		/// Another name for Plan; XmlIgnore keeps XmlSerializer from writing the same plan a second
		/// time under this name.
		/// </summary>
		[XmlIgnore] public PlanDefData UserPlan { get { return Plan; } set { Plan = value; } }
	}

	[Serializable]
	public class SitePlanInfo : PlanDefInfo
	{
		public SitePlanInfo() : base("Site") {}
		[XmlIgnore] public PlanDefData SitePlan { get { return Plan; } set { Plan = value; } }
	}

	[Serializable]
	public class ResellerPlanInfo : PlanDefInfo
	{
		public ResellerPlanInfo() : base("Reseller") {}
		[XmlIgnore] public PlanDefData ResellerPlan { get { return Plan; } set { Plan = value; } }
	}

	[Serializable]
	public class ServicePlanConfigData : GenericServiceData
	{
		public const string TABLE_NAME = "ServicePlanConfig";
		public const string VIEW_NAME = "v_ServicePlanConfig";
		public string Name;
		public string Version;
		public string DisplayName;
		public string DefaultPoolName;
		/// <summary>
		/// The row is keyed by its service's ID, the ServiceID that GenericServiceData carries.
		/// </summary>
		public override Key PK { get { return ServiceID; } }
	}

	/// <summary>A plan's settings for one service and its components.</summary>
	[Serializable]
	public class ServicePlanConfigInfo : ComponentBundle
	{
		/// <summary>
		/// Starts with an empty ServicePlanConfigData, so Name and ServiceID read its fields at
		/// once; the component array stays null until set.
		/// </summary>
		public ServicePlanConfigInfo() { ServicePlanConfig = new ServicePlanConfigData(); }
		public ServicePlanConfigData ServicePlanConfig { get { return (ServicePlanConfigData)Data; } set { Data = value; } }
		public ServiceComponentPlanConfigData[] ServiceComponentPlanConfigs { get { return (ServiceComponentPlanConfigData[])ComponentList; } set { ComponentList = value; } }
	}

	[Serializable]
	public class ResellerInfo
	{
		/// <summary>
		/// Unlike the bundles above, holds its reseller and services in its own fields, so Clone
		/// and the base Name and ServiceID don't apply.
		/// </summary>
		public ResellerData Reseller;
		public ResellerServiceInfo[] Services;
		public ResellerInfo() {}
		public ResellerInfo(ResellerData reseller, ResellerServiceInfo[] services) { Reseller = reseller; Services = services; }
	}

	[Serializable]
	public class CreateResellerInfo
	{
		public ResellerData Reseller;
		public CreateResellerServiceInfo[] Services;
	}

	[Serializable]
	public class CreateResellerServiceInfo
	{
		public ServiceKey Service;
		public PoolData Pool;
		public QuotaData[] Quotas;
		public ResourcesToDelegateInfo[] ResourceDelegates;
		public CreateResellerServiceComponentInfo[] ServiceComponents;
	}

	/// <summary>Resources (servers) a new reseller gets: these, or NumToAutoDelegate picked from the pool for the quota group.</summary>
	[Serializable]
	public class ResourcesToDelegateInfo
	{
		public ResourceData[] ResourcesToDelegate;
		public int NumToAutoDelegate;
		public QuotaGroupData QuotaGroup;
	}

	[Serializable]
	public class CreateResellerServiceComponentInfo
	{
		public ServiceComponentKey ServiceComponent;
		public QuotaData[] Quotas;
	}

	[Serializable]
	public class ServiceInfo : ComponentBundle
	{
		public QuotaGroupDetails[] QuotaGroups;
		public ServiceInfo() { Service = new ServiceData(); }
		/// <summary>
		/// Components start as an empty array here; the parameterless constructor gives a new
		/// ServiceData but leaves ServiceComponents null.
		/// </summary>
		public ServiceInfo(ServiceData service) : this(service, new ServiceComponentData[0]) {}
		public ServiceInfo(ServiceData service, ServiceComponentData[] components) { Service = service; ServiceComponents = components; }
		public ServiceData Service { get { return (ServiceData)Data; } set { Data = value; } }
		public ServiceComponentData[] ServiceComponents { get { return (ServiceComponentData[])ComponentList; } set { ComponentList = value; } }
	}

	[Serializable]
	public class ResellerServiceInfo : ComponentBundle
	{
		public QuotaData[] Quotas;
		/// <summary>
		/// No constructor sets anything, so Service, ServiceComponents and Quotas stay null until
		/// assigned.
		/// </summary>
		public ResellerServiceData Service { get { return (ResellerServiceData)Data; } set { Data = value; } }
		public ResellerServiceComponentData[] ServiceComponents { get { return (ResellerServiceComponentData[])ComponentList; } set { ComponentList = value; } }
	}

	[Serializable]
	public class VirtualServiceInfo : ComponentBundle
	{
		public VirtualServiceInfo() {}
		public VirtualServiceInfo(VirtualServiceData service, VirtualServiceComponentData[] components) { VirtualService = service; VirtualServiceComponents = components; }
		public VirtualServiceData VirtualService { get { return (VirtualServiceData)Data; } set { Data = value; } }
		public VirtualServiceComponentData[] VirtualServiceComponents { get { return (VirtualServiceComponentData[])ComponentList; } set { ComponentList = value; } }
	}

	[Serializable]
	public class VirtualServiceUserInfo : ComponentBundle
	{
		public VirtualServiceUserInfo() {}
		public VirtualServiceUserInfo(VirtualServiceUserData user, VirtualServiceComponentUserData[] components) { User = user; Components = components; }
		public VirtualServiceUserData User { get { return (VirtualServiceUserData)Data; } set { Data = value; } }
		public VirtualServiceComponentUserData[] Components { get { return (VirtualServiceComponentUserData[])ComponentList; } set { ComponentList = value; } }
	}
}
