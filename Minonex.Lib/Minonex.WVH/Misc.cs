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

	// Filled by the engine's IP manager and export search; their callers read no member yet.
	[Serializable] public class ScopeInfoList {}
	[Serializable] public class ScopeSummary {}
	[Serializable] public class IPAddressData {}
	[Serializable] public class IPAddressDataCollection {}
	[Serializable] public class SearchDataList {}
	[Serializable] public class PowertoolsData {}
	[Serializable] public class UpdatesInfoList {}

	[Serializable]
	public class ActionLogEntryData : Data
	{
		public DateTime StartTime;
		public DateTime EndTime;
	}

	[Serializable]
	public class EmailTemplateData : Data
	{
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
		public TemplateTypeKey TemplateTypeID;
		public string Subject;
		public string Data;
	}

	[Serializable]
	public class ExportImportData : Data
	{
		public ExportImportKey ID;
		public string OUName;
		public string Type;
		public string Location;
		public string Description;
		public DateTime DateTimeOfExport;
		public int ExportedBy;
		public int Parent;
	}

	[Serializable]
	public class MonitorLogData : Data
	{
		public MonitorInstanceKey MonitorInstanceID;
		public DateTime LogTime;
		public int LogStatus;
	}

	[Serializable]
	public class StatisticLog : Data
	{
		public int StatID;
		public StatisticInstanceKey StatisticInstanceID;
		public OUKey OUID;
		public int ResourceID;
		public ServiceComponentKey ServiceComponentID;
		public long StatisticValue;
		public long CumulativeValue;
		public long DiffValue;
		public DateTime TStamp;
		public int TimeBitField;
		public int StatsCounter;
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
	}

	/// <summary>Values kept for the current logical call (the engine's identity, its exported objects).</summary>
	public static class ThreadStorage
	{
		public static object GetData(string name) { return System.Runtime.Remoting.Messaging.CallContext.GetData(name); }
		public static void SetData(string name, object value) { System.Runtime.Remoting.Messaging.CallContext.SetData(name, value); }
	}
}
