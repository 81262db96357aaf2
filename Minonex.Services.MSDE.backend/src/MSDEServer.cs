/*
 * Implements the remote interface against the local default SQL Server instance. Most public
 * methods read names from the hashtable and turn the site name into the database name by replacing
 * dots with underscores. The database methods each open their own non-pooled,
 * Windows-authenticated connection, run statements through ExecuteQuery, and close the connection
 * in finally. Values placed into SQL text go through one of three escape helpers, chosen by how
 * the value is quoted. When a SQL error stops Destroy, removal is handed to a SQL Agent job.
 */
using System;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Management; 
using Minonex.Lib;
using Minonex.Lib.Backend; 


namespace Minonex.Services.MSDE.backend
{
	/// <summary>
	/// Deriving from MarshalByRefObject lets remoting give callers a proxy, so calls run on the
	/// host where this object lives.
	/// </summary>
	public class MSDEServer : System.MarshalByRefObject, MSDERemoteInterface
	{		
		public MSDEServer ()
		{
		}
		
		public void Provision(ref System.Collections.Hashtable ht)
		{
			System.Data.SqlClient.SqlConnection conn = null;
			
			string sitename = (string)ht["SiteName"];
			string dbname = sitename.Replace(".","_");
			
			string homedir = (string)ht["homedir"];

			string adminusername = (string)ht["AdminUserName"];
			string adminuserpassword = (string)ht["AdminUserPassword"];
			string anonymoususer  = (string)ht["AnonymousUserName"];			
			
			try
			{
				// SetFSPermission runs only when the folder is created here, so a folder that
				// already exists keeps its current rights.
				if(!Directory.Exists(homedir +  @"\mssql"))
				{
					Directory.CreateDirectory(homedir +  @"\mssql");
					SetFSPermission(homedir +  @"\mssql");
				}

				//connect to database
				conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();
				
				//create database
				string qry;
				// The data file goes to homedir\mssql\data.mdf, which is why the folder must exist
				// first; the logical file name is the database name plus "_db".
				qry = "CREATE DATABASE \"" + EscapeQuotedIdentifier(dbname) + "\" ON (NAME = '" + EscapeLiteral(dbname) + "_db', " +
				"FILENAME = '" + EscapeLiteral(homedir) + @"\mssql\data.mdf')";
				ExecuteQuery(qry, conn);
				
				//Change context
				conn.ChangeDatabase(dbname);

				// create admin user			
				qry = "EXEC sp_addlogin '" + EscapeLiteral(adminusername) + "', '" + EscapeLiteral(adminuserpassword) + "'";
				// The order matters: the SQL login must exist before sp_grantdbaccess can map a
				// database user to it, and the user must exist before GRANT ALL.
				ExecuteQuery(qry, conn);
				ExecuteQuery("EXEC sp_grantdbaccess '" + EscapeLiteral(adminusername) + "'", conn);
				ExecuteQuery("GRANT ALL TO [" + EscapeIdentifier(adminusername) + "]", conn);
			
				//Grant permissions to Anonymous user in this database			
				ExecuteQuery("EXEC sp_grantlogin [" + EscapeIdentifier(anonymoususer) + "]", conn);
				ExecuteQuery("EXEC sp_grantdbaccess '" + EscapeLiteral(anonymoususer) + "'", conn);
				ExecuteQuery("GRANT ALL TO [" + EscapeIdentifier(anonymoususer) + "]", conn);
			}
			catch(System.Exception e)
			{
				// Rollback: log the error, then try to undo the work. Errors during rollback are
				// swallowed, so the original exception is the one that propagates.
				ActionLog.Info(e.Message);
				try
				{
					if(conn != null && conn.State == System.Data.ConnectionState.Open)
					{
						// A database cannot be dropped while it is this connection's current
						// database, so the context moves back to master first.
						conn.ChangeDatabase("master");
						ExecuteQuery("DROP DATABASE [" + EscapeIdentifier(dbname) + "]", conn);
					}
					if(Directory.Exists(homedir +  @"\mssql"))
					{
						Directory.Delete(homedir +  @"\mssql");
					}
				}
				catch{}
				throw e;
			}
			finally
			{
				// conn is still null if the folder steps throw before the connection is made.
				if(conn != null && conn.State == System.Data.ConnectionState.Open)
				{
					conn.Close();
				}
			}
		}
		
