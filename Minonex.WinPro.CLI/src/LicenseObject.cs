/*
 * Applies a license key from an XML request. Only UpdateItems does work: it logs in as Admin and
 * passes the upper-cased licensekey property to the engine, then logs the engine's reply message.
 * The other operations are empty.
 */
using System;

namespace Minonex.WinPro.CLI
{
	public class LicenseObject : IObjectOperations
	{
		public LicenseObject()
		{
		}
		public void Provision(Minonex.Lib.WVH.EXMLNode root)
		{
			
		}
		public void Destroy(Minonex.Lib.WVH.EXMLNode root)
		{
			
		}
		public void UpdateItems(Minonex.Lib.WVH.EXMLNode root)
		{
			string username = null;
			string password = null;
			Minonex.WVH.LoginRole []roles = new Minonex.WVH.LoginRole[1];
			roles[0] = Minonex.WVH.LoginRole.Admin;
			username = Operation.UserName;
			password = Operation.UserPass;
			Minonex.Client.Backend.LogIn(username,password,roles);
			LocalLog.Log("login done");
			GetNewLicense(root);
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
		/// The key is upper-cased before it is submitted, so "ab-12" is sent as "AB-12". The
		/// licensekey property must be present, because ToUpper is called on its value.
		/// </summary>
		public void GetNewLicense(Minonex.Lib.WVH.EXMLNode root)
		{
			string licensekey = Operation.GetPropertyValue(root,"licensekey");
			licensekey = licensekey.ToUpper();
			string returnmsg = Minonex.Client.Backend.ProvEngine.SetLicenseInformation(licensekey);
			LocalLog.Log(returnmsg);
		}
	}
}
