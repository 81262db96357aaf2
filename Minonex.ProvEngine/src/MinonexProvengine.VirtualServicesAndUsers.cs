/*
 * Handles virtual service components, virtual services and users for the provisioning engine.
 * Site-level operations build an OUKey from the service, component or user key, open a SiteManager
 * with cm.LoadSite inside a using block, change it, and finish with Save or Commit. Bulk import
 * parses each CSV line with constructUserInfo and passes the result to _AddUser, the same path
 * AddUser uses. _AddUser writes to the login context, then the config database, then provisions
 * through a UserManager, and on failure undoes the completed steps in reverse order. User updates
 * change the config database first and the login context (loginContext) last.
 */
using System;
using System.Security.Principal;
using System.Web.Services.Protocols;
using System.Collections;

using Minonex.Lib;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.ResourceManager;
using Minonex.Lib.Backend;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using LogLevel = Minonex.Lib.Backend.LogLevel;


namespace Minonex.ProvEngine
{
	public partial class MinonexProvengine:Minonex.WVH.IProvEngine, IProvEngineInvoker, IDisposable
	{
		/// <summary>
		/// Sets the action description from the resource name, then delegates to
		/// StartStopServiceComponentInstance in Restart mode.
		/// </summary>
		[ActionLog("MSGID_EE20A68")]
		public void RestartServiceComponentInstance(ResourceData resource, ServiceComponentKey	scKey) {
			ActionLog.ResetMainActionDescription(_("MSGID_32441581"), resource.name);
			StartStopServiceComponentInstance(resource, scKey, StartStopMode.Restart);
		}
		
		[ActionLogVerbose("MSGID_2E0A5A53")]
		public VirtualServiceComponentData GetVirtualServiceComponent(VirtualServiceComponentKey vscKey) {
			// Reads through the manager returned by AsUserConfigManager rather than through cm.
			UserConfigManager ucm = AsUserConfigManager();
			return ucm.GetVirtualServiceComponent(vscKey);
		}

		/// <summary>
		/// Replaces only the config of one component; the other fields come from a clone of the
		/// component's current Data.
		/// </summary>
		[ActionLog("MSGID_22AFB1F1")]
		public void SetVirtualServiceComponent(VirtualServiceComponentKey vscKey,
					EDictionary config) {
			Validator.Validate(vscKey);

			// Reserves the key before the site is loaded, as the other mutating methods here do
			// with cm.RequestID.
			cm.RequestID(vscKey);
			
			using (SiteManager siteM = cm.LoadSite(new OUKey(new VirtualServiceKey(vscKey)))) {
				IVirtualServiceComponent	comp = siteM.FindComponent(vscKey);
				VirtualServiceComponentData	vscData = (VirtualServiceComponentData) (comp.Data.Clone());
				vscData.config = config;
				using (new PluginImpersonation()) {
					// Update runs twice under plugin impersonation, first with
					// UM_PendingAction_Prov added to the site mode and then with the site mode
					// alone; the site is saved only after both passes return.
					comp.Update(vscData, null, siteM.mode | UpdateMode.UM_PendingAction_Prov, null);
					comp.Update(vscData, null, siteM.mode, null);
				}
				siteM.Save();
			}
		}

		[ActionLog("MSGID_1BB747F1")]
		public void SuspendVirtualService(VirtualServiceKey	vskey) {
			using (SiteManager siteM = cm.LoadSite(new OUKey(vskey))) {
				IVirtualService service = siteM.FindService(vskey);
				// The service is looked up only to name it and its site in the action description.
				ActionLog.ResetMainActionDescription(_("MSGID_38E74834"), 
				                                 service.Info.VirtualService.ServiceDisplayName,
						                             siteM.siteinfo.Site.DisplayName);
				// Services are suspended with the flag true and persisted with Save, while the
				// component methods below persist with Commit.
				siteM.Suspend(vskey, true);
				siteM.Save();
			}
		}

