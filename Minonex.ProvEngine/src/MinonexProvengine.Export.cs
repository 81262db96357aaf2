/*
 * Exports organizations and users into folder trees on disk. For each requested organization,
 * ExportSites validates its options, finds the site and walks its parent chain to build a folder
 * under the export location read from the top ancestor's settings. It then writes an info.xml for
 * the site and one for each selected service, records the export through ExportAddToDB, and passes
 * the per-service options it built to ExportImport.ExportSite and the site's non-admin users to
 * _ExportUsers. A failure on one organization is logged and collected, the loop moves on, and a
 * single exception is thrown after the last one. ExportUsers and ImportUsersFromBackup hand their
 * options, with the current OU, to private helpers.
 */
using System;
using System.IO;
using System.Text;
using System.Security;
using System.Xml.Serialization;
using Minonex.WVH;
using System.Diagnostics;
using System.Runtime;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;

namespace Minonex.ProvEngine
{
	using Minonex.Lib.Backend;
    public partial class MinonexProvengine : Minonex.WVH.IProvEngine , IProvEngineInvoker, IDisposable
	{
		/// <summary>
		/// Exports each organization named in the options, optionally with its services and users,
		/// under a dated folder; any failure is reported only after every organization has been
		/// tried.
		/// </summary>
		[
		ActionLog("MSGID_2DFBEAD7")
		]
		
