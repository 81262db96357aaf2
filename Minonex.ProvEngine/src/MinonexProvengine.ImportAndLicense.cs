/*
 * Imports a user's virtual service from an info.xml file and runs the appliance licensing checks,
 * call-home and registration. The import reads the XML, matches each component against the OU's
 * SiteInfo and builds a VirtualServiceUserInfo. The licensing methods run under service-account
 * impersonation and look for a license in a fixed order: the encrypted license file under the
 * install path first, then the LicenseKey registry value. CheckLicenseKey stores that value in the
 * masterLicenseKey field, and its caller reads the field right after. Call-home results set or
 * clear the elstime registry value, and a failed validation throws and may mail the admin user.
 */
using System;
using System.Collections;
using System.DirectoryServices;
using System.IO;
using System.Web.Services.Protocols;
using System.Xml;
using System.Security.Principal;

using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;

using Minonex.WVH;
using Microsoft.Win32;
using QuaviRa;


namespace Minonex.ProvEngine
{
	public partial class MinonexProvengine :
		IProvEngine, IProvEngineInvoker, IDisposable
	{
		private VirtualServiceUserInfo ImportUserService(string UserPath, string SvcName, string SvcVersion, OUKey ouid)
		{
			string infoFile = "info.xml";
			string servicesdir = "Services";
			// The file lives in a folder named service plus version under UserPath\Services. For
			// example, SvcName "Mail" and SvcVersion "1.0" give
			// UserPath\Services\Mail_1.0\info.xml.
			string servicesXmlFile = Path.Combine(UserPath, servicesdir, SvcName + "_" + SvcVersion, infoFile);
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(servicesXmlFile);
			}
			catch (Exception ex)
			{
				ActionLog.Err("Cant load xml file {0}", servicesXmlFile);
				ActionLog.Err("{0}", ex.Message);
				// A missing or malformed file is logged and rethrown, with the load error kept as
				// the inner exception.
				throw (new Exception(String.Format("Cant load xml file {0}", servicesXmlFile), ex));
			}
			XmlNode root = doc.DocumentElement;
			// These XPath queries are absolute, so they only match files whose root element is
			// User. If a node is absent, [0] yields null and reading InnerText throws.
			string serviceName = root.SelectNodes("/User/Services/VirtualServiceUserInfo/ServiceName")[0].InnerText;
			string SS_serviceVersion = root.SelectNodes("/User/Services/VirtualServiceUserInfo/ServiceVersion")[0].InnerText;
			EDictionary serviceconfig = new EDictionary(root.SelectNodes("/User/Services/VirtualServiceUserInfo/config")[0].InnerXml);
			XmlNodeList list = root.SelectNodes("/User/Services/VirtualServiceUserInfo/VirtualServiceComponentUserData");
			VirtualServiceComponentUserData[] userdatalist = new VirtualServiceComponentUserData[list.Count];
			int i = 0;
			// SiteInfo is fetched once for the OU and reused to resolve every component in the
			// loop below.
			SiteInfo si = GetSiteInfo(ouid);

			foreach (XmlNode node in list)
			{
				Hashtable ht = new Hashtable();
				// Children are collected by element name, so a repeated child name makes
				// Hashtable.Add throw.
				foreach (XmlNode leafnode in node)
				{
					// Elements whose name contains "config" keep their inner XML so that
					// EDictionary can parse the nested markup. All other elements keep only their
					// text.
					if (leafnode.Name.IndexOf("config") > -1 || leafnode.Name.IndexOf("Config") > -1)
					{
						ht.Add(leafnode.Name, leafnode.InnerXml);
					}
					else
					{
						ht.Add(leafnode.Name, leafnode.InnerText);
					}
				}
				// Each component element needs Name, Version and a child named exactly "config". A
				// missing one leaves a null entry and the ToString call throws.
				string name = ht["Name"].ToString();
				string version = ht["Version"].ToString();
				EDictionary config = new EDictionary(ht["config"].ToString());
				// The service name and version passed here come from the file's ServiceName and
				// ServiceVersion, not from SvcName and SvcVersion.
				userdatalist[i++] = CreateVirtualServiceUserComponent(serviceName, SS_serviceVersion, name, version, config, si);
			}
			VirtualServiceUserInfo usersvc
				= CreateVirtualServiceUserInfo(serviceName, SS_serviceVersion, serviceconfig, userdatalist);
			return usersvc;
		}