		public void Destroy(ref System.Collections.Hashtable ht)
		{
			System.Data.SqlClient.SqlConnection conn = null;
			
			string sitename = (string)ht["SiteName"];
			string dbname = sitename.Replace(".","_");
			
			string homedir = (string)ht["homedir"];
			string adminuser = (string)ht["AdminUserName"];
			string anonymoususername = (string)ht["AnonymousUserName"];			

			try
			{
				//connect to database
				conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();

				DataSet ds = new DataSet();

				try
				{
					//get the process-ids of all the connected users in system
					int spid;
					// Kills every session using the site database so sp_dbremove is not blocked by
					// open connections; any error in this block is ignored and removal goes on.
					SqlDataAdapter dtaProcessId = new SqlDataAdapter("select spid from sysprocesses sproc, " +
						"sysdatabases sdb where  sproc.dbid = sdb.dbid and sdb.name = @dbname",conn);
					dtaProcessId.SelectCommand.Parameters.Add("@dbname", SqlDbType.NVarChar, 128).Value = dbname;
					dtaProcessId.Fill(ds);
					// This connection's current database is master, so its own session is not
					// among the rows.
					foreach(DataRow row in ds.Tables[0].Rows)
					{
						// spid is converted to an int before it is added to the KILL text.
						spid = Convert.ToInt32(row["spid"]);
						ExecuteQuery("KILL " + spid, conn);
					}
				}
				catch{}

				// The steps run in order: remove the database, drop the admin SQL login, revoke
				// the anonymous Windows login, then delete the folder and its contents.
				ExecuteQuery("EXEC sp_dbremove \"" + EscapeQuotedIdentifier(dbname) + "\"" , conn);
				ExecuteQuery("EXEC sp_droplogin '" + EscapeLiteral(adminuser) + "'", conn);
				ExecuteQuery("EXEC sp_revokelogin '" + EscapeLiteral(anonymoususername) + "'", conn);
				Directory.Delete(homedir + @"\mssql", true);	
			}
			catch(System.Data.SqlClient.SqlException e)
			{
				// Only SqlException is caught here: it is logged and a job is scheduled to retry
				// the database removal. Other exceptions, such as IO errors from the folder
				// delete, reach the caller after finally.
				ActionLog.Err("MSDE destroy failed: " + e.Message);
				AddDeleteJob(dbname);
			}
			finally
			{
				if(conn != null && conn.State == System.Data.ConnectionState.Open)
				{
					conn.Close();
				}
			}
		}

		public void Start(ref System.Collections.Hashtable ht)
		{
			System.Data.SqlClient.SqlConnection conn = null;

			string sitename = ((string)ht["SiteName"]).Replace(".","_");
			
			string adminuser = (string)ht["AdminUserName"];
			string anonymoususer = (string)ht["AnonymousUserName"];
			string adminpass = (string)ht["AdminUserPassword"];
			
			
			try
			{
				//connect to database
				conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				// Start reverses Stop: it grants the Windows login again at server level while in
				// master, then switches to the site database so GRANT ALL can lift the DENY ALL
				// that Stop put on the admin user.
				conn.Open();
				//Grant permissions to Anonymous user :: for FrontPage
				ExecuteQuery("EXEC sp_grantlogin [" + EscapeIdentifier(anonymoususer) + "]", conn);
			
				// Enable permission to login for admin user in this database
				conn.ChangeDatabase(sitename);
				ExecuteQuery("GRANT ALL TO [" + EscapeIdentifier(adminuser) + "]", conn );
			}
			catch(System.Exception e)
			{
				ActionLog.Info(e.Message);
				throw e;
			}
			finally
			{
				if(conn != null && conn.State == System.Data.ConnectionState.Open)
				{
					conn.Close();
				}			
			}
		}
		
		
		public void Stop(ref System.Collections.Hashtable ht)
		{
			System.Data.SqlClient.SqlConnection conn = null;
			
			string dbname = ((string)ht["SiteName"]).Replace(".","_");
			
			string adminuser= (string)ht["AdminUserName"];
			string anonymoususer = (string)ht["AnonymousUserName"];
			
			try
			{
				//connect to database
				conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();
				//Deny permissions to Anonymous user
				ExecuteQuery("EXEC sp_denylogin [" + EscapeIdentifier(anonymoususer) + "]", conn);
			
				// Remove login permission for the admin user in this database
				conn.ChangeDatabase(dbname);
				// Takes every right in the site database away from the admin user; the admin's SQL
				// login itself stays enabled.
				ExecuteQuery("DENY ALL TO [" + EscapeIdentifier(adminuser) + "]", conn );
			}
			catch(System.Exception e)
			{
				ActionLog.Info(e.Message);
				throw e;
			}
			finally
			{
				if(conn != null && conn.State == System.Data.ConnectionState.Open)
				{
					conn.Close();
				}			
			}
		}
		
