using System;
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.Reflection;

namespace Minonex.Lib.DataBase
{
	/// <summary>
	/// The rows where matches as objects of a data class: each column fills the public field or
	/// property of that name (any case). A key field is made from the column's ID, an EDictionary
	/// from its text; NULL leaves the member as it is.
	/// </summary>
	public class DataSelect : DBManager.SQLStatement
	{
		readonly DBManager.TableSpec table;
		readonly DBManager.SearchString where;
		internal readonly Type type;
		public Array result;

		public DataSelect(DBManager.TableSpec table, object where, Type type)
		{
			this.table = table;
			this.where = DBManager.SearchString.Of(where);
			this.type = type;
		}

		internal override bool IsQuery { get { return true; } }

		internal override void Build(DBManager.Sql q) { DBManager.HashSelect.Select(q, table, "*", where); }

		internal override void Read(DbDataReader r)
		{
			ArrayList rows = new ArrayList();
			while (r.Read()) rows.Add(Fill(Activator.CreateInstance(type), r));
			result = rows.ToArray(type);
		}

		static readonly Hashtable members = new Hashtable();

		internal static object Fill(object target, DbDataReader r)
		{
			Type t = target.GetType();
			Hashtable byName;
			lock (members)
			{
				byName = (Hashtable)members[t];
				if (byName == null)
				{
					byName = new Hashtable(StringComparer.OrdinalIgnoreCase);
					foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
						if (p.CanWrite && p.GetIndexParameters().Length == 0) byName[p.Name] = p;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
						if (!f.IsInitOnly) byName[f.Name] = f;
					members[t] = byName;
				}
			}
			for (int i = 0; i < r.FieldCount; i++)
			{
				MemberInfo m = (MemberInfo)byName[r.GetName(i)];
				object v = r.GetValue(i);
				if (m == null || v is DBNull) continue;
				if (m is FieldInfo) ((FieldInfo)m).SetValue(target, To(v, ((FieldInfo)m).FieldType));
				else ((PropertyInfo)m).SetValue(target, To(v, ((PropertyInfo)m).PropertyType), null);
			}
			if (target is Minonex.WVH.Data) ((Minonex.WVH.Data)target).Filled();
			return target;
		}

		static object To(object v, Type t)
		{
			t = Nullable.GetUnderlyingType(t) ?? t;
			if (t.IsInstanceOfType(v)) return v;
			if (t == typeof(string)) return Convert.ToString(v, CultureInfo.InvariantCulture);
			if (t.IsEnum) return v is string ? Enum.Parse(t, (string)v) : Enum.ToObject(t, v);
			ConstructorInfo c = t.GetConstructor(new Type[] { v.GetType() });
			return c != null ? c.Invoke(new object[] { v }) : Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>A DataSelect that fills the given object from the one row where matches (none: DBNoMatchException, more: DBAmbiguousMatchException).</summary>
	public class SingleDataSelect : DataSelect
	{
		readonly object data;

		public SingleDataSelect(DBManager.TableSpec table, object where, object data) : base(table, where, data.GetType())
		{
			this.data = data;
		}

		internal override void Read(DbDataReader r)
		{
			if (!r.Read()) throw new DBNoMatchException("No row matches.");
			Fill(data, r);
			if (r.Read()) throw new DBAmbiguousMatchException("More than one row matches.");
			result = new object[] { data };
		}
	}

	/// <summary>A DataSelect whose result maps each value of the pivot column to the array of its rows.</summary>
	public class PivotDataSelect : DataSelect
	{
		readonly string pivot;
		public new Hashtable result;

		public PivotDataSelect(string table, object where, Type type, string pivot) : base(new DBManager.TableSpec(table), where, type)
		{
			this.pivot = pivot;
		}

		internal override void Read(DbDataReader r)
		{
			Hashtable groups = new Hashtable();
			while (r.Read())
			{
				object key = r[pivot];
				ArrayList g = (ArrayList)groups[key];
				if (g == null) groups[key] = g = new ArrayList();
				g.Add(Fill(Activator.CreateInstance(type), r));
			}
			result = new Hashtable();
			foreach (DictionaryEntry e in groups) result[e.Key] = ((ArrayList)e.Value).ToArray(type);
		}
	}
}