		public void ExportSites(Minonex.WVH.ExportImportOptionsSite[] exportimportoptions)
		{								  
			// Collects the messages of every organization that failed; if it is not empty after
			// the loop, the method throws.
			string str	= "";
			
			
			#region Exporting the specified sites

			// One impersonation scope covers the whole run, including folder creation, the
			// info.xml writes and the nested ExportSite and _ExportUsers calls.
			using (PluginImpersonation impersonate = new PluginImpersonation() ) 
			{

				for(int counter = 0; counter < exportimportoptions.Length; ++counter)
				{
					try
					{
						// Each iteration opens an action that the finally block at the end of the
						// iteration closes, so the log nesting stays balanced when the iteration
						// throws.
						ActionLog.ResetMainActionDescription("Exporting organization {0} of {1}", (counter+1).ToString(),exportimportoptions.Length.ToString());
						ActionLog.BeginAction(LogLevel.Debug, "Exporting Organization [{0}]", exportimportoptions[counter].SiteName);
						// Step 2: validate the export-import option.
						this.ValidateSiteOptions(exportimportoptions[counter]);

						// Step 3: Create the physical paths (file names) for the export
						string siteName = exportimportoptions[counter].SiteName ;
						string pathname = "";
						SiteInfo siteinfo = null;
						try
						{
							// GetMainAdminData is called only so that a site without a main admin
							// also fails here and is reported as a missing organization.
							siteinfo = this.GetSiteInfo(new OUKey(siteName));
							this.cm.GetMainAdminData(siteinfo.Site.OUID);
						}
					
						catch(Exception sitedoesnotExist)
						{
							throw new Exception("Organization does not exist: " + siteName ,sitedoesnotExist) ;
						}

						OUKey parentoukey = siteinfo.Site.ParentOUID;
						//Note : this following loop has been included to return the path to the child site selected w.r.t to parent sites..!
						string tree = "";
						OUData ouparentdata = null;

						// Each step prepends the parent's Type and ShortName, so tree ends as the
						// path from the topmost ancestor down to the direct parent, and
						// ouparentdata is left holding that topmost ancestor. For example, ISP
						// "isp1" above reseller "r1" gives ISP\isp1\Reseller\r1, assuming the
						// reseller's Type is "Reseller".
						while(parentoukey != null)
						{
							ouparentdata = this.cm.GetOU(parentoukey);
							tree = Path.Combine(ouparentdata.Type, ouparentdata.ShortName, tree);
							parentoukey = ouparentdata.ParentOUID;
						}
						
						// The export location comes only from the Location value of the topmost
						// ancestor's Settings data, and only when that ancestor's Type is "ISP";
						// otherwise pathname stays empty and the next check throws.
						if(ouparentdata.Type == "ISP")
						{
							EDictionary data =  this.cm._GetConfigData(ouparentdata.OUID,"Settings","None");
							if (data.ContainsKey("Location"))
							{
								pathname = data["Location"].ToString() ;
							}
						}
						if(pathname == "")	
						{
							throw new Exception("export location not specified") ;
						}
						// The counter suffix keeps folder names distinct when two organizations
						// are exported within the same second; for example, the third organization
						// exported at 14:05:09 on 3 March 2024 gets "03-05-24 14-05-09 2".
						string datetime = DateTime.Now.ToString("MM-dd-yy HH-mm-ss")+" "+counter;
						// Builds Location\tree\Site\siteName\datetime; the services go under its
						// Services subfolder and the users under its Users subfolder.
						pathname = Path.Combine(pathname, tree, "Site", siteName, datetime);
					
						string infofilename = "info.xml";
						string serviceheader = "Services";
						string site_foldername = pathname ;
						//Foldername where the services are placed.
						string complete_foldername = Path.Combine(site_foldername, serviceheader); 
						string completefilename    = Path.Combine(site_foldername, infofilename); 
						string servicefoldername = "";
						StringBuilder sb = new StringBuilder();
						UserInfo userinfo = null;
						try
						{
							// The admin user is looked up by the site's AdminUserName; userinfo
							// stays null when no user matches, and the EPassword written below
							// comes from it.
							siteinfo = this.GetSiteInfo(new OUKey(siteName));
							SearchObject soSites = new SearchObject();
							soSites.AddComparison("UserName", siteinfo.Site.AdminUserName);
							UserInfoList userlist = this.cm.ListUsers(soSites,true,siteinfo.Site.OUID, false);
							if(userlist.totalcount > 0)
							{
								userinfo = userlist.users[0];
							}
						}
					
						catch(Exception sitedoesnotExist)
						{
							throw new Exception("Organization does not exist: " + siteName ,sitedoesnotExist) ;
						}



						ActionLog.Info("Creating export folders for organization {0}",siteName);

						if(!Directory.Exists(site_foldername))
							Directory.CreateDirectory(site_foldername);

						if(!Directory.Exists(complete_foldername))
							Directory.CreateDirectory(complete_foldername);

					
						StreamWriter writer = null;
						try
						{
							writer = new StreamWriter(completefilename);
						}
						catch(Exception ex)
						{
							throw new Exception("Can't open file : " + completefilename,ex) ;
						}

						ActionLog.Info("Writing export info of organization {0}",siteName);

						// The XML is built by string concatenation; only DisplayName and the three
						// contact fields pass through SecurityElement.Escape.
						sb.Append("<Site>\n <SiteData>\n");
						sb.Append("<Name>"+siteinfo.Site.Name+"</Name>\n");
						sb.Append("<DisplayName>"+SecurityElement.Escape(siteinfo.Site.DisplayName)+"</DisplayName>\n");
						sb.Append("<ShortName>"+siteinfo.Site.ShortName+"</ShortName>\n");
						sb.Append("<ADPath>"+siteinfo.Site.ADPath+"</ADPath>\n");
						sb.Append("<SuspendCount>"+ siteinfo.Site.SuspendCount+"</SuspendCount>\n");
						sb.Append("<EnableServices>"+ siteinfo.Site.EnableServices+"</EnableServices>\n");
						sb.Append("<ContactName>"+SecurityElement.Escape(siteinfo.Site.ContactName)+"</ContactName>\n");
						sb.Append("<ContactEmail>"+SecurityElement.Escape(siteinfo.Site.ContactEmail)+"</ContactEmail>\n");
						sb.Append("<ContactPhone>"+SecurityElement.Escape(siteinfo.Site.ContactPhone)+"</ContactPhone>\n");
						sb.Append("<AdministrativeAccess>"+ siteinfo.Site.AdministrativeAccess+"</AdministrativeAccess>\n");
						sb.Append("<EnableDNSAccess>"+ siteinfo.Site.EnableDNSAccess+"</EnableDNSAccess>\n");					
						// Only the part before '@' of the admin user name is written.
						sb.Append("<AdminUserName>"+siteinfo.Site.AdminUserName.Split('@')[0]+"</AdminUserName>\n");

						sb.Append("<EPassword>"+userinfo.User.EPassword +"</EPassword>\n");
					
						sb.Append("</SiteData>\n</Site>\n\n");

						writer.Write(sb.ToString());
						writer.Flush();
						writer.Close();

						// The builder is emptied so the per-service documents below start fresh.
						sb.Remove(0,sb.Length);
					
						// Now create the service related information structures.
						SiteServiceOptions[] serviceOptions = new
							SiteServiceOptions[siteinfo.Services.Length];

						// j counts the filled slots of serviceOptions; the array has one slot per
						// site service, and slots for services that match no option stay unset.
						int j = 0;

						// Export the services
						if (
							exportimportoptions[counter].WithAllServices || 
							exportimportoptions[counter].SvcOptions != null
							)
						{
							foreach (VirtualServiceInfo vsi in siteinfo.Services)
							{
								// With WithAllServices the condition stays true and the first
								// pass, i = 0, matches and breaks, so every service is taken once;
								// otherwise the loop looks for the first option whose name and
								// version equal the service's.
								for (int i= 0; 
									exportimportoptions[counter].WithAllServices || 
									i<exportimportoptions[counter].SvcOptions.Length; ++i)
								{
									if(exportimportoptions[counter].WithAllServices || 
										(
										vsi.VirtualService.ServiceName == exportimportoptions[counter].SvcOptions[i].ServiceName &&
										vsi.VirtualService.ServiceVersion == exportimportoptions[counter].SvcOptions[i].ServiceVersion
										)
										)
									{
										servicefoldername = Path.Combine(complete_foldername, 
											vsi.VirtualService.ServiceName+"_"+
											vsi.VirtualService.ServiceVersion);

										string servicefilename = Path.Combine(servicefoldername, infofilename);

										ActionLog.Info("Exporting service {0} of organization {1}",vsi.VirtualService.ServiceName,siteName);

										if(!Directory.Exists(servicefoldername))
											Directory.CreateDirectory(servicefoldername);

										writer = new StreamWriter(servicefilename);

										sb.Append("<Site>\n <SiteData>\n");
										sb.Append("<Name>"+siteinfo.Site.Name+"</Name>\n</SiteData>\n");
										sb.Append("<Services>\n");
										sb.Append("<VirtualService>\n");
										sb.Append("<ServiceName>"+vsi.VirtualService.ServiceName+"</ServiceName>\n");
										sb.Append("<ServiceVersion>"+vsi.VirtualService.ServiceVersion+"</ServiceVersion>\n");
										sb.Append("<ServiceDisplayName>"+vsi.VirtualService.ServiceDisplayName+"</ServiceDisplayName>\n");
										sb.Append("<ServiceDisplayVersion>"+vsi.VirtualService.ServiceDisplayVersion+"</ServiceDisplayVersion>\n");
										sb.Append("<PoolID>"+vsi.VirtualService.PoolID+"</PoolID>\n");
										sb.Append("<Status>"+vsi.VirtualService.Status+"</Status>\n");
										sb.Append("<CurrentStatus>"+vsi.VirtualService.CurrentStatus+"</CurrentStatus>\n");
										sb.Append("<config>\n");
										sb.Append(vsi.VirtualService.config.xml);
										sb.Append("</config>\n");

										// The component loop overwrites serverName on each
										// component, so the ServerName written, and stored in the
										// service's options, is that of the last component, or
										// empty when the service has none.
										string serverName = "";
										foreach(VirtualServiceComponentData vscd in vsi.VirtualServiceComponents)
										{
											string vscdfoldername = Path.Combine(servicefoldername,
												vscd.Name +"_"+vscd.Version);

											if(!Directory.Exists(vscdfoldername))
												Directory.CreateDirectory(vscdfoldername);

											sb.Append("<VirtualServiceComponentData>\n");
											sb.Append("<DisplayName>"+vscd.DisplayName+"</DisplayName>\n");
											sb.Append("<Name>"+vscd.Name+"</Name>\n");
											sb.Append("<Version>"+vscd.Version+"</Version>\n");
											sb.Append("<Status>"+vscd.Status+"</Status>\n");
											sb.Append("<DisplayVersion>"+vscd.DisplayVersion+"</DisplayVersion>\n");
											sb.Append("<config>\n");
											sb.Append(vscd.config.xml);
											sb.Append("</config>\n");
											sb.Append("<ServiceComponentInstanceConfig>\n");
											sb.Append(vscd.ServiceComponentInstanceConfig);
											sb.Append("</ServiceComponentInstanceConfig>\n");
											sb.Append("</VirtualServiceComponentData>\n");

											serverName = vscd.ServerName;
										}
										sb.Append("<ServerName>"+serverName+"</ServerName>\n");
										sb.Append("</VirtualService>\n");
										sb.Append("</Services>\n</Site>\n ");
									
										writer.Write(sb.ToString());
										writer.Flush();
										writer.Close();
										sb.Remove(0,sb.Length);
                        

										serviceOptions[j] = new SiteServiceOptions();
										serviceOptions[j].ServiceName = vsi.VirtualService.ServiceName;
										serviceOptions[j].ServiceVersion = vsi.VirtualService.ServiceVersion;
										serviceOptions[j].PoolID = vsi.VirtualService.PoolID;
										serviceOptions[j].Server = serverName;
										// When options were given, ConfigOnly comes from the
										// matching option; under WithAllServices i is 0, so every
										// service takes SvcOptions[0].ConfigOnly. ExportSite skips
										// services whose options have ConfigOnly set.
										if (
											exportimportoptions[counter].SvcOptions != null && 
											exportimportoptions[counter].SvcOptions.Length >0
											)
										{
											serviceOptions[j].ConfigOnly = exportimportoptions[counter].SvcOptions[i].ConfigOnly;
										}
										else
										{
											serviceOptions[j].ConfigOnly = false;
										}
										++j;
										// Stops at the first matching option, so a duplicate name
										// and version in SvcOptions has no further effect.
										break;
									}
								}
							}
						}
						//Now export the stuff to DB, before going into any other operations
						this.ExportAddToDB( siteinfo.Site.ShortName, "Site", site_foldername, exportimportoptions[counter].Description, datetime );

						// Plugin-level export runs only for sites with services; ExportSite writes
						// each component under Services\Name_Version\Name_Version, next to the
						// info.xml files written above.
						if (siteinfo.Services.Length > 0)
						{
							// Export the site.
							ExportImport ei = new ExportImport(this. AsResellerConfigManager());
							// A reseller-level config manager is passed because ExportSite loads
							// the site through it.
							ei.ExportSite(siteinfo.Site, complete_foldername, serviceOptions);
						}							

						// Export users.
						if (exportimportoptions[counter].WithAllUsers == true)
						{
							SearchObject ousobj = new SearchObject();
							UserInfoList usersinfolist = this.cm.ListUsers(ousobj, false, siteinfo.Site.OUID,false);
							UserServiceOptions[] userServiceOptions;

							if (exportimportoptions[counter].WithAllServices == true)
							{
								// Under WithAllServices each user gets one option per site
								// service, with ConfigOnly from the first given option, or false
								// when none was given.
								userServiceOptions = new UserServiceOptions[siteinfo.Services.Length];
								for (int i=0; i<siteinfo.Services.Length; ++i)
								{
									userServiceOptions[i] = new UserServiceOptions();
									userServiceOptions[i].ConfigOnly = false;
									if (
										exportimportoptions[counter].SvcOptions != null && 
										exportimportoptions[counter].SvcOptions.Length >0
										)
									{
										userServiceOptions[i].ConfigOnly = exportimportoptions[counter].SvcOptions[0].ConfigOnly;
									}
									else
									{
										userServiceOptions[i].ConfigOnly = false;
									}


									userServiceOptions[i].ServiceName = siteinfo.Services[i].VirtualService.ServiceName;
									userServiceOptions[i].ServiceVersion = siteinfo.Services[i].VirtualService.ServiceVersion;
								}
							}
							else if (exportimportoptions[counter].SvcOptions == null)
							{
								// Without any service options, users are exported with an empty
								// option list, so ExportUser exports none of their services.
								userServiceOptions = new UserServiceOptions[0];
							}
							else
							{
								userServiceOptions =
									new UserServiceOptions[exportimportoptions[counter].SvcOptions.Length];
								for (int i=0; i< exportimportoptions[counter].SvcOptions.Length; ++i)
								{
									userServiceOptions[i] = new UserServiceOptions();
									userServiceOptions[i].ConfigOnly =
										exportimportoptions[counter].SvcOptions[i].ConfigOnly;
									userServiceOptions[i].ServiceName =
										exportimportoptions[counter].SvcOptions[i].ServiceName;
									userServiceOptions[i].ServiceVersion =
										exportimportoptions[counter].SvcOptions[i].ServiceVersion;
								}
							}
							
                            // The array is sized for every listed user, but the site's admin user
                            // is left out, so j3 counts only the entries actually filled.
                            ExportImportOptionsUser[] exportimport = new ExportImportOptionsUser[usersinfolist.totalcount];
							int j3 = 0;
                            for (int j2 = 0; 
                                j2 < usersinfolist.totalcount; j2++)
                            {
                                // The admin user is excluded because its password is already in
                                // the site's info.xml.
                                if (usersinfolist.users[j2].User.UserName != siteinfo.Site.AdminUserName)
                                {
                                    exportimport[j3++] = new ExportImportOptionsUser(usersinfolist.users[j2].User.UserName,
                                        Path.Combine(site_foldername, "Users"), userServiceOptions, exportimportoptions[counter].WithAllServices);
                                }
                            }
                            
                            //begin the log.
							try 
							{
								// _ExportUsers receives the same datetime as the site, which ties
								// the users' export to this site export.
								ActionLog.BeginAction(LogLevel.Debug,"Exporting user 1 of {0}", exportimport.Length.ToString());

								this._ExportUsers(exportimport, siteinfo.Site.OUID, datetime);
							} 
							finally 
							{
								ActionLog.EndAction();
							}
						}
					}
					catch (Exception ex)
					{
						// The inner exception's message is kept as well, since the wrapping
						// exceptions thrown above carry the cause only there.
						if (ex.InnerException == null)
						{
							ActionLog.Err(ex.Message);
							str = str + System.Environment.NewLine + ex.Message;
						}
						else
						{
							ActionLog.Err(ex.Message, ex.InnerException.Message);
							str = str + System.Environment.NewLine + ex.Message + System.Environment.NewLine + ex.InnerException.Message;
						}
					}
					finally 
					{
						ActionLog.EndAction();
					}
				}
			
				// Thrown once after all organizations have run, so a failure on one does not stop
				// the others; the collected messages are only logged, not put into this exception.
				if (str != "")
				{
					throw new Exception(_("MSGID_177D8CC3"));
				}
				
			}
			
			#endregion
		}
		

		[
		ActionLog("MSGID_2C0D6293")
		]
		
		public void ExportUsers(Minonex.WVH.ExportImportOptionsUser[] exportimportoptions)
		{			
			// The impersonation scope wraps the whole user export; an empty datetime is passed
			// because these users are not part of a site export.
			using (PluginImpersonation impersonate = new PluginImpersonation() ) 
			{
				_ExportUsers(exportimportoptions, this.cm.GetOUID(), "");
			}
			
		}
		

		[
		ActionLog("MSGID_94")
		]
		
			public void ImportUsersFromBackup(Minonex.WVH.ExportImportOptionsUser[] exportimportoptions)
		{
			// Unlike the exports, this method opens no impersonation scope of its own before
			// calling the helper.
			this._ImportUsersFromBackup(exportimportoptions, this.cm.GetOUID());
		}
		

		
	}
}