		/// <summary>
		/// Builds the service-level record, taking its VirtualServiceID from the first component.
		/// An empty component array makes components[0] throw, so at least one component is
		/// required.
		/// </summary>
		private VirtualServiceUserInfo CreateVirtualServiceUserInfo(string ServiceName, string ServiceVersion, EDictionary config, params VirtualServiceComponentUserData[] components)
		{
			VirtualServiceUserData svc = new VirtualServiceUserData();
			svc.ServiceID = new ServiceKey(ServiceName, ServiceVersion);
			svc.config = config;
			svc.ServiceName = ServiceName;
			svc.ServiceVersion = ServiceVersion;
			svc.VirtualServiceID = components[0].VirtualServiceID;
			return new VirtualServiceUserInfo(svc, components);
		}

		/// <summary>
		/// Finds the service and then the component by exact name and version, taking the first
		/// match. Only the config comes from the caller. Every ID and display field is copied from
		/// the site's own component definition, so unknown names throw instead of producing a
		/// partial record.
		/// </summary>
		private VirtualServiceComponentUserData CreateVirtualServiceUserComponent(string ServiceName, string ServiceVersion, string ComponentName, string ComponentVersion, EDictionary ComponentConfig, SiteInfo si)
		{
			int comp = -1;
			int svc = -1;
			//get service index
			for (int i = 0; i < si.ServiceList.Length; i++)
			{
				if (si.Services[i].VirtualService.ServiceName == ServiceName &&
					si.Services[i].VirtualService.ServiceVersion == ServiceVersion)
				{
					svc = i;
					break;
				}
			}
			if (svc == -1)
			{
				throw (new Exception(String.Format("Service not found: {0}", ServiceName)));
			}
			//get component index
			for (int i = 0; i < si.Services[svc].ComponentList.Length; i++)
			{
				if (si.Services[svc].VirtualServiceComponents[i].ComponentName == ComponentName &&
					si.Services[svc].VirtualServiceComponents[i].ComponentVersion == ComponentVersion)
				{
					comp = i;
					break;
				}
			}
			if (comp == -1)
			{
				throw (new Exception(String.Format("Service Component not found: {0}", ComponentName)));
			}
			VirtualServiceComponentUserData scomponentUserData = new VirtualServiceComponentUserData();
			scomponentUserData.config = ComponentConfig;
			scomponentUserData.ServiceID = si.Services[svc].VirtualServiceComponents[comp].ServiceID;
			scomponentUserData.ServiceComponentID = si.Services[svc].VirtualServiceComponents[comp].ServiceComponentID;
			scomponentUserData.VirtualServiceID = si.Services[svc].VirtualServiceComponents[comp].VirtualServiceID;
			scomponentUserData.VirtualServiceComponentID = si.Services[svc].VirtualServiceComponents[comp].VirtualServiceComponentID;
			scomponentUserData.DisplayName = si.Services[svc].VirtualServiceComponents[comp].DisplayName;
			scomponentUserData.DisplayVersion = si.Services[svc].VirtualServiceComponents[comp].DisplayVersion;
			scomponentUserData.Name = si.Services[svc].VirtualServiceComponents[comp].Name;
			scomponentUserData.Version = si.Services[svc].VirtualServiceComponents[comp].Version;
			return scomponentUserData;
		}

		private void ExportAddToDB(string ouname, string outype, string location, string description, string TimeStamp)
		{
			SiteConfigManager scm = AsSiteConfigManager();
			scm.ExportAddToDB(ouname, outype, location, description, TimeStamp);
		}

