/*
 * Creates and deletes SQL Server databases on a hosted site from an XML request. Provision and
 * Destroy log in with the ServerAdmin role, then look up the site named by the sitename property.
 * If the site is found, they search its services for components named "mssql" and invoke a remote
 * method on each with the database name. If the site or the component is missing, nothing happens
 * and nothing is printed. Update, info, export and import do nothing.
 */
using System;

namespace Minonex.WinPro.CLI
{
	public class MSSQLDatabase :IObjectOperations
	{
		public MSSQLDatabase()
		{
		}
		public void Provision(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside Add Database");
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[1];
			roles[0] = Minonex.WVH.LoginRole.ServerAdmin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			CreateDatabase(root);
		}

		public void Destroy(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside Delete Database");
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[1];
			roles[0] = Minonex.WVH.LoginRole.ServerAdmin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			DeleteDatabase(root);
		}

		public void UpdateItems(Minonex.Lib.WVH.EXMLNode root)
		{

		}

		public void GetInfo(Minonex.Lib.WVH.EXMLNode root)
		{

		}
		public void Export(Minonex.Lib.WVH.EXMLNode root)
		{

		}

		public void Import(Minonex.Lib.WVH.EXMLNode root)
		{

		}

		/// <summary>
		/// The database name is prefixed with the site name, with dots replaced. For example,
		/// sitename "a.b" and databasename "shop" give "a_b_db___shop".
		/// </summary>
		private void CreateDatabase(Minonex.Lib.WVH.EXMLNode root)
		{
			string databasename="";
			databasename = Operation.GetPropertyValue(root,"databasename");

			string sitename = Operation.GetPropertyValue(root,"sitename");
			Minonex.WVH.SiteInfo info = new Minonex.WVH.SiteInfo();
			info = Minonex.Client.Backend.ProvEngine.GetSiteInfo(new Minonex.WVH.OUKey(sitename));
			if(info != null)
			{
				databasename = sitename.Replace(".","_") + "_db___" + databasename;
				foreach(Minonex.WVH.VirtualServiceInfo vsi in info.Services)
				{
					foreach(Minonex.WVH.VirtualServiceComponentData svcData in vsi.VirtualServiceComponents)
					{
						if(svcData.Name == "mssql")
						{
							// The engine receives the database name as its only argument to the
							// named service method.
							object [] parameters = { databasename};

							try
							{
								Minonex.Client.Backend.ProvEngine.InvokeSvcMethodOnSite(new Minonex.WVH.VirtualServiceComponentKey(svcData.VirtualServiceComponentID.ID), "AddMSSQLDatabase", parameters);
								LocalLog.Log("Database created");
							}
							catch(Exception e)
							{
								Console.WriteLine("Cannot create database." + e.Message);
							}
							// The break leaves only the inner component loop, so a second service
							// that also has an "mssql" component gets its own call.
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Deletion passes the databasename property as given, without the site prefix that
		/// creation adds. The component's EnableDBMgmt config entry must first parse as true.
		/// Otherwise the thrown message is printed and nothing is deleted.
		/// </summary>
		private void DeleteDatabase(Minonex.Lib.WVH.EXMLNode root)
		{
			string databasename="";
			databasename = Operation.GetPropertyValue(root,"databasename");

			string sitename = Operation.GetPropertyValue(root,"sitename");

			Minonex.WVH.SiteInfo info = new Minonex.WVH.SiteInfo();
			info = Minonex.Client.Backend.ProvEngine.GetSiteInfo(new Minonex.WVH.OUKey(sitename));
			if(info != null)
			{
				foreach(Minonex.WVH.VirtualServiceInfo vsi in info.Services)
				{
					foreach(Minonex.WVH.VirtualServiceComponentData svcData in vsi.VirtualServiceComponents)
					{
						if(svcData.Name == "mssql")
						{
							object [] parameters = { databasename};

							try
							{
								if(svcData.config["EnableDBMgmt"] == null || !bool.Parse(svcData.config["EnableDBMgmt"].ToString()))
								{
									throw new Exception("Microsoft SQL Server 2005 Database Management is not enabled for this site.");
								}
								Minonex.Client.Backend.ProvEngine.InvokeSvcMethodOnSite(new Minonex.WVH.VirtualServiceComponentKey(svcData.VirtualServiceComponentID.ID), "DeleteMSSQLDatabase", parameters);
								LocalLog.Log("Database deleted");
							}
							catch(Exception e)
							{
								Console.WriteLine("Cannot delete database." + e.Message);
							}
							break;
						}
					}
				}
			}
		}
	}
}
