/*
 * Models a logged-in caller as one of four context kinds (ISP, Reseller, Site, User) and carries
 * out account and group provisioning against directory entries through UserUtil. New reads the
 * current principal, picks a role from local group membership and builds the matching subclass.
 * Each subclass supplies its role, its group names and the group list used when creating users and
 * customer groups. Most directory writes run while a service account is impersonated, and the
 * impersonation is undone in a finally block. ADCache holds process-wide static references to the
 * four login groups and a login table shared between threads under a lock. Customer creation flows
 * from AddReseller or AddSite through AddCustomer to AddGroups, then AddUser, which calls
 * AddToLoginGroup and SetUser.
 */
using System;
using System.Collections;

using System.DirectoryServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.IO;
using ActiveDs;

using Minonex.WVH;
using Minonex.Lib.WVH;
using Minonex.Lib.Backend;

namespace Minonex.ProvEngine
{
	#region LoginContext 
	/// <summary>
	/// Context of a login
	/// Each API method operates on a context object
	/// </summary>
	public abstract class LoginContext : IUserManager
	{
		#region Protected classes
		// Cache login information
		protected class CachedLoginInfo
		{
			public String ADPath = null;
			public String username = null;
			public LoginRole role = LoginRole.UNKNOWN;
			/// <summary>
			/// Put compares this against DateTime.Now and drops entries older than 60 seconds
			/// during a sweep, so an entry left at MinValue is dropped at the next sweep.
			/// </summary>
			public DateTime timestamp = DateTime.MinValue;
		}

		// Cache all the login groups
		protected class ADCache
		{
			static private DirectoryEntry ispGroup;
			static private DirectoryEntry resellerGroup;
			static private DirectoryEntry orgAdminGroup;
			static private DirectoryEntry orgUserGroup;

			/// <summary>
			/// Each of the four group properties fetches its entry on first use and reuses it
			/// afterwards. Casting NativeObject() to IADsGroup serves as a probe: an
			/// InvalidCastException triggers a fresh fetch, and any other exception propagates to
			/// the caller.
			/// </summary>
			static internal DirectoryEntry ISPGROUP
			{
				get
				{
					if (ispGroup == null)
					{
						ispGroup = UserUtil.GetSecurityGroup(Constants.ISPGROUP);
					}
					else 
					{
						try 
						{
							// perform a dummy call that can cast InvalidCast 
							IADsGroup tempObj = ( IADsGroup )ispGroup.NativeObject();
						}
						catch( InvalidCastException )
						{
							ispGroup = UserUtil.GetSecurityGroup(Constants.ISPGROUP);
						}
					}

					return ispGroup;
				}
			}

			/// <summary>
			/// Used by AddToLoginGroup for the RESELLER role.
			/// </summary>
			static internal DirectoryEntry RESELLERGROUP
			{
				get
				{
					if (resellerGroup == null)
					{
						resellerGroup = UserUtil.GetSecurityGroup(Constants.RESELLERGROUP);
					}
					else 
					{
						try 
						{
							// perform a dummy call that can cast InvalidCast 
							IADsGroup tempObj = (IADsGroup)resellerGroup.NativeObject();
						}
						catch( InvalidCastException )
						{
							resellerGroup = UserUtil.GetSecurityGroup(Constants.RESELLERGROUP);
						}
					}
					
					return resellerGroup;
				}
			}

			/// <summary>
			/// Used by AddToLoginGroup for the SITE role and by Site.SetLoginGroup for site
			/// administrators.
			/// </summary>
			static internal DirectoryEntry ORGADMINGROUP
			{
				get
				{
					if (orgAdminGroup == null)
					{
						orgAdminGroup = UserUtil.GetSecurityGroup(Constants.ORGADMINGROUP);
					}
					else 
					{
						try 
						{
							// perform a dummy call that can cast InvalidCast 
							IADsGroup tempObj = ( IADsGroup )orgAdminGroup.NativeObject();
						}
						catch( InvalidCastException )
						{
							orgAdminGroup = UserUtil.GetSecurityGroup(Constants.ORGADMINGROUP);
						}
					}
					
					return orgAdminGroup;
				}
			}