		public void SetPassword(ref System.Collections.Hashtable ht)
		{
			System.Data.SqlClient.SqlConnection conn = null;
			
			string dbname = (string)ht["SiteName"];
			
			string adminuser = (string)ht["AdminUserName"];
			string adminpass = (string)ht["AdminUserPassword"];

			try
			{
				//connect to database
				conn = new SqlConnection("Initial Catalog=master;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();

				// sp_password takes the old password, the new password and the login name; NULL
				// for the old one sets the new one directly. Only the server login changes, so no
				// database context is needed.
				ExecuteQuery("EXEC sp_password NULL,'" + EscapeLiteral(adminpass) + "', '" + EscapeLiteral(adminuser)  + "'", conn );
			}
			catch(System.Exception e)
			{
				ActionLog.Warn(e.Message);
				throw e;
			}
			finally
			{
				if(conn != null && conn.State == System.Data.ConnectionState.Open)
				{
					conn.Close();
				}			
			}
		}
		
		/// <summary>
		/// Sets up a SQL Agent job in msdb, named after the database, whose only step runs
		/// sp_dbremove on it. The schedule is daily, repeating every hour; the job is deleted when
		/// it succeeds (delete_level 1), and it is started at once.
		/// </summary>
		private void AddDeleteJob(string dbname)
		{
			try
			{
				SqlConnection jobconn = new SqlConnection("Initial Catalog=msdb;Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				jobconn.Open();
				ExecuteQuery("EXEC sp_add_job @job_name = '" + EscapeLiteral(dbname) + "'," +
					"@enabled = 1," +
					"@description = '" + EscapeLiteral(dbname) + "'," +
					"@delete_level = 1" , jobconn);
				// The step command is a string literal inside this statement, so the name is
				// escaped for brackets first and then for quotes. For example, a'b]c becomes
				// [a''b]]c].
				ExecuteQuery("EXEC sp_add_jobstep @job_name = '" + EscapeLiteral(dbname) + "'," +
					"@step_name = '1'," +
					"@subsystem = 'TSQL'," +
					"@command = 'exec sp_dbremove [" + EscapeLiteral(EscapeIdentifier(dbname)) + "]'," +
					"@retry_attempts = 1", jobconn);
				ExecuteQuery("EXEC sp_add_jobschedule @job_name = '" + EscapeLiteral(dbname) + "'," +
					"@name = '" + EscapeLiteral(dbname) + "'," +
					"@freq_type = 4," +
					"@freq_interval = 1," +
					"@freq_subday_type = 8," +
					"@freq_subday_interval = 1" , jobconn);
				ExecuteQuery("EXEC sp_add_jobserver @job_name = '" + EscapeLiteral(dbname) + "'," +
					"@server_name = '(local)'" , jobconn);
				ExecuteQuery("EXEC sp_start_job @job_name = '" + EscapeLiteral(dbname) + "'" , jobconn);
			}
			catch(System.Exception e)
			{
				// Failures are only logged, so Destroy still returns normally.
				ActionLog.Err("AddDeleteJob failed : " + e.Message);
			}
		}
		
		public void SetDBPermission(System.Collections.Hashtable ht)
		{
			System.Data.SqlClient.SqlConnection conn = null;

			string sitename = (string)ht["SiteName"];
			string dbname = sitename.Replace(".","_");

			string homedir = (string)ht["homedir"];

			string adminusername = (string)ht["AdminUserName"];
			string adminuserpassword = (string)ht["AdminUserPassword"];
			string anonymoususer  = (string)ht["AnonymousUserName"];			
			
			try
			{
				//connect to database
				conn = new SqlConnection("Initial Catalog=" + dbname + ";Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();
				
				//Grant permissions to admin user
				ExecuteQuery("EXEC sp_revokedbaccess '" + EscapeLiteral(adminusername) + "'", conn);
				ExecuteQuery("EXEC sp_grantdbaccess '" + EscapeLiteral(adminusername) + "'", conn);
				ExecuteQuery("GRANT ALL TO [" + EscapeIdentifier(adminusername) + "]", conn);
			
				//Grant permissions to Anonymous user in this database			
				ExecuteQuery("EXEC sp_grantlogin [" + EscapeIdentifier(anonymoususer) + "]", conn);
				ExecuteQuery("EXEC sp_grantdbaccess '" + EscapeLiteral(anonymoususer) + "'", conn);
				ExecuteQuery("GRANT ALL TO [" + EscapeIdentifier(anonymoususer) + "]", conn);				
			}
			catch(System.Exception e)
			{
				ActionLog.Info(e.Message);
			}
			finally
			{
				conn.Close();
			}
		}
		
		public void SetFSPermission(string filepath)
		{
			string startAccount = "";
			ManagementScope ms;
			ms = new ManagementScope(@"\\Localhost\root\cimv2");
			// Uses WMI to find the account that the MSSQLSERVER service runs as, so that the
			// account can get rights on the folder.
			ObjectQuery objectQuery = new ObjectQuery("select * from Win32_Service where Name='MSSQLSERVER'");
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(ms,objectQuery);
			ManagementObjectCollection moc = searcher.Get();
			foreach(ManagementObject mo in moc)
			{
				// If several services match, the last one wins; if none match, the account stays
				// empty and the permission step is skipped.
				startAccount = (string)mo["startname"];
			}
			
			// Nothing is granted for LocalSystem, for an empty or null start name, or when the
			// folder does not exist.
			if(startAccount != null && startAccount != "" && startAccount != "LocalSystem")
			{
				PermissionsInfo[] pInfoArr = new PermissionsInfo[1];
				FSPermissions fsp = new FSPermissions();

				if(Directory.Exists(filepath))
				{
					ActionLog.Info("Setting permissions");
					// Strips a local ".\" prefix from the start name, e.g. ".\sqlsvc" becomes
					// "sqlsvc".
					if(startAccount.StartsWith(@".\"))
						startAccount = startAccount.Remove(0, 2);
					pInfoArr[0] = new PermissionsInfo(startAccount);
					fsp.AddFSPermissions(filepath, true, pInfoArr);
				}
			}
		}		
		
		public void SyncDBPermissionAfterImport(System.Collections.Hashtable ht)
		{
			System.Data.SqlClient.SqlConnection conn = null;

			string sitename = (string)ht["SiteName"];
			string dbname = sitename.Replace(".","_");

			string homedir = (string)ht["homedir"];

			string adminusername = (string)ht["AdminUserName"];
			string adminuserpassword = (string)ht["AdminUserPassword"];
			string anonymoususer  = (string)ht["AnonymousUserName"];			
			
			try
			{
				//connect to database
				conn = new SqlConnection("Initial Catalog=" + dbname + ";Data Source=(local);Trusted_Connection=Yes;Pooling=false");
				conn.Open();
			
				// After a restore, the database user named after the admin may not be linked to
				// this server's login of the same name; 'update_one' links them again. The
				// anonymous steps are the same as in Provision, and errors are logged, not
				// rethrown.
				ExecuteQuery("EXEC sp_change_users_login 'update_one', '" + EscapeLiteral(adminusername) + "', '" + EscapeLiteral(adminusername) + "'", conn);

				//Grant permissions to Anonymous user in this database			
				ExecuteQuery("EXEC sp_grantlogin [" + EscapeIdentifier(anonymoususer) + "]", conn);
				ExecuteQuery("EXEC sp_grantdbaccess '" + EscapeLiteral(anonymoususer) + "'", conn);
				ExecuteQuery("GRANT ALL TO [" + EscapeIdentifier(anonymoususer) + "]", conn);				
			}
			catch(System.Exception e)
			{
				ActionLog.Info(e.Message);
			}
			finally
			{
				conn.Close();
			}
		}


		/// <summary>
		/// Returns the CommandTimeOut registry value as an int, or -1 if the value is absent.
		/// Exceptions, such as a missing key, reach the caller.
		/// </summary>
		private int GetTimeOutValue()
		{
			Microsoft.Win32.RegistryKey hklm = Microsoft.Win32.Registry.LocalMachine;
			Microsoft.Win32.RegistryKey subkey = hklm.OpenSubKey(@"SOFTWARE\Minonex\WEBppliance\");
			object obj = subkey.GetValue("CommandTimeOut");
			if(obj != null)
			{
				subkey.Close();
				return Convert.ToInt32(obj);
			}
			
			subkey.Close();
			return -1;
		}				
		

		private void ExecuteQuery(string query, SqlConnection conn)
		{
			SqlCommand cmd = new SqlCommand(query,conn);
			try
			{
				// The registry is read on every call; only a positive value replaces the command's
				// default timeout, and any registry error is swallowed so the statement still
				// runs.
				int commandTimeOut = GetTimeOutValue();
				if(commandTimeOut > 0)
				{
					cmd.CommandTimeout = commandTimeOut;
				}
			}
			catch{}
			cmd.ExecuteNonQuery();
		}

		internal static string EscapeLiteral(string value)
		{
			// Used for values inside single-quoted literals: each quote is doubled, so it's
			// becomes it''s. Null is returned as null.
			return value == null ? null : value.Replace("'", "''");
		}

		internal static string EscapeIdentifier(string value)
		{
			// Used for values inside [brackets]: each ] is doubled, so a]b becomes a]]b.
			return value == null ? null : value.Replace("]", "]]");
		}

		internal static string EscapeQuotedIdentifier(string value)
		{
			// Used for values inside double-quoted identifiers: each " is doubled.
			return value == null ? null : value.Replace("\"", "\"\"");
		}
	}
}
