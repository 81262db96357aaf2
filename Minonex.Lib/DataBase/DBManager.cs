using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Minonex.WVH;
using Npgsql;
using NpgsqlTypes;

namespace Minonex.Lib.DataBase
{
	/// <summary>
	/// One connection to one of the product's databases, on PostgreSQL. The server name callers pass
	/// (this machine's name, "(local)", "." or "localhost") means the PostgreSQL on 127.0.0.1; any
	/// other name is used as the host. The database name is used lower-cased. User, password and port
	/// come from HKLM\SOFTWARE\Minonex\WEBppliance (DBUser, DBPassword, DBPort, written by
	/// scripts/setup), else from the environment (MINONEX_DBUSER, MINONEX_DBPASSWORD, MINONEX_DBPORT).
	/// Names are quoted lower-cased (the schema is created unquoted), so "[User]", "User" and
	/// "OUConfig" name the tables user and ouconfig. Rows come back as Hashtables whose keys match
	/// regardless of case; a NULL column is DBNull. Values always go as parameters.
	/// </summary>
	public class DBManager : IDisposable
	{
		/// <summary>Stands for the ID (first column) of the row the last Insert of this DBManager made.</summary>
		public static readonly DBVar LastInsertID = new DBVar();

		readonly string connectionString, server, database;
		NpgsqlConnection conn;
		NpgsqlTransaction tx;
		int depth;
		bool failed;
		object lastInsertID;
		readonly ArrayList queue = new ArrayList();

		public DBManager(string server, string database)
		{
			bool local = string.IsNullOrEmpty(server) || server == "(local)" || server == "." ||
				string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(server, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
			NpgsqlConnectionStringBuilder b = new NpgsqlConnectionStringBuilder();
			b.Host = local ? "127.0.0.1" : server;
			b.Port = int.Parse(Setting("DBPort") ?? "5432");
			b.Username = Setting("DBUser") ?? "minonex";
			b.Password = Setting("DBPassword");
			b.Database = database.ToLowerInvariant();
			connectionString = b.ConnectionString;
			this.server = server;
			this.database = database;
		}

		/// <summary>This connection when it is on the database named, else a new one to it on the same server.</summary>
		internal DBManager OnDatabase(string name)
		{
			return string.Equals(name, database, StringComparison.OrdinalIgnoreCase) ? this : new DBManager(server, name);
		}

		static string Setting(string name)
		{
			object v = null;
			try
			{
				lock (Minonex.Lib.Backend.RegistryManager.Sync)
				using (RegistryKey k = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY))
					if (k != null) v = k.GetValue(name);
			}
			catch (UnauthorizedAccessException) {}	// a registry this account may not read:
			catch (System.Security.SecurityException) {}	// the environment is asked
			return v != null ? v.ToString() : Environment.GetEnvironmentVariable("MINONEX_" + name.ToUpperInvariant());
		}

		public void connect()
		{
			if (conn != null) return;
			conn = new NpgsqlConnection(connectionString);
			conn.Open();
		}

		/// <summary>Closes the connection; an open transaction and queued requests are dropped.</summary>
		public void close()
		{
			queue.Clear();
			tx = null;
			depth = 0;
			if (conn != null) conn.Dispose();
			conn = null;
		}

		public void Dispose() { close(); }

		/// <summary>
		/// Transactions nest: only the outermost commit commits; a nested rollback undoes its own level,
		/// unless a statement has failed (which aborts the whole transaction): then all is rolled back,
		/// as at the outermost level. What a call leaves open ends with its connection (close).
		/// </summary>
		public void beginTransaction()
		{
			connect();
			if (depth++ == 0) { tx = conn.BeginTransaction(); failed = false; }
			else tx.Save("level" + depth);
		}

		/// <summary>Runs the queued requests, then commits (at the outermost level).</summary>
		public void commitTransaction()
		{
			assertTransaction();
			FlushQueue();
			if (--depth > 0) return;
			tx.Commit();
			tx = null;
		}

		/// <summary>Drops the queued requests and rolls the level (or the whole transaction) back.</summary>
		public void rollbackTransaction()
		{
			queue.Clear();
			if (depth > 1 && !failed) { tx.Rollback("level" + depth--); return; }
			depth = 0;
			if (tx == null) return;
			NpgsqlTransaction t = tx;
			tx = null;
			t.Rollback();
		}

		public void assertTransaction()
		{
			if (tx == null) throw new InvalidOperationException("No database transaction is open.");
		}

