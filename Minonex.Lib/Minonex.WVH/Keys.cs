/*
 * Builds keys that name one database row and turns that name into SQL values for the database
 * layer. A key is either an ID or a list of column/value pairs; each subclass supplies only its
 * table and ID column, and its constructors choose the pairs. A pair's value can be another key,
 * which WhereClause turns into a sub-select on that key's table, so a chain of keys (an OU found
 * through a user's name) becomes nested sub-selects. Equals and GetHashCode compare type, ID and
 * pairs, so keys compare and hash by value.
 */
using System;
using Minonex.Lib.DataBase;

namespace Minonex.WVH
{
	/// <summary>
	/// Names one row: by its ID, or (until the database layer resolves it) by the columns that
	/// identify it. WhereClause gives either as column/value pairs; a value may itself be a key,
	/// which names the row that the owning row is found from.
	/// </summary>
	[Serializable]
	public class Key
	{
		public int ID;
		public bool IDSet;
		/// <summary>
		/// Alternating column names and values, with names at even indexes and values at odd ones;
		/// a value may be a nested Key.
		/// </summary>
		public object[] Columns;

		public Key() {}
		public Key(int id) { ID = id; IDSet = true; }

		protected virtual string PrimaryKey { get { return "ID"; } }
		protected virtual string Table { get { return null; } }

		/// <summary>
		/// A key given its ID (also by assigning ID, as callers that resolved it do) names the row by it;
		/// WhereClause keeps a name the key also has unless IDSet says the ID is what names it.
		/// </summary>
		public bool isIDSet() { return IDSet || ID != 0; }

		/// <summary>The table (or view) of the row the key names, and the column its ID is in.</summary>
		public string KeyTable { get { return Table; } }
		public string KeyColumn { get { return PrimaryKey; } }

		/// <summary>
		/// Keeps the caller's params array itself as Columns, so the pairs stay in the order given.
		/// </summary>
		protected void Name(params object[] pairs) { Columns = pairs; }

		public object[] WhereClause
		{
			get
			{
				// A key with neither IDSet nor Columns also lands here, for example { "UserID", 0
				// } for a new UserKey().
				if (IDSet || Columns == null) return new object[] { PrimaryKey, ID };
				// Clones the array (its items are shared), so replacing key values below leaves
				// Columns untouched.
				object[] w = (object[])Columns.Clone();
				// Walks the values only, at the odd indexes. For OUKey(new UserKey("u1")), the
				// pairs { "OUID", userKey } become { "OUID", MultiSubSelect("User", "OUID", {
				// "UserName", "u1" }) }. A key nested deeper nests its sub-select in turn, because
				// k.WhereClause repeats this step.
				for (int i = 1; i < w.Length; i += 2)
					if (w[i] is Key) { Key k = (Key)w[i]; w[i] = new DBManager.MultiSubSelect(k.Table, (string)w[i - 1], k.WhereClause); }
				return w;
			}
		}

		/// <summary>The ID, or a sub-select that finds it.</summary>
		public object GetSql() { return isIDSet() ? (object)ID : new DBManager.MultiSubSelect(Table, PrimaryKey, WhereClause); }
		/// <summary>
		/// Gives the same result as GetSql. There the test is isIDSet, not IDSet, so a key with ID
		/// 7 and a name gives 7, while its WhereClause still gives the name pairs.
		/// </summary>
		public object GetMultiSql() { return GetSql(); }

		public override bool Equals(object obj)
		{
			Key other = obj as Key;
			// Keys of different runtime types never match, even with the same ID: UserKey(5) and
			// OUKey(5) differ.
			if (other == null || other.GetType() != GetType()) return false;
			if (IDSet != other.IDSet || ID != other.ID) return false;
			// A missing pair list counts as empty, and pairs compare in order. The static
			// object.Equals on each item recurses into nested keys through this method.
			object[] a = Columns ?? new object[0], b = other.Columns ?? new object[0];
			if (a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++)
				if (!Equals(a[i], b[i])) return false;
			return true;
		}

		public override int GetHashCode()
		{
			// Mixes the same parts Equals compares, except IDSet, so equal keys hash alike; null
			// Columns hashes as empty, just as Equals treats it.
			int hash = GetType().GetHashCode() * 31 + ID;
			foreach (object o in Columns ?? new object[0]) hash = hash * 31 + (o == null ? 0 : o.GetHashCode());
			return hash;
		}

		/// <summary>
		/// ServiceKey("web", "1.0") prints ServiceName,web,ServiceVersion,1.0; a nested key's pair
		/// prints as whatever its MultiSubSelect gives from ToString.
		/// </summary>
		public override string ToString() { return isIDSet() ? ID.ToString() : string.Join(",", Array.ConvertAll(WhereClause, o => Convert.ToString(o))); }
	}