		[ActionLog("MSGID_2C5AAF5")]
		public void ResumeVirtualService(VirtualServiceKey	vskey) {
			using (SiteManager siteM = cm.LoadSite(new OUKey(vskey))) {
				IVirtualService service = siteM.FindService(vskey);
				ActionLog.ResetMainActionDescription(_("MSGID_10552C35"), 
				                                 service.Info.VirtualService.ServiceDisplayName,
						                             siteM.siteinfo.Site.DisplayName);
				siteM.Resume(vskey, true);
				siteM.Save();
			}
		}

		[ActionLog("MSGID_1B5A9D4B")]
		public void SuspendVirtualServiceComponent(VirtualServiceComponentKey vscompkey) {
			using (SiteManager siteM = cm.LoadSite(new OUKey(new VirtualServiceKey(vscompkey)))) {
				IVirtualServiceComponent vsComp = siteM.FindComponent(vscompkey);
				ActionLog.ResetMainActionDescription(_("MSGID_24913059"),
				                                     vsComp.Data.ServiceDisplayName,
						                             vsComp.Data.DisplayName);
				// A single component is suspended through the site manager and the change is
				// committed at once.
				siteM.Suspend(vscompkey);
				siteM.Commit();
			}
		}

		[ActionLog("MSGID_148FD5CF")]
		public void ResumeVirtualServiceComponent(VirtualServiceComponentKey vscompkey) {
			using (SiteManager siteM = cm.LoadSite(new OUKey(new VirtualServiceKey(vscompkey)))) {
				IVirtualServiceComponent vsComp = siteM.FindComponent(vscompkey);
				ActionLog.ResetMainActionDescription(_("MSGID_1BDFCB27"),
				                                     vsComp.Data.ServiceDisplayName,
						                             vsComp.Data.DisplayName);
				// Mirrors SuspendVirtualServiceComponent, with Resume in place of Suspend.
				siteM.Resume(vscompkey);
				siteM.Commit();
			}
		}

		[ActionLog("MSGID_101DC24E", -1)]
		public void ImportUsers(string[] users, OUKey oukey) {
			// htImportUser holds the IDs of OUs whose import is running; it is created lazily on
			// first use.
			if(htImportUser == null) {
				htImportUser = new System.Collections.Hashtable();
			}
			// importStarted makes sure that only the call that added the OU ID removes it, so a
			// call rejected with ImportInProgressException leaves the running import's entry in
			// place.
			bool importStarted = false;
			try {
				if(!htImportUser.ContainsKey(oukey.ID) ) {
					htImportUser.Add(oukey.ID,oukey.ID);
					importStarted = true;
					int successCount = 0;
					int failedCount = 0;
					// The empty-list check runs after the ID is registered, so the finally block
					// still removes the ID when it throws.
					if( users == null ||  users.Length <= 0) {
						throw new UsersListEmptyException();
					}
					int num = users.Length;
					for( int i = 0; i < users.Length; i++ ) {
						// Each record has its own try block, so one bad line is logged with its
						// 1-based index and counted as failed, and the loop goes on with the next
						// line.
						try {
							ActionLog.ResetMainActionDescription(_("MSGID_2EE71387"), (i+1).ToString(),num.ToString());
							ActionLog.BeginAction(LogLevel.Info, "Adding record [{0}] of [{1}].",(i+1).ToString(),num.ToString());
							UserInfo newUser = null;
							newUser = constructUserInfo(users[i],oukey);
							// isImport is true, so _AddUser opens a nested action instead of
							// resetting the main description that this loop maintains.
							_AddUser(newUser,true,false);
							successCount++;
						}
						catch(Exception e) {
							ActionLog.Err(_("MSGID_2856813"), new string[] { (i+1).ToString(), e.Message});
							failedCount++;
						}
						finally {
							ActionLog.EndAction();
						}
						ActionLog.ResetMainActionDescription(_("MSGID_2E255C77"), num.ToString());
					}
				}
				else {
					throw new ImportInProgressException(oukey.ID.ToString());
				}
			}
			catch( Exception e ) {
				throw e;
			}
			finally {
				if (importStarted) {
					htImportUser.Remove(oukey.ID);
				}
			}
		}