		public Hashtable[] select(string table) { return select(table, null, null); }

		public Hashtable[] select(string table, object where) { return select(table, null, where); }

		/// <summary>The columns named (all when null) of the rows where matches; where is a SearchString, SearchObject, column/value pairs or a Hashtable.</summary>
		public Hashtable[] select(string table, string[] columns, object where)
		{
			HashSelect s = new HashSelect(new TableSpec(table), columns, where);
			ExecuteBatch(s);
			return s.result;
		}

		/// <summary>The one column of the one row where matches (null for NULL).</summary>
		public object singleSelect(string table, string column, object where)
		{
			object v = singleSelect(table, new string[] { column }, where)[column];
			return v is DBNull ? null : v;
		}

		/// <summary>The one row where matches; none throws DBNoMatchException, more DBAmbiguousMatchException.</summary>
		public Hashtable singleSelect(string table, string[] columns, object where)
		{
			Hashtable[] rows = select(table, columns, where);
			if (rows.Length == 0) throw new DBNoMatchException("No row of " + table + " matches.");
			if (rows.Length > 1) throw new DBAmbiguousMatchException(rows.Length + " rows of " + table + " match.");
			return rows[0];
		}

		public byte[] getLargeObject(string table, object where, string column)
		{
			return singleSelect(table, column, where) as byte[];
		}

		public void update(string table, object set, object where) { ExecuteBatch(new Update(table, set, where)); }

		public void delete(string table, object where) { ExecuteBatch(new Delete(table, where)); }

		public DateTime getDBTime()
		{
			connect();
			using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT LOCALTIMESTAMP", conn, tx))
				return (DateTime)cmd.ExecuteScalar();
		}

		/// <summary>Runs the statements in order, each after the one before (so a DBVar a SaveInsert fills is known to the next).</summary>
		public void ExecuteBatch(params SQLStatement[] statements)
		{
			connect();
			foreach (SQLStatement s in statements)
			{
				Sql q = new Sql(lastInsertID);
				s.Build(q);
				if (q.Text.Length == 0) continue;
				using (NpgsqlCommand cmd = new NpgsqlCommand(q.Text.ToString(), conn, tx))
				{
					cmd.Parameters.AddRange(q.Params.ToArray());
					try
					{
						if (!s.IsQuery) cmd.ExecuteNonQuery();
						else using (NpgsqlDataReader r = cmd.ExecuteReader()) s.Read(r);
						if (s is Insert) lastInsertID = ((Insert)s).id;
					}
					catch (PostgresException e)
					{
						failed = tx != null;
						if (e.SqlState == "23505") throw new DBDuplicateKeyException(e.MessageText, e);
						throw;
					}
				}
			}
		}

		/// <summary>Keeps the statements until FlushQueue or commitTransaction runs them.</summary>
		public void QueueRequests(params SQLStatement[] statements) { queue.AddRange(statements); }

		public void FlushQueue()
		{
			SQLStatement[] pending = (SQLStatement[])queue.ToArray(typeof(SQLStatement));
			queue.Clear();
			ExecuteBatch(pending);
		}

		static readonly Hashtable columnNames = new Hashtable();

		/// <summary>The (lower-case) column names of a table or view, read once per database.</summary>
		public string[] columns(string table)
		{
			string key = connectionString + "|" + Sql.Name(table);
			lock (columnNames)
			{
				string[] names = (string[])columnNames[key];
				if (names != null) return names;
				connect();
				using (NpgsqlCommand cmd = new NpgsqlCommand("SELECT * FROM " + Sql.Name(table) + " LIMIT 0", conn, tx))
				using (NpgsqlDataReader r = cmd.ExecuteReader())
				{
					names = new string[r.FieldCount];
					for (int i = 0; i < names.Length; i++) names[i] = r.GetName(i);
				}
				return (string[])(columnNames[key] = names);
			}
		}

		internal static Hashtable[] Rows(DbDataReader r)
		{
			ArrayList rows = new ArrayList();
			while (r.Read())
			{
				Hashtable h = new Hashtable(StringComparer.OrdinalIgnoreCase);
				for (int i = 0; i < r.FieldCount; i++) h[r.GetName(i)] = r.GetValue(i);
				rows.Add(h);
			}
			return (Hashtable[])rows.ToArray(typeof(Hashtable));
		}

		/// <summary>SQL text being built, with its parameters.</summary>
		internal sealed class Sql
		{
			internal readonly StringBuilder Text = new StringBuilder();
			internal readonly List<NpgsqlParameter> Params = new List<NpgsqlParameter>();
			readonly object lastInsertID;

