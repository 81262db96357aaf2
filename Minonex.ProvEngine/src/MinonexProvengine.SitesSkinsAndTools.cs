using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Security.Principal;
using System.Xml;

using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using QuaviRa;
using LogLevel = Minonex.Lib.Backend.LogLevel;

namespace Minonex.ProvEngine
{
	/// <summary>
	/// Users, sites and resellers (delete, data, suspension from the CLI), site import, the
	/// password hint, skins, database tools, power tools, product updates and the licence calls of
	/// the control panel's licence pages and the CLI.
	/// </summary>
	public partial class MinonexProvengine : IProvEngine, IProvEngineInvoker, IDisposable
	{
		#region Users

		[ActionLog("Deleting a user")]
		public void DeleteUser(UserKey userKey, bool forced)
		{
			cm.RequestID(userKey);
			SiteConfigManager scm = AsSiteConfigManager();

			using (SiteManager sm = cm.LoadSite(new OUKey(userKey)))
			{
				UserManager gum = cm.LoadUser(userKey, sm);
				string userName = gum.userInfo.User.UserName;
				ActionLog.ResetMainActionDescription("Deleting user [{0}]", userName);

				// The site's main administrator is persistent and is removed only with the site.
				if (gum.userInfo.User.IsPersistent)
				{
					throw new CannotDeleteDefaultAdminException();
				}

				// Unreachable services refuse the delete unless forced; forced detaches them.
				gum.Destroy(forced);

				ActionLog.Info("Removing user [{0}] from the configuration database", userName);
				scm.RemoveUser(userKey, forced);
				sm.Commit();

				ActionLog.Info("Removing the account of user [{0}]", userName);
				loginContext.RemoveUser(userName);
			}
		}

		/// <summary>
		/// The password hint (secret question and answer, alternate e-mail, retrieval attempts)
		/// travels serialized in UserDetails; only that column of the user's row is written.
		/// </summary>
		[ActionLog("Changing the password hint of a user")]
		public void ChangePasswordHintData(UserData data)
		{
			UserKey userKey = (data.UserID != null) ? data.UserID : new UserKey(data.UserName);
			UpdateMode mode = UpdateMode.UM_Read;
			cm.BeginTransaction();
			try
			{
				UserInfo userinfo = cm.LoadUserInfo(userKey, out mode);
				ActionLog.ResetMainActionDescription("Changing the password hint of user [{0}]", userinfo.User.UserName);
				if (mode == UpdateMode.UM_Read)
				{
					throw new UserAccessForbiddenException();
				}
				cm.setSingleField(userinfo.User.UserID, "UserDetails", data.UserDetails);
				cm.CommitTransaction();
			}
			catch
			{
				cm.RollbackTransaction();
				throw;
			}
		}

		#endregion

		#region Sites, resellers and OUs

		[ActionLogVerbose("Retrieving organization data")]
		public OUData GetOUData(OUKey key)
		{
			return cm.GetOU(key);
		}

		[ActionLog("Changing data for an organization")]
		public void SetSiteData(OUKey siteKey, SiteData data)
		{
			Validator.Validate(data, EDITLEVEL);
			ResellerConfigManager rcm = AsResellerConfigManager();

			using (SiteManager site = rcm.LoadSite(siteKey))
			{
				ActionLog.ResetMainActionDescription("Changing data for organization [{0}]", site.siteinfo.Site.Name);
				data.OUID = site.siteinfo.Site.OUID;
				site.siteinfo.Site = data;
				site.Save();
			}
		}

		// ApplySettingsOn of the two CLI calls is a set of flags: SUSPEND_CONTENTS acts on what
		// the object holds (a site's services; a reseller's sites), SUSPEND_SELF on the object
		// itself (a site's own, counted suspension; the reseller's suspension).
		private const int SUSPEND_CONTENTS = 1;
		private const int SUSPEND_SELF = 2;