		public ExportList GetExportList(SearchObject search)
		{
			SiteConfigManager scm = AsSiteConfigManager();
			// This adds the ExportedBy comparison to the caller's SearchObject itself, so the list
			// only holds exports made by the current OU.
			search.AddComparison("ExportedBy", getOUID());
			return scm.ListExports(search);
		}

		[ActionLogVerbose("MSGID_2B8DCB3A")]
		public SearchDataList GetSearchDataList(SearchObject search)
		{
			return cm.ListSearchResults(search);
		}
		/// <summary>
		/// Outside appliance mode this returns an empty License. In appliance mode the license file
		/// wins over the registry key, and with neither present the result carries ResponseCode 1.
		/// </summary>
		public License GetLicenseInformation()
		{
			WindowsImpersonationContext impersonateServiceAcct = null;
			try
			{
				License licn = new License();
				impersonateServiceAcct = ImpersonateServiceAcct();
				if (Constants.APPLIANCE_MODE)
				{
					if (CheckLicenseFile())
					{
						NewLicenseManager newLM = new NewLicenseManager();
						newLM.ValidateLicense(ref licn);
						licn.DaysRemaining = licn.ExpiryDays.ToString();
					}
					else if (CheckLicenseKey())
					{
						// masterLicenseKey is set as a side effect of the CheckLicenseKey call
						// just above.
						if (masterLicenseKey != null)
						{
							NewLicenseManager newLM = new NewLicenseManager();
							licn = newLM.GetMLKDecryptor(masterLicenseKey);

							string time = GetActivationTime();

							// The registry time is read as seconds since 1970-01-01. For example,
							// "86400" gives 1/2/1970, and a GracePeriod of 7 then gives an expiry
							// of 1/9/1970.
							TimeSpan ts = TimeSpan.FromSeconds(Convert.ToDouble(time));
							DateTime TimesStamp = new DateTime(1970, 01, 01);
							DateTime ts1 = TimesStamp.Add(ts);
							licn.ActivationDate = ts1.Month + "/" + ts1.Day + "/" + ts1.Year;

							DateTime endtime = ts1.AddDays(licn.GracePeriod);
							licn.ExpiryDate = endtime.Month + "/" + endtime.Day + "/" + endtime.Year;

							TimeSpan fss = endtime.Subtract(ts1);
							// Both dates come from the same activation time, so this is the number
							// of whole days between activation and the computed expiry.
							licn.DaysRemaining = fss.Days.ToString();
						}
					}
					else
					{
						LocalLog.Log("No License Data Found", "");
						licn.ResponseMessage = _("MSGID_2FT0F7B");
						licn.ResponseCode = 1;
					}
				}
				return licn;
			}
			finally
			{
				impersonateServiceAcct.Undo();
			}
		}
		/// <summary>
		/// Call-home exceptions are logged locally and never reach the caller.
		/// </summary>
		[ActionLog("MSGID_59E6D7E")]
		public void CallHome()
		{
			WindowsImpersonationContext impersonateServiceAcct = null;
			try
			{
				ActionLog.Info("Invoking call home to get license ", "");
				impersonateServiceAcct = impersonateServiceAcct = ImpersonateServiceAcct();
				License licn = new License();
				NewLicenseManager newLM = new NewLicenseManager();
				int domaincount = 0;
				domaincount = GetGlobalOUCount(null);
				// The current global OU count is sent along with the call-home request.
				licn.ActualDomainCount = domaincount.ToString();
				newLM.CallHome(ref licn);
				// A ResponseCode of -200 counts as success here and in SetLicenseInformation.
				// Success clears any stored failure time, and any other code stores the time the
				// license manager reports.
				if (licn.ResponseCode == -200)
				{
					DeleteFailedTime(); //Incase of error occured previously
					string responseMessage = licn.ResponseMessage;
					ActionLog.Info(responseMessage, "");
					ActionLog.Info("MSGID_1F90F7B", "");
				}
				else
				{
					SetFailedTime(licn.FailedTime);
					ActionLog.Err(licn.ResponseMessage, "");
					LocalLog.Log(licn.ResponseMessage, "");
				}
			}
			catch (Exception ex)
			{
				LocalLog.Log("Problem while invoking CallHome-----" + ex.Message, ex.ToString());
			}
			finally
			{
				impersonateServiceAcct.Undo();
			}
		}