			internal Sql(object lastInsertID) { this.lastInsertID = lastInsertID; }

			internal Sql Add(string s) { Text.Append(s); return this; }

			/// <summary>A table or column name as written in the code ("[User]", "OUID"): quoted lower-cased; anything else is refused.</summary>
			internal static string Name(string name)
			{
				Match m = Regex.Match(name ?? "", @"^\s*\[?(\w+)\]?\s*$");
				if (!m.Success) throw new ArgumentException("Not a table or column name: " + name);
				return "\"" + m.Groups[1].Value.ToLowerInvariant() + "\"";
			}

			/// <summary>What a value stands for: a key means its row's ID (or a sub-select of it), a DBVar the value it holds, an enum its number.</summary>
			internal object Resolve(object v)
			{
				if (v == LastInsertID) v = lastInsertID;
				if (v is Key) v = ((Key)v).GetSql();
				DBVar d = v as DBVar;
				if (d != null && d.expression == null) v = d.value;
				if (v is Enum) v = Convert.ToInt64(v);
				return v is DBNull ? null : v;
			}

			/// <summary>Writes a value: a parameter (typed by PostgreSQL from where it stands, as SQL Server converts), NULL, an expression or a scalar sub-select.</summary>
			internal Sql Value(object v)
			{
				v = Resolve(v);
				if (v == null) return Add("NULL");
				if (v is DBVar) return Add(((DBVar)v).expression);
				if (v is MultiSubSelect) { Add("("); ((MultiSubSelect)v).Build(this); return Add(")"); }
				NpgsqlParameter p = new NpgsqlParameter("p" + Params.Count, NpgsqlDbType.Unknown);
				if (v is byte[]) p.NpgsqlDbType = NpgsqlDbType.Bytea;
				p.Value = v is byte[] ? v : v is bool ? ((bool)v ? "1" : "0") :
					v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) :
					Convert.ToString(v, CultureInfo.InvariantCulture);
				Params.Add(p);
				return Add("@" + p.ParameterName);
			}

			static readonly string[] ops = { "=", "<", "<=", ">", ">=", "<>", "ILIKE" };

			/// <summary>One condition; NULL, a list or a sub-select become IS NULL, IN (…) and IN (SELECT …).</summary>
			internal Sql Condition(Comparison c)
			{
				CompositeComparison cc = c as CompositeComparison;
				if (cc != null)
				{
					string join = cc.Combine == CompositeComparison.ComparisonType.AND ? " AND " : " OR ";
					if (cc.Comparisons == null || cc.Comparisons.Length == 0) return Add(join == " AND " ? "TRUE" : "FALSE");
					Add("(");
					for (int i = 0; i < cc.Comparisons.Length; i++) Add(i > 0 ? join : "").Condition(cc.Comparisons[i]);
					return Add(")");
				}
				bool not = c.Type == CompareType.IS_NOT_EQUAL;
				object v = Resolve(c.Value);
				IList list = v is byte[] ? null : v as IList;
				if (list != null && list.Count == 0) return Add(not ? "TRUE" : "FALSE");
				Add(Name(c.Field));
				if (v == null) return Add(not ? " IS NOT NULL" : " IS NULL");
				if (v is MultiSubSelect) return Add(not ? " NOT IN " : " IN ").Value(v);
				if (list == null) return Add(" " + ops[(int)c.Type] + " ").Value(v);
				Add(not ? " NOT IN (" : " IN (");
				for (int i = 0; i < list.Count; i++) Add(i > 0 ? ", " : "").Value(list[i]);
				return Add(")");
			}
		}

		public abstract class SQLStatement
		{
			internal virtual bool IsQuery { get { return false; } }
			internal abstract void Build(Sql q);
			internal virtual void Read(DbDataReader r) {}
		}

		/// <summary>A table or view, with an optional SQL Server lock hint: UPDLOCK/XLOCK become FOR UPDATE, others nothing.</summary>
		public class TableSpec
		{
			internal readonly string name;
			internal readonly bool forUpdate;

			public TableSpec(string name) : this(name, null) {}

			public TableSpec(string name, string hint)
			{
				this.name = name;
				forUpdate = hint != null && Regex.IsMatch(hint, "UPDLOCK|XLOCK", RegexOptions.IgnoreCase);
			}
		}

		/// <summary>A named SQL expression ("max(MonitorLogID)"), or a variable a SaveInsert fills with the new row's ID.</summary>
		public class DBVar
		{
			internal readonly string expression;
			internal object value;