		[ActionLog("Suspending or resuming an organization")]
		public void SuspendSiteServicesForCLI(OUKey site, int ApplySettingsOn, bool IsSuspended)
		{
			if ((ApplySettingsOn & SUSPEND_CONTENTS) != 0)
			{
				if (IsSuspended)
					SuspendSiteServices(site);
				else
					ResumeSiteServices(site);
			}
			if ((ApplySettingsOn & SUSPEND_SELF) != 0)
			{
				_SuspendResumeSite(site, IsSuspended);
			}
		}

		[ActionLog("Suspending or resuming a reseller")]
		public void SuspendResellerForCLI(OUKey resellerKey, int ApplySettingsOn, bool IsSuspend)
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			rcm.RequestID(resellerKey);
			if ((ApplySettingsOn & SUSPEND_CONTENTS) != 0)
			{
				foreach (SiteData s in rcm.ListSiteData(null, resellerKey).sites)
				{
					_SuspendResumeSite(s.OUID, IsSuspend);
				}
			}
			if ((ApplySettingsOn & SUSPEND_SELF) != 0)
			{
				if (IsSuspend)
					SuspendReseller(resellerKey);
				else
					ResumeReseller(resellerKey);
			}
		}

		// A site's own suspension is counted (SuspendCount), so a site suspended both by itself
		// and with its reseller comes back only when both are resumed.
		private void _SuspendResumeSite(OUKey siteKey, bool suspend)
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			using (SiteManager site = rcm.LoadSite(siteKey))
			{
				ActionLog.BeginAction(LogLevel.Info, suspend ? "Suspending organization [{0}]" : "Resuming organization [{0}]",
					site.siteinfo.Site.Name);
				try
				{
					if (suspend)
						site.Suspend();
					else
						site.Resume();
					// The count is written as it changes; the loaded site data is not saved over it.
					site.Commit();
				}
				finally
				{
					ActionLog.EndAction();
				}
			}
		}

		/// <summary>
		/// Allocates the address chosen by hand, as AllocateIP allocates the next free one: it must
		/// be a free address of a scope of the subnet mask given; it keeps the description.
		/// </summary>
		[ActionLogInfo("Allocating an IP")]
		public void AllocateManualIP(string subnetMask, string manualIP, string description)
		{
			AsResellerConfigManager();
			SearchObject search = new SearchObject();
			search.AddComparison("IPAddress", manualIP);
			search.AddComparison("Status", IPAddressStatus.UNASSIGNED);
			search.AddWhere("ScopeID", new DBManager.MultiSubSelect("Scope", "ID", new object[] { "SubnetMaskIPAddress", subnetMask }));
			dbconn.beginTransaction();
			try
			{
				DBManager.HashSelect select = new DBManager.HashSelect(new DBManager.TableSpec("IPAddress", "UPDLOCK"), new string[] { "ID" }, search);
				dbconn.ExecuteBatch(select);
				if (select.result.Length == 0)
				{
					throw new SDPException("The IP address {0} is not free in the subnet of mask {1}", manualIP, subnetMask);
				}
				dbconn.update("IPAddress", new object[] { "Status", IPAddressStatus.ASSIGNED, "Description", description },
					new object[] { "ID", select.result[0]["ID"] });
				dbconn.commitTransaction();
			}
			catch
			{
				dbconn.rollbackTransaction();
				throw;
			}
		}

		[ActionLog("MSGID_349EA65")]
		public void SetEmailTemplateDataForSite(int SiteID, int templateID, string fromAddress, string subject, string data)
		{
			ResellerConfigManager rcm = AsResellerConfigManager();
			// Only a site below the caller's organization may be changed.
			rcm.AccessMode(new OUKey(SiteID));

			SearchObject search = new SearchObject();
			search.AddComparison("OUID", SiteID);
			search.AddComparison("EmailTemplateID", templateID);

			try
			{
				rcm.BeginTransaction();
				ActionLog.Info(_("MSGID_2C2AB8C2"));
				EmailTemplateList templates = rcm.ListEmailTemplates(search, true);
				if (templates.totalCount == 1)
				{
					EmailTemplateData template = templates.entries[0];
					template.FromAddress = fromAddress;
					template.Subject = subject;
					template.Data = data;
					ActionLog.ResetMainActionDescription(_("MSGID_BD6860E"), template.Name);
					ActionLog.Info(_("MSGID_2D510507"));
					rcm.UpdateEmailTemplate(template);
				}
				rcm.CommitTransaction();
			}
			catch
			{
				ActionLog.Err(_("MSGID_33A673C6"));
				rcm.RollbackTransaction();
				throw;
			}
		}

		#endregion

		#region Site import

		/// <summary>
		/// The import counterpart of ExportSites: each entry names a site export folder (its
		/// SiteFolderLocation, as GetExportList lists them). The site is added from info.xml with the
		/// services its Services\Name_Version folders describe (all of them, or those of SvcOptions,
		/// whose PoolID and Server override the exported ones), the components' data are imported
		/// unless ConfigOnly, and with WithAllUsers the users exported under Users\ follow.
		/// </summary>
		[ActionLog("Importing organizations")]
		public void ImportSites(ExportImportOptionsSite[] exportimportoptions)
		{
			string str = "";
			for (int counter = 0; counter < exportimportoptions.Length; ++counter)
			{
				try
				{
					ActionLog.ResetMainActionDescription("Importing organization {0} of {1}", (counter + 1).ToString(), exportimportoptions.Length.ToString());
					ActionLog.BeginAction(LogLevel.Debug, "Importing Organization [{0}]", exportimportoptions[counter].SiteName);
					ValidateSiteOptions(exportimportoptions[counter]);
					_ImportSite(exportimportoptions[counter]);
				}
				catch (Exception ex)
				{
					if (ex.InnerException == null)
					{
						ActionLog.Err(ex.Message);
						str = str + Environment.NewLine + ex.Message;
					}
					else
					{
						ActionLog.Err(ex.Message, ex.InnerException.Message);
						str = str + Environment.NewLine + ex.Message + Environment.NewLine + ex.InnerException.Message;
					}
				}
				finally
				{
					ActionLog.EndAction();
				}
			}
			if (str != "")
			{
				throw new Exception("Organizations could not be imported:" + str);
			}
		}

		private void _ImportSite(ExportImportOptionsSite options)
		{
			string folder = options.SiteFolderLocation;
			string infofile = Path.Combine(folder, "info.xml");
			string servicesfolder = Path.Combine(folder, "Services");

			ActionLog.Info("Loading import info of organization {0}", options.SiteName);
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(infofile);
			}
			catch (Exception e)
			{
				throw new Exception(string.Format("Cant load xml file {0}", infofile), e);
			}
			XmlNode root = doc.DocumentElement;

			SiteData site = new SiteData();
			site.Name = root.SelectSingleNode("/Site/SiteData/Name").InnerText;
			site.DisplayName = root.SelectSingleNode("/Site/SiteData/DisplayName").InnerText;
			site.ShortName = root.SelectSingleNode("/Site/SiteData/ShortName").InnerText;
			site.ContactName = root.SelectSingleNode("/Site/SiteData/ContactName").InnerText;
			site.ContactEmail = root.SelectSingleNode("/Site/SiteData/ContactEmail").InnerText;
			site.ContactPhone = root.SelectSingleNode("/Site/SiteData/ContactPhone").InnerText;
			site.AdministrativeAccess = bool.Parse(root.SelectSingleNode("/Site/SiteData/AdministrativeAccess").InnerText);
			site.EnableDNSAccess = bool.Parse(root.SelectSingleNode("/Site/SiteData/EnableDNSAccess").InnerText);
			site.EnableServices = true;

			UserData admin = new UserData();
			admin.UserName = root.SelectSingleNode("/Site/SiteData/AdminUserName").InnerText;
			admin.Password = Util.SimpleDecrypt(root.SelectSingleNode("/Site/SiteData/EPassword").InnerText, Util.USERPWD_KEY);
			admin.Enabled = true;

			// The services to import, with how each is imported.
			ArrayList svcoptions = new ArrayList();
			if (options.WithAllServices)
			{
				string[] dirs;
				try
				{
					dirs = Directory.GetDirectories(servicesfolder);
				}
				catch (Exception e)
				{
					throw new Exception(string.Format("Invalid Path {0}", servicesfolder), e);
				}
				foreach (string dir in dirs)
				{
					string dirname = Path.GetFileName(dir);
					int position = dirname.LastIndexOf("_");
					if (position < 0)
					{
						ActionLog.Err("Invalid Folder Name or Format: {0}", dir);
						continue;
					}
					SiteServiceOptions so = new SiteServiceOptions();
					so.ServiceName = dirname.Substring(0, position);
					so.ServiceVersion = dirname.Substring(position + 1);
					if (options.SvcOptions != null && options.SvcOptions.Length > 0)
					{
						so.ConfigOnly = options.SvcOptions[0].ConfigOnly;
						foreach (SiteServiceOptions given in options.SvcOptions)
						{
							if (given.ServiceName == so.ServiceName && given.ServiceVersion == so.ServiceVersion)
							{
								so.PoolID = given.PoolID;
								so.Server = given.Server;
							}
						}
					}
					svcoptions.Add(so);
				}
			}
			else if (options.SvcOptions != null)
			{
				svcoptions.AddRange(options.SvcOptions);
			}

			VirtualServiceInfo[] services = new VirtualServiceInfo[svcoptions.Count];
			for (int i = 0; i < services.Length; i++)
			{
				SiteServiceOptions so = (SiteServiceOptions)svcoptions[i];
				ActionLog.Info("Reading service {0} of organization {1}", so.ServiceName, options.SiteName);
				services[i] = ImportSiteService(folder, so.ServiceName, so.ServiceVersion, so.PoolID, so.Server);
			}

			AddSite(new SiteInfo(site, services), admin);

			OUKey sitekey = new OUKey(site.ShortName);
			cm.RequestID(sitekey);
			_ImportSiteData(sitekey, servicesfolder, (SiteServiceOptions[])svcoptions.ToArray(typeof(SiteServiceOptions)));

			if (options.WithAllUsers)
			{
				// ExportSites put each user under Users\<user name>\<the export's time stamp>.
				string usersfolder = Path.Combine(folder, "Users");
				ArrayList users = new ArrayList();
				if (Directory.Exists(usersfolder))
				{
					foreach (string userdir in Directory.GetDirectories(usersfolder))
					{
						foreach (string exportdir in Directory.GetDirectories(userdir))
						{
							ExportImportOptionsUser uo = new ExportImportOptionsUser();
							uo.UserName = Path.GetFileName(userdir);
							uo.UserFolderLocation = exportdir;
							uo.SvcOptions = Array.ConvertAll(options.SvcOptions ?? new SiteServiceOptions[0], o => new UserServiceOptions { ServiceName = o.ServiceName, ServiceVersion = o.ServiceVersion, ConfigOnly = o.ConfigOnly });
							uo.WithAllServices = options.WithAllServices;
							users.Add(uo);
						}
					}
				}
				try
				{
					ActionLog.BeginAction(LogLevel.Debug, "Importing user 1 of {0}", users.Count.ToString());
					_ImportUsersFromBackup((ExportImportOptionsUser[])users.ToArray(typeof(ExportImportOptionsUser)), sitekey);
				}
				finally
				{
					ActionLog.EndAction();
				}
			}
		}

		// The counterpart of what ExportSite writes: each component's data from
		// Services\<service>_<version>\<component>_<version>, for the services not ConfigOnly.
		private void _ImportSiteData(OUKey sitekey, string servicesfolder, SiteServiceOptions[] svcoptions)
		{
			using (SiteManager sm = cm.LoadSite(sitekey))
			{
				foreach (IVirtualService vs in sm.virtualServices.Values)
				{
					VirtualServiceData vsd = vs.Info.VirtualService;
					foreach (SiteServiceOptions so in svcoptions)
					{
						if (so.ConfigOnly || so.ServiceName != vsd.ServiceName || so.ServiceVersion != vsd.ServiceVersion)
						{
							continue;
						}
						string servicefolder = Path.Combine(servicesfolder, vsd.ServiceName + "_" + vsd.ServiceVersion);
						foreach (IComponent comp in vs.ComponentList(true))
						{
							VirtualServiceComponent vsc = (VirtualServiceComponent)comp;
							ActionLog.Info("Importing data of {0} {1}", vsd.ServiceName, vsc.Data.Name);
							using (PluginImpersonation impersonation = new PluginImpersonation())
							{
								vsc.Import(Path.Combine(servicefolder, vsc.Data.Name + "_" + vsc.Data.Version));
							}
						}
					}
				}
			}
		}

		#endregion

		#region Skins

		private const string SKINSTABLE = "Skins";
		private static readonly string[] SKINCOLUMNS = { "ID", "OUID", "SkinName", "SystemGenerated" };
		// The OU "Settings" values the skin pages set (apply, set default).
		private const string CURRENTSKIN = "CurrentSkin";
		private const string DEFAULTSKIN = "DefaultSkin";

		[ActionLogVerbose("Retrieving skins")]
		public DataTable GetSkinsList(SearchObject search)
		{
			return _Table(SKINSTABLE, SKINCOLUMNS, search);
		}

		[ActionLogVerbose("Retrieving skins")]
		public SkinsData[] GetSkinsListForCLI(SearchObject search)
		{
			return (SkinsData[])_List(SKINSTABLE, search, typeof(SkinsData));
		}

		/// <summary>The skins the caller may apply: the shipped ones and those of its organization and the organizations above it.</summary>
		[ActionLogVerbose("Retrieving skins")]
		public DataTable GetSkinsListConfig(SearchObject search)
		{
			if (search == null)
			{
				search = new SearchObject();
			}
			ArrayList ouids = new ArrayList();
			OUData ou = cm.GetOU(cm.GetOUID());
			ouids.Add(ou.OUID.ID);
			while (ou.ParentOUID != null)
			{
				ou = cm.GetOU(ou.ParentOUID);
				ouids.Add(ou.OUID.ID);
			}
			search.AddComparison(new CompositeComparison(new Comparison[] {
				new Comparison("SystemGenerated", 1), new Comparison("OUID", ouids) },
				CompositeComparison.ComparisonType.OR));
			return _Table(SKINSTABLE, SKINCOLUMNS, search);
		}

		/// <summary>True when neither a shipped skin nor another skin of the same organization has the name.</summary>
		[ActionLogVerbose("Validating a skin name")]
		public bool ValidateSkinName(SkinsData data)
		{
			SearchObject search = new SearchObject();
			search.AddComparison("SkinName", data.SkinName);
			search.AddComparison(new CompositeComparison(new Comparison[] {
				new Comparison("SystemGenerated", 1), new Comparison("OUID", data.OUID) },
				CompositeComparison.ComparisonType.OR));
			if (data.ID != null)
			{
				search.AddComparison(new Comparison("ID", CompareType.IS_NOT_EQUAL, data.ID.ID));
			}
			DBManager.CountSelect count = new DBManager.CountSelect(SKINSTABLE, search);
			dbconn.ExecuteBatch(count);
			return count.count == 0;
		}

		/// <summary>Adds ("add") or changes the skin; returns its ID.</summary>
		[ActionLog("Saving a skin")]
		public int EditSkin(SkinsData data, string action)
		{
			ActionLog.ResetMainActionDescription("Saving skin [{0}]", data.SkinName);
			Hashtable values = new Hashtable();
			values["OUID"] = data.OUID;
			values["SkinName"] = data.SkinName;
			values["SystemGenerated"] = data.SystemGenerated;
			if (action == "add")
			{
				DBManager.SaveInsert insert = new DBManager.SaveInsert(SKINSTABLE, values);
				dbconn.ExecuteBatch(insert);
				return Convert.ToInt32(insert.var.Var);
			}
			dbconn.update(SKINSTABLE, values, new object[] { "ID", data.ID.ID });
			return data.ID.ID;
		}

		[ActionLog("Deleting a skin")]
		public void DeleteSkin(string id)
		{
			int skinID = Convert.ToInt32(id);
			Hashtable skin = dbconn.singleSelect(SKINSTABLE, SKINCOLUMNS, new object[] { "ID", skinID });
			ActionLog.ResetMainActionDescription("Deleting skin [{0}]", skin["SkinName"]);
			if (Convert.ToInt32(skin["SystemGenerated"]) == 1)
			{
				throw new SystemGeneratedSkinDeletionException();
			}
			if (skin["OUID"] is DBNull || Convert.ToInt32(skin["OUID"]) != getOUID())
			{
				throw new SkinOwnersCanDeleteException();
			}
			EDictionary settings = _Settings(cm.GetOUID());
			if (Convert.ToString(settings[CURRENTSKIN]) == id || Convert.ToString(settings[DEFAULTSKIN]) == id)
			{
				throw new SkinIsDefaultException();
			}
			dbconn.delete(SKINSTABLE, new object[] { "ID", skinID });
		}

		/// <summary>
		/// Puts the skin's style sheet and the images of its archive (files on this server) in the
		/// control panel's styles folder, as the CP's skin pages do; 0 when done. The files are read
		/// as the caller.
		/// </summary>
		[ActionLog("Copying skin files")]
		public int CopySkinFiles(string cssfile, string zipfile, string id)
		{
			Microsoft.Win32.RegistryKey productKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.SDPKEY, false);
			string installDir = (string)productKey.GetValue("InstallPath");
			productKey.Close();

			int skinID = Convert.ToInt32(id);
			string skindir = Path.Combine(installDir, "cp", "admin", "common", "css", "styles", skinID.ToString());
			ActionLog.ResetMainActionDescription("Copying files of skin [{0}]", skinID.ToString());
			Directory.CreateDirectory(skindir);
			File.Copy(cssfile, Path.Combine(skindir, "styles.css"), true);
			string output;
			int returnCode = ServerManager.ExecuteCommand("unzip",
				String.Format("-o -qq \"{0}\" -d \"{1}\"", zipfile.Replace("\"", ""), skindir), out output, false);
			if (returnCode != 0)
			{
				throw new Exception(String.Format("Failed to unpack archive: '{0}': {1}", zipfile, output));
			}
			return 0;
		}

		/// <summary>The skin the caller's parent organization set as default for the organizations below it (0: none).</summary>
		[ActionLogVerbose("Retrieving the default skin")]
		public int GetParentSkinConfig()
		{
			OUKey parent = cm.GetOU(cm.GetOUID()).ParentOUID;
			return (parent == null) ? 0 : _SkinSetting(parent, DEFAULTSKIN);
		}

		/// <summary>The skin the organization of the calling user set as default for its users (0: none).</summary>
		[ActionLogVerbose("Retrieving the default skin")]
		public int GetUsersParentsDefaultSkin()
		{
			return _SkinSetting(cm.GetOUID(), DEFAULTSKIN);
		}

		private int _SkinSetting(OUKey ou, string name)
		{
			EDictionary settings = _Settings(ou);
			return settings.ContainsKey(name) ? Convert.ToInt32(settings[name]) : 0;
		}

		// The OU's "Settings" (empty when it has none stored).
		private EDictionary _Settings(OUKey ou)
		{
			try
			{
				return cm._GetConfigData(ou, "Settings", "None");
			}
			catch (DBNoMatchException)
			{
				return new EDictionary();
			}
		}

		#endregion

		#region Database tools and power tools

		private const string DBTOOLSTABLE = "DatabaseTools";
		// The pages read the columns by position.
		private static readonly string[] DBTOOLCOLUMNS = { "ID", "ToolName", "ToolType", "Target", "Helptarget", "SystemGenerated" };

		[ActionLogVerbose("Retrieving database tools")]
		public DataTable GetDBToolsList(string tooltype, SearchObject search)
		{
			return _Table(DBTOOLSTABLE, DBTOOLCOLUMNS, _DBToolsSearch(tooltype, search));
		}

		[ActionLogVerbose("Retrieving database tools")]
		public DatabaseToolsData[] GetDBToolsListForCLI(string tooltype, SearchObject search)
		{
			return (DatabaseToolsData[])_List(DBTOOLSTABLE, _DBToolsSearch(tooltype, search), typeof(DatabaseToolsData));
		}

		// An empty tool type lists every type.
		private SearchObject _DBToolsSearch(string tooltype, SearchObject search)
		{
			if (search == null)
			{
				search = new SearchObject();
			}
			if (tooltype != null && tooltype != "")
			{
				search.AddComparison("ToolType", tooltype);
			}
			return search;
		}

		/// <summary>Adds ("add") or changes the database tool.</summary>
		[ActionLog("Saving a database tool")]
		public void EditDatabaseTool(DatabaseToolsData data, string action)
		{
			AsISPConfigManager();
			ActionLog.ResetMainActionDescription("Saving database tool [{0}]", data.ToolName);
			Hashtable values = new Hashtable();
			values["ToolName"] = data.ToolName;
			values["ToolType"] = data.ToolType;
			values["Target"] = data.Target;
			values["Helptarget"] = data.Helptarget;
			values["SystemGenerated"] = data.SystemGenerated;
			if (action == "add")
			{
				dbconn.ExecuteBatch(new DBManager.Insert(DBTOOLSTABLE, values));
			}
			else
			{
				dbconn.update(DBTOOLSTABLE, values, new object[] { "ID", data.ID.ID });
			}
		}

		[ActionLog("Deleting a database tool")]
		public void DeleteDatabaseTool(string id)
		{
			AsISPConfigManager();
			ActionLog.ResetMainActionDescription("Deleting database tool [{0}]", id);
			dbconn.delete(DBTOOLSTABLE, new object[] { "ID", Convert.ToInt32(id) });
		}

		/// <summary>The kinds of power tool offered with the name given (all when it is empty).</summary>
		[ActionLogVerbose("Retrieving power tools")]
		public PowertoolsData[] GetPowertoolsListForCLI(String ptname)
		{
			SearchObject search = new SearchObject();
			if (ptname != null && ptname != "")
			{
				search.AddComparison("Name", ptname);
			}
			return (PowertoolsData[])_List("PowerToolType", search, typeof(PowertoolsData));
		}

		#endregion

		#region Product updates

		/// <summary>
		/// Records the updates of the update list in the install folder (updates.xml:
		/// &lt;Updates&gt;&lt;Update&gt;&lt;Name/&gt;&lt;Version/&gt;&lt;Type/&gt;&lt;Description/&gt;&lt;ReleaseDate/&gt;&lt;Location/&gt;&lt;/Update&gt;…)
		/// that are not recorded yet; without a list there is nothing new.
		/// </summary>
		[ActionLog("Downloading the list of updates")]
		public void DownloadUpdatesList()
		{
			AsISPConfigManager();
			Microsoft.Win32.RegistryKey productKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.SDPKEY, false);
			string list = Path.Combine((string)productKey.GetValue("InstallPath"), "updates.xml");
			productKey.Close();
			if (!File.Exists(list))
			{
				return;
			}
			XmlDocument doc = new XmlDocument();
			doc.Load(list);
			foreach (XmlNode update in doc.SelectNodes("/Updates/Update"))
			{
				Hashtable values = new Hashtable();
				values["Version"] = "";
				foreach (string name in new string[] { "Name", "Version", "Type", "Description", "ReleaseDate", "Location" })
				{
					XmlNode field = update.SelectSingleNode(name);
					if (field != null)
					{
						values[name] = field.InnerText;
					}
				}
				DBManager.CountSelect known = new DBManager.CountSelect(UpdatesInfoData.TABLE_NAME,
					new object[] { "Name", values["Name"], "Version", values["Version"] });
				dbconn.ExecuteBatch(known);
				if (known.count == 0)
				{
					ActionLog.Info("New update {0} {1}", values["Name"], values["Version"]);
					dbconn.ExecuteBatch(new DBManager.Insert(UpdatesInfoData.TABLE_NAME, values));
				}
			}
		}

		[ActionLogVerbose("Retrieving the list of updates")]
		public UpdatesInfoList GetUpdatesInfoList(SearchObject search)
		{
			UpdatesInfoList list = new UpdatesInfoList();
			list.entries = (UpdatesInfoData[])_List(UpdatesInfoData.TABLE_NAME, search, typeof(UpdatesInfoData));
			list.totalCount = list.entries.Length;
			return list;
		}

		/// <summary>The number of updates recorded: "Total", and one entry a type of update.</summary>
		[ActionLogVerbose("Counting the updates")]
		public Hashtable GetTotalUpdateCount()
		{
			Hashtable counts = new Hashtable();
			Hashtable[] rows = dbconn.select(UpdatesInfoData.TABLE_NAME, new string[] { "Type" }, null);
			counts["Total"] = rows.Length;
			foreach (Hashtable row in rows)
			{
				string type = Convert.ToString(row["Type"]);
				counts[type] = (counts.ContainsKey(type) ? (int)counts[type] : 0) + 1;
			}
			return counts;
		}

		#endregion

		#region Licence

		/// <summary>The CLI's licence check: the rules of ValidateLicense, unchanged.</summary>
		[ActionLogVerbose("MSGID_33D39F13")]
		public void ValidateLicenseForCLI()
		{
			ValidateLicense();
		}

		/// <summary>
		/// Registers the master licence key given on the login's licence page: SetLicenseInformation,
		/// except that a key QuaviRa cannot read is answered with its response (ResponseCode and
		/// message), which the page shows.
		/// </summary>
		[ActionLog("Registering the license")]
		public License SetLicenseInformationForRegister(string licenseFile)
		{
			if (Constants.APPLIANCE_MODE)
			{
				WindowsImpersonationContext impersonateServiceAcct = ImpersonateServiceAcct();
				try
				{
					License keyInfo = new NewLicenseManager().GetMLKDecryptor(licenseFile);
					if (keyInfo.ResponseCode != -200)
					{
						ActionLog.Err(keyInfo.ResponseMessage, "");
						LocalLog.Log(keyInfo.ResponseMessage, "");
						return keyInfo;
					}
				}
				finally
				{
					impersonateServiceAcct.Undo();
				}
			}
			return SetLicenseInformation(licenseFile);
		}

		/// <summary>
		/// The licence page's "renew": the call home of CallHome (QuaviRa renews the licence with the
		/// licence server when a call is due), with its failure reported to the caller.
		/// </summary>
		[ActionLog("Renewing the license")]
		public void RenewLicense()
		{
			WindowsImpersonationContext impersonateServiceAcct = ImpersonateServiceAcct();
			try
			{
				License licn = new License();
				licn.ActualDomainCount = GetGlobalOUCount(null).ToString();
				new NewLicenseManager().CallHome(ref licn);
				if (licn.ResponseCode == -200)
				{
					DeleteFailedTime();
					ActionLog.Info(licn.ResponseMessage, "");
				}
				else
				{
					SetFailedTime(licn.FailedTime);
					ActionLog.Err(licn.ResponseMessage, "");
					LocalLog.Log(licn.ResponseMessage, "");
					throw new InValidLicenseDataException(licn.ResponseMessage);
				}
			}
			finally
			{
				impersonateServiceAcct.Undo();
			}
		}

		#endregion

		#region DB helpers

		// The rows of the table as a DataTable whose columns are those named, in that order.
		private DataTable _Table(string table, string[] columns, SearchObject search)
		{
			Hashtable[] rows = dbconn.select(table, columns, search);
			DataTable dt = new DataTable(table);
			foreach (string column in columns)
			{
				Type type = typeof(string);
				foreach (Hashtable row in rows)
				{
					if (!(row[column] is DBNull))
					{
						type = row[column].GetType();
						break;
					}
				}
				dt.Columns.Add(column, type);
			}
			foreach (Hashtable row in rows)
			{
				object[] values = new object[columns.Length];
				for (int i = 0; i < columns.Length; i++)
				{
					values[i] = row[columns[i]];
				}
				dt.Rows.Add(values);
			}
			return dt;
		}

		// The rows of the table as objects of the data class.
		private Array _List(string table, SearchObject search, Type type)
		{
			DataSelect select = new DataSelect(new DBManager.TableSpec(table), search, type);
			dbconn.ExecuteBatch(select);
			return select.result;
		}

		#endregion
	}
}