	[Serializable]
	public class OUKey : Key
	{
		public OUKey() {}
		public OUKey(int id) : base(id) {}
		public OUKey(string shortName) { Name("ShortName", shortName); }
		/// <summary>
		/// The OUID pair's value becomes a sub-select on the User table built from the user key, so
		/// the OU is reached through the user's row.
		/// </summary>
		public OUKey(UserKey user) { Name("OUID", user); }
		public OUKey(VirtualServiceKey vs) { Name("OUID", vs); }
		/// <summary>
		/// Copies the fields but shares the Columns array with ou.
		/// </summary>
		public OUKey(OUKey ou) { ID = ou.ID; IDSet = ou.IDSet; Columns = ou.Columns; }
		/// <summary>Names the OU that holds the resource manager's role roleID.</summary>
		public void InitWithRoleID(int roleID) { IDSet = false; Name("RoleID", roleID); }
		protected override string PrimaryKey { get { return "OUID"; } }
		protected override string Table { get { return "OU"; } }
	}

	[Serializable]
	public class UserKey : Key
	{
		public UserKey() {}
		public UserKey(int id) : base(id) {}
		public UserKey(string userName) { Name("UserName", userName); }
		public UserKey(VirtualServiceUserKey vsu) { Name("UserID", vsu); }
		/// <summary>
		/// Takes ID, IDSet and Columns from a key of any type; the pairs keep their column names,
		/// while Table and PrimaryKey become User's.
		/// </summary>
		public UserKey(Key key) { ID = key.ID; IDSet = key.IDSet; Columns = key.Columns; }
		protected override string PrimaryKey { get { return "UserID"; } }
		protected override string Table { get { return "User"; } }
	}

	[Serializable]
	public class ServiceKey : Key
	{
		public ServiceKey() {}
		public ServiceKey(int id) : base(id) {}
		/// <summary>Named as the views of a service's rows (v_ServiceComponent, v_ResellerService …) name it.</summary>
		public ServiceKey(string name, string version) { Name("ServiceName", name, "ServiceVersion", version); }
		/// <summary>
		/// Shares Columns with key, as OUKey's copy constructor does.
		/// </summary>
		public ServiceKey(ServiceKey key) { ID = key.ID; IDSet = key.IDSet; Columns = key.Columns; }
		protected override string PrimaryKey { get { return "ServiceID"; } }
		protected override string Table { get { return "v_Service"; } }
	}

	[Serializable]
	public class ServiceComponentKey : Key
	{
		public ServiceComponentKey() {}
		public ServiceComponentKey(int id) : base(id) {}
		public ServiceComponentKey(string name, string version, string serviceName, string serviceVersion)
		{
			// Four pairs, so WhereClause has eight items; the values are plain strings, so no
			// sub-select is built.
			Name("Name", name, "Version", version, "ServiceName", serviceName, "ServiceVersion", serviceVersion);
		}
		protected override string PrimaryKey { get { return "ServiceComponentID"; } }
		protected override string Table { get { return "v_ServiceComponent"; } }
	}

	[Serializable]
	public class ServiceComponentInstanceKey : Key
	{
		public ServiceComponentInstanceKey() {}
		public ServiceComponentInstanceKey(int id) : base(id) {}
		public ServiceComponentInstanceKey(int resourceID, int serviceComponentID)
		{
			// Names the instance by two plain IDs, not by keys, so no sub-select is built.
			Name("ResourceID", resourceID, "ServiceComponentID", serviceComponentID);
		}
		protected override string PrimaryKey { get { return "ServiceComponentInstanceID"; } }
		protected override string Table { get { return "ServiceComponentInstance"; } }
	}

	[Serializable]
	public class PlanDefKey : Key
	{
		public PlanDefKey() {}
		public PlanDefKey(int id) : base(id) {}
		public PlanDefKey(string name, string type) { Name("Name", name, "Type", type); }
		protected override string PrimaryKey { get { return "PlanDefID"; } }
		protected override string Table { get { return "PlanDef"; } }
	}

	[Serializable]
	public class ResellerServiceKey : Key
	{
		public ResellerServiceKey() {}
		public ResellerServiceKey(int id) : base(id) {}
		public ResellerServiceKey(int ouid, int serviceID) { Name("OUID", ouid, "ServiceID", serviceID); }
		protected override string PrimaryKey { get { return "ResellerServiceID"; } }
		protected override string Table { get { return "ResellerService"; } }
	}

