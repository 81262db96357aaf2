using System;
using System.Collections;
using System.Reflection;
using Minonex.Lib.WVH;
using Minonex.ResourceManager;

namespace Minonex.WVH
{
	/// <summary>Orders services or components after the ones named in their DependingList.</summary>
	public interface IDepComparable
	{
		string DependencyName { get; }
		string[] DependingList { get; }
	}

	/// <summary>A row that carries a plug-in configuration; PK is the key of the row.</summary>
	[Serializable]
	public abstract class ConfigData : Data
	{
		public EDictionary config;

		protected ConfigData() {}

		/// <summary>Fills the public fields named by the row's keys.</summary>
		protected ConfigData(IDictionary row)
		{
			foreach (DictionaryEntry e in row)
			{
				FieldInfo f = GetType().GetField((string)e.Key);
				if (f != null) f.SetValue(this, e.Value);
			}
		}

		public abstract Key PK { get; }
		public int PKID { get { return PK == null ? 0 : PK.ID; } }

		/// <summary>A copy with its own configuration dictionary.</summary>
		public virtual object Clone()
		{
			ConfigData copy = (ConfigData)MemberwiseClone();
			if (config != null) copy.config = new EDictionary(config);
			return copy;
		}
	}

	/// <summary>What every service (and component) row says about the service it belongs to.</summary>
	[Serializable]
	public abstract class GenericServiceData : ConfigData, IDepComparable
	{
		public ServiceKey ServiceID;
		public string ServiceName;
		public string ServiceVersion;
		public string ServiceDisplayName;
		public string ServiceDisplayVersion;
		public string[] ConflictingList;
		public string[] DependingList;

		protected GenericServiceData() {}
		protected GenericServiceData(IDictionary row) : base(row) {}

		public virtual string DependencyName { get { return ServiceName; } }
		string[] IDepComparable.DependingList { get { return DependingList; } }

		/// <summary>
		/// items[i] belongs to deps[i]; returns the items (as an array of elementType) ordered so
		/// that each comes after those its DependingList names (a trailing "?" marks an optional
		/// name); otherwise the given order is kept.
		/// </summary>
		public static Array DependencySort(IDepComparable[] deps, object[] items, Type elementType)
		{
			ArrayList order = new ArrayList();
			int[] state = new int[deps.Length];
			for (int i = 0; i < deps.Length; i++) Visit(i, deps, state, order);
			Array result = Array.CreateInstance(elementType, items.Length);
			for (int i = 0; i < order.Count; i++) result.SetValue(items[(int)order[i]], i);
			return result;
		}

		static void Visit(int i, IDepComparable[] deps, int[] state, ArrayList order)
		{
			if (state[i] != 0) return;
			state[i] = 1;
			if (deps[i].DependingList != null)
				foreach (string name in deps[i].DependingList)
				{
					string n = name.TrimEnd('?');
					for (int j = 0; j < deps.Length; j++)
						if (j != i && deps[j].DependencyName == n) Visit(j, deps, state, order);
				}
			order.Add(i);
		}
	}

	/// <summary>
	/// A component row. Name and Version are the component's; ComponentName and ComponentVersion
	/// are other names of them.
	/// </summary>
	[Serializable]
	public abstract class GenericComponentData : GenericServiceData
	{
		public string Name;
		public string Version;
		public string DisplayName;
		public string DisplayVersion;

		protected GenericComponentData() {}
		protected GenericComponentData(IDictionary row) : base(row) {}

		public string ComponentName { get { return Name; } set { Name = value; } }
		public string ComponentVersion { get { return Version; } set { Version = value; } }
		public override string DependencyName { get { return Name; } }
	}

	/// <summary>A component row naming its service component type (ComponentID).</summary>
	[Serializable]
	public abstract class ComponentData : GenericComponentData
	{
		public ServiceComponentKey ServiceComponentID;

		protected ComponentData() {}
		protected ComponentData(IDictionary row) : base(row) {}

		public ServiceComponentKey ComponentID { get { return ServiceComponentID; } }
	}

	[Serializable]
	public abstract class ExtendedComponentData : ComponentData
	{
		public bool IsStartable;
		public bool IsConfigurable;
		public bool IsRemotelyManagable;
		public bool Status;

		protected ExtendedComponentData() {}
		protected ExtendedComponentData(IDictionary row) : base(row) {}
	}

