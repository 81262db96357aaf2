/*
 * Adds ColdFusion to a hosted site and to each of its subdomains, and later removes it. The work
 * is done through a ColdFusion backend, which is created in-process in appliance mode and reached
 * over .NET remoting otherwise. Provision and Destroy first handle the site itself and the w3svc
 * default-document setting, then walk the subdomain indices supplied by the w3svc plugin. For each
 * subdomain they read its name from the IIS metabase and edit its ROOT DefaultDoc list.
 * AddedSubDomain covers subdomains created later, but it only installs ColdFusion and leaves
 * DefaultDoc unchanged.
 */
using System;
using System.Runtime.InteropServices;

using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
using System.Collections;
using System.DirectoryServices;

namespace Minonex.Services.Coldfusion.Backend
{
	public class ColdfusionVirtualServiceComponent : VirtualServiceComponent
	{
		protected ColdfusionRemotingInterface m_RemoteObject	=	null;
		private String	m_SiteName;

		private ColdfusionVSCConfig config = null;

		/// <summary>
		/// Bound to the w3svc plugin. Invoking it yields a comma-separated string of IIS site
		/// indices, which GetSubDomainsList splits.
		/// </summary>
		[Import("SubDomainList", "w3svc")]
		private StringProperty	SubDomainList	=	null;

		[Import("Index", "w3svc")]
		private IntProperty Index = null;

        // Import w3svc service script property
        public delegate Int32 UpdateW3svcConfigDelegate(String ConfigValue, String Operation);

		/// <summary>
		/// Marked optional, so it can stay null when the w3svc plugin does not supply this command.
		/// UpdateW3svcConfigCall checks for that case.
		/// </summary>
		[Import("UpdateW3svcConfig", PluginType.Cmd, "w3svc", optional=true)]
		private UpdateW3svcConfigDelegate UpdateW3svcConfig = null;

        /// <summary>
        /// Skips the call silently when the delegate was not imported, and ignores the Int32
        /// result.
        /// </summary>
        private void UpdateW3svcConfigCall(String configValue, String Operation)
        {
			if (UpdateW3svcConfig != null)
				UpdateW3svcConfig(configValue, Operation);
        }

		public ColdfusionVirtualServiceComponent(VirtualServiceComponentData vscData, IVirtualService vs, SiteData site)
				:base( vscData, vs, site )
		{
			m_SiteName = site.Name;
			// In appliance mode the backend runs in this process. Otherwise a remoting proxy is
			// built to the component's server on TCP port 19638 at the "/Coldfusion" endpoint.
			if( Constants.APPLIANCE_MODE )
				m_RemoteObject = new ColdfusionBackendServer();
			else
			{
				m_RemoteObject	=	(ColdfusionRemotingInterface) Activator.GetObject( typeof(ColdfusionRemotingInterface), "tcp://" + vscData.ServerName +":" + "19638" + "/Coldfusion");
			}
		}