		/// <summary>
		/// Parses one comma-separated record with no quoting support. Columns: 0 user name, 1
		/// password, 2 plan name, 3 first, 4 middle, 5 last name, 6 admin flag, 7 email, 8 phone, 9
		/// description, 10 enabled flag. At least two columns and a non-blank name are required.
		/// </summary>
		private UserInfo constructUserInfo(string user ,OUKey oukey) {
			string constr = user;
			string[] csv_values = constr.Split(',');
			if( csv_values.Length < 2 ||  csv_values[0].Trim().Length == 0) {
				throw new InvalidCSVRecordFormatException();
			}

			UserData user_data = new UserData();
			user_data.UserName		= csv_values[0].Trim();
			user_data.Password		= csv_values[1].Trim();
			user_data.OUID			= oukey;

			// A blank or missing plan column means the user is created with no services.
			string mypack			= csv_values.Length >= 3 ? csv_values[2].Trim() : "";

			user_data.FirstName		= csv_values.Length >= 4 ? (csv_values[3].Trim() == "" ? "" : csv_values[3].Trim()) : ""; 
			user_data.MiddleName	= csv_values.Length >= 5 ? (csv_values[4].Trim() == "" ? "" : csv_values[4].Trim()) : ""; 
			user_data.LastName		= csv_values.Length >= 6 ? (csv_values[5].Trim() == "" ? "" : csv_values[5].Trim()) : ""; 
			// FullName joins the name parts with spaces, adding the middle name only when it is
			// non-blank: "John,Q,Doe" gives "John Q Doe" and "John,,Doe" gives "John Doe". A blank
			// first name leaves a leading space, as in " Doe".
			if( user_data.MiddleName.Trim().Length > 0 ) {
				string[] fullname = {user_data.FirstName, user_data.MiddleName.Trim(), user_data.LastName};
				user_data.FullName = string.Join( " ", fullname );
			}
			else {
				string[] fullname = {user_data.FirstName, user_data.LastName};
				user_data.FullName = string.Join( " ", fullname );
			}

			bool isadmin			= false; 
			if(csv_values.Length >= 7 ) {
				// The admin flag is true only for "1", or for "true" or "yes" in any case;
				// anything else, blank included, gives false.
				isadmin	= (csv_values[6].Trim() == "" ? false : 
				(csv_values[6].Trim() == "1" ? true : 
				(csv_values[6].Trim().ToLower() == "true" ? true :
				(csv_values[6].Trim().ToLower() == "yes" ? true : false))));
			}
			user_data.IsAdmin		= isadmin;

			user_data.Email			= csv_values.Length >= 8 ? (csv_values[7].Trim() == "" ? "" : csv_values[7].Trim()) : "";
			// An empty email becomes "", while an empty phone or description becomes null.
			user_data.Phone			= csv_values.Length >= 9 ? (csv_values[8].Trim() == "" ? null : csv_values[8].Trim()) : null;
			user_data.Description	= csv_values.Length >= 10 ? (csv_values[9].Trim() == "" ? null : csv_values[9].Trim()) : null; 
			bool isenabled			= true; 
			
			// Enabled defaults to true only when the column is absent; a present but blank column
			// gives false, and otherwise the same "1"/"true"/"yes" rule applies.
			if(csv_values.Length >= 11 ) {
				isenabled	= (csv_values[10].Trim() == "" ? false : 
				(csv_values[10].Trim() == "1" ? true : 
				(csv_values[10].Trim().ToLower() == "true" ? true :
				(csv_values[10].Trim().ToLower() == "yes" ? true : false))));
			}
			user_data.Enabled		= isenabled;

			UserInfo user_info = null;
			
			if(mypack != "") {
				user_info = new UserInfo();
				PlanDefInfo plandefinfo = null;
				try {
					// The plan is looked up as a "User" template by name, and a disabled plan
					// rejects the record.
					plandefinfo = GetUserTemplateInfo(new PlanDefKey(mypack,"User"));
					if(! plandefinfo.Plan.Enabled) {
						throw new PlanDisabledException(plandefinfo.Plan.Name);
					}
				}
				catch( Exception e ) {
					throw e;
				}
				SiteInfo siteinfo = GetSiteInfo(new OUKey(oukey));

				// Services is sized to the plan's service list. A plan service that matches no
				// site service leaves a null slot.
				user_info.Services = new VirtualServiceUserInfo[plandefinfo.ServiceList.Length];
				user_info.User = user_data;
				VirtualServiceUserData virtservice	= null;
				VirtualServiceComponentUserData virtcomp	= null;
				for(int i = 0; i < plandefinfo.ServiceList.Length; i++) {
					for(int j = 0; j < siteinfo.Services.Length; j++) {
						// A plan service that matches a site service with Status false throws
						// ServiceDisabledException; a match with Status true produces the entry.
						if(siteinfo.Services[j].VirtualService.Status) {
							if(plandefinfo.ServiceList[i].ServiceID.ID == siteinfo.Services[j].ServiceID.ID) {
								virtservice = new VirtualServiceUserData();
								virtservice.VirtualServiceID	= siteinfo.Services[j].VirtualService.VirtualServiceID;
								// Service config is taken from ServicePlanConfigs at the same
								// index i, so it relies on ServicePlanConfigs and ServiceList
								// being index-aligned.
								virtservice.config				= plandefinfo.ServicePlanConfigs[i].ServicePlanConfig.config;
								virtservice.ServiceName			= siteinfo.Services[j].VirtualService.ServiceName;
								virtservice.ServiceVersion		= siteinfo.Services[j].VirtualService.ServiceVersion;
								VirtualServiceComponentUserData[] compsers = new VirtualServiceComponentUserData[plandefinfo.ServiceList[i].ComponentList.Length];
								for(int p = 0; p < plandefinfo.ServiceList[i].ComponentList.Length; p++) {
									for(int q = 0; q < siteinfo.Services[j].ComponentList.Length; q++) {
										// A component is matched by ID in ComponentList, but its
										// fields are read from VirtualServiceComponents at the
										// same index q, so the two arrays must line up; only
										// config comes from the plan component.
										if(siteinfo.Services[j].ComponentList[q].ComponentID.ID == plandefinfo.ServiceList[i].ComponentList[p].ComponentID.ID) {
											virtcomp										= new VirtualServiceComponentUserData();
											virtcomp.config									= plandefinfo.ServiceList[i].ComponentList[p].config;
											virtcomp.VirtualServiceID						= siteinfo.Services[j].VirtualServiceComponents[q].VirtualServiceID;
											virtcomp.ServiceID								= siteinfo.Services[j].VirtualServiceComponents[q].ServiceID;
											virtcomp.DisplayName							= siteinfo.Services[j].VirtualServiceComponents[q].DisplayName;
											virtcomp.ServiceComponentID						= siteinfo.Services[j].VirtualServiceComponents[q].ServiceComponentID;
											virtcomp.VirtualServiceComponentID				= siteinfo.Services[j].VirtualServiceComponents[q].VirtualServiceComponentID;
											virtcomp.Name									= siteinfo.Services[j].VirtualServiceComponents[q].Name;
											virtcomp.Version								= siteinfo.Services[j].VirtualServiceComponents[q].Version;
											virtcomp.VirtualServiceComponentID				= siteinfo.Services[j].VirtualServiceComponents[q].VirtualServiceComponentID;
											compsers[p]	= virtcomp;
										}
									}
								}
								VirtualServiceUserInfo virtuserinfo = new VirtualServiceUserInfo (virtservice,compsers);
								user_info.Services[i] = virtuserinfo;
							}
						}
						else if(plandefinfo.ServiceList[i].ServiceID.ID == siteinfo.Services[j].ServiceID.ID) {
							throw new ServiceDisabledException(siteinfo.Services[j].Name);
						}
					}
				}

			}
			else {
				user_info = new UserInfo(user_data, new VirtualServiceUserInfo[] {});
			}
			return user_info;
		}

