using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;

using Minonex.Lib; 
using Minonex.Lib.Backend; 



namespace Minonex.Services.MSDE.backend
{
	/// <summary>
	/// Per-site MSDE component that forwards each operation to MSDEServer, in-process or over
	/// remoting.
	/// </summary>
	public class MSDEVirtualServiceComponent : VirtualServiceComponent
	{
		SiteData site;
		MSDERemoteInterface server;
		internal MSDEVSCConfig config = null;
		
		[ Import("homedir", PluginType.DefaultConfManager) ]
		private StringProperty HomeDirectory = null;

		[ Import("AnonymousUserName", "w3svc") ]
		private StringProperty AnonymousUserName = null;
			
		//MainAdmin plugins
		[ Import("GetMainAdminData", PluginType.ConfigManager, "ConfigManager") ]
		private ConfigGetMainAdminData GetMainAdminData = null;		

		public MSDEVirtualServiceComponent
			(
			VirtualServiceComponentData vscData,
			IVirtualService vs,
			SiteData site
			) : base(vscData, vs, site)
		{
			this.site = site;

			//create remote objects
			if (Constants.APPLIANCE_MODE)
			{
				// Appliance mode runs the server in-process, with no remoting.
				server = new MSDEServer();
			}
			else
			{
				try
				{
					// The URL names the component's server. The proxy is only created here;
					// connection errors surface on the first call.
					server = (MSDERemoteInterface)Activator.GetObject 
						(
						typeof(MSDERemoteInterface), 
						"tcp://" + vscData.ServerName + ":19638/MSDE"
						);
				}
				catch(Exception e)
				{
					Exception ex = new Exception("Can't create proxy for Urchin Remote Object", e);
					throw ex;
				}
			}
		}

