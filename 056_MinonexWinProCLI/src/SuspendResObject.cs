using System;

namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Handler for the "suspendreseller" object type: suspends or resumes a reseller through the engine's
	/// SuspendResellerForCLI. Properties: resellername; applysettingson, the engine's flags (1: what
	/// the reseller holds, 2: the reseller itself, 3: both); issuspended, true to suspend and false to resume.
	/// </summary>
	public class SuspendResObject : IObjectOperations
	{
		public SuspendResObject()
		{
		}
		public void Provision(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside Suspend reseller");
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[1];
			roles[0] = Minonex.WVH.LoginRole.Admin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			string name = Operation.GetPropertyValue(root, "resellername");
			string applysettingson = Operation.GetPropertyValue(root, "applysettingson");
			string issuspended = Operation.GetPropertyValue(root, "issuspended");
			if(name == null || applysettingson == null || issuspended == null)
			{
				throw new MissingPropertyException(name == null ? "resellername" : applysettingson == null ? "applysettingson" : "issuspended");
			}
			Minonex.Client.Backend.ProvEngine.SuspendResellerForCLI(new Minonex.WVH.OUKey(name), int.Parse(applysettingson), bool.Parse(issuspended));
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