		/// <summary>
		/// Flags lmUserAdded, cdbUserAdded and sdbUserAdded record how far creation got, so the
		/// catch block can undo exactly the completed steps.
		/// </summary>
		private UserKey _AddUser(UserInfo userInfo, bool	isImport, bool isImportExport)
		{
			_ensure_user_fullname(userInfo.User);
			Validator.Validate(userInfo, 5);

			SiteConfigManager scm = AsSiteConfigManager();

			string			userName	= "(Unknown)";
			bool			lmUserAdded	= false;
			bool			cdbUserAdded	= false;
			bool			sdbUserAdded	= false;
			bool			ldapUserAdditionComplete = false;
			UserKey			userKey		= null;
			UserManager		gum = null;
			LoginRole		role;
			AddUserErrorException e;			//We preserve the exception through the various try-finally contexts

			try
			{
				userName	= userInfo.User.UserName;

				// The encrypted password is set before any store is written, while the plain
				// password stays in the record for the login context and the mail.
				userInfo.User.EPassword = Util.SimpleEncrypt(userInfo.User.Password, Util.USERPWD_KEY); 

				if (!isImport && !isImportExport)
				{
					ActionLog.ResetMainActionDescription(_("MSGID_12CE01A2"), userName);
				}
				else
				{
					// Paired with the EndAction in the finally block, which runs only for import
					// calls.
					ActionLog.BeginAction(LogLevel.Info, _("MSGID_12CE01A2"), userName);	// Using
																							// ResetMainActionDescription()
																							// will cause all further
																							// sub-actions to get discarded
				}
				//
				//	This should be operating only on the user, service or component portion of the data.
				//
				Canonicalise(userInfo);
				scm.FlushQueue();

				//
				//	First, let's find the ou context
				//
				using (SiteManager sm = scm.LoadSite(userInfo.User.OUID))
				{
					// Check whether user is admin or not.
					if( userInfo.User.IsAdmin ) {
						role = LoginRole.USER;
					}
					else {
						role = LoginRole.NONE;
					}					


					//
					//	Next add the user to all underlying authentication databases
					//
					try {
						if (Constants.UNIFY_MODE)
							ActionLog.Info(_("MSGID_2E968452"));
						// lmUserAdded is passed by ref, so if ObjectAlreadyExistsException arrives
						// while it is still false the user already existed and the error becomes
						// UserAlreadyExistsException; otherwise the original exception is
						// rethrown.
						loginContext.AddUser(userInfo.User, role, ref lmUserAdded);
						lmUserAdded = true;
					}
					catch(ObjectAlreadyExistsException)
					{
						if (!lmUserAdded) { 
							throw new UserAlreadyExistsException (userName);
						} else { 
							throw;
						}
					}
					// The name is re-read after the login-context call; rollback uses
					// ldapUserAdditionComplete to choose between this name and the suffixed form.
					userName = userInfo.User.UserName; // In case of +
					ldapUserAdditionComplete = true;
					//
					//	Add in the config database.
					//
					if (isImportExport){
						// The import-export path passes the OU ID explicitly to the config
						// manager.
						userKey	= scm.AddUser(userInfo.User.OUID, userInfo);
					}
					else {
						userKey = scm.AddUser(userInfo);
					}
					cdbUserAdded = true;
					// The plain password and middle name are captured before the record is
					// reloaded from the config database, and then copied back onto the reloaded
					// copy so provisioning and the mail see them.
					string pwd = userInfo.User.Password;
					string  middleName = userInfo.User.MiddleName;
 
					userInfo = scm.GetUser(userKey);
					userInfo.User.MiddleName = middleName;
					userInfo.User.Password = pwd;
					if (Constants.UNIFY_MODE)
					{	//Get attribs which might have been added on the backend side (LDAP Operational attributes)
						userInfo.User = _MergeUserAttribs(loginContext.GetUser(userInfo.User.UserName),userInfo.User);
					}


					//
					//	Now that the config database is up to date, create the user and load the user config manager
					//	for provisioning purposes.
					//
					gum = new UserManager(userInfo, sm, UpdateMode.UM_PendingAction_Alloc, scm);

					ActionLog.Info(_("MSGID_2D80FB96"));
					gum.Provision();
					sdbUserAdded = true;
					
					gum.Save();

					//
					//	Now for the interesting part --- notify it all
					//
					Hashtable	mailContextVars		= new Hashtable();
					OUData		activeSite			= scm.getCurrentOU();

					// The mail goes to the new user with the active site's contact address in CC,
					// and it carries the plain password captured above.
					mailContextVars.Add("To", gum.userInfo.User.Email);
					mailContextVars.Add("CC", activeSite.ContactEmail);
					mailContextVars.Add("Subject", "New User Account");
					mailContextVars.Add("Login", gum.userInfo.User.UserName);
					mailContextVars.Add("Password", pwd);
					mailContextVars.Add("NewUserName", gum.userInfo.User.UserName);
					mailContextVars.Add("MyOrg",
						activeSite.DisplayName + "(" + activeSite.Name + ")");

					// In appliance mode the control panel address is a single FQDN read under the
					// service account, and the impersonation is undone in finally even if the
					// lookup throws; otherwise a "\r\n"-separated server list is used.
					if (Constants.APPLIANCE_MODE) {
						WindowsImpersonationContext	impersonationContext = null;
						try {
							impersonationContext	= ImpersonateServiceAcct();
							mailContextVars.Add("CPServers", "https://" + GetCPServerFQDN() + "\r\n");
						}
						finally {
							if (impersonationContext != null)
								impersonationContext.Undo();
						}
					}
					else {
						mailContextVars.Add("CPServers", TemplateLib.CPServersList(scm, "\r\n"));
					}

					TemplateLib.Notify(scm, activeSite.OUID.ID, "add_user", mailContextVars);
				}
				//
				//	We are done
				//
			}
			catch (Exception ex)
			{
				ActionLog.Err(_("MSGID_316ECFA7"));
				// The new exception wraps the cause; failures during cleanup are attached as
				// warnings so the first error is the one thrown.
				e		=	new AddUserErrorException(userName,ex);

				if (sdbUserAdded)
				{
					try
					{
						gum.Destroy(true);
					}
					catch (Exception ex2) {
						e.AddWarning(ex2);
					}
				}

				if (cdbUserAdded)
				{
					try
					{
						scm.RemoveUser(userKey, true);
					}
					catch (Exception ex2) {
						e.AddWarning(ex2);
					}
				}

				if (lmUserAdded)
				{
					try
					{
						// If the login-context step added the user but did not finish, the user is
						// removed under the name with "@" and the context's NameSuffix appended,
						// as in "jdoe@" plus the suffix.
						if( ! ldapUserAdditionComplete) {
							userName = userName + "@" + loginContext.NameSuffix;
						}
						loginContext.RemoveUser(userName);
					}
					catch (Exception ex2) {
						e.AddWarning(ex2);
					}
				}

				throw e;
			}
			finally
			{
				if (isImport || isImportExport) {
					ActionLog.EndAction();
				}
			}

			return userKey;
		}