			public DBVar() {}
			public DBVar(string expression) { this.expression = expression; }

			public object Var { get { return expression ?? value; } }
		}

		/// <summary>Conditions, AND-ed: column/value pairs and Comparisons, with a SearchObject's order, limit and grouping.</summary>
		public class SearchString
		{
			internal readonly ArrayList conditions = new ArrayList();
			internal ArrayList orderBy;
			internal int limit;
			internal string[] groupBy;

			SearchString() {}

			public SearchString(string column, object value) { conditions.Add(new Comparison(column, value)); }

			public SearchString(object[] pairs) { AddWhere(pairs); }

			public void AddWhere(object[] pairs)
			{
				for (int i = 0; i + 1 < pairs.Length; i += 2) conditions.Add(new Comparison((string)pairs[i], pairs[i + 1]));
			}

			public static explicit operator SearchString(object[] pairs) { return new SearchString(pairs); }

			public static explicit operator SearchString(Hashtable pairs) { return (SearchString)Of(pairs); }

			public static implicit operator SearchString(SearchObject search)
			{
				if (search == null) return null;
				SearchString s = new SearchString();
				s.conditions.AddRange(search.Search);
				s.orderBy = search.OrderBy;
				s.limit = search.Limit;
				s.groupBy = search.GroupBy;
				return s;
			}

			/// <summary>Whatever a caller passes as a where: SearchString, SearchObject, object[] pairs, a dictionary or null.</summary>
			internal static SearchString Of(object where)
			{
				if (where == null) return new SearchString();
				if (where is SearchString) return (SearchString)where;
				if (where is SearchObject) return (SearchObject)where;
				if (where is object[]) return new SearchString((object[])where);
				IDictionary d = where as IDictionary;
				if (d == null) throw new ArgumentException("Not a search condition: " + where.GetType());
				SearchString s = new SearchString();
				foreach (DictionaryEntry e in d) s.conditions.Add(new Comparison((string)e.Key, e.Value));
				return s;
			}

			internal void Build(Sql q, bool all)
			{
				for (int i = 0; i < conditions.Count; i++) q.Add(i == 0 ? " WHERE " : " AND ").Condition((Comparison)conditions[i]);
				if (!all) return;
				if (groupBy != null && groupBy.Length > 0)
					q.Add(" GROUP BY ").Add(string.Join(", ", Array.ConvertAll(groupBy, Sql.Name)));
				for (int i = 0; orderBy != null && i < orderBy.Count; i++)
				{
					SearchOrder o = (SearchOrder)orderBy[i];
					q.Add(i == 0 ? " ORDER BY " : ", ").Add(Sql.Name(o.Field)).Add(o.Ascending ? " ASC" : " DESC");
				}
				if (limit > 0) q.Add(" LIMIT " + limit);
			}
		}

		/// <summary>Column/value pairs to set.</summary>
		public class SetString
		{
			internal readonly ArrayList pairs = new ArrayList();

			public SetString(string column, object value) { pairs.Add(column); pairs.Add(value); }

			SetString(ICollection pairs) { this.pairs.AddRange(pairs); }

			public static explicit operator SetString(object[] pairs) { return new SetString(pairs); }

			internal static SetString Of(object set)
			{
				if (set is SetString) return (SetString)set;
				if (set is object[]) return new SetString((object[])set);
				SetString s = new SetString(new object[0]);
				foreach (DictionaryEntry e in (IDictionary)set) { s.pairs.Add(e.Key); s.pairs.Add(e.Value); }
				return s;
			}
		}

		/// <summary>SELECT columns (all when null) FROM table WHERE … [ORDER BY … LIMIT …] [FOR UPDATE]; result holds the rows.</summary>
		public class HashSelect : SQLStatement
		{
			readonly TableSpec table;
			readonly string[] columns;
			readonly SearchString where;
			public Hashtable[] result;

			public HashSelect(TableSpec table, string[] columns, object where)
			{
				this.table = table;
				this.columns = columns;
				this.where = SearchString.Of(where);
			}

			internal override bool IsQuery { get { return true; } }

			internal override void Build(Sql q) { Select(q, table, columns == null ? "*" : string.Join(", ", Array.ConvertAll(columns, Sql.Name)), where); }

			internal override void Read(DbDataReader r) { result = Rows(r); }

