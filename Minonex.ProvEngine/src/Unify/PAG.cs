namespace Minonex.ProvEngine.Unify
{
	using System;
	using Microsoft.Win32;
	using Minonex.WVH;
	using System.DirectoryServices;
	using Minonex.Lib.WVH;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.Backend;
	using System.Security.Principal;
	using System.Reflection;
	using System.Collections;
	using System.Security.AccessControl;
	using System.Threading;
	using Minonex.Lib.WVH.Exceptions;
	using ActiveDs;

	/// <summary>
	/// Base for the role-specific account managers. A session's role, taken from Windows group
	/// membership, decides which subclass is built; the subclass then scopes every operation to its
	/// own subtree of the directory.
	/// </summary>
	public abstract class Directory: IUserManager, IDisposable
	{
		/// <summary>
		/// Shared lock that serializes cache fills in New, cache repairs after a failed bind, and
		/// reads in GetUser. It is process-wide, so it also serializes these calls across all
		/// instances.
		/// </summary>
		public static object mutex = new object();

		#region common 
		private static Hashtable _ADMappings = new Hashtable();

		string ADPath;

		protected DBManager dbconn;

		protected class CachedLoginInfo
		{		
			public string ADPath = null;
			public string username = null;
			public string DistinguishedName = null;
			public Minonex.WVH.LoginRole role = 0;
			public DateTime timestamp = DateTime.MinValue;
		}

		/// <summary>
		/// Process-wide cache keyed by Windows account name. It spares each request the database
		/// lookup and the group-membership checks. Every access goes through a lock on the table.
		/// </summary>
		protected class ADCache
		{
			private static Hashtable table = new Hashtable();
			private static int insertCount = 0;

			/// <summary>
			/// Returns null on a miss. The caller must then rebuild the entry, because entries can
			/// be dropped at any time by the purge in Put or by Remove.
			/// </summary>
			public static CachedLoginInfo Get(string loginname)
			{
				Monitor.Enter(table);
				CachedLoginInfo info;
				try
				{
					info = (CachedLoginInfo)table[loginname];
					// 60 seconds threshold for stale data
					if (info != null && (DateTime.Now - info.timestamp).TotalSeconds > 60)
					{
						table.Remove(loginname);
						info = null;
					}
				}
				finally
				{
					Monitor.Exit(table);
				}
				return info;
			}

			public static void Put(string loginname, CachedLoginInfo info)
			{
				Monitor.Enter(table);
				try
				{
					// Update or insert object
					table[loginname] = info;
					// If we are at 1000 inserts then run a clean up of 
					// any stale information over 1 Minute
					if ((insertCount++ % 1000) == 0)
					{
						// The keys are walked on a clone because removing from a Hashtable while
						// enumerating it would invalidate the enumerator.
						Hashtable tableClone = (Hashtable) table.Clone();
						foreach (string key in tableClone.Keys)
						{
							CachedLoginInfo _info = 
								(CachedLoginInfo) table[key];
							TimeSpan threshold = DateTime.Now - _info.timestamp;
							// 60 seconds threshold for stale data
							if (threshold.TotalSeconds > 60)
								table.Remove(key);
						}  
					}
				}
				finally
				{
					Monitor.Exit(table);
				}
			}

			/// <summary>
			/// Matches on the stored UPN rather than on the table key. Only the first match is
			/// removed. Returning right after Remove leaves the foreach before the enumerator can
			/// be used again, so the in-loop removal does not throw.
			/// </summary>
			public static void Remove(string username)
			{
				Monitor.Enter(table);
				try
				{
					foreach (string key in table.Keys)
					{
						CachedLoginInfo info = (CachedLoginInfo)table[key];
						if (info.username == username)
						{
							table.Remove(key);
							return;
						}
					}
				}
				finally
				{
					Monitor.Exit(table);
				}
			}
			
			private static DirectoryEntry hosting = null;
			private static DirectoryEntry ispGroup = null;
			private static DirectoryEntry resellerGroup = null;
			private static DirectoryEntry orgAdminGroup = null;
			private static DirectoryEntry orgUserGroup = null;


			// caching has been introduced 
			// create member functions to encapsulate 
			// D.S operations
			internal static DirectoryEntry HostingOU
			{
				get
				{
					if(hosting == null)
					{
						hosting = MinonexProvengine.GetHostingOU();						
					}

					return hosting;
				}
			}

			/// <summary>
			/// Clears only the group and OU bindings. Cached login entries are left in place.
			/// </summary>
			internal static void ResetADBindings()
			{
				hosting = null;
				ispGroup = null;
				resellerGroup = null;
				orgAdminGroup = null;
				orgUserGroup = null;
			}

			internal static DirectoryEntry ISPGROUP
			{
				get
				{
					if(ispGroup == null)
					{
						ispGroup = ADSIUtil.GetSecurityGroup(HostingOU, Constants.ISPGROUP);
					}
					else
					{
						// not actually a dirty way to check if connetion is bad
						try
						{
							IADsGroup grp = (IADsGroup)ispGroup.NativeObject;
						}
						catch(InvalidCastException)
						{
							ispGroup = ADSIUtil.GetSecurityGroup(HostingOU, Constants.ISPGROUP);
						}
					}
				
					return ispGroup;
				}
			}

			internal static DirectoryEntry RESELLERGROUP
			{
				get
				{
					if(resellerGroup == null)
					{
						resellerGroup = ADSIUtil.GetSecurityGroup(HostingOU, Constants.RESELLERGROUP);
					}
					else
					{
						try
						{
							IADsGroup grp = (IADsGroup)resellerGroup.NativeObject;
						}
						catch(InvalidCastException)
						{
							resellerGroup = ADSIUtil.GetSecurityGroup(HostingOU, Constants.RESELLERGROUP);
						}	
					}

					return resellerGroup;
				}
			}

			internal static DirectoryEntry ORGADMINGROUP
			{
				get
				{
					if(orgAdminGroup == null)
					{
						orgAdminGroup = ADSIUtil.GetSecurityGroup(HostingOU, Constants.ORGADMINGROUP);
					}
					else
					{
						try
						{
							IADsGroup grp = (IADsGroup)orgAdminGroup.NativeObject;
						}
						catch(InvalidCastException)
						{
							orgAdminGroup = ADSIUtil.GetSecurityGroup(HostingOU, Constants.ORGADMINGROUP);
						}
					}

					return orgAdminGroup;
				}
			}

			internal static DirectoryEntry ORGUSERSGROUP
			{
				get
				{
					if(orgUserGroup == null)
					{
						orgUserGroup = ADSIUtil.GetSecurityGroup(HostingOU, Constants.ORGUSERSGROUP);
					}
					else
					{
						try
						{
							IADsGroup grp = (IADsGroup)orgUserGroup.NativeObject;
						}
						catch(InvalidCastException)
						{
							orgUserGroup = ADSIUtil.GetSecurityGroup(HostingOU, Constants.ORGUSERSGROUP);
						}
					}

					return orgUserGroup;
				}
			}

		}

		private DirectoryEntry _user = null;
		private DirectoryEntry _root = null;

		/// <summary>
		/// Built lazily from ADPath, and only when this instance has a signed-in user. For an
		/// instance created by AddOU without a UPN this stays null.
		/// </summary>
		protected DirectoryEntry user
		{
			get
			{
				if (_user == null && identity.user != null)
				{
					_user = new DirectoryEntry(ADPath);
				}

				return _user;
			}
		}
			
		/// <summary>
		/// For a signed-in user, the root is the container that holds the user's object. Without a
		/// user, the root is the entry at ADPath itself.
		/// </summary>
		public DirectoryEntry root
		{
			get
			{
				if (_root == null)
				{
					if (identity.user == null)
					{
						try
						{
							_root = new DirectoryEntry(ADPath);
						}
						catch (Exception ex)
						{
							throw new SDPException(ex, "Error getting root entry",
								String.Format("Failed to create a new directory entry for path: {0}", ADPath));
						}
					}
					else
					{
						try
						{
							_root = this.user.Parent;
						}
						catch (Exception ex)
						{
							throw new SDPException(ex, "Error getting root entry",
								String.Format("Failed to get the parent for user: {0}", identity.user));
						}
					}
				}

				return _root;
			}
		}

		String _nameSuffix;

		public string NameSuffix
		{
			get
			{
				if (_nameSuffix == null)
				{
					if (identity.user != null)
						_nameSuffix = identity.user.Split('@')[1];
					else
						_nameSuffix = ADPath.Split(',')[0].Split('=')[1];
				}

				return _nameSuffix;
			}
		}

		protected Minonex.WVH.LoginInfo identity;

		public Minonex.WVH.LoginInfo Identity
		{
			get
			{
				return identity;
			}
		}

		protected Minonex.WVH.LoginInfo realIdentity;

		public Minonex.WVH.LoginInfo RealIdentity
		{
			get
			{
				return realIdentity;
			}
		}

		public virtual string adminGroup
		{
			get
			{
				return null;
			}
		}

		public virtual string userGroup
		{
			get
			{
				return null;
			}
		}

		public virtual string customerGroup
		{
			get
			{
				return null;
			}
		}

		protected virtual string[] securityGroups
		{
			get
			{
				return null;
			}
		}

		protected abstract LoginRole Role
		{
			get;
		}

		/// <summary>
		/// Reads the virtual Role while the base constructor is still running. This only works
		/// because every override returns a constant.
		/// </summary>
		private Directory(string upn)
		{
			identity = new Minonex.WVH.LoginInfo();
			identity.user = upn;
			identity.role = this.Role;
		}

		public Directory(string path, string upn)
			: this(upn)
		{
			ADPath = path;
		}

		public Directory(string path, string upn, DBManager db)
			: this(upn)
		{
			ADPath = path;
			//finish initializing identity
			identity.domain = this.NameSuffix;

			dbconn = db;

			// The real identity is the signed-in identity unless the four-argument constructor
			// overrides it afterwards.
			realIdentity = identity;
		}

		public Directory(string path, string upn, DBManager db, Minonex.WVH.LoginInfo info)
			: this(path, upn, db)
		{
			realIdentity = info;
		}


		/// <summary>
		/// Called through Activator by AddOU with a null UPN. In that case the entry becomes the
		/// root, and the instance acts on that OU.
		/// </summary>
		public Directory(DirectoryEntry dir, string upn)
			: this(upn)
		{
			if (upn != null)
				this._user = dir;
			else
				this._root = dir;

			ADPath = dir.Path;
		}

		public bool IsAutoLogin
		{
			get
			{
				return (identity.user == null);
			}
		}

		/// <summary>
		/// Resolves the current Windows caller to a role-specific Directory. On a cache miss it
		/// reads the DN and UPN from the database or, failing that, from AD. It then fixes the role
		/// from group membership, checked in order from highest to lowest. A caller who is in no
		/// hosting group gets "Unauthorized user".
		/// </summary>
		public static Minonex.ProvEngine.Unify.Directory New(DBManager dbconn)
		{
			string userDN;
			string upn;
			Directory dir;

			using(HiResTimer timer = new HiResTimer("PAG method: New"))
			{
				string username = Environment.UserName;
 
				// This read is done outside the mutex, so two threads that both miss may each
				// build and store an entry. The later Put wins.
				CachedLoginInfo info = ADCache.Get(username);

				if (info == null)
				{
					Monitor.Enter(mutex);
					try
					{
						WindowsIdentity identity = WindowsIdentity.GetCurrent();
						WindowsPrincipal principal = new WindowsPrincipal(identity);

						timer.Print("Got principal");

						/***********************************/
						// Get the user's DN and UPN
						/***********************************/

						/*
						* Query the database directly to get
						* the authenticated user's DN and UPN
						*/

						Hashtable[] rows = dbconn.select(UserData.TABLE_NAME, 
							new string[] {"UserName","distinguishedName"}, 
							new string[] {"sAMAccountName",username});

						if (rows.Length != 0)
						{
							userDN = (string)rows[0]["distinguishedName"];
							upn = (string)rows[0]["UserName"];

						}
						else
						{
							// On rare occasions an authenticated user is not stored
							// in SDP's database. This occurs due to a user (not created
							// through SDP) being added to one of the Security groups - several
							// reasons such as ; LDAP/ADS being restarted after the database
							// was backed up, adding an authenticated user to a security group
							// via the AD, etc...

							// As a result the user's information will not be retrievale from 
							// the database.

							// In these circumnstances we need to query AD for the user's account
							// object to determine it's UPN and DN.

							DirectoryEntry userEntry = GetUserEntry();
							userDN = userEntry.Properties["distinguishedName"][0].ToString();
							// Drops the leading "CN=" from the entry name to get the UPN.
							// GetUserEntry returns null when no account matches, and this line
							// then throws.
							upn = userEntry.Name.Substring(3);
						}

						// Get the domain of the authenticated user
						string domain = Environment.UserDomainName;
						// Define an object that will be used to 
						// determine the role of the authenticated 
						// user's.
						LoginRole role;

						// Checked from the highest role down, so a member of several groups gets
						// the highest matching role.
						if(principal.IsInRole(domain + @"\" + Constants.ISPGROUP))
						{						
							role = LoginRole.ISPROLE;
						}
						else if (principal.IsInRole(domain + @"\" + Constants.RESELLERGROUP))
						{
							role = LoginRole.RESELLERROLE;
						}
						else if(principal.IsInRole(domain + @"\" + Constants.ORGADMINGROUP))
						{
							role = LoginRole.ORGADMINROLE;
						}
						else if(principal.IsInRole(domain + @"\" + Constants.ORGUSERSGROUP))
						{
							role = LoginRole.ORGUSERROLE;
						}
						else
						{
							throw new Exception("Unauthorized user");
						}

						info = new CachedLoginInfo();
						//DN in the format LDAP://server/OU=Recip,OU=Reseller,OU=ORG,OU=Test,OU=ISP,OU=HostingOU,DC=...
						info.ADPath = "LDAP://" + ADSIUtil.PDC + "/" + userDN;
						info.DistinguishedName = userDN;
						info.username = upn;
						info.role = role;
						info.timestamp = DateTime.Now;
						ADCache.Put(username, info);
					}
					finally
					{
						Monitor.Exit(mutex);
					}
				}

				dir = GetDirectory(info, dbconn);

				// At System startup there is a possibility that the AD connection 
				// hasn't been established yet and attempting to reference the root
				// object will result in an error. Catch the resulting exception.
				// This is to ensure that all references to AD bindings in the code
				// gets a valid connection or the authentication will be repeated
				// all resulting in time delay to the user. 

				try
				{
					// Forces the lazy bind so that a dead server shows up here, not later in the
					// request.
					DirectoryEntry test = dir.root;
				}
				catch
				{
					// ISP may have changed the PDC so the server
					// name in DN may have to be changed
					Monitor.Enter(mutex);
					try
					{
						ADCache.Remove(username);
						// Rebuilds the path against a freshly looked-up PDC. The second
						// GetDirectory call is not tested, so a later failure surfaces at first
						// use.
						info.ADPath = "LDAP://" + ADSIUtil.GetPDC() + "/" + info.DistinguishedName;
						ADCache.Put(username, info);
						ADCache.ResetADBindings();
					}
					finally
					{
						Monitor.Exit(mutex);
					}
					// This is to re-constuct a new directory entry object and try once more
					// If attempt fails then continue to throw the exception as not to hinder
					// the original functionality of the authentication mechanism.
					dir = GetDirectory(info, dbconn);
				}
			}

			return dir;
		}

		private static Directory GetDirectory(CachedLoginInfo info, DBManager dbconn)
		{
			switch (info.role)
			{
				case LoginRole.ISPROLE:
					return new ISP(info.ADPath, info.username, dbconn);
				case LoginRole.RESELLERROLE:
					return new Reseller(info.ADPath, info.username, dbconn);
				case LoginRole.ORGADMINROLE:
					return new Site(info.ADPath, info.username, dbconn);
				case LoginRole.ORGUSERROLE:
					return new User(info.ADPath, info.username, dbconn);
				default:
					// This exception will only be thrown if code has been modified to introduce
					// a new Login Role / Role is of value = 0 : fall through in the switch case.
					throw new InternalErrorException("Unknown login role " + info.role);
			}
		}

		private static DirectoryEntry GetUserEntry()
		{
			DirectoryEntry entry = null;
			String userName = Environment.UserName;

			// Impersonation required for the initial creation of 
			// a Directory object. Without the impersonation the 
			// AD request is handled under 2 different accounts
			// depending on whether it is an initial request 
			// (i.e. Dir Object is created) or an attempt to 
			// re-create the object to re-establish the connection
			// to AD.
			// Impersonation is still required to allow the application
			// access to AD, otherwise would receive an "Access is Denied"
			// exception.
	
			System.Security.Principal.WindowsImpersonationContext winContext = null;

			try
			{
				winContext = ImpersonateServiceAcct();
				// Runs under the service account. The searcher is rooted at the hosting OU, so
				// only accounts under it are found.
				DirectorySearcher ds = new DirectorySearcher(Directory.ADCache.HostingOU);
				ds.Filter = "(SAMAccountName=" + userName + ")";
				SearchResult sr = ds.FindOne();
				if (sr != null)
					entry = new DirectoryEntry(sr.Path);
			}
			finally
			{
			  if(winContext != null)
			  {
			    winContext.Undo();
			  }
			}

			return entry;
		}

		/// <summary>
		/// Reading user and root here can create entries just to dispose them. Reading root can
		/// also throw.
		/// </summary>
		public void Dispose()
		{
			if (user != null)
				user.Dispose();
			if (root != null)
				root.Dispose();
		}

		#endregion
		//these common methods are easily overridden
		#region common methods

		#region these methods dont require an instance
		protected void SetUserDetails(DirectoryEntry entry, UserData user)
		{
			// Only fields that carry an ADAttribute and hold a non-empty value are written. Null
			// or "" leaves the AD value untouched, so this method cannot clear an attribute.
			foreach (FieldInfo f in user.GetType().GetFields())
			{
				foreach (ADAttribute attribute in
					f.GetCustomAttributes(typeof(ADAttribute), true))
				{
					if ((attribute == null) ||
						(attribute.GetAttribute() == null))
						continue;

					if ((f.GetValue(user) == null) ||
						(f.GetValue(user).ToString() == ""))
						continue;

					// Clear old value first
					entry.Properties[attribute.GetAttribute()].Clear();
					entry.Properties[attribute.GetAttribute()].Add(
						attribute.Translate(f.GetValue(user).ToString()));
				}
			}

			ADSIUtil.CommitChanges(entry);
		}

		protected UserData GetUserDetails(DirectoryEntry entry)
		{
			UserData user = new UserData();

			foreach (FieldInfo f in user.GetType().GetFields())
			{
				foreach (ADAttribute attribute in
					f.GetCustomAttributes(typeof(ADAttribute), true))
				{
					// Can't handle country standardization from AD ?
					if (attribute is ADCountryAttribute)
						continue;

					try
					{
						object val = entry.Properties[attribute.GetAttribute()][0];
						f.SetValue(user, val);
					}
					catch (Exception)
					{
						f.SetValue(user, null);
					}
				}
			}

			return user;
		}



		protected virtual string[] GetGroupsByRole(Minonex.WVH.LoginRole role)
		{
			return null;
		}

		public virtual IUserManager ImpersonateChild(string child)
		{
			return null;
		}
		#endregion

		#region User management
		public virtual UserData GetUser(string username)
		{
			using (new HiResTimer("PAG method: GetUser"))
			{
				UserData data = new UserData();
				lock (mutex)
				{
					DirectoryEntry entry;
					if (username == null)
					{
						entry = this.user;
					}
					else
					{
						entry = ADSIUtil.GetEntry(this.root, "CN=" + username);
					}

					// Map the AD properties onto the UserData object fields
					data = GetUserDetails(entry);
					data.UserName =
						entry.Properties["userPrincipalName"][0].ToString();
				}
				return data;
			}
		}

		/// <summary>
		/// Applies, in order: the attributes, the login group, the password, the enabled state and
		/// the rename. The rename comes last because every step before it finds the user by its
		/// current CN.
		/// </summary>
		public virtual void SetUser(UserData userData, string oldpassword)
		{
			// clear cache when user info is changed
			// inefficient to change specific bindings only
			ADCache.Remove(userData.UserName);

			using (new HiResTimer("PAG method: SetUser"))
			{
				using (DirectoryEntry entry =
				    ADSIUtil.GetEntry(this.root, "CN=" + userData.UserName))
				{
					if (entry == null)
						throw new Exception("user " + userData.UserName + " does not exist.");
				
					// Map the UserData object fields onto the user object properties in AD
					SetUserDetails(entry, userData);

					// Set the user's login group
					SetLoginGroup(userData.IsAdmin, entry);

					// Reset Password
					if (userData.Password != null)
					{
						try
						{
							ADSIUtil.SetPassword(entry, userData.Password, oldpassword);
						}
						catch (Exception ex)
						{
							throw new SDPException(ex, "Error setting user password",
								String.Format("Failed to set password for user: {0}",
								userData.UserName));
						}
					}
					
					// Suspend or Resume User
					if (!userData.Enabled)
						SuspendUser(userData);
					else
						ResumeUser(userData);

					// Rename the user if we have to
					if (string.Compare("CN=" + userData.UserName, entry.Name, true) != 0)
						ADSIUtil.RenameUser(entry, userData.UserName);
				}
			}
		}
		public virtual void ChangeUserPassword(UserData userData, string oldpassword)
		{			
			using (new HiResTimer("PAG method: SetUserPassword"))
			{
				using (DirectoryEntry entry =
					ADSIUtil.GetEntry(this.root, "CN=" + userData.UserName))
				{
					if (entry == null)
						throw new Exception("user " + userData.UserName + " does not exist.");
					if (userData.Password == null)
						throw new Exception("Password cannot be null.");
					
					// Reset Password
					
						try
						{
							ADSIUtil.SetPassword(entry, userData.Password, oldpassword);
						}
						catch (Exception ex)
						{
							throw new SDPException(ex, "Error setting user password",
								String.Format("Failed to set password for user: {0}",
								userData.UserName));
						}
				}
			}
		}

		public virtual void AddUser(UserData userData, LoginRole role, ref bool rollbackNeeded)
		{
			// We need to create the user entry in this Organization OU
			using (new HiResTimer("PAG method: AddUser"))
			{
				string upn = userData.UserName + "@" + this.NameSuffix;
				using (DirectoryEntry entry =
					ADSIUtil.CreateUser(root, upn, null, GetGroupsByRole(role), ref rollbackNeeded))
				{
					AddToLoginGroup(entry, role);
					userData.distinguishedName = entry.Properties["distinguishedName"][0].ToString();
					userData.sAMAccountName = entry.Properties["sAMAccountName"][0].ToString();
				}
				userData.UserName = upn;
				// assumes new users are not being suspended
				SetUser(userData,null);
			}
		}

		public virtual void AddUser(UserData data, LoginRole role)
		{
			// Throw away out-variable (rollback is not applicable here)
			bool rollbackNeeded = false;

			AddUser(data, role, ref rollbackNeeded);
		}

		public virtual void RemoveUser(string userName)
		{
			using (new HiResTimer("PAG method: RemoveUser"))
			{
				DirectoryEntry toRemove = ADSIUtil.GetEntry(this.root, "CN=" + userName);
				if (toRemove == null)
					return;
				// Compares the paths after the first '=' to stop an account deleting itself.
				if (user != null && toRemove.Path.Split("=".ToCharArray(), 2)[1] ==
					user.Path.Split("=".ToCharArray(), 2)[1])
						throw new Exception("Cannot remove the logged in user.");
				root.Children.Remove(toRemove);
			}
		}

		public virtual UserData[] ListUsers(string group)
		{
			// Get security group
			DirectoryEntry secGroup = ADSIUtil.GetSecurityGroup(this.root,group);
			
			// Create an array to store users in
			UserData[] users = new UserData[secGroup.Properties["member"].Count];
			
	
			int index = 0;
			foreach (string memberDN in secGroup.Properties["member"])
			{
				UserData currUser = new UserData();
				DirectoryEntry userEntry = 
					new DirectoryEntry("LDAP://" + ADSIUtil.PDC + "/" + memberDN);
				// Map the AD properties onto the UserData object fields	
				currUser = GetUserDetails(userEntry);

				currUser.UserName = userEntry.Properties["userPrincipalName"][0].ToString();
				users[index++] = currUser;

			}

			return users;
		}

		public virtual void SuspendUser(UserData userData)
		{
			using (new HiResTimer("PAG method: SuspendUser"))
			{
				DirectoryEntry entry = this.root;
				DirectoryEntry user = ADSIUtil.GetUser(entry, userData.UserName);
				// The account flag is changed through the native ADSI interface and committed at
				// once with SetInfo.
				IADsUser native = (IADsUser)user.NativeObject;
				native.AccountDisabled = true;
				native.SetInfo();
			}
		}

		public virtual void ResumeUser(UserData userData)
		{
			using (new HiResTimer("PAG method: ResumeUser"))
			{
				DirectoryEntry entry = this.root;
				DirectoryEntry user = ADSIUtil.GetUser(entry, userData.UserName);
				IADsUser native = (IADsUser)user.NativeObject;
				native.AccountDisabled = false;
				native.SetInfo();
			}
		}
		#endregion

		#region reseller management
		public virtual string AddReseller(string resellerName, UserData adminData, ref bool rollbackNeeded)
		{
			using (new HiResTimer("PAG method: AddReseller"))
			{
				using (Directory resellerdir = AddCustomer(resellerName,
					      "Reseller", typeof(Reseller), adminData, LoginRole.RESELLERROLE, ref rollbackNeeded))
				{
					// Update ACL for Organization that has been added
					AclUtil.setResellerACL(resellerdir.root, resellerdir.NameSuffix);
				}
				// The returned path has no server part, unlike the paths built in New.
				return "LDAP://OU=" + resellerName + "," + 
					this.root.Properties["distinguishedName"][0];
			}
		}
		public virtual string AddSite(string siteName, UserData adminData, ref bool rollbackNeeded)
		{
			using (new HiResTimer("PAG method: AddSite"))
			{
				using (Directory site = this.AddCustomer(siteName,
					      "Site", typeof(Site), adminData, LoginRole.ORGADMINROLE, ref rollbackNeeded))
				{
					// Update ACL for Organization that has been added
					AclUtil.setSiteACL(site.root, site.NameSuffix);
				}
				return "LDAP://OU=" + siteName + "," +
					this.root.Properties["distinguishedName"][0];
			}
		}

		public virtual void RemoveSite(string siteName)
		{
			using (new HiResTimer("PAG method: RemoveSite"))
			{
				ADSIUtil.RemoveOU(this.root, siteName);
			}
		}
		public virtual void RemoveReseller(string resellerName)
		{
			using (new HiResTimer("PAG method: RemoveReseller"))
			{
				ADSIUtil.RemoveOU(this.root, resellerName);
			}
		}

		// AddCustomer is parameterized sufficiently to add all 
		// customer types
		protected virtual Directory AddCustomer(string customerName, 
			string OUType,
			Type PAGType,
			UserData adminData, LoginRole adminRole, ref bool rollbackNeeded)
		{
			// Order matters: the OU, then the groups, then the admin. The admin's group lookups
			// depend on the groups already existing.
			Directory cust;

			// Create an OU for the customer with parameters as passed by calling method
			cust = this.AddOU(customerName, OUType, PAGType, ref rollbackNeeded);
			cust.AddGroups(ADSIUtil.GetSecurityGroup(this.root, this.customerGroup));
			cust.AddUser(adminData, adminRole);
			return cust;
		}

		// AddOU is parameterized sufficiently to add any OU type of object
		public Directory AddOU(string OUName, string OUType, 
			Type DirectoryType, ref bool rollbackNeeded)
		{
			DirectoryEntry ou = ADSIUtil.CreateOU(this.root, OUName, ref rollbackNeeded);
			ou.Properties["businessCategory"].Add(OUType);
			// The OU name is also registered as a UPN suffix, so new users under it get
			// name@OUName. This matches NameSuffix.
			ou.Properties["uPNSuffixes"].Add(OUName);
			ADSIUtil.CommitChanges(ou);
			return (Directory)Activator.CreateInstance(DirectoryType,
				new object[] { ou, null });
		}

		protected virtual void AddGroups(DirectoryEntry parentGroup)
		{
			// Create container to store all service groups in 
			// as we can define 
			// rights at this level which will then be propagated the relevant
			// tree.

			// OU name extracted from previous point in provisioning.

			bool rollbackNeeded = false;
			DirectoryEntry Services = ADSIUtil.CreateOU((DirectoryEntry)root, "Services", ref rollbackNeeded);
			ADSIUtil.CommitChanges(Services);

			// A null securityGroups from the base throws here. Only subclasses that override it
			// can call AddGroups.
			foreach (string item in securityGroups)
			{
				using(DirectoryEntry group = ADSIUtil.CreateSecurityGroup(root, item))
				{	
				    // Things begin to look very ISP specific here, specifically if we look at
					// the securityGroups strings...
					ADSIUtil.AddToSecurityGroup(parentGroup, group);
				}
			}
		}

		/************************************************
		 * Login management methods
		 ************************************************/

		// Note that SetLoginGroup is defined only in
		// the PAGs for ISP and Reseller and not in Org.
		// Roles is defined and implemented by these two
		// PAGs alone. (For future distribution changes, it
		// is highly likely the Org PAG will be merged with
		// the User PAG and not take into consideration 3 new
		// Org roles. Sites do not have any permission for
		// Org roles in the next version.)
		protected virtual void SetLoginGroup(bool IsAdmin, DirectoryEntry userEntry){}

		// Whenever a user is created following major operations need to be implemented:
		//
		// Since the roles are only defined at the following four levels:
		// (ISPROLE, RESELLERROLE, ORGADMINROLE, ORGSITEROLE), with belonging
		// to one of these roles having various descriptions in AD, the login information
		// to be maintained by LDAP also needs to be considered. Newly created users need
		// to be categorised by these roles into one of the LDAP security groups responsible
		// for login maintenance - and these groups are global to all users of the entire AD.
		//
		protected void AddToLoginGroup(DirectoryEntry user, LoginRole role)
		{
			// Impersonation required for LDAP Service Provider so that user accounts are
			// created by the specified Service Provider Account defined through the component 
			// services MMC. The initial value stored in the PesrvAcct.txt file is based on
			// the service FQDN and its rights.

			// Serviceprovider(PE)account previously was the application which needed
			// special account rights to perform its actions, but with impersonation 
			// all actions performed will be relative to the profile of SP(PE)account
			// which the user will be mapped to.
			// SP(PE)account will be replaced with Minonex account in a Minonex supplied server.

			System.Security.Principal.WindowsImpersonationContext winContext = null;
			try
			{
				winContext = ImpersonateServiceAcct();

				// ISP -> Role =ISPROLE
				// Reseller -> Role =RESELLERROLE
				// Org -> Role =ORGADMINROLE
				// Orguser -> Role =ORGUSERROLE
				DirectoryEntry secGroup;
				switch (role)
				{
					case LoginRole.ISPROLE:
						secGroup = ADCache.ISPGROUP;
						break;
					case LoginRole.RESELLERROLE:
						secGroup = ADCache.RESELLERGROUP;
						break;
					case LoginRole.ORGADMINROLE:
						secGroup = ADCache.ORGADMINGROUP;
						break;
					case LoginRole.ORGUSERROLE:
						secGroup = ADCache.ORGUSERSGROUP;
						break;
					default:
						throw new Exception("Unknown role");
				}
				ADSIUtil.AddToSecurityGroup(secGroup, user);
			}
			finally
			{
			  if(winContext !=null)
			  {
				winContext.Undo();
			  }
			}
		}

		// Impersonation is standard for LDAP Service Provider operations
		internal static System.Security.Principal.WindowsImpersonationContext ImpersonateServiceAcct()
		{
			// Expects the service identity to have been stored in thread storage earlier. If it is
			// missing, the cast yields null and Impersonate throws.
			WindowsIdentity identity = (WindowsIdentity)Minonex.WVH.ThreadStorage.GetData(Constants.PESERVICEACCOUNT);
			WindowsImpersonationContext context = identity.Impersonate();
			return context;
		}


		#endregion

		#endregion

	}

	public class User: Directory 
	{
		protected override LoginRole Role
		{
			get
			{
				return LoginRole.ORGUSERROLE;
			}
		}

		public User(string path, string userName, DBManager dbconn) : base(path, userName, dbconn) 
		{
		}

		public User(string path, string userName, DBManager dbconn, Minonex.WVH.LoginInfo info) 
			: base(path, userName, dbconn, info) 
		{
		}
	}
}