		[ActionLog("MSGID_A636440")]
		public UserKey AddUser(UserInfo userInfo)
		{
			// Interactive add: not an import, so the main action description is reset to the user
			// name.
			return _AddUser(userInfo,false,false);
		}

		[ActionLogVerbose("MSGID_219D6BAB")]
		public UserInfo GetUserInfo(UserKey userKey)
		{
			// GetUserInfo opens a transaction only to read and always rolls it back. A user
			// returned in UM_Read mode is refused.
			UpdateMode	mode	= UpdateMode.UM_Read;
			//
			//	First, load only the user info (not the full UserDetails)
			//
			cm.BeginTransaction();
			UserInfo	userinfo;
			try
			{
				userinfo	= cm.LoadUserInfo(userKey,out mode);
				ActionLog.ResetMainActionDescription(_("MSGID_354BE02F"),userinfo.User.UserName);
				if(mode == UpdateMode.UM_Read) {
					throw new UserAccessForbiddenException( );
				}
			}
			catch (DBNoMatchException)
			{
				// this is getting the userid, we need to mask it if it fails. Any
				// other exceptions pass through.
                throw new BadUserPasswordLoginException();
			}
			finally
			{
				cm.RollbackTransaction();
			}

			if (Constants.UNIFY_MODE)
			{
				// In unified mode, attributes held by the login backend are merged onto the
				// config-database record.
				userinfo.User	= _MergeUserAttribs(loginContext.GetUser(userinfo.User.UserName),userinfo.User);
			}

			return userinfo;
		}

