/*
 * Builds a per-login provisioning engine and offers admin-user, branding, configuration and
 * reseller operations on top of it. Process-wide setup runs once under a lock: plugin assemblies,
 * the database server name, action and local logging, and cron. Each constructor then opens the
 * main and statistics databases and impersonates either the service account or the caller. It then
 * resolves the login context and builds a role-specific config manager plus a resource manager.
 * Most public operations check that the config manager is of the needed subtype, set the
 * action-log description and delegate to it. Admin-user add and delete run inside a config-manager
 * transaction with the OU locked.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Security.Principal;
using System.Text.RegularExpressions;

using Microsoft.Win32;
using Microsoft.Win32.Security;

using System.DirectoryServices;

using Minonex.ResourceManager;

using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.Security;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;

using Minonex.WVH;


namespace Minonex.ProvEngine {
	public partial class MinonexProvengine : IProvEngine, IProvEngineInvoker, IDisposable
	{
// This is a code hack to extract translatable strings
private string _(string str)
{
	return str;
}

		/// <summary>
		/// Edit validation level passed to Validator.Validate by the Set* methods below when
		/// existing admin or reseller data is changed.
		/// </summary>
		private const int EDITLEVEL = 4;
		
		protected int getOUID() {
			return cm.GetOUID().ID;
		}
		
		protected int getRealOUID() {
			return cm.RealOUID;
		}
		
		// returns true if the OU we are working on is a Reseller,
		// otherwise false.  if it is neither (like a Customer)
		// return false as well.
		private bool _workingOUIsReseller() {
			try {
				// The comparison is exact and case-sensitive, so only the literal types "ISP" and
				// "Reseller" count.
				string type = cm.getCurrentOU().Type;
				return (type.Equals("ISP")
					|| type.Equals("Reseller"));
			}
			catch (OperationForbiddenException) {
				return false;
			}
		}

		/// <summary>
		/// Connection to the main database (Constants.WVHDB). IPManager, StatisticManager,
		/// ConfigManager and ResourceManager are all built on it, and Dispose closes it.
		/// </summary>
		private DBManager dbconn;
		/// <summary>
		/// Statistics database connection, handed to StatisticManager together with dbconn.
		/// </summary>
		private DBManager statisticDBConn;

		/// <summary>
		/// Filled by EnsureInitEnvironment and shared by every instance for opening both databases.
		/// </summary>
		public static String sqlserver;
		/// <summary>
		/// Written as a side effect of GetDBServer or GetHostingOU: either the machine name, or in
		/// unify mode the directory's dotted domain.
		/// </summary>
		public static String ISPDomain;
		protected IUserManager loginContext;
		protected ConfigManager cm;
		protected IPManager ipManager;
		protected StatisticManager statisticManager;

		/// <summary>
		/// Duplicated impersonation tokens owned by this instance. They are unmanaged handles, so
		/// Dispose closes them on both the explicit and the finalizer path.
		/// </summary>
		private IntPtr systemToken = IntPtr.Zero;
		private IntPtr loginToken = IntPtr.Zero;
		private String masterLicenseKey = String.Empty;

		private static Hashtable htImportUser = null;
        /// <summary>
        /// Static license paths, set by the constructor in appliance mode and overwritten by every
        /// construction.
        /// </summary>
        private static string LicenseDir = null;
        private static string LicenseFilePath = null;
        private static string LicenseBinaryPath = null;
        private static string LicenseFilePathCopy = null;

		protected Minonex.ResourceManager.ResourceManager rm;

		/// <summary>
		/// Double-checked locking on the class type makes the setup run once even when engines are
		/// built concurrently; the inner check stops a thread that waited on the lock from
		/// repeating it. Order matters: the logger needs sqlserver, which GetDBServer fills first.
		/// _initialized is set last, so a throw in any step makes the next call retry the whole
		/// sequence.
		/// </summary>
		public static void EnsureInitEnvironment() {
			if (!_initialized) {
				lock (typeof(MinonexProvengine)) {
					if (!_initialized) {
		                // load the Plugin configuration details from XML
		                SvcManager.LoadPluginAssemblies();

						// must use machine name as SqlServer since the 
						// registry reading switches to running as BUILTIN\System
						sqlserver = GetDBServer();

						ActionLog.SetLogger(
							new PELogger(
								new AsyncDBManager(
									sqlserver,
									Constants.LOGDB)));

						LocalLog.Init(LogLevel.INFO, null, "PE_");

						PECron.Init();

						_initialized = true;
					}
				}
			}
		}

		/// <summary>
		/// Registers TriggerManager listeners for each plugin whose service status is on, once per
		/// process, using the same lock pattern. A plugin that throws is logged and skipped, and
		/// the flag is still set afterwards, so later instances do not retry that plugin.
		/// </summary>
		private void EnsureListeners() {
			if (!_listenersRegistered) {
				lock (typeof(MinonexProvengine)) {
					if (!_listenersRegistered) {
						// get the plugins from the cm and add the listeners to the singleton TriggerManager
						ServiceInfo[] plugins = cm.ListAllServices();

						foreach (ServiceInfo plugin in plugins) { // EnableStatus stuff
							try {
								if (plugin.Service.ServiceStatus) {
									Minonex.WVH.ServiceBackendPlugin.IService service = SvcManager.GetService(plugin);
									service.RegisterListeners(TriggerManager.getInstance());
								}
							} catch(Exception ex) {
								LocalLog.Log("Problem loading plugin", ex.ToString());
							}
						}
						_listenersRegistered = true;
					}
				}
			}
		}	

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private bool _disposed = false;
		/// <summary>
		/// Managed members are released only when disposing is true; the finalizer passes false and
		/// touches only the token handles. The _disposed flag makes repeated calls do nothing, and
		/// the null checks let the constructor's failure path dispose a half-built instance.
		/// </summary>
		protected void Dispose(bool disposing) {
			if (_disposed) {
				return;
			}
			if (disposing) {
				if(dbconn != null) {
					dbconn.close();
				}
				if (ipManager != null) {
					ipManager.Dispose();
					ipManager = null;
				}
				if (statisticManager != null) {
					statisticManager.Dispose();
					statisticManager = null;
				}
				if (rm != null) {
					rm.Dispose();
				}
				if (cm != null) {
					cm.Dispose();
				}
			}
			if(systemToken != IntPtr.Zero) {
				Win32.CloseHandle(systemToken);
				systemToken = IntPtr.Zero;
			}
			if(loginToken != IntPtr.Zero) {
				Win32.CloseHandle(loginToken);
				loginToken = IntPtr.Zero;
			}
			_disposed = true;
		}
		~MinonexProvengine() {
			Dispose(false);
		}

/// <summary>
/// In unify mode the server name comes from the adminDescription attribute of the Hosting OU, and
/// GetHostingOU sets ISPDomain along the way. Otherwise ISPDomain and the returned server name are
/// both the local machine name.
/// </summary>
internal static string GetDBServer()
{
	if( Constants.UNIFY_MODE == true )
	{
		return GetHostingOU().Properties["adminDescription"][0].ToString();
	}
	
	return ISPDomain = Environment.MachineName;
}

public static WindowsImpersonationContext ImpersonateServiceAcct()
{
		// Reads the service-account identity kept in thread-local data under
		// Constants.PESERVICEACCOUNT. The caller must call Undo on the returned context to get
		// back to the previous identity.
		WindowsIdentity serviceAcct = (WindowsIdentity)ThreadStorage.GetData(Constants.PESERVICEACCOUNT);
		if (serviceAcct == null) {
			throw new Exception("Fatal Error: Failed to impersonate Service account");
		}
		WindowsImpersonationContext context = serviceAcct.Impersonate();
		return context;

}
     
     	/// <summary>
     	/// Reads the default naming context from the PDC's RootDSE and turns it into a dotted
     	/// domain for ISPDomain, e.g. "DC=corp,DC=local" becomes "corp.local". Returns the entry
     	/// for OU=Hosting under that base DN.
     	/// </summary>
     	internal static DirectoryEntry GetHostingOU() {
		DirectoryEntry baseEntry = new DirectoryEntry(
			"LDAP://" + ADSIUtil.PDC + "/RootDSE");
		string baseDN = (string)baseEntry.Properties[
			"defaultNamingContext"][0];
		ISPDomain = baseDN.Replace("DC=","").Replace(",",".");
		return new DirectoryEntry(
			"LDAP://" + ADSIUtil.PDC + "/OU=Hosting," + baseDN);
	}
     
		/// <summary>
		/// A null logon makes the engine work as the service account. Otherwise the current thread
		/// token and the caller's token are duplicated, and the caller is impersonated. A non-null
		/// child switches the login context to that child and skips the enabled and suspension
		/// checks.
		/// </summary>
		public MinonexProvengine(Logon logon, String child) {
			WindowsImpersonationContext context = null;
			if (logon == null) {
				// Impersonation starts before EnsureInitEnvironment and the database connections,
				// so they run as the service account.
				context = ImpersonateServiceAcct();
			}
			try {
				EnsureInitEnvironment();

				dbconn = new DBManager(sqlserver, Constants.WVHDB);
				dbconn.connect();
				statisticDBConn = new DBManager(sqlserver, Constants.STATISTICDB);
				statisticDBConn.connect();
				
				if(Constants.APPLIANCE_MODE)
				{
					// Appliance mode only: the license paths derive from InstallPath under the
					// Constants.SDPKEY key in HKLM.
					RegistryKey rk = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY, false);
                    string installPath = (string)rk.GetValue("InstallPath");
					rk.Close();

                    LicenseDir = System.IO.Path.Combine(installPath, "winlicensing");
					LicenseFilePathCopy = System.IO.Path.Combine(LicenseDir, "license.enc");

					// LicenseFilePathCopy keeps the bare path, while LicenseFilePath and
					// LicenseBinaryPath are wrapped in double quotes. LicenseDir is quoted last
					// because the Combine calls above need it unquoted.
					LicenseFilePath = "\"" + System.IO.Path.Combine(LicenseDir, "license.enc") + "\"";
					LicenseBinaryPath = "\"" + System.IO.Path.Combine(LicenseDir, "quavira.exe") + "\"";
					LicenseDir = "\"" + LicenseDir + "\""; // Double quote after prepending LicnseFilePath string
				}

				// Service-account impersonation ends here. For a real logon, impersonation of the
				// duplicated login token starts here and lasts until the finally block.
				if (logon == null) {
					context.Undo();
				}
				else {
					// systemToken copies the token of the identity currently running and
					// loginToken copies the caller's; Dispose closes both.
					Win32.DuplicateToken(WindowsIdentity.GetCurrent().Token,
                        SecurityImpersonationLevel.Impersonation,
                        ref systemToken);
					Win32.DuplicateToken(logon.Token,
                        SecurityImpersonationLevel.Impersonation,
                        ref loginToken);
					context = Logon.ImpersonateUser(loginToken);
				}
				ipManager = new IPManager(dbconn);
				statisticManager = new StatisticManager(statisticDBConn, dbconn);

				// now change the thread to the login context (user name)
			if(Constants.APPLIANCE_MODE)
			{
				// Only the appliance login context is built. Any other mode ends construction with
				// NotSupportedException, which the catch turns into disposal and a rethrow.
				loginContext = LoginContext.New();
			}
			else
			{
				throw new NotSupportedException("Unify mode: its Active Directory user managers (Unify/) are not built");
			}
				// The role is captured before ImpersonateChild, so ConfigManager receives both the
				// original login's role and the effective, possibly child, role.
				LoginRole loginRole = loginContext.Identity.role;
				if (child != null) {
					loginContext = loginContext.ImpersonateChild(child);
				}

				// A USER login is keyed by its user name; every other role uses the context's
				// NameSuffix.
				String nameSuffix = (loginContext.Identity.role == LoginRole.USER)
                                        ? loginContext.Identity.user
                                        : loginContext.NameSuffix;
				cm = ConfigManager.New(dbconn, loginRole, nameSuffix,
										loginContext.Identity.role,
										loginContext.RealIdentity.domain);

				// Only direct logins are checked: the user must be enabled, and its OU must allow
				// administrative access and not be suspended, tested in that order.
				if (child == null) {
					// validate user object
					UserData ud = cm.GetUserData(new UserKey(loginContext.Identity.user));
					OUData od = cm.GetOU(ud.OUID);
					if (!ud.Enabled) {
						throw new UserLoginDisabledException();
					}
					if (!od.AdministrativeAccess) {
						throw new OrganizationLoginDisabledException();
					}
					if (od.IsSuspended) {
						throw new OUDisabledException(od.Type, od.DisplayName);
					}
				}
				// throws OperationFailedException
				rm = new Minonex.ResourceManager.ResourceManager(dbconn, new Role(loginContext.NameSuffix));
			}
			catch(Exception e) {
				// On any failure the partial instance is disposed, and disposal errors are
				// swallowed so the original exception is the one rethrown.
				Trace.WriteLine("Error initializing PE: " + e.ToString());
				try {
					Dispose();
				}
				catch {
				}
				throw e;
			}
			finally {
				// Impersonation never outlives the constructor; the thread goes back to its
				// earlier identity whether construction succeeds or fails.
				if (context != null) {
					context.Undo();
				}
			}
		}

		private void BeginTransaction() {
			rm.BeginTransaction();
		}

		private void CommitTransaction() {
			rm.CommitTransaction(false);
		}

		private void RollbackTransaction() {
			rm.RollbackTransaction(false);
		}

		private ArrayList _exportKeys = new ArrayList();

		/// <summary>
		/// Each As*ConfigManager helper gates an operation on the kind of config manager
		/// ConfigManager.New built for this login, throwing OperationForbiddenException when cm is
		/// not that type. For example, SetGlobalConfig works only when cm is an ISPConfigManager.
		/// </summary>
		protected ISPConfigManager AsISPConfigManager() {
			if(!(cm is ISPConfigManager)) {
				throw new OperationForbiddenException();
			}
			return (ISPConfigManager)cm;
		}

		protected ResellerConfigManager AsResellerConfigManager() {
			if(!(cm is ResellerConfigManager)) {
				throw new OperationForbiddenException();
			}
			return (ResellerConfigManager)cm;
		}

		protected SiteConfigManager AsSiteConfigManager() {
			if(!(cm is SiteConfigManager)) {
				throw new OperationForbiddenException();
			}
			return (SiteConfigManager)cm;
		}

		protected UserConfigManager AsUserConfigManager() {
			if(!(cm is UserConfigManager)) {
				throw new OperationForbiddenException();
			}
			return (UserConfigManager)cm;
		}
  
		/// <summary>
		/// Uses reflection over the object's public fields to find every field whose declared type
		/// derives from Key, and passes each non-null value to cm.RequestID. Properties are not
		/// visited. A field declared exactly as Key is skipped, because IsSubclassOf excludes the
		/// type itself.
		/// </summary>
		private void CanonicaliseKeys(object o) {
			Type t = o.GetType();
			System.Reflection.FieldInfo[] fis = t.GetFields();
			foreach(System.Reflection.FieldInfo fi in fis) {
				if(fi.FieldType.IsSubclassOf(typeof(Key))) {
					Key key = (Key)fi.GetValue(o);
					if(key != null) {
						cm.RequestID(key);
					}
				}
			}
		}

		private void Canonicalise(params Data[] datas) {
			foreach(Data data in datas) {
				CanonicaliseKeys(data);
			}
		}

		/// <summary>
		/// The overloads recurse through the nested info types so that key-typed fields at every
		/// level reach CanonicaliseKeys: a site, its services and their components, or a user and
		/// its per-service components.
		/// </summary>
		private void Canonicalise(params VirtualServiceInfo[] vsis) {
			foreach(VirtualServiceInfo vsi in vsis) {
				CanonicaliseKeys(vsi.VirtualService);

				Canonicalise(vsi.VirtualServiceComponents);
			}
		}

		private void Canonicalise(SiteInfo siteInfo) {
			CanonicaliseKeys(siteInfo.Site);

			Canonicalise(siteInfo.Services);
		}

		private void Canonicalise(VirtualServiceUserInfo vsu) {
			CanonicaliseKeys(vsu.User);

			foreach(VirtualServiceComponentUserData vsud in vsu.Components) {
				CanonicaliseKeys(vsud);
			}
		}

		private void Canonicalise(UserInfo userInfo) {
			CanonicaliseKeys(userInfo.User);
			foreach(VirtualServiceUserInfo vsud in userInfo.Services) {
				Canonicalise(vsud);
			}
		}

		/// <summary>
		/// When FullName is null or blank it becomes the UserName, and the name parts are ignored.
		/// Otherwise, if any of First, Middle or Last is non-null, FullName is rebuilt from the
		/// non-blank trimmed parts: First "Ann", Middle " ", Last "Lee" gives "Ann Lee". If every
		/// part is blank, fullName stays null and FullName is kept.
		/// </summary>
		private void _ensure_user_fullname(UserData userData) {
			if ((userData.FullName == null) || 
				userData.FullName.Trim().Equals("")) {
				// if FullName is null or empty spaces, 
				// copy over the UserName
				userData.FullName = userData.UserName;
				return;
			}
			
			if ((userData.FirstName != null) ||
				(userData.MiddleName != null) ||
				 (userData.LastName != null)) {
				// FirstName and MiddleName and LastName 
				// exist, change the FullName and leave the
				// other 3 fields alone
				//
				// FullName is contains FirstName MiddleName LastName
				
				String fullName = null;
				if ((userData.FirstName != null) &&
					(!userData.FirstName.Trim().Equals(""))) {
					// Concatenating onto null yields just the right-hand string, so the first
					// non-blank part starts the name without a leading separator.
					fullName += userData.FirstName.Trim() + " ";
				}
				if ((userData.MiddleName != null) && 
					(!userData.MiddleName.Trim().Equals(""))) {
					fullName += userData.MiddleName.Trim() + " ";
				}
				if ((userData.LastName != null) && 
					(!userData.LastName.Trim().Equals(""))) {
					fullName += userData.LastName.Trim();
				}

				if (fullName != null) {
					// Trim removes the trailing space left when LastName is blank, e.g. "Ann "
					// becomes "Ann".
					userData.FullName = fullName.Trim();
				}
			}
		}


		[ActionLogVerbose("MSGID_2C9307A3")]
		public LoginInfo VerifyLogin() {
			// Auto-logins skip the user lookup, so they return only the role, with secrole Invalid
			// and OUID left unset. For ISP and Reseller logins the stored Role number maps 0 to
			// Invalid, 1 to Primary and 2 to Developer; any other value leaves Invalid.
			LoginInfo info = new LoginInfo();

			info.role = loginContext.Identity.role;
			info.secrole = SecondaryLoginRole.Invalid;

			String username = loginContext.Identity.user;

			if (!loginContext.IsAutoLogin) {
				UserData data = cm.GetUserData(new UserKey(username));

				// is in-process login
				if (info.role == LoginRole.ISP || info.role == LoginRole.Reseller) {
					switch(data.Role) {
					case 0:
						info.secrole = SecondaryLoginRole.Invalid;
						break;
					case 1:
						info.secrole = SecondaryLoginRole.Primary;
						break;
					case 2:
						info.secrole = SecondaryLoginRole.Developer;
						break;
					}
				}

				info.OUID = data.OUID.ID;
			}

			return info;
		}

		public string GetEncodingTypeForSendmail()
		{
			
			// Reads the encodingType entry from the settings of the OU whose key is 1.
			OUKey hostingOU = new OUKey( 1 );

			EDictionary edi = GetConfigDataFromKey( hostingOU, "Settings", "None" );
					
			return (string)edi["encodingType"];
		}

		public EDictionary GetConfigDataFromKey ( OUKey key, string name , string category )
		{
			OUData ou = null;

			ou = cm.GetOU ( key );

			EDictionary stripped = cm._GetConfigData ( ou.OUID, "Settings", "None" );

			return stripped;

		}

		/// <summary>
		/// Returns the first user whose name matches once both sides are lowercased, or null when
		/// none does.
		/// </summary>
		private UserInfo _FindElement(UserInfoList infoList, string name) {
			foreach (UserInfo info in infoList.users) {
				if (info.User.UserName.ToLower() == name.ToLower()) {
					return info;
				}
			}
			return null;
		}

		/// <summary>
		/// Both objects are flattened to hashtables, and every non-null value from d2 overwrites
		/// d1's. For example, d1 with FullName "A" and Email "x" merged with d2 with FullName null
		/// and Email "y" gives FullName "A" and Email "y". The result is a new UserData.
		/// </summary>
		private UserData _MergeUserAttribs(UserData d1, UserData d2) {
			Hashtable ht1 = EDictionary.Class2Hashtable(d1);
			Hashtable ht2 = EDictionary.Class2Hashtable(d2);
			foreach (string key in ht2.Keys) {
				if (ht2[key] != null) {
					ht1[key] = ht2[key];
				}
			}
			UserData merged = new UserData();
			EDictionary.Hashtable2Class(ht1, merged);
			return merged;
		}

		// throws OperationForbiddenException
		[ActionLogVerbose("MSGID_21FB04BC")]
		public UserInfoList GetAdminUserList(SearchObject search, bool fullDetails) {
			// DNA override to return all user for admin users
			search.AddComparison(new Comparison(
				"UserName", CompareType.Like, "scheduler@" + Environment.UserDomainName));
			// The comparison is added to the caller's SearchObject itself, so that object still
			// carries the UserName comparison after this call.
			return cm.ListUsers(search, true, fullDetails);
		}

		// throws ObjectNotFoundException, InvalidXmlRpcDataException, OperationFailedException
		[ActionLogVerbose("MSGID_23C78EB9")]
		public UserInfo GetAdminUserInfo(UserKey adminKey) {
			return GetUserInfo(adminKey);
		}

		// throws InvalidUsernameException
		private void ValidateUsername(string userName) {
			// The first match must equal the whole name. For example, "bob.smith" matches only
			// "bob", which differs, so InvalidUsernameException is thrown.
			string pattern = "[a-zA-Z0-9-_]+";
			Match match = Regex.Match(userName, pattern);
			string matched = match.ToString();
			if (matched != userName) {
				throw new InvalidUsernameException(userName);
			}
		}

		// throws InvalidXmlRpcDataException
		// throws OperationForbiddenException
		// throws UserAlreadyExistsException, OperationFailedException
		[ActionLog("MSGID_30778B85")]
		public void AddAdminUser(UserInfo info) {
			// FullName is filled before Validate runs, so validation sees the final value.
			_ensure_user_fullname(info.User);
			Validator.Validate(info);
			// Only a site-level config manager may add admins, and this check runs before the
			// transaction starts.
			SiteConfigManager siteCM = AsSiteConfigManager();
			bool createCalled = false;

			ActionLog.ResetMainActionDescription(
				_("MSGID_8"),
				 new string[] {info.User.UserName});

			siteCM.BeginTransaction();
			try {
				ActionLog.Info(_("MSGID_9"));
				// The OU lock is taken inside the transaction, before any account is created.
				siteCM.LockOU();

				info.User.IsAdmin = true;
				// The plain password is also kept encrypted with the user-password key in
				// EPassword.
				info.User.EPassword = Util.SimpleEncrypt(info.User.Password, Util.USERPWD_KEY);

				try {
					if(Constants.UNIFY_MODE == true)
					{
						ActionLog.Info(_("MSGID_10"));
					}
					// createCalled records whether the login store got as far as creating the
					// account. An ObjectAlreadyExistsException before creation becomes
					// UserAlreadyExistsException; after creation it is rethrown, and the catch
					// below removes the account.
					loginContext.AddUser(info.User, loginContext.Identity.role, ref createCalled);
				}
				catch(ObjectAlreadyExistsException) {
					if(!createCalled) {
						throw new UserAlreadyExistsException(info.User.UserName);
					}
					throw;
				}

				ActionLog.Info(_("MSGID_4"));
				// The config-database record is added after the login account, so a failure here
				// still has an account for the catch to clean up.
				siteCM.AddUser(info);

				ActionLog.Info(_("MSGID_11"));
				siteCM.CommitTransaction();
			}
			catch(Exception e) {
				// The wrapped exception is the one thrown; a cleanup failure is attached to it as
				// a warning instead of replacing it.
				SDPException se = SDPException.Wrap(e);
				ActionLog.Info(_("MSGID_5"));
				siteCM.RollbackTransaction();

				// Rolling back covers only the config-manager work. The login-store account lives
				// outside that transaction, so it is removed explicitly when it was created.
				if(createCalled) {
					try {
						if(Constants.UNIFY_MODE == true)
						{
							ActionLog.Info(_("MSGID_6"));
						}
						loginContext.RemoveUser(info.User.UserName);
					}
					catch(Exception f) {
						ActionLog.Err(_("MSGID_12"));
						se.AddWarning(f);
					}
				}
				throw se;
			}
		}

		// throws InvalidXmlRpcDataException, OperationForbiddenException
		[ActionLog("MSGID_16B550C5")]
		public void SetAdminUserData(UserData data, string oldpassword) {
			_ensure_user_fullname(data);
			string username = data.UserName;
			int index = data.UserName.IndexOf ( "@" );
			if ( index != -1)
			{
				string resetName = data.UserName.Substring( 0 , index );
				data.UserName = resetName;
			}
			Validator.Validate(data, EDITLEVEL);
			data.UserName = username;

			ActionLog.ResetMainActionDescription(
				_("MSGID_2"),
				 new string[] { data.UserName });

			// IsAdmin is forced to true whatever the caller sent; SetUserData does the actual save
			// and handles oldpassword.
			data.IsAdmin = true;
			SetUserData(data, oldpassword);
		}
		
		// throws ObjectNotFoundException
		// throws CannotDeleteDefaultAdminException
		// throws InvalidXmlRpcDataException, OperationForbiddenException
		// throws OperationFailedException
		[ActionLog("MSGID_C684690")]
		public void DeleteAdminUser(UserKey adminKey) {
			SiteConfigManager siteCM = AsSiteConfigManager();

			siteCM.BeginTransaction();

			ActionLog.Info(_("MSGID_9"));
			siteCM.LockOU();
			try {
				UserData data = siteCM.GetUserData(adminKey);
				String username = data.UserName;

				ActionLog.ResetMainActionDescription(
					_("MSGID_7"),
					 new string[]{ username });

				// Users marked IsPersistent are refused before anything is removed.
				if (data.IsPersistent) {
					throw new CannotDeleteDefaultAdminException();
				}
				
				if(Constants.UNIFY_MODE == true)
				{
					ActionLog.Info(_("MSGID_3"));
				}
				// The login account is removed first, then the config record. A failure in either
				// step rolls back the config transaction and rethrows.
				loginContext.RemoveUser(username);

				ActionLog.Info(_("MSGID_13"));
				siteCM.RemoveUser(adminKey, true);

				ActionLog.Info(_("MSGID_11"));
				siteCM.CommitTransaction();
			}
			catch(Exception) {
				ActionLog.Info(_("MSGID_5"));
				siteCM.RollbackTransaction();
				throw;
			}
		}

		// throws ObjectNotFoundException, InvalidXmlRpcDataException
		// throws OperationFailedException
		[ActionLogVerbose("MSGID_B022E9E")]
		public byte[] ReadBrandingBlob(string filetype) {
			// Each branding method follows this pattern: set the action description from filetype,
			// then delegate to the matching cm call.
			ActionLog.ResetMainActionDescription(
				_("MSGID_E68F7FD"),
				 new string[] { filetype });
			return cm.ReadBrandingBlob(filetype);
		}

		// throws ObjectNotFoundException, InvalidXmlRpcDataException
		// throws OperationFailedException
		[ActionLogVerbose("MSGID_DB44AC9")]
		public EDictionary ReadBrandingConfig(string filetype) {
			ActionLog.ResetMainActionDescription(
				_("MSGID_24FB5C10"),
				 new string[] { filetype });
			return cm.ReadBrandingConfig(filetype);
		}

		// throws ObjectNotFoundException, InvalidXmlRpcDataException
		// throws OperationFailedException
		[ActionLogVerbose("MSGID_251B064C")]
		public byte[] DownloadBrandingBlob(string filetype) {
			ActionLog.ResetMainActionDescription(
				_("MSGID_32CA31C8"),
				 new string[] { filetype });
			return cm.DownloadBrandingBlob(filetype);
		}

		// throws ObjectNotFoundException, InvalidXmlRpcDataException
		// throws OperationFailedException
		[ActionLogVerbose("MSGID_1D562F")]
		public EDictionary DownloadBrandingConfig(string filetype) {
			ActionLog.ResetMainActionDescription(
				_("MSGID_14E3A77B"),
				 new string[] { filetype });
			return cm.DownloadBrandingConfig(filetype);
		}

		// throws ObjectNotFoundException, InvalidXmlRpcDataException
		// throws OperationFailedException
		[ActionLog("MSGID_FD6FA7E")]
		public void UploadBrandingBlob(string filename, int enable, string filetype,
		byte[] contents) {
			ActionLog.ResetMainActionDescription(
				_("MSGID_34D4AA9B"),
				 new string[] { filetype });
			// enable is passed through unchanged as an int.
			cm.UpdateBrandingFile(filename, enable, filetype, contents);
		}

		// throws ObjectNotFoundException, InvalidXmlRpcDataException
		// throws OperationFailedException
		[ActionLog("MSGID_209B71B9")]
		public void DeleteBrandingBlob(string filetype) {
			ActionLog.ResetMainActionDescription(
				_("MSGID_32DAF551"),
				 new string[] { filetype });
			cm.DeleteBrandingFile(filetype);
		}

		// throws OperationForbiddenException
		[ActionLogVerbose("MSGID_1CFC5007")]
		public int GetGlobalOUCount(SearchObject search) {
			UserConfigManager ucm = AsUserConfigManager();
			return ucm.GetGlobalOUCount(search);
		}

		[ActionLogVerbose("Retrieving global sdp configuration values")]
		public EDictionary GetGlobalConfig(string name, string category) {
			ActionLog.ResetMainActionDescription(
				_("MSGID_2B4C99ED"),
				 new string[] { name });
			return cm.GetGlobalConfigData(name, category);
		}

		[ActionLog("MSGID_8D80B90")]
		public void SetGlobalConfig(string name, string category, EDictionary data) {
			// Global configuration can be changed only through an ISPConfigManager. Any other
			// login gets OperationForbiddenException before the action description is set.
			ISPConfigManager icm = AsISPConfigManager();
			ActionLog.ResetMainActionDescription(
				_("MSGID_2F407BB6"),
				 new string[] { name });
			icm.SetGlobalConfigData(name, category, data);
		}

		[ActionLogVerbose("MSGID_1EDEBCDA")]
		public EDictionary GetOUConfig(string name, string category) {
			ActionLog.Info(
				_("MSGID_D545DA"), // Retrieving sdp configuration values for the "{0}" category of "{1}"
				 new string[] { name, category });
			// Per-OU configuration is read and written through cm without a type check, so this
			// login's config manager decides what is allowed.
			return cm.GetConfigData(name, category);
		}

		[ActionLog("MSGID_33531950")]
		public void SetOUConfig(string name, string category, EDictionary data) {
			// also spit it out to the ActionLog

			ActionLog.Info(_("MSGID_948BC36"));
			ActionLog.Info(
				_("MSGID_24BAA1F9"),
				 new string[] { name, category});
			cm.SetConfigData(name, category, data);
			
		}

		// throws OperationForbiddenException
		[ActionLogVerbose("MSGID_390B235")]
		public ResellerDataList GetResellerDataList(SearchObject search) {
			ResellerConfigManager rcm = AsResellerConfigManager();
			return rcm.ListResellers(search);
		}

		// throws OperationForbiddenException
		[ActionLogVerbose("MSGID_1F7E75A3")]
		public ResellerInfoList GetResellerInfoList(SearchObject search) {
			ResellerConfigManager rcm = AsResellerConfigManager();
			return rcm.ExpandedListResellers(search);
		}

		// throws OperationForbiddenException
		[ActionLogVerbose("MSGID_AB82457")]
		public ResellerInfo GetResellerInfo(OUKey reseller) {
			ResellerConfigManager rcm = AsResellerConfigManager();
			return rcm.GetExtendedReseller(reseller);
		}

		/// <summary>
		/// Each service is handled inside its own action-log action. The finally block ends that
		/// action even when delegation throws, so begin and end calls stay paired.
		/// </summary>
		internal void AddResellerServices(CreateResellerServiceInfo[] services,
								RoleData role) {
			foreach(CreateResellerServiceInfo rsd in services) {
				string servicename = cm.GetServiceName(rsd.Service);
				ActionLog.BeginAction(LogLevel.WARN, _("MSGID_A2C718E"), // Adding service "{0}"
					 new string[] { servicename });
				try {

					ActionLog.Info(_("MSGID_1907F708"),  // Delegating resources to service "{0}"
						 new string[] { cm.GetServiceName(rsd.Service) });
					// Component quotas are delegated only when the service itself has quotas. All
					// of them come from the service's pool and go to the same role.
					if (rsd.Quotas != null) {
						rm.DelegateCapacities(rsd.Pool, role, rsd.Quotas);

						foreach (CreateResellerServiceComponentInfo rsc in rsd.ServiceComponents) {
							rm.DelegateCapacities(rsd.Pool, role, rsc.Quotas);
						}
					}

					ActionLog.Info(
						_("MSGID_104B64D0"), // Delegating resources to "{0}" service component resources
						 new string[] { cm.GetServiceName(rsd.Service) });
					// In each delegate entry, an explicit resource list and NumToAutoDelegate > 0
					// are mutually exclusive. With a list, each resource is delegated. With no
					// list and, say, NumToAutoDelegate 3, the resource manager is asked for 3
					// resources of QuotaGroup from the pool. With neither, nothing happens.
					if (rsd.ResourceDelegates != null) {
						foreach(ResourcesToDelegateInfo rtd in rsd.ResourceDelegates) {
							if (rtd.ResourcesToDelegate != null &&
								rtd.NumToAutoDelegate > 0) {
								throw new AddResellerErrorException(role.name,
									_("Can not request Auto Delegation of Resources" +
									  " as well as manually choosing them"));
							}
							if (rtd.ResourcesToDelegate != null) {
								foreach (ResourceData resd in rtd.ResourcesToDelegate) {
									rm.DelegateResource(resd, role);
								}
							}
							else if (rtd.NumToAutoDelegate > 0) {
								rm.DelegateResources(rtd.NumToAutoDelegate,
									rtd.QuotaGroup,
									rsd.Pool,
									role);
							}
						}
					}
				}
				finally {
					ActionLog.EndAction();
				}
			}
		}

 

		/// <summary>
		/// These reseller entry points all go through _setResellerInfo with a format message whose
		/// {0} is filled in with the reseller. data is validated at EDITLEVEL only when it is
		/// supplied. Change lists a method does not use are passed as empty arrays, not null.
		/// </summary>
		[ActionLog("MSGID_2FA8CA98")]
		public void SetResellerInfo(OUKey resellerKey, ResellerData data,
									 CreateResellerServiceInfo[] newServices,
									 ResellerServiceKey[] removeServices) {
			Validator.Validate(data, EDITLEVEL);
			string msg = "Changing information for reseller [{0}]";
			_setResellerInfo(resellerKey, data, newServices,
					  removeServices, msg);
		}

		[ActionLog("MSGID_146144E1")]
		public void SetResellerData(OUKey resellerKey, ResellerData data) {
			Validator.Validate(data, EDITLEVEL);
			string msg = "Changing data for reseller [{0}]";
			_setResellerInfo(resellerKey, data,
					  new CreateResellerServiceInfo[]{},
					  new ResellerServiceKey[]{}, msg);
		}

		[ActionLog("MSGID_1CAE8C13")]
		public void ResellerAddServices(OUKey resellerKey,
							CreateResellerServiceInfo[] newServices) {
			// Service-only changes pass null data, so no reseller fields are validated here.
			string msg = "Adding services to a reseller [{0}]";
			_setResellerInfo(resellerKey, null, newServices, new ResellerServiceKey[]{}, msg);
		}

		[ActionLog("MSGID_1F4086CD")]
		public void ResellerDeleteServices(OUKey resellerKey,
                            ResellerServiceKey[] deleteServices) {
			string msg = "Delete services of a reseller [{0}]";
			_setResellerInfo(resellerKey, null, new CreateResellerServiceInfo[]{},
													deleteServices, msg);
		}
    }
}
