using System;
using System.Collections;
using System.Reflection;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;

namespace Minonex.WVH
{
	/// <summary>
	/// Base of the row classes. The EXMLNode form holds one &lt;property name="Field"&gt;value&lt;/property&gt;
	/// element a public field; names no field holds are passed over.
	/// </summary>
	[Serializable]
	public class Data
	{
		public Data() {}

		public Data(EXMLNode node)
		{
			foreach (EXMLNode prop in (EXMLNode[])node.GetElements("property"))
			{
				FieldInfo f = GetType().GetField(prop.GetAttribute("name"));
				if (f != null && prop.Text != null)
					f.SetValue(this, f.FieldType == typeof(string) ? prop.Text : Convert.ChangeType(prop.Text, f.FieldType));
			}
		}

		// A row class names its table (TABLE_NAME), the view it is read from (VIEW_NAME, else the
		// table) and its key column (PRIMARY_KEY). A row is written from the public fields that are
		// columns of the table (names match in any case); the key column is never written.

		static string Const(Type type, string name)
		{
			FieldInfo f = type.GetField(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
			return f == null ? null : (string)f.GetValue(null);
		}

		/// <summary>Called when a DataSelect has filled the row from its columns.</summary>
		protected internal virtual void Filled() {}

		public static string TableOf(Type type) { return Const(type, "TABLE_NAME"); }
		public static string ViewOf(Type type) { return Const(type, "VIEW_NAME") ?? TableOf(type); }
		public static string PrimaryKeyOf(Type type) { return Const(type, "PRIMARY_KEY"); }

		/// <summary>Inserts the row now (unset fields take the column's default) and sets its key field; returns the new ID.</summary>
		public int insert(DBManager dbm)
		{
			DBManager.SaveInsert s = new DBManager.SaveInsert(TableOf(GetType()), Row(dbm, true));
			dbm.ExecuteBatch(s);
			int id = Convert.ToInt32(s.var.Var);
			FieldInfo pk = PrimaryKeyOf(GetType()) == null ? null
				: GetType().GetField(PrimaryKeyOf(GetType()), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (pk != null)
				pk.SetValue(this, pk.FieldType == typeof(int) ? id : Activator.CreateInstance(pk.FieldType, id));
			return id;
		}

		/// <summary>Inserts after the queued requests, so in their order.</summary>
		public int insertQ(DBManager dbm)
		{
			dbm.FlushQueue();
			return insert(dbm);
		}

		/// <summary>Writes every column of the row now.</summary>
		public void set(DBManager dbm) { dbm.ExecuteBatch(Update(dbm)); }

		/// <summary>Queues writing every column of the row.</summary>
		public void setQ(DBManager dbm) { dbm.QueueRequests(Update(dbm)); }

		DBManager.Update Update(DBManager dbm)
		{
			string pk = PrimaryKeyOf(GetType());
			FieldInfo f = GetType().GetField(pk, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			return new DBManager.Update(TableOf(GetType()), Row(dbm, false), new object[] { pk, f.GetValue(this) });
		}

		/// <summary>The table's columns from the fields, and from the properties that name a column
		/// under another name (ServiceData.Name is ServiceName); arrays and other aliases are no columns.</summary>
		Hashtable Row(DBManager dbm, bool insert)
		{
			string[] columns = dbm.columns(TableOf(GetType()));
			string pk = PrimaryKeyOf(GetType());
			Hashtable row = new Hashtable(StringComparer.OrdinalIgnoreCase);
			ArrayList members = new ArrayList(GetType().GetFields(BindingFlags.Public | BindingFlags.Instance));
			foreach (PropertyInfo p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
				if (p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
					members.Add(p);
			foreach (MemberInfo m in members)
			{
				if (string.Equals(m.Name, pk, StringComparison.OrdinalIgnoreCase) ||
					Array.FindIndex(columns, c => string.Equals(c, m.Name, StringComparison.OrdinalIgnoreCase)) < 0)
					continue;
				object v = m is FieldInfo ? ((FieldInfo)m).GetValue(this) : ((PropertyInfo)m).GetValue(this, null);
				if (insert && (v == null || v is DateTime && (DateTime)v == DateTime.MinValue))
					continue;
				row[m.Name] = v;
			}
			return row;
		}

		/// <summary>
		/// Takes over the fields other sets (not null, a number not 0: callers such as 003's ResellerObject
		/// send a new object with the fields they edit, so IDs like RoleID are not theirs; arrays and the
		/// key field are kept) and returns
		/// the changed ones by name with their new values, or null when nothing changed. Every access
		/// mode may change every field here.
		/// </summary>
		public IDictionary UpdateFrom(Data other, UpdateMode mode)
		{
			Hashtable changes = new Hashtable();
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.FieldType.IsArray || !f.DeclaringType.IsInstanceOfType(other) ||
					string.Equals(f.Name, PrimaryKeyOf(GetType()), StringComparison.OrdinalIgnoreCase))
					continue;
				object v = f.GetValue(other), old = f.GetValue(this);
				if (v == null || v is int && (int)v == 0 || Equals(v, old) || v is EDictionary && old != null && v.ToString() == old.ToString())
					continue;
				f.SetValue(this, v);
				changes[f.Name] = v;
			}
			return changes.Count == 0 ? null : changes;
		}
	}

	[Serializable]
	public class OUData : Data
	{
		public const string TABLE_NAME = "OU";
		public const string VIEW_NAME = "v_OU";
		public const string PRIMARY_KEY = "OUID";
		public OUKey OUID;
		public OUKey ParentOUID;
		public string Name;
		public string ShortName;
		public string DisplayName;
		public string Type;
		public int RoleID;
		public string ContactName;
		public string ContactEmail;
		public string ContactPhone;
		public bool AdministrativeAccess;
		public bool IsSuspended;
		public bool EnableServices;
		public bool EnableDNSAccess;
		public string ADPath;
		public OUData() {}
		public OUData(EXMLNode node) : base(node) {}
		public Key PK { get { return OUID; } }
	}

	[Serializable]
	public class SiteData : OUData
	{
		public string AdminUserName;
		public int SuspendCount;
		public byte[] ObjectTimestamp;
		public SiteData() { Type = "Site"; }
		public SiteData(EXMLNode node) : base(node) { if (Type == null) Type = "Site"; }
	}

	[Serializable]
	public class ResellerData : OUData
	{
		public bool EnableSubResellers;
		public ResellerData() { Type = "Reseller"; }
		public ResellerData(EXMLNode node) : base(node) { if (Type == null) Type = "Reseller"; }
	}

	/// <summary>The values of UserData.Role.</summary>
	public class UserRole
	{
		public const int Customer = 0;
	}

	[Serializable]
	public class UserData : Data
	{
		public const string TABLE_NAME = "User";
		public const string PRIMARY_KEY = "UserID";
		public UserKey UserID;
		public OUKey OUID;
		public string UserName;
		public string OUName;
		public string Password;
		public string EPassword;
		public string Email;
		public string FullName;
		public string FirstName;
		public string MiddleName;
		public string LastName;
		public string Description;
		public bool Enabled;
		public bool IsAdmin;
		public bool IsPersistent;
		public int Role;
		public string Company;
		public string Department;
		public string Office;
		public string Phone;
		public string Street;
		public string POBox;
		public string City;
		public string State;
		public string Zip;
		public string Country;
		public string UserDetails;
		// Password hint (secret question/answer, the answer SimpleEncrypt-ed), alternate e-mail and
		// the count of password retrievals: kept in the UserDetails blob (MinonexFormatter), not columns.
		public string AlternateEMail;
		public string SecretQuestion;
		public string SecretAnswer;
		public int PasswordRetrievalAttempts;
		public string distinguishedName;
		public string sAMAccountName;
		public string ADPath;
		public UserData() {}
		public UserData(EXMLNode node) : base(node) {}
	}

	[Serializable]
	public class PlanDefData : Data
	{
		public const string TABLE_NAME = "PlanDef";
		public const string PRIMARY_KEY = "PlanDefID";
		public PlanDefKey PlanDefID;
		public OUKey OUID;
		public string Name;
		public string Type;
		public string Description;
		public bool Enabled;
	}

	[Serializable]
	public class DatabaseToolsData : Data
	{
		public Key ID;
		public string ToolName;
		public string ToolType;
		public string Target;
		public string Helptarget;
		public int SystemGenerated;
	}

	/// <summary>Who is signed in: filled by VerifyLogin.</summary>
	[Serializable]
	public class LoginInfo
	{
		public string user;
		public string password;
		public LoginRole role;
		public SecondaryLoginRole secrole;
		public string domain;
		public int OUID;

		public bool IsResAdmin { get { return role == LoginRole.Reseller; } }
		/// <summary>The primary administrator (secrole Primary) holds every secondary role.</summary>
		public bool HasRole(SecondaryLoginRole r) { return secrole == SecondaryLoginRole.Primary || secrole == r; }
		public bool IsOperations { get { return secrole == SecondaryLoginRole.Primary; } }
		public bool IsSystems { get { return secrole == SecondaryLoginRole.Primary || secrole == SecondaryLoginRole.Developer; } }
		public bool IsMarketing { get { return secrole == SecondaryLoginRole.Primary; } }
	}

	public class AuthInfoHeader : System.Web.Services.Protocols.SoapHeader
	{
		public string username;
		public string password;
		public string childName;
	}
}