			/// <summary>
			/// Used by AddToLoginGroup for the USER role and by Site.SetLoginGroup for non-admin
			/// users.
			/// </summary>
			static internal DirectoryEntry ORGUSERSGROUP
			{
				get
				{
					if (orgUserGroup == null)
					{
						orgUserGroup = UserUtil.GetSecurityGroup(Constants.ORGUSERSGROUP);
					}
					else 
					{
						try 
						{
							// perform a dummy call that can cast InvalidCast 
							IADsGroup tempObj = ( IADsGroup )orgUserGroup.NativeObject();
						}
						catch( InvalidCastException )
						{
							orgUserGroup = UserUtil.GetSecurityGroup(Constants.ORGUSERSGROUP);
						}
					}
					
					return orgUserGroup;
				}
			}

			/// <summary>
			/// Counts Put calls and decides when the expiry sweep runs.
			/// </summary>
			private static int insertCount = 0;
			private static Hashtable table = new Hashtable();

			/// <summary>
			/// Returns null when loginname has no entry, because the Hashtable indexer yields null
			/// for a missing key.
			/// </summary>
			public static LoginContext.CachedLoginInfo Get(String loginname)
			{
				LoginContext.CachedLoginInfo val;
				lock (table)
				{
					val = (LoginContext.CachedLoginInfo) table[loginname];
				}

				return val;
			}

			public static void Put(String loginname, LoginContext.CachedLoginInfo info)
			{
				lock (table)
				{
					table[loginname] = info;
					// The post-increment tests the old value, so the sweep runs on the first Put
					// (count 0), then on the 1001st and 2001st calls, and so on.
					if (insertCount++ % 1000 == 0)
					{
						// Enumerates a clone because removing keys from a Hashtable while
						// enumerating its own Keys throws InvalidOperationException.
						foreach (String key in ((Hashtable)table.Clone()).Keys)
						{
							// remove entries more than a minute old
							LoginContext.CachedLoginInfo val = 
								(LoginContext.CachedLoginInfo) table[key];
							if (val != null && (DateTime.Now - val.timestamp).TotalSeconds > 60)
							{
								table.Remove(key);
							}
						}
					}
				}
			}

