/*
 * Sends license data to a licensing web service and stores its reply on the license object.
 * CallHome reads server URLs from an XML file whose location GetLicensePath builds from a registry
 * value. It then tries each server in file order through a ProductInterface proxy until one
 * answers, and ResponseParser copies the reply into ResponseData. A WebException moves on to the
 * next server, while any other failure stops at once with ELSTimeOutException.
 * GetProductLicenseVersion asks the proxy's default endpoint for a version string.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Management;
using System.Net ;
using System.Net.NetworkInformation ;
using System.Security.Cryptography;
using System.Web.Services;
using System.Xml;
using Minonex;
using Minonex.Lib;
using Minonex.Lib.Backend;
using QuaviRa.ELS ; 
using System.Web.Services.Protocols;
using Microsoft.Win32;

namespace QuaviRa
{
    public class ELSConnector : IMinonexCommunicator
    {
        public ELSConnector()
        {}

		/// <summary>
		/// Identity wrapper around log text; returns its argument unchanged.
		/// </summary>
		public static String _(String str)
		{
			return str ;
		}

		/**
		 * This function calls the corresponding web services to
		 * make the communications between product and ELS work.
		 */
        public object CallHome(Minonex.WVH.License licenseObj)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities referenced by the
            // file.
            doc.XmlResolver = null;
            ArrayList url = new ArrayList();
            doc.Load(GetLicensePath());
            // Only children of a top-level QuaviRa element's Servers elements are read. The inner
            // text of each child becomes one URL, so the list keeps the file's order and may hold
            // duplicates.
            foreach (XmlNode node in doc.ChildNodes)
            {
                if (node.Name == "QuaviRa")
                {
                    foreach (XmlNode serversNode in node.ChildNodes)
                    {
                        if (serversNode.Name == "Servers")
                        {
                            foreach (XmlNode serverNode in serversNode.ChildNodes)
                            {
                                url.Add(serverNode.InnerText);
                            }
                        }
                    }
                }
            }
            bool retry = true;
            
            ProductInterface objWebService = null;
            object objLicenseData = null ;
            for (int i = 0; i < url.Count; i++)
            {
                 try
                 {
                     if (retry)
                     {
						objWebService = new ProductInterface();
                        // A value of -1 means no client-side timeout, so a server that accepts the
                        // connection but never replies blocks this call.
                        objWebService.Timeout = -1;
                        objWebService.Url = url[i].ToString();
						
						ActionLog.Info(_("Connecting to QuaviRa Server"));
                     
						// The first argument is a fixed product code; the others come from the
						// license object in the order ProductInterface.CallHome sends them.
						objLicenseData = objWebService.CallHome("EPW",
															licenseObj.ELSVersion,
															licenseObj.EncryptionTime,
															licenseObj.SessionKey,
															licenseObj.ClientData);
						
						ActionLog.Info(_("Successfully connected to QuaviRa Server"));
                        //Parsing Response from Licensing Server
                        ResponseParser(objLicenseData, licenseObj);
						LocalLog.Log("Got Response from ELS", "");
                        // Stops after the first server whose call and parse both succeed.
                        break;
                     }
                 }
                 catch (Exception ex)
                 {
                    // A WebException records its message and code 2, then the next URL is tried;
                    // if every server fails this way, the method returns carrying the last
                    // server's message.
                    if (ex is System.Net.WebException)
                    {
                    LocalLog.Log("Problem Connecting Webservices" + ex.Message, ex.Message);
                    licenseObj.ResponseMessage = ex.Message;
                    licenseObj.ResponseCode = 2 ;
                    continue;
                    }
                    else
                    {
                    LocalLog.Log("Problem Connecting Webservices" + ex.Message, ex.Message);
                    licenseObj.ResponseMessage = ex.Message;
                    licenseObj.ResponseCode = 2 ;
                    retry = false;
                    // Any other exception, including an XmlException from ResponseParser, records
                    // the same code and ends the whole attempt here.
                    throw new ELSTimeOutException("ELS Server is down");
                    }                       
                 }
            }
            // The same object that was passed in comes back; with an empty server list, it is
            // returned untouched.
            return licenseObj;
        }

        public object GetProductLicenseVersion()
        {
           try
           {
              
               ProductInterface objWebService = new ProductInterface();
               objWebService.Timeout = -1 ;
               // Uses the proxy's built-in URL, not the servers listed in the configuration file.
               object LicenseVersion = objWebService.GetVersion();
               return LicenseVersion;
               
           }
           catch (Exception exception)
           {
			   ActionLog.Err(_(exception.StackTrace));
               throw new ELSTimeOutException("ELS Server is down");
           }
        }

		private void ResponseParser(object responseObject,Minonex.WVH.License licenseObj)
        {
            XmlDocument doc = new XmlDocument() ;
            doc.XmlResolver = null;
            // The string form of the response must be well-formed XML, or LoadXml throws back to
            // CallHome.
            doc.LoadXml(responseObject.ToString());

            // Each top-level node overwrites ResponseData, so the last one wins; when a
            // declaration precedes the root element, the root's inner XML is what remains.
            foreach (XmlNode node in doc.ChildNodes)
            {
                licenseObj.ResponseData = node.InnerXml ;
            }

        }

        private string GetLicensePath()
        {
            try
            {
                // The key is opened read-only; if the key or value is missing, the lookup throws,
                // and the catch returns an empty path.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance", false);
                string path = (string)key.GetValue("CPInstallPath");
                // Yields the file QuaviRa.xml inside the bin folder under the install path.
                path = System.IO.Path.Combine(path, "bin", "QuaviRa.xml");
                key.Close();
                return path;
            }
            catch (Exception)
            {
                return "";
            }
        }
	}
}