		/// <summary>
		/// Decrypts the given key, checks its domain allowance against the current OU count and, if
		/// that passes, registers the key through GetLicense. Outside appliance mode an empty
		/// License is returned.
		/// </summary>
		[ActionLog("MSGID_148077E7")]
		public License SetLicenseInformation(string licensefile)
		{
			License licn = new License();
			if (Constants.APPLIANCE_MODE)
			{
				WindowsImpersonationContext impersonateServiceAcct = null;
				try
				{
					ActionLog.Info("MSGID_2F0YT7B", "");
					LocalLog.Log("Invoking register call to get new license", "");
					impersonateServiceAcct = ImpersonateServiceAcct();
					licn = new License();
					IMinonexLicenseManager newLM = new NewLicenseManager();
					License licenseObj = newLM.GetMLKDecryptor(licensefile);
					licn.DomainCount = licenseObj.DomainCount;
					int domaincount = 0;
					domaincount = GetGlobalOUCount(null);
					// An empty DomainCount skips registration and returns the message ID in
					// ResponseMessage. A non-numeric value makes Convert.ToInt32 throw.
					if (licn.DomainCount != "")
					{
						int DomianCount = GetDomainCount(Convert.ToInt32(licn.DomainCount));
						// Both sides of the non-short-circuit & are evaluated. For example,
						// DomainCount "2" maps to 20, so 25 existing OUs are rejected with
						// ResponseCode 1. DomainCount "0" always passes to registration.
						if ((DomianCount < domaincount) & Convert.ToInt32(licn.DomainCount) != 0)
						{
							licn.ResponseCode = 1;
							string message = "MSGID_6311C6B";
							message = String.Format(message, DomianCount.ToString(), domaincount.ToString());
							licn.ResponseMessage = message;
							ActionLog.Err("MSGID_6311C6B", DomianCount.ToString(), domaincount.ToString());
							LocalLog.Log("Domain count are more than applied Domain count", "");
						}
						else
						{
							// The raw key and the Register method are passed on so that GetLicense
							// performs a registration.
							licn.MasterLicenseKey = licensefile;
							licn.CallhomeMethod = "Register";
							licn.ActualDomainCount = domaincount.ToString();
							newLM.GetLicense(ref licn);

							if (licn.ResponseCode == -200)
							{
								ActionLog.Info("MSGID_1F9Y77B", "");
								LocalLog.Log("Done With Register call updated license", "");
							}
							else
							{
								ActionLog.Err(licn.ResponseMessage, "");
								LocalLog.Log(licn.ResponseMessage, "");
							}
						}
					}
					else
					{
						ActionLog.Err("MSGID_9035A07", "");
						LocalLog.Log("MSGID_9035A07", "");
						licn.ResponseMessage = "MSGID_9035A07";
					}
				}
				finally
				{
					impersonateServiceAcct.Undo();
				}
			}
			return licn;
		}

		/// <summary>
		/// Maps license codes 1 to 6 to the counts 5, 20, 100, 250, 500 and 1000. Zero stays 0, and
		/// any other value is returned unchanged, so 42 stays 42.
		/// </summary>
		private int GetDomainCount(int licDomainCount)
		{
			int dm = licDomainCount;
			switch (dm)
			{
				case 1:
					licDomainCount = 5;
					break;
				case 2:
					licDomainCount = 20;
					break;
				case 3:
					licDomainCount = 100;
					break;
				case 4:
					licDomainCount = 250;
					break;
				case 5:
					licDomainCount = 500;
					break;
				case 6:
					licDomainCount = 1000;
					break;
				case 0:
					licDomainCount = 0;
					break;
				default:
					break;
			}
			return licDomainCount;
		}

