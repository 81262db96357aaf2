/*
 * Exports one user's virtual services, and then each service's components, into folders under a
 * given path. Only services that match an option by name and version, and whose ConfigOnly flag is
 * false, are exported. ExportUser loads the user's site, which is disposed at the end, and then
 * the user. Each matching service is exported into filepath/Name_Version inside a
 * PluginImpersonation scope. Its components then go into Name_Version subfolders of that folder.
 * An exception while handling one service is logged, and the loop moves on to the next service.
 */
using System;
using System.Collections;
using Minonex.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;


namespace Minonex.ProvEngine
{
	public partial class ExportImport {

		/// <summary>
		/// Returns its argument unchanged.
		/// </summary>
		private string _( string str ) { return str; }

		// database handle
		protected ConfigManager cm;

		// Keeps track of Services and ServiceComponents at both Export and Import
		protected Hashtable serviceList		   = new Hashtable();
		protected Hashtable serviceComponentList = new Hashtable();

		// constructors

		public ExportImport( ConfigManager db ) { cm = db; }

		public void ExportUser(UserData user, string filepath, UserServiceOptions[] ServiceOptions)
		{
			// store/load user service/quota info to/from database
			UserConfigManager usercm = (UserConfigManager)cm;
			using ( SiteManager s = usercm.LoadSite(user.OUID) )
			{	
				UserManager u = usercm.LoadUser(new UserKey((Key)user.UserID), s);
				foreach(IVirtualServiceUser v in u.virtualServices.Values)
				{
					try
					{
						int index;
						for(index=0; index<ServiceOptions.Length; index++)
						{
							if(((GenericServiceData)(v.Data)).ServiceName == ServiceOptions[index].ServiceName && 
								((GenericServiceData)(v.Data)).ServiceVersion == ServiceOptions[index].ServiceVersion && 
								!ServiceOptions[index].ConfigOnly)
							{
								// For example, filepath "C:\exp", service "Mail" and version "2"
								// give "C:\exp\Mail_2".
								string exportPath = System.IO.Path.Combine(filepath, ((GenericServiceData)(v.Data)).ServiceName + 
									"_" + ((GenericServiceData)(v.Data)).ServiceVersion);
								using ( PluginImpersonation impersonation = new PluginImpersonation() )
								{	
									v.Export(exportPath);
								}
								// call export for service components also
								IComponent[] components = v.ComponentList(true);
								foreach(IComponent comp in components)
								{
									IVirtualServiceComponentUser u_comp = (IVirtualServiceComponentUser)comp;
									using ( PluginImpersonation impersonation = new PluginImpersonation() )
									{	
										// A component "Spam" version "1" under that service lands
										// in "C:\exp\Mail_2\Spam_1".
										u_comp.Export(System.IO.Path.Combine(exportPath, 
											((ExtendedComponentData)(u_comp.Data)).Name + "_" +
											((ExtendedComponentData)(u_comp.Data)).Version));
									}
								}
							}
						}
					}
					catch(Exception e)
					{
						// Only the message is logged, and the service's remaining options and
						// components are skipped.
						ActionLog.Err("{0}", e.Message);
					}
				}
			}
		}
	}
}
