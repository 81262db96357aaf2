using System;
using System.Collections;
using Microsoft.Win32;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.ODBC.backend
{
	/// <summary>
	/// A site's ODBC data sources, kept where Windows keeps system DSNs: each under
	/// HKLM\SOFTWARE\ODBC\ODBC.INI\&lt;name&gt; (its driver and settings), listed with its driver
	/// under ...\ODBC.INI\ODBC Data Sources. DSN names are the machine's, so a name another site
	/// holds is refused. The site's own are listed in its configuration (odbcVSCConfig.DSNList,
	/// "name,driver" entries joined by ';') with their count per driver, which the driver's quota
	/// (Total*DSNCount; negative: no limit) bounds. Drivers go by their internal names (054
	/// ODBCDriverNames): "sql", "access", "myodbc".
	/// </summary>
	public class ODBCVirtualServiceComponent : VirtualServiceComponent
	{
		const string ODBCINI = @"SOFTWARE\ODBC\ODBC.INI", SOURCES = ODBCINI + @"\ODBC Data Sources";

		private odbcVSCConfig config = null;

		/// <summary>Per driver: its name as ODBC lists it, its 021 type, and registry value name -> field of that type.</summary>
		static readonly Hashtable drivers = new Hashtable
		{
			{ "sql", new Driver("SQL Server", typeof(SQLServerDataSource), "Description", "Desc", "Server", "SQLServer", "Database", "DefaultDatabase", "LastUser", "LastUser") },
			{ "access", new Driver("Microsoft Access Driver (*.mdb)", typeof(AccessDataSource), "Description", "Desc", "DBQ", "FileName", "PageTimeout", "PageTimeout",
				"MaxBufferSize", "MaxBufferSize", "Exclusive", "Exclusive", "ReadOnly", "ReadOnly", "UID", "Login", "PWD", "Password", "NumThreads", "NumThreads",
				"MaxScanRows", "MaxScanRows", "ImplicitCommitSync", "ImplicitCommitSync", "UserCommitSync", "UserCommitSync") },
			{ "myodbc", new Driver("MySQL ODBC Driver DSN", typeof(MyODBCDataSource), "Description", "Desc", "Server", "MyODBCServer", "Database", "DatabaseName",
				"User", "User", "Password", "Password", "Port", "Port") },
		};

		class Driver
		{
			public readonly string Name;
			public readonly Type Type;
			public readonly string[] Values;
			public Driver(string name, Type type, params string[] values) { Name = name; Type = type; Values = values; }
		}

		public ODBCVirtualServiceComponent(VirtualServiceComponentData vscData, IVirtualService vs, SiteData site)
			: base(vscData, vs, site)
		{
		}

		/// <summary>The site's data sources: name -> driver.</summary>
		[SvcMethod(UpdateMode.Read)]
		public EDictionary GetAllDataSource()
		{
			EDictionary all = new EDictionary();
			foreach (ODBCDataSource dsn in List()) all[dsn.DataSourceName] = dsn.Driver;
			return all;
		}

		/// <summary>The data source's settings under their ODBC names, with DataSourceName and Driver.</summary>
		[SvcMethod(UpdateMode.Read)]
		public EDictionary GetODBCDataSource(string dsnname, string dsntype)
		{
			Driver driver = Own(dsnname, dsntype);
			EDictionary values = new EDictionary();
			values["DataSourceName"] = dsnname;
			values["Driver"] = dsntype;
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ODBCINI + @"\" + dsnname))
				for (int i = 0; key != null && i < driver.Values.Length; i += 2)
				{
					object v = key.GetValue(driver.Values[i]);
					if (v != null) values[driver.Values[i]] = Convert.ChangeType(v, driver.Type.GetField(driver.Values[i + 1]).FieldType);
				}
			return values;
		}

		/// <summary>Adds a data source (the fields of an 021 data source) within the site's quota for its driver.</summary>
		[SvcMethod(UpdateMode.write)]
		public void AddODBCDataSource(EDictionary dictdata)
		{
			string name = Convert.ToString(dictdata["DataSourceName"]), type = Convert.ToString(dictdata["Driver"]);
			Driver driver = (Driver)drivers[type];
			if (driver == null) throw new Exception("Unknown ODBC driver " + type);
			if (name.Length == 0 || name.IndexOfAny(new[] { ';', '\\' }) >= 0) throw new Exception("Invalid data source name '" + name + "'");
			int total = Quota(type, false, -1), count = Quota(type, true, -1);
			if (total >= 0 && count >= total) throw new Exception(string.Format("The site's quota of {0} data sources ({1}) is used up", driver.Name, total));
			using (RegistryKey sources = Registry.LocalMachine.CreateSubKey(SOURCES))
			{
				if (sources.GetValue(name) != null) throw new Exception("Data source " + name + " already exists");
				sources.SetValue(name, driver.Name);
			}
			Write(name, driver, dictdata);
			ArrayList list = List();
			list.Add(new ODBCDataSource(name, type));
			Save(list);
			Quota(type, true, count + 1);
			ActionLog.Info("ODBC data source {0} ({1}) added for {2}", name, type, Data.SiteName);
		}

		/// <summary>Sets the settings of one of the site's data sources.</summary>
		[SvcMethod(UpdateMode.write)]
		public void SetODBCDataSource(EDictionary dictdata)
		{
			string name = Convert.ToString(dictdata["DataSourceName"]);
			Driver driver = Own(name, Convert.ToString(dictdata["Driver"]));
			Registry.LocalMachine.DeleteSubKeyTree(ODBCINI + @"\" + name, false);
			Write(name, driver, dictdata);
		}

		/// <summary>Deletes one of the site's data sources.</summary>
		[SvcMethod(UpdateMode.write)]
		public void DeleteDataSource(string dsnname, string dsntype)
		{
			Own(dsnname, dsntype);
			Remove(dsnname);
			ArrayList list = List();
			foreach (ODBCDataSource dsn in list.ToArray())
				if (dsn.DataSourceName == dsnname) list.Remove(dsn);
			Save(list);
			Quota(dsntype, true, Quota(dsntype, true, -1) - 1);
			ActionLog.Info("ODBC data source {0} ({1}) deleted for {2}", dsnname, dsntype, Data.SiteName);
		}

		/// <summary>The site's data sources go with its ODBC service.</summary>
		public override void Destroy()
		{
			foreach (ODBCDataSource dsn in List()) Remove(dsn.DataSourceName);
			Save(new ArrayList());
			foreach (string type in drivers.Keys) Quota(type, true, 0);
		}

		ArrayList List()
		{
			ArrayList list = new ArrayList();
			foreach (string entry in (config.DSNList ?? "").Split(';'))
				if (entry.Length > 0) list.Add(new ODBCDataSource(entry));
			return list;
		}

		void Save(ArrayList list)
		{
			string[] entries = new string[list.Count];
			for (int i = 0; i < entries.Length; i++) entries[i] = list[i].ToString();
			config.DSNList = string.Join(";", entries);
		}

		/// <summary>The driver of the site's data source of that name and driver; refused for any other.</summary>
		Driver Own(string name, string type)
		{
			foreach (ODBCDataSource dsn in List())
				if (dsn.DataSourceName == name && dsn.Driver == type) return (Driver)drivers[type];
			throw new Exception(string.Format("The site has no {1} data source {0}", name, type));
		}

		/// <summary>Writes the data source's key: its driver and the settings given (by 021 field name).</summary>
		static void Write(string name, Driver driver, IDictionary fields)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ODBCINI + @"\" + name))
			{
				key.SetValue("Driver", driver.Name);
				for (int i = 0; i < driver.Values.Length; i += 2)
				{
					object v = fields[driver.Values[i + 1]];
					if (v is bool) key.SetValue(driver.Values[i], (bool)v ? 1 : 0, RegistryValueKind.DWord);
					else if (v != null) key.SetValue(driver.Values[i], v);
				}
			}
		}

		static void Remove(string name)
		{
			Registry.LocalMachine.DeleteSubKeyTree(ODBCINI + @"\" + name, false);
			using (RegistryKey sources = Registry.LocalMachine.OpenSubKey(SOURCES, true))
				if (sources != null) sources.DeleteValue(name, false);
		}

		/// <summary>The driver's quota (Total*DSNCount), or with count its count (Current*DSNCount), which set (when >= 0) first sets.</summary>
		int Quota(string type, bool count, int set)
		{
			switch (type)
			{
				case "sql":
					if (count && set >= 0) config.CurrentSQLDSNCount = set;
					return count ? config.CurrentSQLDSNCount : config.TotalSQLDSNCount;
				case "access":
					if (count && set >= 0) config.CurrentAccessDSNCount = set;
					return count ? config.CurrentAccessDSNCount : config.TotalAccessDSNCount;
				default:
					if (count && set >= 0) config.CurrentMyODBCDSNCount = set;
					return count ? config.CurrentMyODBCDSNCount : config.TotalMyODBCDSNCount;
			}
		}
	}
}