		public void SetUserData(UserData userData, string oldpassword)
		{
			_ensure_user_fullname(userData);

			string name = userData.UserName;

			// Validation sees only the part before "@": "jdoe@corp" is validated as "jdoe", and
			// the full name is restored right after.
			int nameIndex = userData.UserName.IndexOf(@"@");
				
			if (nameIndex != -1){
				string newName = userData.UserName.Substring(0, nameIndex);
				userData.UserName = newName;
			}
			Validator.Validate(userData);

			userData.UserName = name;

			string	userName = name;

			try{
				Canonicalise(userData);

				UserKey	userKey;

				// The user is resolved by UserID when set, otherwise by name.
				if (userData.UserID != null)
				{
					userKey	= userData.UserID;
				}
				else
				{
					ActionLog.ResetMainActionDescription(_("MSGID_61C9F36"), userData.UserName);
					userKey	= new UserKey(userData.UserName);
				}
				cm.RequestID(userKey);

				using(SiteManager sm	= cm.LoadSite(new OUKey(userKey)))
				{
					bool isAdminForBaseReason = false;
					// The site's main admin cannot lose admin rights, and its password change goes
					// through the site manager instead of the UserManager.
					if (sm.siteinfo.Site.AdminUserName == userData.UserName)
					{
						isAdminForBaseReason = true;
					}

					if (isAdminForBaseReason && ! userData.IsAdmin)
						throw new FailedByAdminAttributeException("The administrative privileges cannot be removed from this user.");
					UserManager gum			= cm.LoadUser(userKey, sm);
					userName = gum.userInfo.User.UserName;

					ActionLog.Info(_("MSGID_22415557"));

					//
					//	Ok, let's put the updated info onto the config database.
					//
					if (userData.Password != null)
						userData.EPassword		= Util.SimpleEncrypt(userData.Password, Util.USERPWD_KEY);

					gum.UpdateData(userData);
					if (userData.Password != null) {
						if(isAdminForBaseReason) {
							sm.ChangeMainAdminPassword(userData.UserName, userData.Password);
						}
						else {
							gum.ChangePassword(userData.Password);
						}
					}
				}	// using

				//
				//	Next, change the authentication database
				//
				if (Constants.UNIFY_MODE)
				{
					ActionLog.Info(_("MSGID_2AA5E500"));
				}

				// The login context is updated only after the site block has closed, with the old
				// password passed through; any failure, here or earlier, is wrapped with the user
				// name.
				loginContext.SetUser(userData, oldpassword);
			}
			catch(Exception e)
			{
				throw new UpdateUserErrorException(userName,e);
			}
		}

