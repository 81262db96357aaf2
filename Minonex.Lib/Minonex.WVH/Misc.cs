using System;
using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	[Serializable]
	public class SkinsKey : Key
	{
		public SkinsKey() {}
		public SkinsKey(int id) : base(id) {}
		protected override string PrimaryKey { get { return "ID"; } }
	}

	[Serializable]
	public class DatabaseToolsKey : Key
	{
		public DatabaseToolsKey() {}
		public DatabaseToolsKey(int id) : base(id) {}
		protected override string PrimaryKey { get { return "ID"; } }
	}

	[Serializable]
	public class SkinsData : Data
	{
		public SkinsKey ID;
		public int OUID;
		public string SkinName;
		public int SystemGenerated;
	}

	[Serializable]
	public class ScopeData : Data
	{
		public int ID;
		public string Name;
		public string SubnetMaskIPAddress;
		public string StartIPAddress;
		public string EndIPAddress;
		public long StartIP;
		public long EndIP;
		public long TotalIPAddresses;
	}

	[Serializable] public class ScopeInfo { public ScopeData scope; }

	// Filled by the engine's IP manager (052 IPManager).
	[Serializable] public class ScopeInfoList { public ScopeInfo[] scopes; public int totalCount; }
	[Serializable]
	public class ScopeSummary
	{
		public int TotalScopes;
		public long TotalIPAddresses, AssignedIPAddresses, ReservedIPAddresses, FreeIPAddresses;
	}
	/// <summary>One address of a scope; Status is an IPAddressStatus code (U free, A allocated, R reserved).</summary>
	[Serializable]
	public class IPAddressData : Data
	{
		public int ID;
		public int ScopeID;
		public string IPAddress;
		public string Status;
		public string Description;
	}
	[Serializable] public class IPAddressDataCollection { public IPAddressData[] items; public int totalCount; }
	/// <summary>Organisations found by a search (ConfigManager.ListSearchResults).</summary>
	[Serializable] public class SearchDataList { public OUData[] items; public int totalCount; }
	/// <summary>A kind of power tool offered (a row of PowerToolType; Status 0: disabled).</summary>
	[Serializable]
	public class PowertoolsData
	{
		public int TypeID;
		public string Name;
		public string Version;
		public string DisplayName;
		public string Description;
		public string URL;
		public int Status;
	}

	/// <summary>A product update the downloaded update list offers (a row of Updates).</summary>
	[Serializable]
	public class UpdatesInfoData : Data
	{
		public const string TABLE_NAME = "Updates";
		public int ID;
		public string Name;
		public string Version;
		public string Type;
		public string Description;
		public DateTime ReleaseDate;
		public string Location;
	}

	[Serializable] public class UpdatesInfoList { public UpdatesInfoData[] entries; public int totalCount; }

	[Serializable]
	public class ActionLogEntryData : Data
	{
		public const string TABLE_NAME = "ActionLog";
		public const string VIEW_NAME = "v_ActionLog";
		public DateTime StartTime;
		public DateTime EndTime;
	}

	[Serializable]
	public class EmailTemplateData : Data
	{
		public const string TABLE_NAME = "EmailTemplate";
		public const string VIEW_NAME = "v_EmailTemplate";
		public const string PRIMARY_KEY = "EmailTemplateID";
		public EmailTemplateKey EmailTemplateID;
		public OUKey OUID;
		public TemplateTypeKey TemplateTypeID;
		public string Name;
		public string FromAddress;
		public string Subject;
		public string Data;
	}

	[Serializable]
	public class TemplateTypeData : Data
	{
		public const string TABLE_NAME = "TemplateType";
		public const string VIEW_NAME = "v_TemplateType";
		public const string PRIMARY_KEY = "TemplateTypeID";
		public TemplateTypeKey TemplateTypeID;
		public string Subject;
		public string Data;
	}

	[Serializable]
	public class ExportImportData : Data
	{
		public const string TABLE_NAME = "ExportImport";
		public const string VIEW_NAME = "v_ExportImport";
		public const string PRIMARY_KEY = "ID";
		public ExportImportKey ID;
		public string OUName;
		public string Type;
		public string Location;
		public string Description;
		public DateTime DateTimeOfExport;
		public int ExportedBy;
		/// <summary>The export run's time stamp ("MM-dd-yy HH-mm-ss n"), shared by a site's export and its users'.</summary>
		public string Parent;
	}

	[Serializable]
	public class MonitorLogData : Data
	{
		public const string TABLE_NAME = "MonitorLog";
		public const string VIEW_NAME = "v_MonitorLog";
		public const string PRIMARY_KEY = "MonitorLogID";
		public int MonitorLogID;
		public MonitorInstanceKey MonitorInstanceID;
		public DateTime LogTime;
		public int LogStatus;
		public string Name;
		public string ServerName;
	}

	/// <summary>Tables that have no row class of their own.</summary>
	public static class OtherTableNames
	{
		public const string OUCONFIG = "OUConfig";
		public const string REPORTDATA = "ReportData";
		public const string SERVICEQUOTA = "ServiceQuota";
		public const string SERVICECOMPONENTTYPEQUOTATYPE = "ServiceComponentTypeQuotaType";
	}

	[Serializable]
	public class StatisticLog : Data
	{
		public const string TABLE_NAME = "StatisticLog";
		public const string VIEW_NAME = "v_StatisticLog";
		public const string PRIMARY_KEY = "StatID";
		public int StatID;
		public int StatisticInstanceID;
		public int OUID;
		public int ResourceID;
		public ServiceComponentKey ServiceComponentID;
		public long StatisticValue;
		public long CumulativeValue;
		public long DiffValue;
		public DateTime TStamp;
		public int TimeBitField;
		public int StatsCounter;

		/// <summary>Inserts the row, after the queued requests when afterQueued; flush then runs what is still queued.</summary>
		public int insert(Minonex.Lib.DataBase.DBManager dbm, bool afterQueued, bool flush)
		{
			int id = afterQueued ? insertQ(dbm) : insert(dbm);
			if (flush) dbm.FlushQueue();
			return id;
		}
	}

	/// <summary>One point of a statistic's history: its value from that time on.</summary>
	[Serializable]
	public class HistoricalStatisticItem
	{
		public DateTime from;
		public long StatisticValue;
	}
}

