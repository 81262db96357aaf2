using System;
using System.Collections;
using System.DirectoryServices;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Minonex.WVH;
using LdapConnection = Novell.Directory.Ldap.LdapConnection;
using LdapException = Novell.Directory.Ldap.LdapException;
using LdapSearchResults = Novell.Directory.Ldap.LdapSearchResults;
using LdapUrl = Novell.Directory.Ldap.LdapUrl;

namespace Minonex.Lib.Backend
{
	/// <summary>
	/// The machine's own accounts and groups (on Windows the local ones, WinNT://machine/name),
	/// kept here in slapd: a user is uid=name,ou=Users,base (inetOrgPerson and shadowAccount), a
	/// group cn=name,ou=Groups,base (groupOfNames; its member list always holds the empty DN, as a
	/// groupOfNames cannot be empty). The server (host:port), the base DN and the directory
	/// administrator's DN and password are values of the product key (Constants.SDPKEY: LdapServer,
	/// LdapBaseDN, LdapAdminDN, LdapAdminPassword; scripts/setup writes them). Entries handed out
	/// are bound as that administrator; changes are made on fresh entries found by the given
	/// entries' paths.
	/// </summary>
	public static class UserUtil
	{
		static string Setting(string name)
		{
			return RegistryManager.GetValue(Registry.LocalMachine, Constants.SDPKEY, name);
		}

		internal static string Server { get { return Setting("LdapServer"); } }

		// The one place where the machine's account names meet the tree.
		static string Users { get { return "ou=Users," + Setting("LdapBaseDN"); } }
		static string Groups { get { return "ou=Groups," + Setting("LdapBaseDN"); } }
		static string UserRDN(string name) { return "uid=" + name; }
		static string GroupRDN(string name) { return "cn=" + name; }
		static string UserDN(string name) { return UserRDN(name) + "," + Users; }
		static string GroupDN(string name) { return GroupRDN(name) + "," + Groups; }

		/// <summary>The DN of an entry's path (LDAP://server/DN).</summary>
		static string DN(string path)
		{
			return path.Substring(path.IndexOf('/', path.IndexOf("//") + 2) + 1);
		}

		// Mono 6.8's LDAP client faults when it closes a connection: Novell's Connection.shutdown throws
		// (NullReferenceException), also from a finalizer, and the abort of its reader thread now and then
		// brings Mono itself down (an assertion creating the ThreadAbortException). So no call opens a
		// connection of its own: every entry made here goes over one connection per process, bound as the
		// directory's administrator (Mono's internal DirectoryEntry.conn), and password checks rebind one
		// more. Neither is ever closed; the entries' Dispose leaves them be.
		static LdapConnection admin, check;
		static readonly object adminLock = new object(), checkLock = new object();
		static readonly PropertyInfo EntryConnection = typeof(DirectoryEntry).GetProperty("conn", BindingFlags.NonPublic | BindingFlags.Instance);

		/// <summary>A connection to the server, bound as dn (none binds it anonymously).</summary>
		static LdapConnection Connect(string dn, string password)
		{
			LdapUrl url = new LdapUrl("LDAP://" + Server + "/");
			LdapConnection c = new LdapConnection();
			c.Connect(url.Host, url.Port);
			if (dn != null)
				c.Bind(dn, password);
			return c;
		}

		/// <summary>The administrator's connection, made anew when it dropped.</summary>
		static LdapConnection Admin
		{
			get
			{
				lock (adminLock)
				{
					if (admin == null || !admin.Connected)
						admin = Connect(Setting("LdapAdminDN"), Setting("LdapAdminPassword"));
					return admin;
				}
			}
		}

		sealed class LdapEntry : DirectoryEntry
		{
			internal LdapEntry(string path, string user, string password, AuthenticationTypes type) : base(path, user, password, type)
			{
				EntryConnection.SetValue(this, Admin);
			}

			protected override void Dispose(bool disposing) {}
		}

		/// <summary>
		/// Whether the entry is there, read over the entry's own connection (Mono's DirectoryEntry.Exists
		/// opens one of its own that nobody closes, and Mono's LDAP client faults when it is finalized).
		/// </summary>
		internal static bool Exists(DirectoryEntry entry)
		{
			try { entry.RefreshCache(); return true; }
			catch (LdapException ex) when (ex.ResultCode == LdapException.NO_SUCH_OBJECT) { return false; }
		}

		static DirectoryEntry Entry(string dn)
		{
			return new LdapEntry("LDAP://" + Server + "/" + dn, Setting("LdapAdminDN"),
				Setting("LdapAdminPassword"), AuthenticationTypes.ServerBind);
		}

		/// <summary>The user's entry, or null when there is no such user.</summary>
		public static DirectoryEntry GetUser(string name)
		{
			DirectoryEntry user = Entry(UserDN(name));
			if (Exists(user))
				return user;
			user.Dispose();
			return null;
		}