		[ExecutionTimeout( ExecutionTimeoutType.ServiceComponent ) ] // 5 mins
		public override void Provision()
		{
			ActionLog.Info("ColdfusionVirtualServiceComponent::Provision called");
			string path				=	"";
			DirectoryEntry webServer = null;

			string defaultDocs = "";
			
			try
			{
				// Site-level failures here abort Provision, and the new exception carries only the
				// original message. In that case no subdomain is processed.
				m_RemoteObject.InstallColdfusion(m_SiteName);
				
                // Add the Coldfusion executable cfm to default document 
                UpdateW3svcConfigCall("default.cfm", "Add");		
			}
			catch( Exception e)
			{
				throw new Exception("Colfusion provisioning failed : " + e.Message);
			}
				
			ArrayList subDomainIndicesList		=	GetSubDomainsList();
			string subDomain					=	"";
			for(int i = 0; i <subDomainIndicesList.Count; i++)
			{
				// This conversion sits outside the per-subdomain try, so a non-numeric entry
				// throws out of the loop and ends Provision.
				int subDomainIndex				=	Convert.ToInt32(subDomainIndicesList[i].ToString());
				try
				{
					path					=	"IIS://localhost/w3svc/" + subDomainIndex.ToString();
					webServer			=	new DirectoryEntry(path);
					PropertyValueCollection serverComments = webServer.Properties["ServerComment"];
					subDomain = (string)serverComments[0];
					m_RemoteObject.InstallColdfusion(subDomain);

					try
					{
						// Example: a DefaultDoc of "index.htm" becomes "index.htm,default.cfm". If
						// this step fails, only a warning is logged, and the subdomain keeps its
						// ColdFusion install.
						path += "/ROOT";
						webServer = new DirectoryEntry(path);
						PropertyValueCollection defaultDocCollection = webServer.Properties["DefaultDoc"];
						defaultDocs = (string)defaultDocCollection[0];						
						defaultDocs += ",default.cfm";

						webServer.Invoke("Put", new object[]{ "DefaultDoc", defaultDocs } );
						webServer.CommitChanges();
					}
					catch
					{
                        ActionLog.Warn("Could not add default.cfm to default documents for subdomains on site " + m_SiteName);					
                    }
				}
				catch(System.Threading.ThreadAbortException)				
				{
					ActionLog.Err(ColdfusionVirtualServiceComponent._("Provisioning Coldfusion for one of the subdomains of Organization {0} failed"),  Data.SiteName );
				}
				catch(System.Exception)
				{
					ActionLog.Err(ColdfusionVirtualServiceComponent._("Provisioning Coldfusion for one of the subdomains of Organization {0} failed"),  Data.SiteName );
				}				
			}
			
			ActionLog.Info("ColdfusionVirtualServiceComponent::Provision complete");
		}

		/// <summary>
		/// Returns its argument unchanged. It wraps the log messages that take a {0} site-name
		/// argument.
		/// </summary>
		public static string _(string str)
		{
			return str;
		}

		/// <summary>
		/// Example: "3,7" gives ["3","7"], and an empty string gives an empty list. Entries stay
		/// strings and are not trimmed, so callers convert them with Convert.ToInt32.
		/// </summary>
		private System.Collections.ArrayList GetSubDomainsList()
		{
			ArrayList subDomainIndicesList		=	new ArrayList();
			string subDomains	=	SubDomainList.Invoke();						

			if( subDomains != "")
			{
				try
				{
					string[] SubDomainIndices = subDomains.Split(new char[]{ ','});

					for( int i = 0; i < SubDomainIndices.Length; i++ )
						subDomainIndicesList.Add( SubDomainIndices[i]);
				}
				catch(Exception e)
				{
					throw new Exception(e.Message);
				}

			}
			return subDomainIndicesList;
		}

