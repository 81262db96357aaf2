/*
 * Handles add, delete, edit and list requests for database tool records from a parsed XML request.
 * Each public entry point logs in to the backend with the credentials stored statically on
 * Operation and a role list, then hands the XML root to a private worker. The worker reads named
 * property elements and calls the provisioning engine. Worker failures are caught and printed to
 * the console rather than rethrown. Export and Import do nothing.
 */
using System;

namespace Minonex.WinPro.CLI
{
	public class DatabaseToolObject :IObjectOperations
	{
		public DatabaseToolObject()
		{
		}
		/// <summary>
		/// Login is outside any try block, so a login failure propagates to the caller; errors
		/// inside CreateDatabaseTool are only printed.
		/// </summary>
		public void Provision(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside Add Database Tool");
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[1];
			roles[0] = Minonex.WVH.LoginRole.Admin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			CreateDatabaseTool(root);
		}

		public void Destroy(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside Delete Database Tool");
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[1];
			roles[0] = Minonex.WVH.LoginRole.Admin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			DeleteDatabaseTool(root);
		}

		public void UpdateItems(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside Update Database Tool");
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[1];
			roles[0] = Minonex.WVH.LoginRole.Admin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			UpdateDatabaseTool(root);
		}

		/// <summary>
		/// Unlike the other entry points, listing also accepts the ResellerAdmin role.
		/// </summary>
		public void GetInfo(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside GetInfo Database Tool");
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[2];
			roles[0] = Minonex.WVH.LoginRole.Admin;
			roles[1] = Minonex.WVH.LoginRole.ResellerAdmin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			GetInfoDatabaseTool(root);
		}

		public void Export(Minonex.Lib.WVH.EXMLNode root)
		{
		}
		public void Import(Minonex.Lib.WVH.EXMLNode root)
		{

		}

		/// <summary>
		/// Builds a new record from the toolname, tooltype, target and helptarget properties and
		/// submits it with the "add" action. Only the two exact type strings pass the check; a
		/// missing tooltype property comes back as null and is rejected too.
		/// </summary>
		private void CreateDatabaseTool(Minonex.Lib.WVH.EXMLNode root)
		{
			try
			{
				string toolname = Operation.GetPropertyValue(root,"toolname");
				string tooltype = Operation.GetPropertyValue(root, "tooltype");
				string target = Operation.GetPropertyValue(root, "target");
				string help =  Operation.GetPropertyValue(root, "helptarget");
				if(tooltype != "Microsoft SQL Server 2005" && tooltype != "MySQL")
				{
					throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\"");
				}
				Minonex.WVH.DatabaseToolsData dtd = new Minonex.WVH.DatabaseToolsData();
				dtd.ToolName = toolname;
				dtd.ToolType = tooltype;
				dtd.Target = target;
				dtd.Helptarget = help;
				// New tools are marked as not system generated, which lets the delete and edit
				// paths act on them later.
				dtd.SystemGenerated = 0;
				Minonex.Client.Backend.ProvEngine.EditDatabaseTool(dtd, "add");
			}
			catch(Exception e)
			{
				Console.WriteLine("Could not add tool." + e.Message);
			}
		}