		/// <summary>Creates the user with the password and makes it a member of the groups.</summary>
		public static DirectoryEntry CreateUser(string name, string password, string[] groups)
		{
			using (DirectoryEntry old = Entry(UserDN(name)))
				if (Exists(old))
					throw new ObjectAlreadyExistsException(name);
			// The entry Children.Add makes is Mono's own over the same connection (its Dispose would close
			// it): it is left undisposed, and the caller gets one of ours.
			DirectoryEntry user = Entry(Users).Children.Add(UserRDN(name), "inetOrgPerson");
			user.Properties["objectClass"].Add("inetOrgPerson");
			user.Properties["objectClass"].Add("shadowAccount");
			user.Properties["uid"].Value = name;
			user.Properties["cn"].Value = name;
			user.Properties["sn"].Value = name;
			user.Properties["userPassword"].Value = Hash(password);
			user.CommitChanges();
			if (groups != null)
				foreach (string group in groups)
					SetMember(GroupDN(group), UserDN(name), true);
			return Entry(UserDN(name));
		}

		/// <summary>
		/// Sets the user's password: a reset when oldpassword is null, else a change, refused with
		/// BadUserPasswordException when oldpassword is not the user's password.
		/// </summary>
		public static void SetPassword(DirectoryEntry user, string password, string oldpassword)
		{
			string dn = DN(user.Path);
			if (oldpassword != null && !Bind(dn, oldpassword))
				throw new BadUserPasswordException();
			using (DirectoryEntry e = Entry(dn))
			{
				e.Properties["userPassword"].Value = Hash(password);
				e.CommitChanges();
			}
		}

		/// <summary>Deletes the user; like a Windows account it leaves the groups it was in.</summary>
		public static void RemoveUser(string name)
		{
			foreach (string group in GetGroups(name))
				SetMember(GroupDN(group), UserDN(name), false);
			using (DirectoryEntry user = Entry(UserDN(name)))
				user.DeleteTree();
		}

		/// <summary>The group's entry (a missing group shows when the entry is read).</summary>
		public static DirectoryEntry GetSecurityGroup(string name)
		{
			return Entry(GroupDN(name));
		}

		public static DirectoryEntry CreateSecurityGroup(string name)
		{
			using (DirectoryEntry old = Entry(GroupDN(name)))
				if (Exists(old))
					throw new ObjectAlreadyExistsException(name);
			DirectoryEntry group = Entry(Groups).Children.Add(GroupRDN(name), "groupOfNames");
			group.Properties["objectClass"].Add("groupOfNames");
			group.Properties["cn"].Value = name;
			group.Properties["member"].Add("");
			group.CommitChanges();
			return Entry(GroupDN(name));
		}

		public static void RemoveSecurityGroup(DirectoryEntry group)
		{
			using (DirectoryEntry e = Entry(DN(group.Path)))
				e.DeleteTree();
		}

		public static void AddToSecurityGroup(DirectoryEntry group, DirectoryEntry user)
		{
			SetMember(DN(group.Path), DN(user.Path), true);
		}

		public static void RemoveFromSecurityGroup(DirectoryEntry group, DirectoryEntry user)
		{
			SetMember(DN(group.Path), DN(user.Path), false);
		}

		/// <summary>Whether password is the user's: a bind to the directory as the user.</summary>
		internal static bool CheckPassword(string name, string password)
		{
			return Bind(UserDN(name), password);
		}

		/// <summary>The names of the groups the user is a member of.</summary>
		internal static string[] GetGroups(string name)
		{
			LdapSearchResults found = Admin.Search(Groups, LdapConnection.SCOPE_ONE, "(member=" + UserDN(name) + ")",
				new string[] { "cn" }, false);
			ArrayList names = new ArrayList();
			while (found.hasMore())
				names.Add(found.next().getAttribute("cn").StringValue);
			return (string[])names.ToArray(typeof(string));
		}

		static bool Bind(string dn, string password)
		{
			lock (checkLock)
			{
				try
				{
					if (check == null || !check.Connected)
						check = Connect(null, null);
					check.Bind(dn, password);
					return true;
				}
				catch (LdapException ex) when (ex.ResultCode == LdapException.INVALID_CREDENTIALS)
				{
					return false;
				}
			}
		}

		/// <summary>Adds member to (add) or takes it out of the group; nothing to do is no error.</summary>
		static void SetMember(string group, string member, bool add)
		{
			using (DirectoryEntry g = Entry(group))
			{
				PropertyValueCollection members = g.Properties["member"];
				object found = null;
				foreach (object m in members)
					if (string.Equals((string)m, member, StringComparison.OrdinalIgnoreCase))
						found = m;
				if (add == (found != null))
					return;
				if (add)
					members.Add(member);
				else
					members.Remove(found);
				g.CommitChanges();
			}
		}

		/// <summary>The password as slapd keeps it: {SSHA}, base64 of SHA-1(password + salt) + salt.</summary>
		static string Hash(string password)
		{
			byte[] salt = new byte[8];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
				random.GetBytes(salt);
			using (SHA1 sha = SHA1.Create())
				return "{SSHA}" + Convert.ToBase64String(
					sha.ComputeHash(Encoding.UTF8.GetBytes(password).Concat(salt).ToArray()).Concat(salt).ToArray());
		}
	}
}