	[Serializable]
	public class VirtualServiceKey : Key
	{
		public VirtualServiceKey() {}
		public VirtualServiceKey(int id) : base(id) {}
		public VirtualServiceKey(int ouid, int serviceID) { Name("OUID", ouid, "ServiceID", serviceID); }
		/// <summary>
		/// The VirtualServiceID pair's value becomes a sub-select on VirtualServiceComponent built
		/// from vsc. vsc can itself be named by a component-user key, which nests one level more.
		/// </summary>
		public VirtualServiceKey(VirtualServiceComponentKey vsc) { Name("VirtualServiceID", vsc); }
		protected override string PrimaryKey { get { return "VirtualServiceID"; } }
		protected override string Table { get { return "VirtualService"; } }
	}

	[Serializable]
	public class VirtualServiceComponentKey : Key
	{
		public VirtualServiceComponentKey() {}
		public VirtualServiceComponentKey(int id) : base(id) {}
		public VirtualServiceComponentKey(VirtualServiceComponentUserKey vscu) { Name("VirtualServiceComponentID", vscu); }
		protected override string PrimaryKey { get { return "VirtualServiceComponentID"; } }
		protected override string Table { get { return "VirtualServiceComponent"; } }
	}

	[Serializable]
	public class VirtualServiceUserKey : Key
	{
		public VirtualServiceUserKey() {}
		public VirtualServiceUserKey(int id) : base(id) {}
		public VirtualServiceUserKey(VirtualServiceComponentUserKey vscu) { Name("VirtualServiceUserID", vscu); }
		protected override string PrimaryKey { get { return "VirtualServiceUserID"; } }
		protected override string Table { get { return "VirtualServiceUser"; } }
	}

	[Serializable]
	public class VirtualServiceComponentUserKey : Key
	{
		public VirtualServiceComponentUserKey() {}
		public VirtualServiceComponentUserKey(int id) : base(id) {}
		protected override string PrimaryKey { get { return "VirtualServiceComponentUserID"; } }
		protected override string Table { get { return "VirtualServiceComponentUser"; } }
	}

	[Serializable]
	public class SystemServerKey : Key
	{
		public SystemServerKey() {}
		public SystemServerKey(int id) : base(id) {}
		public SystemServerKey(string name) { Name("Name", name); }
		protected override string PrimaryKey { get { return "SystemServerID"; } }
		protected override string Table { get { return "SystemServer"; } }
	}

	[Serializable]
	public class ScopeKey : Key
	{
		public ScopeKey() {}
		public ScopeKey(int id) : base(id) {}
		/// <summary>
		/// Has no Table override, so KeyTable is null; its constructors only build the ID form.
		/// </summary>
		protected override string PrimaryKey { get { return "ScopeID"; } }
	}

	[Serializable]
	public class StatisticInstanceKey : Key
	{
		public string MonitorName;
		public StatisticInstanceKey() {}
		public StatisticInstanceKey(int id) : base(id) {}
		/// <summary>
		/// MonitorName is also kept in a field of its own, outside the pairs; Equals and
		/// GetHashCode look only at the pairs.
		/// </summary>
		public StatisticInstanceKey(string monitorName) { MonitorName = monitorName; Name("MonitorName", monitorName); }
		protected override string PrimaryKey { get { return "StatisticInstanceID"; } }
		protected override string Table { get { return "StatisticInstance"; } }
	}

	[Serializable]
	public class MonitorTypeKey : Key
	{
		public MonitorTypeKey() {}
		public MonitorTypeKey(int id) : base(id) {}
		protected override string PrimaryKey { get { return "MonitorTypeID"; } }
	}

	[Serializable]
	public class MonitorInstanceKey : Key
	{
		public MonitorInstanceKey() {}
		public MonitorInstanceKey(int id) : base(id) {}
		protected override string PrimaryKey { get { return "MonitorInstanceID"; } }
	}

	[Serializable]
	public class TemplateTypeKey : Key
	{
		public TemplateTypeKey() {}
		public TemplateTypeKey(int id) : base(id) {}
		protected override string PrimaryKey { get { return "TemplateTypeID"; } }
	}

	[Serializable]
	public class EmailTemplateKey : Key
	{
		public EmailTemplateKey() {}
		public EmailTemplateKey(int id) : base(id) {}
		/// <summary>All of the OU's templates.</summary>
		public EmailTemplateKey(OUKey ou) { Name("OUID", ou); }
		protected override string PrimaryKey { get { return "EmailTemplateID"; } }
		protected override string Table { get { return "EmailTemplate"; } }
	}

	[Serializable]
	public class ExportImportKey : Key
	{
		public ExportImportKey() {}
		public ExportImportKey(int id) : base(id) {}
		/// <summary>
		/// Uses the same ID column as the base Key; KeyTable is null because Table isn't
		/// overridden.
		/// </summary>
		protected override string PrimaryKey { get { return "ID"; } }
	}
}