	/// <summary>An installed service. Name, Version and DisplayName are other names of the ServiceName fields.</summary>
	[Serializable]
	public class ServiceData : GenericServiceData
	{
		public const string TABLE_NAME = "Service";
		public const string VIEW_NAME = "v_Service";
		public const string PRIMARY_KEY = "ServiceID";
		public bool ServiceStatus;

		public string Name { get { return ServiceName; } set { ServiceName = value; } }
		public string Version { get { return ServiceVersion; } set { ServiceVersion = value; } }
		public string DisplayName { get { return ServiceDisplayName; } set { ServiceDisplayName = value; } }
		public override Key PK { get { return ServiceID; } }
	}

	/// <summary>A component type of an installed service, with its quotas.</summary>
	[Serializable]
	public class ServiceComponentData : ExtendedComponentData
	{
		public const string TABLE_NAME = "ServiceComponent";
		public const string VIEW_NAME = "v_ServiceComponent";
		public const string PRIMARY_KEY = "ServiceComponentID";
		public bool IsMandatory;
		public string QuotaGroupID;
		public string InstanceQuotaTypeID;
		public QuotaTypeData[] QuotaTypes;

		public override Key PK { get { return ServiceComponentID; } }
	}

	/// <summary>A service component running on one server (resource).</summary>
	[Serializable]
	public class ServiceComponentInstanceData : ExtendedComponentData
	{
		public const string TABLE_NAME = "ServiceComponentInstance";
		public const string VIEW_NAME = "v_ServiceComponentInstance";
		public const string EXTENDED_VIEW_NAME = "v_ServiceComponentInstanceExt";
		public const string PRIMARY_KEY = "ServiceComponentInstanceID";
		public ServiceComponentInstanceKey ServiceComponentInstanceID;
		public int ResourceID;
		public string ServerName;
		public QuotaExtData[] Quotas;

		public override Key PK { get { return ServiceComponentInstanceID; } }
	}

	/// <summary>A service a reseller may sell.</summary>
	[Serializable]
	public class ResellerServiceData : GenericServiceData
	{
		public const string TABLE_NAME = "ResellerService";
		public const string VIEW_NAME = "v_ResellerService";
		public const string PRIMARY_KEY = "ResellerServiceID";
		public ResellerServiceKey ResellerServiceID;
		public OUKey OUID;
		public bool ServiceStatus;

		public override Key PK { get { return ResellerServiceID; } }

		/// <summary>The service keeps what names it, as clients read it (WhereClause: name, version), with its ID.</summary>
		protected internal override void Filled() { ServiceID = new ServiceKey(ServiceName, ServiceVersion) { ID = ServiceID.ID }; }
	}

	[Serializable]
	public class ResellerServiceComponentData : ExtendedComponentData
	{
		public const string TABLE_NAME = "ResellerServiceComponent";
		public const string VIEW_NAME = "v_ResellerServiceComponent";
		public const string PRIMARY_KEY = "ResellerServiceComponentID";
		public Key ResellerServiceComponentID;
		public ResellerServiceKey ResellerServiceID;
		public OUKey OUID;
		public bool IsMandatory;
		public string QuotaGroupID;
		public QuotaData[] Quotas;

		public override Key PK { get { return ResellerServiceComponentID; } }
	}

	/// <summary>The configuration a plan gives one service component.</summary>
	[Serializable]
	public class ServiceComponentPlanConfigData : ComponentData
	{
		public const string TABLE_NAME = "ServiceComponentPlanConfig";
		public const string VIEW_NAME = "v_ServiceComponentPlanConfig";
		public string PlanName;

		public override Key PK { get { return ServiceComponentID; } }
	}

	/// <summary>A service given to a site.</summary>
	[Serializable]
	public class VirtualServiceData : GenericServiceData
	{
		public const string TABLE_NAME = "VirtualService";
		public const string VIEW_NAME = "v_VirtualService";
		public const string PRIMARY_KEY = "VirtualServiceID";
		public VirtualServiceKey VirtualServiceID;
		public OUKey OUID;
		public int PoolID;
		/// <summary>Enabled and running: a service that is added starts so (the columns' defaults; 003's and 007's Util set neither).</summary>
		public bool Status = true;
		/// <summary>Running: a service or component that is added starts running (the column's default).</summary>
		public bool CurrentStatus = true;

