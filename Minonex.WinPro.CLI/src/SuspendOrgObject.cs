using System;

namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Handler for the "suspendorg" object type: suspends or resumes a site through the engine's
	/// SuspendSiteServicesForCLI. Properties: sitename; applysettingson, the engine's flags (1: what
	/// the site holds, 2: the site itself, 3: both); issuspended, true to suspend and false to resume.
	/// SuspendResObject does the same for a reseller.
	/// </summary>
	public class SuspendOrgObject : IObjectOperations
	{
		public SuspendOrgObject()
		{
		}
		public void Provision(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside Suspend " + NameProperty);
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = Roles;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			string name = Operation.GetPropertyValue(root, NameProperty);
			string applysettingson = Operation.GetPropertyValue(root, "applysettingson");
			string issuspended = Operation.GetPropertyValue(root, "issuspended");
			if(name == null || applysettingson == null || issuspended == null)
			{
				throw new MissingPropertyException(name == null ? NameProperty : applysettingson == null ? "applysettingson" : "issuspended");
			}
			Suspend(new Minonex.WVH.OUKey(name), int.Parse(applysettingson), bool.Parse(issuspended));
			LocalLog.Log((bool.Parse(issuspended) ? "suspended " : "resumed ") + name);
		}
		protected virtual string NameProperty
		{
			get { return "sitename"; }
		}
		protected virtual Minonex.WVH.LoginRole[] Roles
		{
			get { return new Minonex.WVH.LoginRole[] { Minonex.WVH.LoginRole.Admin, Minonex.WVH.LoginRole.ResellerAdmin }; }
		}
		protected virtual void Suspend(Minonex.WVH.OUKey key, int applysettingson, bool issuspended)
		{
			Minonex.Client.Backend.ProvEngine.SuspendSiteServicesForCLI(key, applysettingson, issuspended);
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