		public void UserAddServices(UserKey user, VirtualServiceUserInfo[] newServices)
		{
			string userName		= "(UNKNOWN)";

			try
			{
				cm.RequestID(user);

				using (SiteManager sm = cm.LoadSite(new OUKey(user)))
				{
					UserManager gum		= cm.LoadUser(user, sm);
					userName		= gum.userInfo.User.UserName;
					// The site's main admin cannot be given services.
					if(sm.siteinfo.Site.AdminUserName==userName)
					{
						throw new CannotAddServiceToMainAdminException(userName);
					}
					ActionLog.ResetMainActionDescription(_("MSGID_2233D445"), userName);
					ActionLog.Info(_("MSGID_22415557"));

					gum.UpdateAddServices(newServices);
				}
			}
			catch(Exception e)
			{
				throw new UpdateUserErrorException(userName,e);
			}
		}

		public void UserUpdateServices(UserKey user, VirtualServiceUserInfo[] existingServices)
		{
			string userName		= "(UNKNOWN)";

			try
			{
				cm.RequestID(user);

				using (SiteManager sm = cm.LoadSite(new OUKey(user)))
				{
					UserManager gum		= cm.LoadUser(user, sm);
					userName		= gum.userInfo.User.UserName;
					ActionLog.ResetMainActionDescription(_("MSGID_2F9C37F1"), userName);
					ActionLog.Info(_("MSGID_22415557"));

					// The stored encrypted password is decrypted into Password before the edit, so
					// the UserManager works with the plain value.
					gum.userInfo.User.Password = Util.SimpleDecrypt( gum.userInfo.User.EPassword, Util.USERPWD_KEY);
					gum.UpdateEditServices(existingServices,false);
				}
			}
			catch(Exception e)
			{
				throw new UpdateUserErrorException(userName,e);
			}
		}

