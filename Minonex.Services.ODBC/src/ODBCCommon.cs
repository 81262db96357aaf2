using System;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
 
namespace Minonex.Services.ODBC
{
	/// <summary>
	/// This class is a place holder for the Quota Group
	/// </summary>
	public class QuotaGroupID
	{
        public const string WebHosting = "A053B184-325C-4f0b-9F45-0A3E095667CE";
        public QuotaGroupID()
        {      
        }

	}
    
	/// <summary>
	/// This is the common Data Source class
	/// </summary>
	[Serializable]
	public class ODBCDataSource
	{
		public string DataSourceName;
		public string Driver;
		public ODBCDataSource(){}
		
		public ODBCDataSource(string odbcstr)
		{
			// Splits on the first comma only, so a driver name that itself contains commas stays
			// whole in the second part. Input without a comma gives a one-element array and the
			// read of the driver throws.
			string[] parts=odbcstr.Split(new char[] {','},2);
			this.DataSourceName = parts[0];
			this.Driver         = parts[1];
		}
		
		public override string ToString()
		{
			// Produces the "name,driver" form that the string constructor parses back. A comma
			// inside DataSourceName would shift the split on the way back.
			return string.Format("{0},{1}",this.DataSourceName,this.Driver);
		}
		
		public ODBCDataSource(string DataSourceName, string Driver)
		{
			this.DataSourceName = DataSourceName;
			this.Driver = Driver;
		}
	};

	/// <summary>
	/// This is the Microsoft SQL server Driver Data Source
	/// </summary>
	[Serializable]
	public class SQLServerDataSource : ODBCDataSource
	{
		public string Desc;
		public string SQLServer;
		public string DefaultDatabase;
		public string LastUser;
		public string SiteIUserName;
		
		public SQLServerDataSource(){}
	};

	/// <summary>
	/// This is the Microsft Access Driver Data Source
	/// </summary>
	[Serializable]
	public class AccessDataSource : ODBCDataSource
	{
		public string Desc;
		public string FileName;
		public bool   CreateNewDatabase;
		public int    PageTimeout;
		public int    MaxBufferSize;
		public bool   Exclusive;
		public bool   ReadOnly;
		public string Login;
		public string Password;
		public int    NumThreads;
		public int    MaxScanRows;
		public bool   ImplicitCommitSync;
		public bool   UserCommitSync;
		
		public AccessDataSource(){}
	};

	/// <summary>
	/// This is the MySQL ODBC Data Source
	/// This is not a microsoft standard ODBC Data Source
	/// Parameters included should be the ones specific to the MySQL driver.
	/// Please refer to the MySQL online documentation for details
	/// </summary>
	[Serializable]
	public class MyODBCDataSource : ODBCDataSource
	{
		public string Desc;
		public string MyODBCServer;
		public string DatabaseName;
		public string User;
		public string Password;
		public int    Port;
		
		public MyODBCDataSource(){}
	};

	public struct GUIDs
	{
		public const string Instance 	 	 = "D6AEAD90-4496-45cb-8063-3B132287C98F";
		public const string NumSQLDSNs   	 = "2D91BE29-CCCE-47CD-A620-09BDABCE8884";
		public const string NumAccessDSNs	 = "382D5AB6-1B40-4BC4-9DB6-7426927BDA89";
		public const string NumMyODBCDSNs	 = "05246C74-44F5-4b19-AD21-6ED756E0B165";
	 }

	/// <summary>
	/// The InstanceQuota and QuotaGroup attributes reference the GUID constants, so changing a GUID
	/// value breaks the link to existing quota records.
	/// </summary>
	[InstanceQuota(GUIDs.Instance)]
	[QuotaGroup(QuotaGroupID.WebHosting)]
	public interface odbcVSCConfig : IPluginConfig
	{
		/// <summary>
		/// The site's SQL Server limit defaults to 5. MinLimit names CurrentSQLDSNCount, so the
		/// limit is tied to the number already created.
		/// </summary>
		[Quota(GUIDs.NumSQLDSNs)][Default(5)][ParentModifiable][MinLimit("CurrentSQLDSNCount")]
		int TotalSQLDSNCount
		{
			get;
			set;
		}
		
		[Quota(GUIDs.NumAccessDSNs)][Default(5)][ParentModifiable][MinLimit("CurrentAccessDSNCount")]
		int TotalAccessDSNCount
		{
			get;
			set;	
		}
		
		[Quota(GUIDs.NumMyODBCDSNs)][Default(5)][ParentModifiable][MinLimit("CurrentMyODBCDSNCount")]
		int TotalMyODBCDSNCount
		{
			get;
			set;	
		}

		/// <summary>
		/// Marked SystemGenerated, so this count is kept by the system as data sources are added
		/// and removed, not entered by hand.
		/// </summary>
		[SystemGenerated]
		int CurrentSQLDSNCount
		{
			get;
			set;
		}

		[SystemGenerated]
		int CurrentAccessDSNCount
		{
			get;
			set;
		}

		[SystemGenerated]
		int CurrentMyODBCDSNCount
		{
			get;
			set;	
		}

		/// <summary>
		/// Starts as an empty string, so a site with no data sources has an empty list.
		/// </summary>
		[SystemGenerated][Default("")]
		string DSNList
		{
			get;
			set;
		}

	}
}