		public override Key PK { get { return VirtualServiceID; } }
	}

	/// <summary>A component of a site's service, placed on a service component instance.</summary>
	[Serializable]
	public class VirtualServiceComponentData : ExtendedComponentData
	{
		public const string TABLE_NAME = "VirtualServiceComponent";
		public const string VIEW_NAME = "v_VirtualServiceComponent";
		public const string PRIMARY_KEY = "VirtualServiceComponentID";
		public VirtualServiceComponentKey VirtualServiceComponentID;
		public VirtualServiceKey VirtualServiceID;
		public ServiceComponentInstanceKey ServiceComponentInstanceID;
		public EDictionary ServiceComponentInstanceConfig;
		public OUKey OUID;
		public string SiteName;
		public string ADPath;
		public int ResourceID;
		public string ServerName;
		public bool CurrentStatus = true;
		public bool CurrentServiceStatus;

		/// <summary>Enabled: a component that is added starts so (the Status column's default).</summary>
		public VirtualServiceComponentData() { Status = true; }
		public VirtualServiceComponentData(Hashtable row) : base(row) {}

		public override Key PK { get { return VirtualServiceComponentID; } }
	}

	/// <summary>A site's service given to one of its users.</summary>
	[Serializable]
	public class VirtualServiceUserData : GenericServiceData
	{
		public const string TABLE_NAME = "VirtualServiceUser";
		public const string VIEW_NAME = "v_VirtualServiceUser";
		public const string PRIMARY_KEY = "VirtualServiceUserID";
		public VirtualServiceUserKey VirtualServiceUserID;
		public VirtualServiceKey VirtualServiceID;
		public UserKey UserID;
		public bool Status;

		public override Key PK { get { return VirtualServiceUserID; } }
	}

	[Serializable]
	public class VirtualServiceComponentUserData : ExtendedComponentData
	{
		public const string TABLE_NAME = "VirtualServiceComponentUser";
		public const string VIEW_NAME = "v_VirtualServiceComponentUser";
		public const string PRIMARY_KEY = "VirtualServiceComponentUserID";
		public VirtualServiceComponentUserKey VirtualServiceComponentUserID;
		public VirtualServiceComponentKey VirtualServiceComponentID;
		public VirtualServiceUserKey VirtualServiceUserID;
		public VirtualServiceKey VirtualServiceID;
		public UserKey UserID;
		public OUKey OUID;
		public string SiteName;
		public string ServerName;
		public string ADPath;
		public bool Enabled;

		/// <summary>Running: a user's component that is added starts running (the Status column's default).</summary>
		public VirtualServiceComponentUserData() { Status = true; }

		public override Key PK { get { return VirtualServiceComponentUserID; } }
	}

	/// <summary>A server of the installation (Type "CP", "PE" …).</summary>
	[Serializable]
	public class SystemServerData : Data
	{
		public const string TABLE_NAME = "SystemServer";
		public const string VIEW_NAME = "v_SystemServer";
		public const string PRIMARY_KEY = "SystemServerID";
		public SystemServerKey SystemServerID;
		public string ExternalName;
		public string Name;
		public string Type;
		public bool IsEnabled;
		public int MajorVersion;
	}

	/// <summary>A plug-in installed on a server, with its major version.</summary>
	[Serializable]
	public class SystemServerPluginData : Data
	{
		public const string TABLE_NAME = "SystemServerPlugin";
		public const string VIEW_NAME = "v_SystemServerPlugin";
		public const string PRIMARY_KEY = "SystemServerPluginID";
		public int SystemServerPluginID;
		public string Name;
		public string ServerName;
		public int MajorVersion;
	}

	/// <summary>Names a plug-in: component (or service) name and version.</summary>
	[Serializable]
	public class ServiceComponentID
	{
		public string Name;
		public string Version;

		public ServiceComponentID() {}
		public ServiceComponentID(string name, string version) { Name = name; Version = version; }

		public override bool Equals(object obj)
		{
			ServiceComponentID o = obj as ServiceComponentID;
			return o != null && o.Name == Name && o.Version == Version;
		}

		public override int GetHashCode() { return (Name ?? "").GetHashCode() ^ (Version ?? "").GetHashCode() * 31; }

		public override string ToString() { return Name + " " + Version; }
	}
}