namespace Minonex.WVH
{
	/// <summary>A quota with the component it belongs to; IsInstanceQuota marks a per-instance limit.</summary>
	[Serializable]
	public class QuotaExtData
	{
		public Minonex.ResourceManager.QuotaData QuotaData;
		public ServiceComponentData ServiceComponent;
		public bool IsInstanceQuota;
		public QuotaExtData() {}
		public QuotaExtData(Minonex.ResourceManager.QuotaData quota) { QuotaData = quota; }
	}

	/// <summary>Values kept for the current logical call (the engine's exported objects); a value set on no call of this thread is the process's (the service identity Startup stores).</summary>
	public static class ThreadStorage
	{
		static readonly System.Collections.Hashtable process = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

		public static object GetData(string name) { return System.Runtime.Remoting.Messaging.CallContext.GetData(name) ?? process[name]; }

		public static void SetData(string name, object value)
		{
			System.Runtime.Remoting.Messaging.CallContext.SetData(name, value);
			if (!process.ContainsKey(name)) process[name] = value;
		}
	}
}

namespace Minonex.WVH
{
	/// <summary>A kind of value a service component's monitor reports.</summary>
	[Serializable]
	public class MonitorTypeData : Data
	{
		public const string TABLE_NAME = "MonitorType";
		public const string VIEW_NAME = "v_MonitorType";
		public MonitorTypeKey MonitorTypeID;
		public ServiceComponentKey ServiceComponentID;
		public string Name;
		public string Description;
	}

	/// <summary>A monitor type watched on one service component instance.</summary>
	[Serializable]
	public class MonitorInstanceData : Data
	{
		public const string TABLE_NAME = "MonitorInstance";
		public const string VIEW_NAME = "v_MonitorInstance";
		public MonitorInstanceKey MonitorInstanceID;
		public MonitorTypeKey MonitorTypeID;
		public ServiceComponentInstanceKey ServiceComponentInstanceID;
		public int InstanceStatus;
		public string Name;
		public string ServerName;
		public int ResourceID;
		public int OUID;
	}

	/// <summary>A statistic a service component keeps (MonitorLevel 1 per organisation, 2 per server; MonitorType 2 for cumulative counters).</summary>
	[Serializable]
	public class StatisticInstanceData : Data
	{
		public const string TABLE_NAME = "StatisticInstance";
		public const string VIEW_NAME = "v_StatisticInstance";
		public int StatisticInstanceID;
		public ServiceComponentKey ServiceComponentID;
		public string MonitorName;
		public int MonitorLevel;
		public int MonitorType;
		public long MaxValue;
		public long MaxDiff;
	}

	/// <summary>How one of a user's services is exported or imported.</summary>
	[Serializable]
	public class UserServiceOptions
	{
		public string ServiceName;
		public string ServiceVersion;
		public bool ConfigOnly;
	}
}