		/// <summary> 
		/// Create a hash table and fill it with default values, to be passed as reference
		/// to remote objects as needed
		/// </summary>
		/// <returns>Hashtable</returns>
		private Hashtable FillHashTable()
		{
			Hashtable ht = new Hashtable();
			ht.Add("homedir", HomeDirectory.Invoke());

			if (Constants.APPLIANCE_MODE)
			{ 
				// The anonymous account is qualified with the machine name in appliance mode and
				// with the USERDOMAIN domain otherwise.
				ht.Add("AnonymousUserName", System.Environment.MachineName + @"\" + AnonymousUserName.Invoke());
			}
			else
			{
				ht.Add("AnonymousUserName", System.Environment.GetEnvironmentVariable("USERDOMAIN") + @"\" + AnonymousUserName.Invoke());
			}

			ht.Add("AdminUserName", site.AdminUserName);
			ht.Add("SiteName", site.Name);
			return ht;
		}
		
		[ExecutionTimeout(ExecutionTimeoutType.Large)]
		public override void Provision()
		{
			Hashtable ht = FillHashTable();
			// The admin password is fetched fresh from the config manager rather than stored, so
			// it always reflects the latest change.
			UserData data = GetMainAdminData.Invoke(site.OUID);
			ht.Add("AdminUserPassword", data.Password);
			
	        ActionLog.Info("Provisioning MSDE for Organization " + site.Name);	        
	        server.Provision(ref ht);
		}

		[ExecutionTimeout(ExecutionTimeoutType.XLarge)]
		public override void Destroy()
		{
			try
			{
				Hashtable ht = FillHashTable();
				ActionLog.Info("Removing MSDE for Organization {0}", site.Name);
				// Destroy failures are logged and swallowed so site removal can continue.
				server.Destroy(ref ht);
            }
			catch(Exception e)
			{
				ActionLog.Warn("Failed to remove database from MSDE. Error : {0}", e.Message);
			}
		}
		
		public override void Start()
		{
			Hashtable ht = FillHashTable();
			UserData data = GetMainAdminData.Invoke(site.OUID);
			ht.Add("AdminUserPassword", data.Password);

			ActionLog.Info("Starting MSDE for Organization " + site.Name);
			server.Start(ref ht);
		}
		

		public override void Stop()
		{
			Hashtable ht = FillHashTable();

			ActionLog.Info("Stopping MSDE for Organization " + site.Name);
			server.Stop(ref ht);
		}

		public override void ChangeMainAdminPassword(string username, string password)
		{
			Hashtable ht = new Hashtable();
			// The raw site name is passed; SetPassword does not use it.
			ht.Add("SiteName", site.Name);
			ht.Add("AdminUserName", username);
			ht.Add("AdminUserPassword", password);
			server.SetPassword(ref ht);
		}

		/// <summary>
		///  Used by clients to get a list of dbs owned by this org.
		///  Format of the returned hashtable
		///  key is the db name, value is db user's name
		/// </summary>
		/// <returns>Hashtable</returns>
		[SvcMethod(UpdateMode.ReadOnly)]
		public Hashtable ListDatabases()
		{
			Hashtable ds = new Hashtable();
			//return the database associated with this OU
			string dbname = site.Name.Replace(".","_");
			// Always exactly one entry: one database per site.
			ds.Add(dbname, site.AdminUserName);
			return ds;
		}

		
		/// <summary>
		///  Used by clients to export (take a backup of) sql data.
		/// </summary>
		/// <param name="datafolderpath">Path to the folder where data should be exported to</param>
		[ExecutionTimeout(ExecutionTimeoutType.XLarge)]
		public override void Export(string datafolderpath)
		{
			ActionLog.Info("MSDEVirtualServiceComponent :: Export called");
			// Backup is issued from msdb, so the site database is not the connection context.
			SqlConnection conn = new SqlConnection("Initial Catalog=msdb;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
			try
			{
				string dbname = site.Name.Replace(".","_");
				// The file is named after the database, e.g. "D:\exp\www_example_com.dat"; Import
				// expects this same name.
				string backupFile = String.Format("{0}\\{1}.dat", datafolderpath, dbname);

				//connect to database
				conn.Open();

				SqlCommand cmd = new SqlCommand
					(
					"BACKUP DATABASE  [" + MSDEServer.EscapeIdentifier(dbname) + 
					"] TO DISK = '" + MSDEServer.EscapeLiteral(backupFile) + "'  " + 
					"WITH FORMAT,  NAME = 'Full Backup of " + MSDEServer.EscapeLiteral(backupFile) + " ' ",
					conn
					);

				cmd.ExecuteNonQuery();
				ActionLog.Info("MSDEVirtualServiceComponent :: Export SUCCESSFUL");
			}
			catch(Exception e)
			{
				// Failures are logged and rethrown.
				ActionLog.Warn("Unable to export file system data. Error: {0}", e.Message);
				throw;
			}
			finally
			{
				conn.Close();
			}
		}


		/// <summary>
		///  Used by clients to import (restore from a backup) sql data.
		/// </summary>
		/// <param name="datafolderpath">Path to the folder where data should be imported from</param>
		[ExecutionTimeout(ExecutionTimeoutType.XLarge)]
		public override void Import(string datafolderpath)
		{
			ActionLog.Info("MSDEVirtualServiceComponent :: Import called");
			SqlConnection conn = new SqlConnection("Initial Catalog=msdb;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
			try
			{
				string dbname = site.Name.Replace(".","_");
				string backupFile = String.Format("{0}\\{1}.dat", datafolderpath, dbname);

				//connect to database
				conn.Open();

				//kill all active connections for this database - else, restore may fail saying that database is in use.
				KillDBProcesses(conn, dbname);
				
				// Restore needs exclusive access, so it runs after the KillDBProcesses call above.
				SqlCommand cmd = new SqlCommand("RESTORE DATABASE  [" + MSDEServer.EscapeIdentifier(dbname) + "] FROM DISK = '" + MSDEServer.EscapeLiteral(backupFile) + "'", conn);
				cmd.ExecuteNonQuery();
				
				//Sync DB user's server login because import drops that data
				//Synching these permissions, will enable tools like MS-Access to work properly
				SyncDBPermissionAfterImport();
				ActionLog.Info("MSDEVirtualServiceComponent :: Import SUCCESSFUL.");
			}
			catch(Exception e)
			{
				ActionLog.Warn("Unable to import file system data. Error: {0}", e.Message);
				throw;
			}
			finally
			{
				conn.Close();
			}
		}


		/// <summary>
		///  Sync db username with server's logins
		///  Initially used by Import
		/// </summary>
		private void SyncDBPermissionAfterImport()
		{
			Hashtable ht = FillHashTable();
			UserData data = GetMainAdminData.Invoke(site.OUID);
			ht.Add("AdminUserPassword", data.Password);
			server.SyncDBPermissionAfterImport(ht);
		}
		
		/// <summary>
		///  Kill active db connections		
		///  Initially used by Import
		/// </summary>
		/// <param name="conn"></param>
		/// <param name="dbname"></param>
		private void KillDBProcesses(SqlConnection conn, string dbname)
		{
			// Switches to master, so this connection is not itself a session in the target
			// database.
			DataSet ds = new DataSet();			
			try
			{
				//identify 'master' database as context
				SqlCommand cmd = new SqlCommand("use master ", conn);
				cmd.ExecuteNonQuery();

				//get the process-ids of all the connected users in system
				int spid;
				SqlDataAdapter dtaProcessId = new SqlDataAdapter("select spid from sysprocesses sproc, " +
					"sysdatabases sdb where  sproc.dbid = sdb.dbid and sdb.name = @dbname",conn);
				dtaProcessId.SelectCommand.Parameters.Add("@dbname", SqlDbType.NVarChar, 128).Value = dbname;
				dtaProcessId.Fill(ds);
				foreach(DataRow row in ds.Tables[0].Rows)
				{
					spid = Convert.ToInt32(row["spid"]);
					cmd = new SqlCommand("KILL " + spid, conn);
					cmd.ExecuteNonQuery();
				}
			}
			catch(Exception)
			{
				//do nothing, there are no active connections - data base may be in read-write/shared mode
			}
		}
		
		
		/// <summary>
		/// Setup server login and database user permission for admin and anonymous login.
		/// Anonymous login is created at the time of org provisioning.
		/// Admin login is the main admin of the org. REMEMBER: When the main AD pass is changed,
		/// the latest reference may not be available to the backend, so we need to get the same
		/// from a remote SDP object. 
		/// </summary>
		private void SetDBPermission()
		{
			Hashtable ht = FillHashTable();
			UserData data = GetMainAdminData.Invoke(site.OUID);
			ht.Add("AdminUserPassword", data.Password);
			server.SetDBPermission(ht);
		}

		/// <summary>
		///  Used by WebHosting's vsc to give perms to MSDE data folder, during provisioning
		/// </summary>
		[ Import ("ResetVSCPermissions", PluginType.DefaultConfManager, "WebHosting") ]
		private void ResetVSCPermissions()
		{
			Minonex.Lib.LocalLog.Info("**msde: ResetVSCPermissions called");
			server.SetFSPermission(HomeDirectory.Invoke() + @"\mssql");
		}
	}
}
