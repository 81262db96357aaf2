using System;
using System.Collections;

namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Handler for the "setconfig" object type: sets entries of the signed-in organization's
	/// "Settings" configuration (category "None", as the control panel's settings page keeps it),
	/// one entry per property, and prints the configuration as it is afterwards. An entry that is
	/// already there keeps its type (e.g. a Boolean stays Boolean); a new one is a string.
	/// </summary>
	public class SetconfigObject : IObjectOperations
	{
		public SetconfigObject()
		{
		}
		public void Provision(Minonex.Lib.WVH.EXMLNode root)
		{
			LocalLog.Log("Inside Set Config");
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[2];
			roles[0] = Minonex.WVH.LoginRole.Admin;
			roles[1] = Minonex.WVH.LoginRole.ResellerAdmin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			SetConfig(root);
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

		private void SetConfig(Minonex.Lib.WVH.EXMLNode root)
		{
			Minonex.Lib.WVH.EDictionary settings = Minonex.Client.Backend.ProvEngine.GetOUConfig("Settings", "None");
			if(settings == null)
			{
				settings = new Minonex.Lib.WVH.EDictionary();
			}
			foreach(Minonex.Lib.WVH.EXMLNode property in root.GetElements("property"))
			{
				string name = property.GetAttribute("name");
				object old = settings[name];
				settings[name] = (old == null) ? (object)property.Text : Convert.ChangeType(property.Text, old.GetType());
			}
			Minonex.Client.Backend.ProvEngine.SetOUConfig("Settings", "None", settings);
			Operation.writeOutPut(Minonex.Client.Backend.ProvEngine.GetOUConfig("Settings", "None"));
		}
	}
}