		public void UserRemoveServices(UserKey user, VirtualServiceUserKey[] deadServices)
		{
			string userName		= "(UNKNOWN)";

			try
			{
				cm.RequestID(user);

				using (SiteManager sm = cm.LoadSite(new OUKey(user)))
				{
					UserManager gum		= cm.LoadUser(user, sm);
					userName		= gum.userInfo.User.UserName;
					ActionLog.ResetMainActionDescription(_("MSGID_2351BEC6"), userName);
					ActionLog.Info(_("MSGID_22415557"));
					ArrayList 					vsIDs		= new ArrayList();

					foreach(VirtualServiceUserKey dead in deadServices)
					{
						// Each removed service key is reserved before its ID is collected; the
						// whole batch is then removed in a single call.
						cm.RequestID(dead, false);
						vsIDs.Add(dead.ID);
					}


					gum.UpdateDeleteServices(vsIDs, false);
				}
			}
			catch(Exception e)
			{
				throw new UpdateUserErrorException(userName,e);
			}
		}

		[ActionLog("MSGID_3184B27D")]
		public void ChangeUserPassword(UserKey userKey, string oldPassword, string newPassword)
		{
			// ChangeUserPassword reads the user in a transaction that is always rolled back, then
			// sets the new password and hands off to SetUserData, so the same validation and
			// main-admin rules apply.
			UpdateMode	mode		= UpdateMode.UM_Read;
			//
			//	First, load only the user info (not the full UserDetails)
			//
			cm.BeginTransaction();
			UserInfo	userinfo;
			try
			{
				userinfo	= cm.LoadUserInfo(userKey, out mode);
			}
			finally
			{
				cm.RollbackTransaction();
			}
			ActionLog.ResetMainActionDescription(_("MSGID_11C2404B"), userinfo.User.UserName);
			userinfo.User.Password = newPassword;

			SetUserData(userinfo.User, oldPassword);			// This function has to deal with revoke cp and/or mailing etc
		}

		[ActionLogVerbose("MSGID_1852D29E")]
		public UserInfoList GetUserInfoList(SearchObject search, bool fullDetails)
		{
			// Called for its effect on the config-manager state; the return value is not used.
			AsSiteConfigManager();
			UserInfoList	l	= cm.ListUsers(search, false, fullDetails);
			return l;
		}

		[ActionLog("MSGID_39B4A380")]
		public void SuspendUser(UserKey userKey)
		{
			cm.RequestID(userKey);

			AsSiteConfigManager();

			using (SiteManager sm = cm.LoadSite(new OUKey(userKey)))
			{
				UserManager gum		= cm.LoadUser(userKey, sm);

				//
				//	Provengine might not have login component installed if the transaction is REINSTALL_ALL
				//	this action fails for all suspend commands with error :  'RebirthActionError'because of which transaction fails.
				//	Hence we should check for mode of site mangers and block the suspend command.
				//

				if ( sm.mode == UpdateMode.UM_Read_PendingAction_Prov)
				{
					throw new UserSuspendResumeForbiddenException();
				}

				ActionLog.ResetMainActionDescription(_("MSGID_36994A0"), gum.userInfo.User.UserName);
				

				// The main admin can be suspended only when the login context is in auto-login
				// mode.
				if(!loginContext.IsAutoLogin && sm.siteinfo.Site.AdminUserName==gum.userInfo.User.UserName)
				{
					throw new InternalErrorException("This user is an administrative user and cannot be suspended.");
				}

				// The order is: UserManager suspend, config-database suspend, commit, and the
				// login context last, after the commit has succeeded.
				gum.Suspend();
				cm.SuspendUser(userKey);

				ActionLog.Info(_("MSGID_22415557"));

				sm.Commit();

				ActionLog.Info(_("MSGID_2AA5E500"));
				loginContext.SuspendUser(gum.userInfo.User);
			}
		}
	}
}