			internal static void Select(Sql q, TableSpec table, string columns, SearchString where)
			{
				q.Add("SELECT ").Add(columns).Add(" FROM ").Add(Sql.Name(table.name));
				where.Build(q, true);
				if (table.forUpdate) q.Add(" FOR UPDATE");
			}
		}

		/// <summary>The number of rows where matches (order and limit are not applied).</summary>
		public class CountSelect : SQLStatement
		{
			readonly string table;
			readonly SearchString where;
			public int count;

			public CountSelect(string table, object where)
			{
				this.table = table;
				this.where = SearchString.Of(where);
			}

			internal override bool IsQuery { get { return true; } }

			internal override void Build(Sql q)
			{
				q.Add("SELECT count(*) FROM ").Add(Sql.Name(table));
				where.Build(q, false);
			}

			internal override void Read(DbDataReader r) { r.Read(); count = Convert.ToInt32(r.GetValue(0)); }
		}

		/// <summary>A sub-select of one column (a name or a DBVar expression), used as a value: col IN (SELECT …), or (SELECT …) in a SET or VALUES.</summary>
		public class MultiSubSelect : SQLStatement
		{
			readonly string table;
			readonly object column;
			readonly SearchString where;

			public MultiSubSelect(string table, object column, object where)
			{
				this.table = table;
				this.column = column;
				this.where = SearchString.Of(where);
			}

			internal override void Build(Sql q)
			{
				DBVar v = column as DBVar;
				HashSelect.Select(q, new TableSpec(table), v != null ? v.expression : Sql.Name((string)column), where);
			}
		}

		/// <summary>INSERT INTO table (the Hashtable's keys) VALUES (its values); the new row's first column (its ID) is kept for LastInsertID.</summary>
		public class Insert : SQLStatement
		{
			readonly string table;
			readonly IDictionary values;
			internal object id;

			public Insert(string table, Hashtable values)
			{
				this.table = table;
				this.values = values;
			}

			internal override void Build(Sql q)
			{
				q.Add("INSERT INTO ").Add(Sql.Name(table));
				if (values.Count == 0) { q.Add(" DEFAULT VALUES RETURNING *"); return; }
				string sep = " (";
				foreach (object c in values.Keys) { q.Add(sep).Add(Sql.Name((string)c)); sep = ", "; }
				sep = ") VALUES (";
				foreach (object v in values.Values) { q.Add(sep).Value(v); sep = ", "; }
				q.Add(") RETURNING *");
			}

			internal override bool IsQuery { get { return true; } }

			internal override void Read(DbDataReader r) { id = r.Read() ? r.GetValue(0) : null; }
		}

		/// <summary>An Insert that keeps the new row's ID in var, for statements run after it.</summary>
		public class SaveInsert : Insert
		{
			public readonly DBVar var = new DBVar();

			public SaveInsert(string table, Hashtable values) : base(table, values) {}

			internal override void Read(DbDataReader r)
			{
				base.Read(r);
				var.value = id;
			}
		}

		/// <summary>UPDATE table SET (only the columns given) WHERE …; nothing to set is no statement.</summary>
		public class Update : SQLStatement
		{
			readonly string table;
			readonly SetString set;
			readonly SearchString where;

			public Update(string table, object set, object where)
			{
				this.table = table;
				this.set = SetString.Of(set);
				this.where = SearchString.Of(where);
			}

			internal override void Build(Sql q)
			{
				if (set.pairs.Count == 0) return;
				q.Add("UPDATE ").Add(Sql.Name(table));
				for (int i = 0; i + 1 < set.pairs.Count; i += 2)
					q.Add(i == 0 ? " SET " : ", ").Add(Sql.Name((string)set.pairs[i])).Add(" = ").Value(set.pairs[i + 1]);
				where.Build(q, false);
			}
		}

		public class Delete : SQLStatement
		{
			readonly string table;
			readonly SearchString where;

			public Delete(string table, object where)
			{
				this.table = table;
				this.where = SearchString.Of(where);
			}

			internal override void Build(Sql q)
			{
				q.Add("DELETE FROM ").Add(Sql.Name(table));
				where.Build(q, false);
			}
		}
	}

	public class DBNoMatchException : Exception
	{
		public DBNoMatchException(string message) : base(message) {}
	}

	public class DBAmbiguousMatchException : Exception
	{
		public DBAmbiguousMatchException(string message) : base(message) {}
	}

	/// <summary>A unique or primary key would be repeated (SQLSTATE 23505).</summary>
	public class DBDuplicateKeyException : Exception
	{
		public DBDuplicateKeyException(string message, Exception inner) : base(message, inner) {}
	}
}