		/// <summary>
		/// Looks up tools whose ToolName equals the given name and acts only on the first match.
		/// Tools flagged SystemGenerated == 1 are refused with a message instead of an exception.
		/// Deletion is by the record's numeric ID converted to a string.
		/// </summary>
		private void DeleteDatabaseTool(Minonex.Lib.WVH.EXMLNode root)
		{
			try
			{
				string toolname = Operation.GetPropertyValue(root,"toolname");
				Minonex.Lib.DataBase.SearchObject so = new Minonex.Lib.DataBase.SearchObject();
				so.AddComparison("ToolName",toolname);
				Minonex.WVH.DatabaseToolsData []dtd;
				dtd = Minonex.Client.Backend.ProvEngine.GetDBToolsListForCLI("", so);
				if(dtd != null && dtd.Length > 0)
				{
					if(dtd[0].SystemGenerated == 1)
					{
						Console.WriteLine("Cannot delete system generated tools.");
					}
					else
					{
						Minonex.Client.Backend.ProvEngine.DeleteDatabaseTool(dtd[0].ID.ID.ToString());
					}
				}
				else
				{
					Console.WriteLine("Specified tool does not exist.");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Could not delete tool." + e.Message);
			}
		}

		/// <summary>
		/// Finds the first tool matching toolname, overwrites its fields and submits it with the
		/// "edit" action. The lookup and the assignment use the same toolname, so this path never
		/// renames a tool: a different name finds a different record or none.
		/// </summary>
		private void UpdateDatabaseTool(Minonex.Lib.WVH.EXMLNode root)
		{
			try
			{
				string toolname = Operation.GetPropertyValue(root,"toolname");
				string tooltype = Operation.GetPropertyValue(root,"tooltype");
				string target = Operation.GetPropertyValue(root, "target");
				string help = Operation.GetPropertyValue(root, "helptarget");

				Minonex.Lib.DataBase.SearchObject so = new Minonex.Lib.DataBase.SearchObject();
				so.AddComparison("ToolName",toolname);
				Minonex.WVH.DatabaseToolsData []dtd;
				dtd = Minonex.Client.Backend.ProvEngine.GetDBToolsListForCLI("", so);

				// The type check runs after the lookup, so an invalid type costs one query but
				// leaves the record untouched.
				if(tooltype != "Microsoft SQL Server 2005" && tooltype != "MySQL")
				{
					throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\"");
				}

				if(dtd != null && dtd.Length > 0)
				{
					if(dtd[0].SystemGenerated == 1)
					{
						Console.WriteLine("Cannot edit system generated tools.");
					}
					else
					{
						dtd[0].ToolName = toolname;
						dtd[0].ToolType = tooltype;
						dtd[0].Target = target;
						dtd[0].Helptarget = help;
						dtd[0].SystemGenerated = 0;
						Minonex.Client.Backend.ProvEngine.EditDatabaseTool(dtd[0], "edit");
						
					}
				}
				else
				{
					Console.WriteLine("Specified tool does not exist.");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Could not Edit tool." + e.Message);
			}
		}

		/// <summary>
		/// Prints every tool, or only those of one type. An empty tooltype means no filter and
		/// passes a null search object. A missing tooltype property yields null, which fails the
		/// check and is reported as an error.
		/// </summary>
		private void GetInfoDatabaseTool(Minonex.Lib.WVH.EXMLNode root)
		{
			try
			{
				string tooltype = Operation.GetPropertyValue(root, "tooltype");

				if(tooltype != "Microsoft SQL Server 2005" && tooltype != "MySQL" && tooltype != "")
				{
					throw new Exception("tooltype must be one of the following: \"Microsoft SQL Server 2005\" or \"MySQL\" or blank[return all tools]");
				}

				Minonex.WVH.DatabaseToolsData []dtd;
				if(tooltype == "")
				{
					dtd = Minonex.Client.Backend.ProvEngine.GetDBToolsListForCLI("",null);		
				}
				else
				{
					Minonex.Lib.DataBase.SearchObject so = new Minonex.Lib.DataBase.SearchObject();
					so.AddComparison("ToolType",tooltype);
					dtd = Minonex.Client.Backend.ProvEngine.GetDBToolsListForCLI("",so);
				}		

				Console.WriteLine("Database Tools List");
				Console.WriteLine("-------------------");
				Console.WriteLine("");
				// Each record prints its ID and name in brackets, then type, target and help
				// target, followed by two blank lines.
				foreach(Minonex.WVH.DatabaseToolsData td in dtd)
				{
					Console.WriteLine("[Tool ID=" + td.ID.ID + "]");
					Console.WriteLine("[ToolName=" + td.ToolName + "]");
					Console.WriteLine("ToolType=" + td.ToolType);
					Console.WriteLine("Target=" + td.Target);
					Console.WriteLine("HelpTarget=" + td.Helptarget);
					Console.WriteLine("");
					Console.WriteLine("");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("Could not retrieve database tools information." + e.Message);
			}
		}
	}
}
