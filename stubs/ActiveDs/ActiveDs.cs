// Stands in for the ActiveDs COM interop (activeds.tlb): the ADSI interfaces the engine's
// LoginContext uses on the machine's accounts, over the LDAP entries that Minonex.Lib's UserUtil
// keeps in slapd (users inetOrgPerson, groups groupOfNames whose member list also holds the empty
// DN). Mono's DirectoryEntry has no NativeObject (it throws NotImplementedException); the objects
// come from the extension method NativeObject() below and work on the entry they are got from.
using System;
using System.Collections;
using System.DirectoryServices;
using System.Runtime.InteropServices;

namespace ActiveDs
{
	public interface IADs
	{
		/// <summary>The object's name, as the WinNT provider gives it: the account or group name.</summary>
		string Name { get; }
		string ADsPath { get; }
		void SetInfo();
	}

	public interface IADsUser : IADs
	{
		bool AccountDisabled { get; set; }
	}

	public interface IADsGroup : IADs
	{
		IADsMembers Members();
		bool IsMember(string bstrMember);
	}

	public interface IADsMembers : IEnumerable
	{
		/// <summary>The classes ("user", "group") to list; null lists all.</summary>
		object Filter { get; set; }
	}

	public static class ADsNativeObject
	{
		/// <summary>Mono's internal DirectoryEntry.conn: entries read here go over the connection of the entry they come from (see UserUtil).</summary>
		internal static readonly System.Reflection.PropertyInfo Connection = typeof(DirectoryEntry).GetProperty("conn",
			System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		/// <summary>
		/// The entry's ADSI object (DirectoryEntry.NativeObject on Windows), read afresh: an
		/// IADsGroup for a group, else an IADsUser. A missing entry throws COMException 0x800708AC
		/// (group not found), as ADSI does.
		/// </summary>
		public static object NativeObject(this DirectoryEntry entry)
		{
			// Read over the entry's own connection: Mono's DirectoryEntry.Exists opens one that nobody closes.
			try { entry.RefreshCache(); }
			catch (Novell.Directory.Ldap.LdapException e) when (e.ResultCode == Novell.Directory.Ldap.LdapException.NO_SUCH_OBJECT)
			{
				throw new COMException("The group name could not be found.", unchecked((int)0x800708AC));
			}
			if (entry.Properties["objectClass"].Contains("groupOfNames"))
				return new ADsGroup(entry);
			return new ADsUser(entry);
		}
	}

	class ADsObject : IADs
	{
		protected readonly DirectoryEntry entry;

		public ADsObject(DirectoryEntry entry)
		{
			this.entry = entry;
		}

		public string Name
		{
			get { return entry.Name.Substring(entry.Name.IndexOf('=') + 1); }
		}

		public string ADsPath
		{
			get { return entry.Path; }
		}

		public void SetInfo()
		{
			entry.CommitChanges();
		}

		/// <summary>The DN of a path (LDAP://server/DN).</summary>
		protected static string DN(string path)
		{
			return path.Substring(path.IndexOf('/', path.IndexOf("//") + 2) + 1);
		}
	}

	class ADsUser : ADsObject, IADsUser
	{
		public ADsUser(DirectoryEntry entry) : base(entry)
		{
		}

		/// <summary>Kept in shadowExpire: 1 (expired since the second day of 1970) when disabled, -1 (never) when not.</summary>
		public bool AccountDisabled
		{
			get { return "1".Equals(entry.Properties["shadowExpire"].Value); }
			set { entry.Properties["shadowExpire"].Value = value ? "1" : "-1"; }
		}
	}

	class ADsGroup : ADsObject, IADsGroup
	{
		public ADsGroup(DirectoryEntry entry) : base(entry)
		{
		}

		public IADsMembers Members()
		{
			return new ADsMembers(entry);
		}

		/// <summary>Whether the object at the path (LDAP://server/DN) is a member.</summary>
		public bool IsMember(string bstrMember)
		{
			string dn = DN(bstrMember);
			foreach (string member in entry.Properties["member"])
				if (string.Equals(member, dn, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
	}

	class ADsMembers : IADsMembers
	{
		readonly DirectoryEntry group;

		public ADsMembers(DirectoryEntry group)
		{
			this.group = group;
		}

		public object Filter { get; set; }

		/// <summary>The members as they are now, read over the group's connection.</summary>
		public IEnumerator GetEnumerator()
		{
			string server = group.Path.Substring(0, group.Path.IndexOf('/', group.Path.IndexOf("//") + 2) + 1);
			ArrayList list = new ArrayList();
			foreach (string member in group.Properties["member"])
			{
				if (member.Length == 0)
					continue;
				DirectoryEntry e = new DirectoryEntry(server + member);
				ADsNativeObject.Connection.SetValue(e, ADsNativeObject.Connection.GetValue(group));
				object o = e.NativeObject();
				string cls = o is IADsGroup ? "group" : "user";
				if (Filter == null || Array.IndexOf((object[])Filter, cls) >= 0)
					list.Add(o);
			}
			return list.GetEnumerator();
		}
	}
}