		private void DeleteFailedTime()
		{
			try
			{
				// Read ElS Time Registry Entry
				Microsoft.Win32.RegistryKey rkElsTimeKey = null;
				// The key is opened writable so that its value can be deleted. If the key is
				// missing, the null result throws and the catch below logs the error.
				rkElsTimeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);

				if (rkElsTimeKey.GetValue("elstime") != null)
				{
					// Delete Els Time Registry Key
					rkElsTimeKey.DeleteValue("elstime");
				}
				rkElsTimeKey.Close();
				rkElsTimeKey = null;
			}
			catch (Exception ex)
			{
				LocalLog.Log("Error while writting graceperiod time", ex.Message);
			}
		}

		private void SetFailedTime(string timeWhenFailed)
		{
			try
			{
				// Read ElS Time Registry Entry
				Microsoft.Win32.RegistryKey rkElsTimeKey = null;
				rkElsTimeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);

				// The failure time is written as a string value under the same key that
				// DeleteFailedTime clears.
				rkElsTimeKey.SetValue("elstime", timeWhenFailed);
				rkElsTimeKey.Close();
				rkElsTimeKey = null;
			}
			catch (Exception ex)
			{
				LocalLog.Log("Error while writting graceperiod time", ex.Message);
			}
		}

		private bool CheckLicenseFile()
		{
			try
			{
				// Any failure here, such as a missing key or InstallPath value, is caught and
				// reported as no license file.
				Microsoft.Win32.RegistryKey productKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.SDPKEY, false);
				// get install path of Minonex Pro
				string installDir = (string)productKey.GetValue("InstallPath");
				productKey.Close();
				// Only the file's existence is checked here; its contents are read by the license
				// manager.
				string lic_path = Path.Combine(installDir, "winlicensing", "quaviRa.enc");
				return File.Exists(lic_path) ? true : false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		private bool CheckLicenseKey()
		{
			try
			{
				Microsoft.Win32.RegistryKey rkLicKey = null;
				rkLicKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
				// The key is read into a field, not a local, because GetLicenseInformation and
				// _isOrgallowance decrypt masterLicenseKey after this returns true.
				masterLicenseKey = (String)rkLicKey.GetValue("LicenseKey");
				rkLicKey.Close();
				rkLicKey = null;
				return (masterLicenseKey != null) ? true : false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Only licenses backed by the license file are checked. A key stored only in the registry
		/// passes without any check here.
		/// </summary>
		[ActionLogVerbose("MSGID_33D39F13")]
		public void ValidateLicense()
		{
			if (Constants.APPLIANCE_MODE)
			{
				IMinonexLicenseManager licManager;
				WindowsImpersonationContext impersonateServiceAcct = ImpersonateServiceAcct();
				try
				{
					if (CheckLicenseFile())
					{
						licManager = new NewLicenseManager();
						License licn = new License();
						licn.CallhomeMethod = "Renew";
						licManager.ValidateLicense(ref licn);
						// The checks run in order, and only the first condition that holds throws.
						// Grace-period and SlotValue 5 failures send a mail before throwing.
						if (licn.IsExpired)
						{
							throw new InValidLicenseDataException(_("License is expired"));
						}
						else if (licn.isGracePeriodTimeOver)
						{
							SendEndGracePeriodMail(licn);
							throw new InValidLicenseDataException(_("Grace period is over"));
						}
						else if (licn.SlotValue == 5)
						{
							SendProductDeactivateMail(licn);
							throw new InValidLicenseDataException(_("CallHome time reached maximum value"));
						}
					}
				}
				finally
				{
					impersonateServiceAcct.Undo();
				}
			}
		}

		/// <summary>
		/// Mail failures are only logged, so ValidateLicense still throws its own exception
		/// afterwards.
		/// </summary>
		private void SendEndGracePeriodMail(License objLicense)
		{
			Lib.WVH.SendMail objSendMail = null;
			string fromEmail = "";
			string toEmail = "";
			string subject = "";
			string body = "";
			string UIUrl = "";
			try
			{
				LocalLog.Log("Sending Grace Period End Mail", new object[0]);
				NewLicenseManager newLicenseManager = new NewLicenseManager();
				// GetClientData fills in the host name, IP, MAC and version details used in the
				// message body.
				newLicenseManager.GetClientData(ref objLicense);
				Microsoft.Win32.RegistryKey rkFQDNKey = null;
				rkFQDNKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
				UIUrl = "https://" + rkFQDNKey.GetValue("ServerFQDN");

				// Get HostingAdmin Login Info
				UserInfo useri = GetAdminUserInfo(new UserKey("admin"));
				toEmail = useri.User.Email;
				// An admin user without an email address gets no mail at all.
				if (!toEmail.Equals(""))
				{
					//Get from email address
					fromEmail = rkFQDNKey.GetValue("ServerFQDN") + "<" + toEmail + ">";

					//Set Subject
					subject = string.Format("Minonex Pro on {0} deactivated: grace period over", objLicense.IPAddress);

					body = string.Format("Dear {0}", "adminname");
					body += Environment.NewLine + Environment.NewLine;
					body += string.Format("The Minonex Pro for Windows {0} installation on the server {1} has been deactivated because the license key was rejected by Minonex License Server for registration and the 7-day grace period has now expired.", objLicense.ProductVersion, objLicense.IPAddress);
					body += Environment.NewLine + Environment.NewLine;
					body += "Details of the installation are as follows:";
					body += Environment.NewLine + Environment.NewLine;

					body += "Server name:" + objLicense.HostName;
					body += Environment.NewLine;

					body += "Server IP:" + objLicense.IPAddress;
					body += Environment.NewLine;

					body += "Server MAC address:" + objLicense.MACAddress;
					body += Environment.NewLine;
					// When an activation date is present, it is parsed and GracePeriod days are
					// added to show the grace window. Otherwise the registration line is left
					// empty.
					if (!objLicense.ActivationDate.ToString().Equals("") && !objLicense.GracePeriod.ToString().Equals(""))
					{
						DateTime dt = DateTime.Parse(objLicense.ActivationDate);
						dt = dt.AddDays(objLicense.GracePeriod);
						body += string.Format("Date of registration: Not registered. Product on grace period from {0} to {1}.", objLicense.ActivationDate.ToString(), dt.ToString());
						body += Environment.NewLine;
					}
					else
					{
						body += "Date of registration:";
						body += Environment.NewLine;
					}

					body += "Date of deactivation:" + objLicense.ExpiryDate;
					body += Environment.NewLine + Environment.NewLine;

					body += string.Format("To reactivate the product, ensure that the server can access Minonex License Server through the Internet, then go to {0}, login with administrator credentials, and register the product with a valid license key.", UIUrl);
					string encoding = GetEncodingTypeForSendmail();
					objSendMail = new Minonex.Lib.WVH.SendMail(fromEmail, toEmail, subject, body, encoding);
					objSendMail.Send();
				}
			}
			catch
			{
				LocalLog.Log("Error While Sending Grace Period End Mail");
			}
		}

		/// <summary>
		/// This mail is built the same way as the grace-period mail, but it reports the last failed
		/// call-home instead of the grace window.
		/// </summary>
		private void SendProductDeactivateMail(License objLicense)
		{
			Lib.WVH.SendMail objSendMail = null;
			string fromEmail = "";
			string toEmail = "";
			string subject = "";
			string body = "";
			string UIUrl = "";
			try
			{
				LocalLog.Log("Sending Product Deactivation Mail", new object[0]);
				NewLicenseManager newLicenseManager = new NewLicenseManager();
				newLicenseManager.GetClientData(ref objLicense);
				Microsoft.Win32.RegistryKey rkFQDNKey = null;
				//Get UI URL
				rkFQDNKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", true);
				UIUrl = "https://" + rkFQDNKey.GetValue("ServerFQDN");

				// Get HostingAdmin Login Info
				UserInfo useri = GetAdminUserInfo(new UserKey("admin"));
				toEmail = useri.User.Email;
				if (!toEmail.Equals(""))
				{
					//Get from email address
					fromEmail = rkFQDNKey.GetValue("ServerFQDN") + "<" + toEmail + ">";

					//Set Subject
					subject = string.Format("Minonex Pro on {0} deactivated: failed to contact the license server in the final attempt to call-home", objLicense.IPAddress);

					body = string.Format("Dear {0}", "adminname");
					body += Environment.NewLine + Environment.NewLine;

					body += string.Format("The Minonex Pro for Windows {0} installation on the server {1} was unable to contact Minonex License Server for the periodic call-home operation. This was the final attempt. This installation is now deactivated.", objLicense.ProductVersion, objLicense.IPAddress);
					body += Environment.NewLine + Environment.NewLine;

					body += "Details of the installation are as follows:";
					body += Environment.NewLine + Environment.NewLine;

					body += "Server name:" + objLicense.HostName;
					body += Environment.NewLine;

					body += "Server IP:" + objLicense.IPAddress;
					body += Environment.NewLine;

					body += "Server MAC address:" + objLicense.MACAddress;
					body += Environment.NewLine;

					body += string.Format("Date of registration: {0}", objLicense.ActivationDate);
					body += Environment.NewLine;

					// The stored failure time is parsed for display. If parsing fails, the catch
					// below logs the error and no mail is sent.
					body += string.Format("Last failed call-home on: {0}", Convert.ToDateTime(objLicense.FailedTime).ToString());
					body += Environment.NewLine + Environment.NewLine;

					body += string.Format("To reactivate the product, ensure that the server can access Minonex License Server through the Internet, then go to {0}, login with administrator credentials, and register the product with a valid license key.", UIUrl);
					string encoding = GetEncodingTypeForSendmail();
					objSendMail = new Minonex.Lib.WVH.SendMail(fromEmail, toEmail, subject, body, encoding);
					objSendMail.Send();
				}
			}
			catch
			{
				LocalLog.Log("Error While Sending Product Deactivation Mail");
			}
		}

		/// <summary>
		/// Unlike the other registry readers, this one has no catch, so a missing key throws to the
		/// caller.
		/// </summary>
		private string GetActivationTime()
		{
			Microsoft.Win32.RegistryKey rkActivationTimeKey = null;
			rkActivationTimeKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
			String timeWhenActivationDateStored = (String)rkActivationTimeKey.GetValue("time");
			rkActivationTimeKey.Close();
			rkActivationTimeKey = null;
			return timeWhenActivationDateStored;
		}

		/// <summary>
		/// Throws LicenseInvalidException when adding another OU would reach the licensed count. A
		/// DomainCount of "0" skips the check, and the raw number is compared here without the
		/// GetDomainCount mapping. For example, a limit of "10" with 10 existing OUs throws.
		/// </summary>
		private void _isOrgallowance()
		{
			if (Constants.APPLIANCE_MODE)
			{
				IMinonexLicenseManager licManager = null;
				string domainCount = string.Empty;
				License licenseObj = null;
				WindowsImpersonationContext impersonateServiceAcct = ImpersonateServiceAcct();
				try
				{
					if (CheckLicenseFile())
					{
						licManager = new NewLicenseManager();
						licenseObj = new License();
						licManager.ValidateLicense(ref licenseObj);
						domainCount = licenseObj.DomainCount;

						if (domainCount != "0")
						{
							int Roleowns = GetGlobalOUCount(null);
							ActionLog.Info("count = {0}", Roleowns.ToString());
							int licensedomaincount = Convert.ToInt32(domainCount);
							if (Roleowns >= licensedomaincount)
							{
								string message = _("MSGID_11756AC2");
								throw new LicenseInvalidException(message);
							}
						}
					}
					else if (CheckLicenseKey())
					{
						licManager = new NewLicenseManager();
						licenseObj = new License();
						// This branch uses masterLicenseKey, which CheckLicenseKey set in the
						// condition above.
						domainCount = licManager.GetMLKDecryptor(masterLicenseKey).DomainCount;
						if (domainCount != "0")
						{
							int Roleowns = GetGlobalOUCount(null);
							ActionLog.Info("count = {0}", Roleowns.ToString());
							int licensedomaincount = Convert.ToInt32(domainCount);
							if (Roleowns >= licensedomaincount)
							{
								string message = _("MSGID_11756AC2");
								throw new LicenseInvalidException(message);
							}
						}
					}
				}
				finally
				{
					impersonateServiceAcct.Undo();
				}
			}
		}

		/// <summary>
		/// Removes any double quotes and then wraps the value in quotes, so the value cannot end
		/// its own quoted argument. For example, ab"c becomes "abc", and null becomes "".
		/// </summary>
		private static string QuoteScriptArgument(string value)
		{
			return "\"" + (value ?? "").Replace("\"", "") + "\"";
		}

		/// <summary>
		/// Runs a named script from the customscripts folder with cscript, passing the site name,
		/// admin name and password. Outside appliance mode, or when the folder or script is
		/// missing, it returns without doing anything.
		/// </summary>
		private void ExecuteCustomScript(string scriptname, string sitename, string siteadminname, string siteadminpassword)
		{
			if (!Constants.APPLIANCE_MODE)
				return;

			// get install path of Minonex Pro
			Microsoft.Win32.RegistryKey productKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.SDPKEY, false);
			string installDir = (string)productKey.GetValue("InstallPath");
			productKey.Close();

			string customScriptDir = Path.Combine(installDir, "customscripts");
			if (!Directory.Exists(customScriptDir))
				return;

			string customScriptPath = Path.Combine(customScriptDir, scriptname);
			string command = "cscript.exe";

			if (!File.Exists(customScriptPath))
				return;
			string arguments = String.Format("/nologo \"{0}\" {1} {2} {3}", customScriptPath, QuoteScriptArgument(sitename), QuoteScriptArgument(siteadminname), QuoteScriptArgument(siteadminpassword));
			// The logged copy of the command masks the password argument.
			string loggedArguments = String.Format("/nologo \"{0}\" {1} {2} {3}", customScriptPath, QuoteScriptArgument(sitename), QuoteScriptArgument(siteadminname), "********");
			ActionLog.Info(_("Executing custom script {0}"), customScriptPath);
			LocalLog.Info("Executing custom script command: {0} {1}", command, loggedArguments);
			string output;
			// Impersonation covers only the script run itself.
			WindowsImpersonationContext impersonateServiceAcct = ImpersonateServiceAcct();
			int returnCode = ServerManager.ExecuteCommand(command, arguments, out output, false);
			impersonateServiceAcct.Undo();
			// A return code of -1 is treated as a failed launch and logs the command output. Any
			// other code, including non-zero ones, is logged as completed.
			if (returnCode != -1)
				ActionLog.Info(_("Custom script execution completed. Status code {0}"), returnCode.ToString());
			else
				ActionLog.Info(_("MSGID_1C78FF02"), output);
		}

		/// <summary>
		/// Always returns the wrapped SDPException. When logthis is set, the details are also
		/// written to the action log, and a serialization failure rethrows that failure instead of
		/// the original error.
		/// </summary>
		protected SDPException _processAndLogException(bool logthis, Exception e)
		{
			SDPException se = SDPException.Wrap(e);
			if (logthis)
			{
				try
				{
					se.PreSerialize();
				}
				catch (Exception ex)
				{
					LocalLog.Error("Error serializing error", ex);
					throw;
				}
				ExceptionDetails ed = se.ExcDetails;
				ActionLog.Err(ed.Format, ed.Args);
				// The first child of the serialized detail is recorded as the action's exception
				// field.
				ActionLog.SetMainActionField("exception", se.Detail.FirstChild.InnerXml);
			}
			return se;
		}
	}
}