			/// <summary>
			/// Matches on the stored username rather than the key. It removes only the first match
			/// and leaves the loop at once, so it never keeps enumerating a table it has just
			/// changed.
			/// </summary>
			public static void Remove(String username)
			{
				lock (table)
				{
					foreach (String key in table.Keys)
					{
						LoginContext.CachedLoginInfo cachedInfo = (LoginContext.CachedLoginInfo) table[key];
						if (cachedInfo.username == username)
						{
							table.Remove(key);
							break;
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// After the one-argument constructor both fields refer to the same LoginInfo. After the
		/// three-argument constructor currentIdentity is the account being acted as and
		/// realIdentity is the original caller.
		/// </summary>
		protected LoginInfo realIdentity;
		protected LoginInfo currentIdentity;
		
		protected bool isAutoLogin;

		/// <summary>
		/// Read from the base constructors, so overrides must return a constant and not depend on
		/// fields a subclass constructor sets.
		/// </summary>
		protected abstract LoginRole Role
		{
			get;
		}

		public LoginInfo RealIdentity
		{
			get
			{
				return realIdentity;
			}
		}

		public LoginInfo Identity
		{
			get
			{
				return currentIdentity;
			}
		}

		public bool IsAutoLogin
		{
			get
			{
				return isAutoLogin;
			}
		}

		/// <summary>
		/// The base returns null. Site, Reseller and ISP override this with a name built from
		/// Domain or a fixed name.
		/// </summary>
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

		/// <summary>
		/// The base returns null, and foreach over null throws NullReferenceException, so AddGroups
		/// and RemoveGroups need a subclass override.
		/// </summary>
		protected virtual string[] securityGroups
		{
			get
			{
				return null;
			}
		}

		public string Domain
		{
			get
			{
				return currentIdentity.domain;
			}
		}

		/// <summary>
		/// Returns the same value as Domain.
		/// </summary>
		public string NameSuffix
		{
			get
			{
				return currentIdentity.domain;
			}
		}

		/// <summary>
		/// Example: "alice" has no '@', so the domain becomes the machine name. "alice@acme" gives
		/// domain "acme". With "a@b@c" only the second part is used, giving "b".
		/// </summary>
		public LoginContext(string username)
		{
			realIdentity = new LoginInfo();
			realIdentity.user = username;
			realIdentity.role = Role;
			string[] name = username.Split('@');
			if (name.Length == 1)
			{
				realIdentity.domain = Environment.MachineName;
			}
			else
			{
				realIdentity.domain = name[1];
			}
			currentIdentity = realIdentity;
			isAutoLogin = false;
		}

		/// <summary>
		/// Keeps the caller's original login as realIdentity and acts as username within domain.
		/// AddCustomer passes null for both username and realLogin, so that context has a null real
		/// identity.
		/// </summary>
		public LoginContext(string domain, string username, LoginInfo realLogin)
		{
			realIdentity = realLogin;
			currentIdentity = new LoginInfo();
			currentIdentity.user = username;
			currentIdentity.role = Role;
			currentIdentity.domain = domain;
			isAutoLogin = true;
		}

		
		static public IUserManager New()
		{
			using (HiResTimer timer = new HiResTimer("PAG method: New"))
			{
				// This name goes to the subclass constructor, whose domain parsing depends on
				// whether it contains '@'.
				string loginid = Minonex.Lib.Security.Logon.CurrentPrincipal.Identity.Name;
				WindowsIdentity windowsIdentity = WindowsIdentity.GetCurrent();
				IPrincipal windowsPrincipal = Minonex.Lib.Security.Logon.CurrentPrincipal;

				timer.Print("Got principal");
				// If we get here, it is because the user is authenticated and in one of our groups
				// The following is the order in the role priority:
				//	ISP
				//	Reseller
				//	Admin
				//	User

				LoginRole userRole;
				string machine = Environment.MachineName;
				// Checks machine-local groups in the form MACHINE\group. The order settles users
				// who belong to several groups: a member of both the reseller group and the org
				// admin group becomes RESELLER.
				if (windowsPrincipal.IsInRole(machine + "\\" + Constants.ISPGROUP))
					userRole = LoginRole.ISP;
				else if (windowsPrincipal.IsInRole(machine + "\\" + Constants.RESELLERGROUP))
					userRole = LoginRole.RESELLER;
				else if (windowsPrincipal.IsInRole(machine + "\\" + Constants.ORGADMINGROUP))
					userRole = LoginRole.SITE;
				else if (windowsPrincipal.IsInRole(machine + "\\" + Constants.ORGUSERSGROUP))
					userRole = LoginRole.USER;
				else
					throw new BadUserPasswordLoginException();
			
				// Every branch above either assigns one of the four handled roles or throws, so
				// the default case is only a guard.
				switch (userRole)
				{
					case LoginRole.ISP:
						return new ISP(loginid);
					case LoginRole.RESELLER:
						return new Reseller(loginid);
					case LoginRole.SITE:
						return new Site(loginid);
					case LoginRole.USER:
						return new User(loginid);
					default:
						throw new InternalErrorException("Unknown login role " + userRole);
				}
			}
		}

		/// <summary>
		/// Whatever this returns is passed to UserUtil.CreateUser in AddUser as the groups for the
		/// new account.
		/// </summary>
		protected virtual string[] GetGroupsByRole(LoginRole role)
		{
			return null;
		}

		public virtual IUserManager ImpersonateChild(string child)
		{
			return null;
		}

		#region IUserManager Members

		public virtual UserData GetUser(string user)
		{
			return null;
		}

		/// <summary>
		/// Looks up the user before impersonating, then within the impersonation applies the login
		/// group, the password when it is non-null, and the enabled state. SuspendUser and
		/// ResumeUser each open and undo their own impersonation inside this one.
		/// </summary>
		public virtual void SetUser(UserData userData, string oldpassword)
		{
			using (DirectoryEntry u = UserUtil.GetUser(userData.UserName))
			{
				WindowsImpersonationContext impersonationContext = null;
				try
				{
					impersonationContext = MinonexProvengine.ImpersonateServiceAcct();

					// The existence check sits inside the try, so the impersonation is still
					// undone when it throws.
					if (u == null)
					{
						throw new Exception("user " + userData.UserName + " does not exist.");
					}

					this.SetLoginGroup(userData.IsAdmin, u);

					if (userData.Password != null)
					{
						try
						{
							UserUtil.SetPassword(u, userData.Password, oldpassword);
						}
						catch (Exception e)
						{
							string msg = string.Format("Failed to set password for user: {0}",
								userData.UserName);
							// The original exception is kept as the inner exception of the
							// SDPException.
							throw new SDPException(e, "Error setting user password", msg);
						}
					}

					// Every call writes AccountDisabled, so an Enabled value left false suspends
					// the account.
					if (!userData.Enabled)
					{
						SuspendUser(userData);
					}
					else
					{
						ResumeUser(userData);
					}
				}
				finally
				{
					if (impersonationContext != null)
						impersonationContext.Undo();
				}
			}
		}


		/// <summary>
		/// Validates the account and the new password before impersonating. Any failure while
		/// impersonating or setting the password is rethrown as an SDPException.
		/// </summary>
		public virtual void ChangeUserPassword(UserData userData, string oldpassword)
		{
			using(DirectoryEntry user = UserUtil.GetUser(userData.UserName))
			{
				if (user == null)
				{
					throw new Exception("user " + userData.UserName + " does not exist.");
				}
		
				if (userData.Password == null)
				{
					throw new Exception("Password cannot be null.");
				}

				WindowsImpersonationContext impersonationContext = null;
				try
				{
					impersonationContext = MinonexProvengine.ImpersonateServiceAcct();
					UserUtil.SetPassword(user, userData.Password, oldpassword);
				}
				catch (Exception e)
				{
					string msg = string.Format("Failed to set password for user: {0}",
						userData.UserName);
					throw new SDPException(e, "Error setting user password", msg);
				}
				finally
				{
					if (impersonationContext != null)
						impersonationContext.Undo();
				}
			}
		}

		public virtual void AddUser(UserData userData, LoginRole role, ref bool rollbackNeeded)
		{
			string username;
			// ISP contexts use the name as given. Other contexts qualify it with the domain: "bob"
			// in a Site for "acme" becomes "bob@acme".
			if (currentIdentity.role == LoginRole.ISP)
			{
				username = userData.UserName;
			}
			else
			{
				username = userData.UserName + "@" + Domain;			
			}

			WindowsImpersonationContext impersonationContext = null;

			try
			{
				impersonationContext = MinonexProvengine.ImpersonateServiceAcct();

				using (DirectoryEntry user = UserUtil.CreateUser(username, userData.Password, GetGroupsByRole(role)))
				{
					// Set only after CreateUser returns, so a failed creation leaves the caller's
					// flag unchanged and tells it nothing was created.
					rollbackNeeded = true;
					AddToLoginGroup(user, role);
				}

				// Overwrites the caller's UserData with the qualified name so that SetUser finds
				// the new account. The caller sees the changed name.
				userData.UserName = username;
                                
				// Passes a null old password and applies the password again, along with the login
				// group and the enabled state.
				SetUser(userData, null);
			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();
			}
		}

		public virtual void RemoveUser(string username)
		{
			WindowsImpersonationContext impersonationContext = null;

			try
			{
				impersonationContext = MinonexProvengine.ImpersonateServiceAcct();
				UserUtil.RemoveUser(username);
			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();
			}
		}

		/// <summary>
		/// Disables the account through ADSI, and SetInfo commits the change. The enable path in
		/// ResumeUser mirrors this.
		/// </summary>
		public virtual void SuspendUser(UserData userData)
		{
			WindowsImpersonationContext impersonationContext = null;

			try
			{
				impersonationContext = MinonexProvengine.ImpersonateServiceAcct();

				DirectoryEntry user = UserUtil.GetUser(userData.UserName);
				IADsUser IADuser = (IADsUser)user.NativeObject();
				IADuser.AccountDisabled = true;
				IADuser.SetInfo();
			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();
			}
		}

		public virtual void ResumeUser(UserData userData)
		{
			WindowsImpersonationContext impersonationContext = null;

			try
			{
				impersonationContext = MinonexProvengine.ImpersonateServiceAcct();

				DirectoryEntry user = UserUtil.GetUser(userData.UserName);
				IADsUser IADuser = (IADsUser)user.NativeObject();
				IADuser.AccountDisabled = false;
				IADuser.SetInfo();
			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();
			}
		}

		/// <summary>
		/// Returns the name unchanged. The directory work happens in AddCustomer.
		/// </summary>
		public virtual string AddReseller(string resellerName, UserData adminData, ref bool rollbackNeeded)
		{
			AddCustomer(resellerName, adminData, typeof(Reseller), LoginRole.RESELLER, ref rollbackNeeded);
			return resellerName;
		}

		public virtual string AddSite(string siteName, UserData adminData, ref bool rollbackNeeded)
		{
			AddCustomer(siteName, adminData, typeof(Site), LoginRole.SITE, ref rollbackNeeded);	
			return siteName;
		}

		/// <summary>
		/// Creates a context of loginType whose domain is customerName, so its group names become
		/// "Admins@" + customerName and so on. It creates those groups, then adds the admin user
		/// qualified with that domain.
		/// </summary>
		protected virtual void AddCustomer(string customerName, UserData adminData, Type loginType, 
			LoginRole adminRole, ref bool rollbackNeeded)
		{
			LoginContext customer = (LoginContext) System.Activator.CreateInstance(loginType,
				new object[]{customerName, null, null});

			customer.AddGroups();
			customer.AddUser(adminData, adminRole, ref rollbackNeeded);

			// Set again after both steps succeed. If either step throws, this line is not reached.
			rollbackNeeded = true;
		}

		/// <summary>
		/// Builds a Site context whose domain is siteName, then deletes its groups along with every
		/// user account in them.
		/// </summary>
		public virtual void RemoveSite(string siteName)
		{
			Site site=new Site(siteName,null,null);
			site.RemoveGroups();
		}

		public virtual void RemoveReseller(string resellerName)
		{
			Reseller reseller=new Reseller(resellerName,null,null);
			reseller.RemoveGroups();
		}

		#endregion
		
		protected virtual void AddGroups()
		{
			WindowsImpersonationContext impersonationContext = null;

			try
			{
				impersonationContext = MinonexProvengine.ImpersonateServiceAcct();

				// Compares the exact runtime type, so ISP, although derived from Reseller, gets no
				// Description. Reseller.ImpersonateChild reads this Description back to choose the
				// child context type.
				foreach (string securityGroup in securityGroups)
				{
					DirectoryEntry o = UserUtil.CreateSecurityGroup(securityGroup);
					if (this.GetType() == typeof(Site))
					{
						o.Properties["Description"].Add("Site");
						o.CommitChanges();
					}
					else if (this.GetType() == typeof(Reseller))
					{
						o.Properties["Description"].Add("Reseller");
						o.CommitChanges();
					}
				}
			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();
			}
		}

		protected virtual void RemoveGroups()
		{
			IADsGroup group=null;
			IADsMembers members;
			WindowsImpersonationContext impersonationContext = null;
			try
			{
				impersonationContext = MinonexProvengine.ImpersonateServiceAcct();
				foreach(string securityGroup in securityGroups)
				{
					try
					{
						group=(IADsGroup)UserUtil.GetSecurityGroup(securityGroup).NativeObject();
					}
					catch(System.Runtime.InteropServices.COMException e)
					{
						// Only this HRESULT skips to the next group without removing anything.
						if(((uint)e.ErrorCode)==(uint)0x800708AC)
						{
							// Can't find group, just continue
							continue;
						}
					}

					// get users and remove them
					members=group.Members();
					// Restricts enumeration to user-class members, so only user accounts are
					// deleted below.
					members.Filter=new string[] { "user" };
					foreach(IADsUser user in members)
					{
						// Deletes the whole account, not just its membership in this group.
						UserUtil.RemoveUser(user.Name);
					}

					// Remove group
					UserUtil.RemoveSecurityGroup(new System.DirectoryServices.DirectoryEntry(group.ADsPath));
				}
			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();
			}
		}

		/// <summary>
		/// A no-op here. Only Site overrides it, so for the other contexts SetUser ignores IsAdmin.
		/// </summary>
		protected virtual void SetLoginGroup(bool IsAdmin, DirectoryEntry userEntry)
		{
		}


		/// <summary>
		/// Maps the role to one of the shared cached login groups, so SITE maps to the org admin
		/// group. Any other role throws.
		/// </summary>
		protected void AddToLoginGroup(DirectoryEntry user, LoginRole role)
		{
			WindowsImpersonationContext impersonationContext = null;

			try
			{
				impersonationContext = MinonexProvengine.ImpersonateServiceAcct();
				DirectoryEntry group;
				switch (role)
				{
					case LoginRole.ISP:
						group = ADCache.ISPGROUP;
						break;
					case LoginRole.RESELLER:
						group = ADCache.RESELLERGROUP;
						break;
					case LoginRole.SITE:
						group = ADCache.ORGADMINGROUP;
						break;
					case LoginRole.USER:
						group = ADCache.ORGUSERSGROUP;
						break;
					default:
						throw new Exception("Unknown role");
				}
				UserUtil.AddToSecurityGroup(group, user);
			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();
			}
		}
	}
	#endregion

	#region User
	/// <summary>
	/// Overrides only Role. It inherits null group names and a null group list, so it cannot create
	/// or remove customer groups.
	/// </summary>
	public class User : LoginContext
	{
		protected override LoginRole Role 
		{
			get 
			{ 
				return LoginRole.USER;
			}
		}

		public User(string username)
			: base(username)
		{
		}

		public User(string domain, string username, LoginInfo realLogin)
			: base(domain, username, realLogin)
		{

		}
	}
	#endregion

	#region Site
	/// <summary>
	/// A site owns two groups, "Admins@" and "Allusers@" followed by its domain.
	/// </summary>
	public class Site : LoginContext
	{
		protected override LoginRole Role
		{
			get
			{
				return LoginRole.SITE;
			}
		}

		public override string adminGroup
		{
			get { return "Admins@" + Domain; }
		}

		public override string userGroup
		{
			get { return "Allusers@" + Domain; }
		}

		protected override string[] securityGroups
		{
			get { return new string[] { adminGroup, userGroup }; }
		}

		/// <summary>
		/// Example for domain "acme": SITE gives both "Admins@acme" and "Allusers@acme", USER gives
		/// only "Allusers@acme", and any other role throws.
		/// </summary>
		protected override string[] GetGroupsByRole(LoginRole role)
		{
			if (role == LoginRole.SITE)
				return new string[] { adminGroup, userGroup };
			else if (role == LoginRole.USER)
				return new string[] { userGroup };
			else
				// This situation should never happen
				throw new UnauthorizedOperationException(currentIdentity.user);
		}

		/// <summary>
		/// Takes the domain from the text after '@'. A child name with no '@' makes the [1] index
		/// throw IndexOutOfRangeException.
		/// </summary>
		public override IUserManager ImpersonateChild(string child)
		{
			return new User(child.Split('@')[1], child, this.realIdentity);
		}

		/// <summary>
		/// Keeps the user in exactly one of the global org admin and org users groups. It also adds
		/// or removes the user in this site's own admin group; the local variable resellerGroup
		/// holds that group.
		/// </summary>
		protected override void SetLoginGroup(bool IsAdmin, DirectoryEntry userEntry)
		{
			WindowsImpersonationContext impersonationContext = null;

			try
			{
				impersonationContext = MinonexProvengine.ImpersonateServiceAcct();
				DirectoryEntry orgAdminGroup = ADCache.ORGADMINGROUP;
				DirectoryEntry orgUserGroup = ADCache.ORGUSERSGROUP;
				DirectoryEntry resellerGroup = UserUtil.GetSecurityGroup(adminGroup);

				// Reloads the user's memberOf attribute before the membership checks below.
				userEntry.RefreshCache(new string[] { "memberOf" });
				
				// Admins join the org admin group and the site's admin group and leave the org
				// users group; non-admins get the reverse. Each change is guarded by IsMember, so
				// repeated calls change nothing.
				if (IsAdmin)
				{
					if(!(((IADsGroup)orgAdminGroup.NativeObject()).IsMember(userEntry.Path)))
						UserUtil.AddToSecurityGroup(orgAdminGroup, userEntry);
					if (((IADsGroup)orgUserGroup.NativeObject()).IsMember(userEntry.Path))
						UserUtil.RemoveFromSecurityGroup(orgUserGroup, userEntry);
					if(!(((IADsGroup)resellerGroup.NativeObject()).IsMember(userEntry.Path)))
						UserUtil.AddToSecurityGroup(resellerGroup, userEntry);
				}
				else
				{
					if (((IADsGroup)orgAdminGroup.NativeObject()).IsMember(userEntry.Path))
						UserUtil.RemoveFromSecurityGroup(orgAdminGroup, userEntry);
					if(!(((IADsGroup)orgUserGroup.NativeObject()).IsMember(userEntry.Path)))
						UserUtil.AddToSecurityGroup(orgUserGroup, userEntry);
					if (((IADsGroup)resellerGroup.NativeObject()).IsMember(userEntry.Path))
						UserUtil.RemoveFromSecurityGroup(resellerGroup, userEntry);
				}
			}
			finally
			{
				if (impersonationContext != null)
					impersonationContext.Undo();
			}
		}

		public Site(string username)
			: base(username)
		{
		}

		public Site(string domain, string username, LoginInfo realLogin)
			: base(domain, username, realLogin)
		{
		}
	}
	#endregion

	#region Reseller
	/// <summary>
	/// A reseller owns one group, "Admins@" followed by its domain.
	/// </summary>
	public class Reseller : LoginContext
	{
		protected override LoginRole Role
		{
			get
			{
				return LoginRole.RESELLER;
			}
		}

		public override string adminGroup
		{
			get { return "Admins@" + Domain; }
		}

		protected override string[] securityGroups
		{
			get
			{
				return new string[] { adminGroup };
			}
		}

		/// <summary>
		/// Only the RESELLER role may be created through this context; any other role throws.
		/// </summary>
		protected override string[] GetGroupsByRole(LoginRole role)
		{
			if (role == LoginRole.RESELLER)
				return new string[] { adminGroup };
			else
				// This situation should never happen
				throw new UnauthorizedOperationException(currentIdentity.user);
		}

		public Reseller(string username)
			: base(username)
		{
		}

		public Reseller(string domain, string username, LoginInfo realLogin)
			: base(domain, username, realLogin)
		{
		}

		public override IUserManager ImpersonateChild(string child)
		{
			if (child.IndexOf("@") > 0)
			{
				return new User(child.Split('@')[1], child, this.realIdentity);
			}
			else
			{
				DirectoryEntry o = UserUtil.GetSecurityGroup("Admins@" + child);
				try
				{
					if (o.Properties["Description"][0].ToString() == "Reseller")
					{
						return new Reseller(child, null, this.realIdentity);
					}
					else if (o.Properties["Description"][0].ToString() == "Site")
					{
						return new Site(child, null, this.realIdentity);
					}
					else
						throw new InternalErrorException("Invalid child " + child);
				}
				finally
				{
					// Disposes the group entry on every path, including the throw for an unknown
					// Description.
					if (o != null)
						o.Dispose();
				}
			}
		}

	}
	#endregion
	#region ISP
	/// <summary>
	/// Inherits ImpersonateChild from Reseller but uses a fixed group name that does not depend on
	/// Domain.
	/// </summary>
	class ISP : Reseller
	{
		protected override LoginRole Role
		{
			get
			{
				return LoginRole.ISP;
			}
		}

		public override string adminGroup
		{
			get { return "AllISPUsersGroup"; }
		}

		protected override string[] securityGroups
		{
			get { return new string[] { adminGroup }; }
		}

		/// <summary>
		/// Only the ISP role may be created through this context; any other role throws.
		/// </summary>
		protected override string[] GetGroupsByRole(LoginRole role)
		{
			if (role == LoginRole.ISP)
				return new string[] { adminGroup };
			else
				// This situation should never happen
				throw new UnauthorizedOperationException(currentIdentity.user);
		}

		public ISP(string username)
			: base(username)
		{
		}
	}
	#endregion
}
