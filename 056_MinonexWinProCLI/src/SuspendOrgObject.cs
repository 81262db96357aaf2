using System;

namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Handler for the "suspendorg" object type: suspends or resumes a site through the engine's
	/// SuspendSiteServicesForCLI. Properties: sitename; applysettingson, the engine's flags (1: what
	/// the site holds, 2: the site itself, 3: both); issuspended, true to suspend and false to resume.
	/// </summary>
	public class SuspendOrgObject : IObjectOperations
	{
		public SuspendOrgObject()
		{
		}
		public void Provision(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside Suspend site");
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[2];
			roles[0] = Minonex.WVH.LoginRole.Admin;
			roles[1] = Minonex.WVH.LoginRole.ResellerAdmin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			string name = Operation.GetPropertyValue(root, "sitename");
			string applysettingson = Operation.GetPropertyValue(root, "applysettingson");
			string issuspended = Operation.GetPropertyValue(root, "issuspended");
			if(name == null || applysettingson == null || issuspended == null)
			{
				throw new MissingPropertyException(name == null ? "sitename" : applysettingson == null ? "applysettingson" : "issuspended");
			}
			Minonex.Client.Backend.ProvEngine.SuspendSiteServicesForCLI(new Minonex.WVH.OUKey(name), int.Parse(applysettingson), bool.Parse(issuspended));
			LocalLog.Log((bool.Parse(issuspended) ? "suspended " : "resumed ") + name);
		}
		public void Destroy(Minonex.Lib.WVH.EXMLNode root)
		{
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
	}
}