		[ExecutionTimeout( ExecutionTimeoutType.ServiceComponent ) ] // 5 mins
		public override void Destroy()
		{
			ActionLog.Info("ColdfusionVirtualServiceComponent::Destroy called");
			string path				=	"";
			DirectoryEntry webServer = null;
			string defaultDocs = "";

			try
			{
                // Unlike Provision, a failure at site level here is only logged as a warning, and
                // Destroy goes on to clean up the subdomains.
                m_RemoteObject.UninstallColdfusion( m_SiteName);

                // Remove the Coldfusion executable cfm from default document 
                UpdateW3svcConfigCall("default.cfm", "Del");		
			}
			catch( Exception e)
			{
				ActionLog.Warn("Colfusion destroy failed : " + e.Message);					
			}

            System.Collections.ArrayList subDomainIndicesList = GetSubDomainsList();
			string subDomain = "";
            for (int i = 0; i < subDomainIndicesList.Count; i++)
			{
				int subDomainIndex				=	Convert.ToInt32(subDomainIndicesList[i].ToString());
				try
				{
					path					=	"IIS://localhost/w3svc/" + subDomainIndex.ToString();
					webServer			=	new DirectoryEntry(path);
					PropertyValueCollection serverComments = webServer.Properties["ServerComment"];
					subDomain = (string)serverComments[0];
					m_RemoteObject.UninstallColdfusion(subDomain);

					try
					{
						path += "/ROOT";
						webServer = new DirectoryEntry(path);

						PropertyValueCollection defaultDocCollection = webServer.Properties["DefaultDoc"];
						defaultDocs = (string)defaultDocCollection[0];						
						// Whitespace is stripped first so the comma patterns below match. Example:
						// "index.htm, default.cfm" becomes "index.htm,default.cfm" and then
						// "index.htm". The three replaces cover a leading or middle entry, a
						// trailing entry, and a lone entry.
						defaultDocs = defaultDocs.Replace(" ","");
						defaultDocs = defaultDocs.Replace("\t","");
						if(defaultDocs.IndexOf("default.cfm") >= 0)
						{
							defaultDocs = defaultDocs.Replace("default.cfm,","");
							defaultDocs = defaultDocs.Replace(",default.cfm","");
							defaultDocs = defaultDocs.Replace("default.cfm","");
						}

						webServer.Invoke("Put", new object[]{ "DefaultDoc", defaultDocs } );
						webServer.CommitChanges();
					}
                    catch
					{
						ActionLog.Warn("Could not remove default.cfm from default documents for subdomains on site " + m_SiteName);					
					}
				}
				catch(System.Threading.ThreadAbortException)				
				{
					ActionLog.Err(ColdfusionVirtualServiceComponent._("Destroy Coldfusion for one of the subdomains of Organization {0} failed"),  Data.SiteName );
				}
				catch(System.Exception)
				{
					ActionLog.Err(ColdfusionVirtualServiceComponent._("Destroy Coldfusion for one of the subdomains of Organization {0} failed"),  Data.SiteName );
				}				
			}

			ActionLog.Info("ColdfusionVirtualServiceComponent::Destroy complete");
		}
		public override void Start()
		{
			ActionLog.Info("ColdfusionVirtualServiceComponent::Start called");
		}
		public override void Stop()
		{
			ActionLog.Info("ColdfusionVirtualServiceComponent::Stop called");
		}
		public override void Refresh()
		{
			ActionLog.Info("ColdfusionVirtualServiceComponent::Refresh called");
		}

		/// <summary>
		/// Only logs each item between begin and end markers, and changes nothing.
		/// </summary>
		protected override void UpdateItems( String[] items ) 
		{
			ActionLog.Info("ColdfusionVirtualServiceComponent::UpdateItems begin");

			foreach( String str in items )
			{
				ActionLog.Info(str);
			}

			ActionLog.Info("ColdfusionVirtualServiceComponent::UpdateItems end");
		}

		/// <summary>
		/// Bound as a w3svc command. It resolves the new subdomain's name from its IIS index and
		/// installs ColdFusion for it, and any failure is logged instead of thrown.
		/// </summary>
		[Import("AddedSubDomain", PluginType.Cmd, "w3svc")]
		private void AddedSubDomain(int sdIndex)

		{
			string subDomain			=	"";
			string path				=	"";
			DirectoryEntry webServer = null;
			try
			{
				path					=	"IIS://localhost/w3svc/" + sdIndex.ToString();
				webServer			=	new DirectoryEntry(path);
				PropertyValueCollection serverComments = webServer.Properties["ServerComment"];
				subDomain = (string)serverComments[0];
				m_RemoteObject.InstallColdfusion(subDomain);
			}
			catch(System.Threading.ThreadAbortException)				
			{
				ActionLog.Err(ColdfusionVirtualServiceComponent._("Provisioning Coldfusion for subdomain of Organization {0} failed"),  Data.SiteName );
			}
			catch(System.Exception)
			{
				ActionLog.Err(ColdfusionVirtualServiceComponent._("Provisioning Coldfusion for subdomain of Organization {0} failed"),  Data.SiteName );
			}				
		}

	}
}
