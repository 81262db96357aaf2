using System;
using System.Collections;
using System.Collections.Specialized;
using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.ResourceManager
{
	/// <summary>
	/// Roles, the servers (resources) in pools, and the capacities (quotas) roles hold, in the
	/// database Constants.RMDB (sql/minonex_resourcemanager.sql). A role is an OU's place in the
	/// hierarchy: the ISP's top role, resellers' roles, sites' roles ("ou"). Capacity flows down:
	/// a role holds, per pool and quota group, quotas delegated from its parent role's capacity; a
	/// site's service takes an allocation, a capacity of the site's role placed on one resource and
	/// taken both from the parent role's capacity and from what the resource has free. What is
	/// given must fit: a finite quota in (limit - allocated - usage) of the giver, an unlimited one
	/// only from an unlimited giver. The top role has no limit where it holds nothing; any other
	/// role holds nothing until given. Each role also has a system capacity (no pool) whose quotas
	/// count its sites and resellers.
	/// Work runs on the caller's connection (whose transaction goes with the resource manager's)
	/// and on a connection to Constants.RMDB on the same server (the same one when the caller's is
	/// on it). Roles passed as RoleData are found by id, else by name; null means CurrentRole.
	/// </summary>
	public class ResourceManager : IDisposable
	{
		readonly DBManager dbm, db;
		int nest;
		readonly Hashtable groups = new Hashtable(), types = new Hashtable();

		public ResourceManager(DBManager dbm, Role role)
		{
			this.dbm = dbm;
			db = dbm.OnDatabase(Constants.RMDB);
			CurrentRole = role;
		}

		/// <summary>The role the calls act as: the parent of roles added, the giver of delegations.</summary>
		public Role CurrentRole { get; set; }

		public void Dispose()
		{
			if (db != dbm) db.Dispose();
			dbm.Dispose();
		}

		#region Transactions

		/// <summary>Transactions nest by count; the outermost begins one on both connections.</summary>
		public void BeginTransaction()
		{
			if (nest++ > 0) return;
			dbm.beginTransaction();
			if (db != dbm) db.beginTransaction();
		}

		/// <summary>
		/// Ends one level of the transaction (all false), or the whole of it at once (all true);
		/// the outermost end commits both connections. With none open there is nothing to do.
		/// </summary>
		public void CommitTransaction(bool all)
		{
			if (nest == 0) return;
			nest = all ? 0 : nest - 1;
			if (nest > 0) return;
			if (db != dbm) db.commitTransaction();
			dbm.commitTransaction();
		}

		/// <summary>As CommitTransaction, rolling back.</summary>
		public void RollbackTransaction(bool all)
		{
			if (nest == 0) return;
			nest = all ? 0 : nest - 1;
			if (nest > 0) return;
			if (db != dbm) db.rollbackTransaction();
			dbm.rollbackTransaction();
		}

		T Atomic<T>(Func<T> work)
		{
			BeginTransaction();
			try
			{
				T result = work();
				CommitTransaction(false);
				return result;
			}
			catch
			{
				RollbackTransaction(false);
				throw;
			}
		}

		void Atomic(Action work) { Atomic<object>(() => { work(); return null; }); }

		/// <summary>Locks the top role's row until the transaction ends, so changes to capacities run one at a time.</summary>
		public void LockTopRole()
		{
			db.ExecuteBatch(new DBManager.HashSelect(new DBManager.TableSpec("Role", "UPDLOCK"), new string[] { "ID" }, new object[] { "ParentID", null }));
		}

		#endregion

		#region Database helpers

		/// <summary>The rows where the pairs (column, value or Comparison, null) match, by ID.</summary>
		Hashtable[] Rows(string table, params object[] pairs) { return db.select(table, With(null, pairs)); }

		Hashtable Row(string table, params object[] pairs) { return db.singleSelect(table, (string[])null, pairs); }

		int Count(string table, object where)
		{
			DBManager.CountSelect count = new DBManager.CountSelect(table, where);
			db.ExecuteBatch(count);
			return count.count;
		}

		long Insert(string table, params object[] pairs)
		{
			Hashtable row = new Hashtable();
			for (int i = 0; i < pairs.Length; i += 2) row[pairs[i]] = pairs[i + 1];
			DBManager.SaveInsert insert = new DBManager.SaveInsert(table, row);
			db.ExecuteBatch(insert);
			return Convert.ToInt64(insert.var.Var);
		}

		/// <summary>The caller's search (conditions, order, limit) with the pairs added; ordered by ID when it names no order.</summary>
		static SearchObject With(SearchObject search, params object[] pairs)
		{
			SearchObject s = new SearchObject();
			if (search != null)
			{
				s.Search.AddRange(search.Search);
				s.OrderBy.AddRange(search.OrderBy);
				s.Limit = search.Limit;
			}
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				s.AddComparison(pairs[i] is Comparison ? (Comparison)pairs[i] : new Comparison((string)pairs[i], pairs[i + 1]));
			if (s.OrderBy.Count == 0) s.OrderBy.Add(new SearchOrder("ID", true));
			return s;
		}

		static Comparison NotNull(string column) { return new Comparison(column, CompareType.IS_NOT_EQUAL, null); }

		static long L(object v) { return Convert.ToInt64(v); }
		static double D(object v) { return Convert.ToDouble(v); }
		static string G(object v) { return v == null || v is DBNull ? null : v.ToString().ToLowerInvariant(); }

		int RoleId(RoleData role)
		{
			if (role == null) role = CurrentRole;
			if (role.id == 0) role.id = (int)L(Row("Role", "Name", role.name)["ID"]);
			return role.id;
		}

		long TopRoleId() { return L(Row("Role", "ParentID", null)["ID"]); }

		/// <summary>A role's system capacity: of the system quota group, in no pool.</summary>
		Hashtable[] SystemCapacity(object role)
		{
			object group = Row("QuotaGroup", "Name", Constants.SYSTEM_TOP_QUOTA_GROUP_NAME)["ID"];
			return Rows("Capacity", "RoleID", role, "PoolID", null, "QuotaGroupID", group);
		}

		/// <summary>Whether role a is role b or above it.</summary>
		bool Above(long a, long b)
		{
			for (object r = b; !(r is DBNull); r = Row("Role", "ID", r)["ParentID"])
				if (L(r) == a) return true;
			return false;
		}

		object PoolId(PoolData pool)
		{
			if (pool == null) return null;
			return pool.id != 0 ? pool.id : L(Row("Pool", "Name", pool.name)["ID"]);
		}

		/// <summary>One quota of a capacity (CapacityQuota) or of a resource (ResourceQuota, no usage).</summary>
		class Q
		{
			public object type;
			public double limit, usage, allocated;
			public bool finite = true, stored;
			public double Free { get { return limit - allocated - usage; } }
		}

		/// <summary>The quotas of a capacity or resource, by lower-case quota type ID, in type order.</summary>
		OrderedDictionary Load(bool resource, long id)
		{
			SearchObject s = new SearchObject();
			s.AddComparison(resource ? "ResourceID" : "CapacityID", id);
			s.OrderBy.Add(new SearchOrder("QuotaTypeID", true));
			OrderedDictionary quotas = new OrderedDictionary();
			foreach (Hashtable row in db.select(resource ? "ResourceQuota" : "CapacityQuota", s))
			{
				Q q = new Q();
				q.type = row["QuotaTypeID"];
				q.limit = D(row["limit"]);
				q.allocated = D(row["Allocated"]);
				q.usage = resource ? 0 : D(row["Usage"]);
				q.finite = (bool)row["IsFinite"];
				q.stored = true;
				quotas[G(q.type)] = q;
			}
			return quotas;
		}

		/// <summary>The quota of the type, or a new (unsaved) one: no limit for the top role's capacities, nothing (0) for the others'.</summary>
		static Q Get(OrderedDictionary quotas, string type, bool unlimited)
		{
			Q q = (Q)quotas[type.ToLowerInvariant()];
			if (q != null) return q;
			q = new Q();
			q.type = type;
			q.finite = !unlimited;
			quotas[type.ToLowerInvariant()] = q;
			return q;
		}

		void Save(bool resource, long id, Q q)
		{
			string table = resource ? "ResourceQuota" : "CapacityQuota", key = resource ? "ResourceID" : "CapacityID";
			ArrayList set = new ArrayList(new object[] { "limit", q.limit, "Allocated", q.allocated, "IsFinite", q.finite });
			if (!resource) set.AddRange(new object[] { "Usage", q.usage });
			if (q.stored)
			{
				db.update(table, set.ToArray(), new object[] { key, id, "QuotaTypeID", q.type });
				return;
			}
			Hashtable row = new Hashtable();
			for (int i = 0; i < set.Count; i += 2) row[set[i]] = set[i + 1];
			row[key] = id;
			row["QuotaTypeID"] = q.type;
			db.ExecuteBatch(new DBManager.Insert(table, row));
			q.stored = true;
		}

		void SaveAll(bool resource, long id, OrderedDictionary quotas)
		{
			foreach (Q q in quotas.Values) Save(resource, id, q);
		}

		/// <summary>
		/// Moves what the request asks between a giver's quota and a receiver's. Giving a finite
		/// amount (a negative one takes back) must fit in what the giver has free and leaves the
		/// receiver finite; giving no limit needs a giver with none, and the receiver's finite limit
		/// goes back. Taking back a finite amount must fit in what the receiver has free (a receiver
		/// without limit becomes finite); taking back "no limit" changes nothing.
		/// </summary>
		void Move(Q giver, Q receiver, QuotaData request, bool give)
		{
			if (!request.isFinite)
			{
				if (!give) return;
				if (giver.finite) throw new InsufficientCapacityException(TypeData(G(request.quotaTypeId)).name, "unlimited", giver.Free);
				if (receiver.finite) giver.allocated -= receiver.limit;
				receiver.limit = 0;
				receiver.finite = false;
				return;
			}
			double amount = give ? request.limit : -request.limit;
			receiver.finite = true;
			Q from = amount < 0 ? receiver : giver;
			if (from.finite && from.Free < Math.Abs(amount))
				throw new InsufficientCapacityException(TypeData(G(request.quotaTypeId)).name, Math.Abs(amount), from.Free);
			giver.allocated += amount;
			receiver.limit += amount;
		}

		#endregion

		#region Data

		QuotaGroupData GroupData(string id)
		{
			Hashtable row = (Hashtable)groups[id];
			if (row == null) groups[id] = row = Row("QuotaGroup", "ID", id);
			QuotaGroupData g = new QuotaGroupData(G(row["ID"]));
			g.name = (string)row["Name"];
			g.description = row["Description"] as string;
			return g;
		}

		QuotaTypeData TypeData(string id)
		{
			Hashtable row = (Hashtable)types[id];
			if (row == null) types[id] = row = Row("QuotaType", "ID", id);
			QuotaTypeData t = new QuotaTypeData(G(row["ID"]));
			t.name = (string)row["Name"];
			t.description = row["Description"] as string;
			t.units = row["Units"] as string;
			return t;
		}

		QuotaData ToData(string group, Q q)
		{
			QuotaData d = new QuotaData();
			d.quotaGroupId = group;
			d.quotaTypeId = G(q.type);
			d.quotaGroupData = GroupData(group);
			d.quotaTypeData = TypeData(d.quotaTypeId);
			d.limit = q.limit;
			d.usage = q.usage;
			d.allocated = q.allocated;
			d.isFinite = q.finite;
			return d;
		}

		/// <summary>A capacity's quotas; subAllocated: what the capacities given from it use and gave on.</summary>
		QuotaData[] CapacityQuotas(Hashtable capacity)
		{
			long id = L(capacity["ID"]);
			Hashtable sub = new Hashtable();
			foreach (Hashtable child in Rows("Capacity", "ParentID", id))
				foreach (DictionaryEntry e in Load(false, L(child["ID"])))
					sub[e.Key] = (sub[e.Key] == null ? 0 : (double)sub[e.Key]) + ((Q)e.Value).usage + ((Q)e.Value).allocated;
			ArrayList list = new ArrayList();
			foreach (DictionaryEntry e in Load(false, id))
			{
				QuotaData d = ToData(G(capacity["QuotaGroupID"]), (Q)e.Value);
				d.subAllocated = sub[e.Key] == null ? 0 : (double)sub[e.Key];
				list.Add(d);
			}
			return (QuotaData[])list.ToArray(typeof(QuotaData));
		}

		CapacityData ToCapacity(Hashtable row)
		{
			CapacityData c = new CapacityData();
			c.id = L(row["ID"]);
			Hashtable role = Row("Role", "ID", row["RoleID"]);
			c.roleData = new RoleData((int)L(role["ID"]));
			c.roleData.name = (string)role["Name"];
			c.quotaGroupId = G(row["QuotaGroupID"]);
			c.pool = row["PoolID"] is DBNull ? null : GetPool(new PoolData(L(row["PoolID"])));
			c.quotas = CapacityQuotas(row);
			return c;
		}

		CapacityDataList Capacities(SearchObject search, params object[] pairs)
		{
			SearchObject s = With(search, pairs);
			CapacityDataList list = new CapacityDataList();
			list.totalCount = Count("Capacity", s);
			list.items = Array.ConvertAll(db.select("Capacity", s), ToCapacity);
			return list;
		}

		ResourceData Fill(ResourceData r, Hashtable row)
		{
			r.id = (int)L(row["ID"]);
			r.name = (string)row["Name"];
			r.rootId = (int)L(row["RootID"]);
			r.poolId = row["PoolID"] is DBNull ? 0 : (int)L(row["PoolID"]);
			r.poolData = row["PoolID"] is DBNull ? null : GetPool(new PoolData(r.poolId));
			r.quotaGroupId = G(row["QuotaGroupID"]);
			r.quotaGroupData = r.quotaGroupId == null ? null : GroupData(r.quotaGroupId);
			r.config = row["Config"] is DBNull ? null : new EDictionary((string)row["Config"]);
			r.warningLevel = row["WarningLevel"] is DBNull ? (float?)null : Convert.ToSingle(row["WarningLevel"]);
			Hashtable[] child = Rows("Resource", "ParentID", r.id);
			r.childId = child.Length == 0 ? (int?)null : (int)L(child[0]["ID"]);
			r.childName = child.Length == 0 ? null : (string)child[0]["Name"];
			r.childRoleName = child.Length == 0 ? null : (string)Row("Role", "ID", child[0]["RoleID"])["Name"];
			r.numAllocations = Count("Capacity", new object[] { "ResourceID", r.id });
			return r;
		}

		ResourceDataList Resources(SearchObject search, params object[] pairs)
		{
			SearchObject s = With(search, pairs);
			ResourceDataList list = new ResourceDataList();
			list.totalCount = Count("Resource", s);
			list.items = Array.ConvertAll(db.select("Resource", s), row => Fill(new ResourceData(), row));
			return list;
		}

		/// <summary>Sums quotas by group and type: a sum is finite only when all its parts are.</summary>
		static QuotaData[] Sum(IEnumerable quotas)
		{
			OrderedDictionary sums = new OrderedDictionary();
			foreach (QuotaData q in quotas)
			{
				string key = q.quotaGroupId + ":" + q.quotaTypeId;
				QuotaData s = (QuotaData)sums[key];
				if (s == null)
				{
					sums[key] = new QuotaData(q);
					continue;
				}
				s.limit += q.limit;
				s.usage += q.usage;
				s.allocated += q.allocated;
				s.subAllocated += q.subAllocated;
				s.isFinite &= q.isFinite;
			}
			QuotaData[] result = new QuotaData[sums.Count];
			sums.Values.CopyTo(result, 0);
			return result;
		}

		#endregion

		#region Roles

		public RoleTypeData GetRoleTypeByName(string name)
		{
			Hashtable row = Row("RoleType", "Name", name);
			RoleTypeData t = new RoleTypeData();
			t.id = L(row["ID"]);
			t.name = (string)row["Name"];
			return t;
		}

		public RoleTypeData[] ListRoleTypes()
		{
			return Array.ConvertAll(db.select("RoleType", With(null)), row => GetRoleTypeByName((string)row["Name"]));
		}

		/// <summary>Adds the role below CurrentRole; returns it with its ID.</summary>
		public RoleData AddRole(RoleData role)
		{
			RoleData added = new RoleData((int)Insert("Role", "Name", role.name, "RoleTypeID", role.roleTypeData.id, "ParentID", RoleId(null)));
			added.name = role.name;
			added.roleTypeData = role.roleTypeData;
			return added;
		}

		/// <summary>
		/// Gives a new role its system capacity (the quota types of its parent's, nothing in them,
		/// finite where the parent's are) and counts it in its parent's: one more of the quota type
		/// its role type names, which must fit.
		/// </summary>
		public void SetupSystemCapacityForRole(RoleData role)
		{
			long id = RoleId(role);
			Atomic(() =>
			{
				Hashtable row = Row("Role", "ID", id);
				Hashtable parent = SystemCapacity(row["ParentID"])[0];
				OrderedDictionary quotas = Load(false, L(parent["ID"]));
				object counted = Row("RoleType", "ID", row["RoleTypeID"])["QuotaTypeID"];
				Q count = counted is DBNull ? null : (Q)quotas[G(counted)];
				if (count != null)
				{
					if (count.finite && count.Free < 1) throw new InsufficientCapacityException(TypeData(G(counted)).name, 1, count.Free);
					count.usage++;
					Save(false, L(parent["ID"]), count);
				}
				long capacity = Insert("Capacity", "RoleID", id, "QuotaGroupID", parent["QuotaGroupID"], "ParentID", parent["ID"]);
				foreach (Q q in quotas.Values)
				{
					Q own = new Q();
					own.type = q.type;
					own.finite = q.finite;
					Save(false, capacity, own);
				}
			});
		}

		/// <summary>
		/// Removes a role: the resources delegated to it go back, its capacities and allocations
		/// give back what they took, and it no longer counts in its parent's system capacity.
		/// </summary>
		public void DeleteRole(RoleData role)
		{
			long id = RoleId(role);
			Atomic(() =>
			{
				foreach (Hashtable r in Rows("Resource", "RoleID", id)) Undelegate(r);
				Hashtable row = Row("Role", "ID", id);
				object counted = Row("RoleType", "ID", row["RoleTypeID"])["QuotaTypeID"];
				Hashtable[] parent = SystemCapacity(row["ParentID"]);
				if (!(counted is DBNull) && parent.Length > 0)
				{
					Q count = (Q)Load(false, L(parent[0]["ID"]))[G(counted)];
					if (count != null)
					{
						count.usage--;
						Save(false, L(parent[0]["ID"]), count);
					}
				}
				foreach (Hashtable c in Rows("Capacity", "RoleID", id)) Release(c);
				db.delete("RoleResource", new object[] { "RoleID", id });
				db.delete("Role", new object[] { "ID", id });
			});
		}

		/// <summary>
		/// Removes what a role holds of a quota group (a service taken from a reseller): its
		/// capacities and the resources delegated to it. A capacity still in use or given on
		/// cannot be removed.
		/// </summary>
		public void DeleteRoleQuotaGroupItems(RoleData role, QuotaGroupData quotaGroup)
		{
			long id = RoleId(role);
			string group = GetQuotaGroupId(quotaGroup);
			Atomic(() =>
			{
				Hashtable[] capacities = Rows("Capacity", "RoleID", id, "QuotaGroupID", group);
				foreach (Hashtable c in capacities)
				{
					bool used = Count("Capacity", new object[] { "ParentID", c["ID"] }) > 0;
					foreach (Q q in Load(false, L(c["ID"])).Values) used |= q.usage > 0 || q.allocated > 0;
					if (used)
						throw new QuotaGroupNotRemovableFromPoolException(c["PoolID"] is DBNull ? null : GetPool(new PoolData(L(c["PoolID"]))).name, GroupData(group).name);
				}
				foreach (Hashtable c in capacities) Release(c);
				foreach (Hashtable r in Rows("Resource", "RoleID", id, "QuotaGroupID", group)) Undelegate(r);
			});
		}

		/// <summary>Records in RoleResource whether a role below the top one holds (a part of) the server, as the configuration database's views read it.</summary>
		void Holds(long role, object root)
		{
			DBManager.MultiSubSelect parts = new DBManager.MultiSubSelect("Resource", "ID", new object[] { "RootID", root });
			bool holds = Count("Resource", new object[] { "RoleID", role, "RootID", root }) > 0 ||
				Count("Capacity", new object[] { "RoleID", role, "ResourceID", parts }) > 0;
			db.delete("RoleResource", new object[] { "RoleID", role, "ResourceID", root });
			if (holds && role != TopRoleId()) Insert("RoleResource", "RoleID", role, "ResourceID", root);
		}

		#endregion

		#region Quota groups and types

		public string GetQuotaGroupId(QuotaGroupData quotaGroup)
		{
			return quotaGroup.id != null ? quotaGroup.id : G(Row("QuotaGroup", "Name", quotaGroup.name)["ID"]);
		}

		public QuotaGroupData GetQuotaGroup(QuotaGroupData quotaGroup) { return GroupData(GetQuotaGroupId(quotaGroup)); }

		public QuotaGroupData[] ListQuotaGroups(SearchObject search)
		{
			return Array.ConvertAll(db.select("QuotaGroup", With(search)), row => GroupData(G(row["ID"])));
		}

		public QuotaTypeData[] GetQuotaGroupQuotaTypes(QuotaGroupData quotaGroup)
		{
			return ListQuotaTypes(With(null, "QuotaGroupID", GetQuotaGroupId(quotaGroup)));
		}

		public QuotaTypeData GetQuotaType(QuotaTypeData quotaType) { return TypeData(G(quotaType.id)); }

		public QuotaTypeData[] ListQuotaTypes(SearchObject search)
		{
			return Array.ConvertAll(db.select("QuotaType", With(search)), row => TypeData(G(row["ID"])));
		}

		#endregion

		#region Pools

		public PoolData GetPool(PoolData pool)
		{
			// The default pool (asked for by isDefault alone, as the control panel does) is the first one made.
			if (pool != null && pool.id == 0 && pool.name == null && pool.isDefault)
			{
				SearchObject first = new SearchObject();
				first.OrderBy.Add(new SearchOrder("ID", true));
				first.Limit = 1;
				pool = new PoolData(L(db.select("Pool", first)[0]["ID"]));
			}
			Hashtable row = Row("Pool", "ID", PoolId(pool));
			PoolData p = new PoolData(L(row["ID"]));
			p.name = (string)row["Name"];
			return p;
		}

		public PoolDataList ListPools(SearchObject search)
		{
			SearchObject s = With(search);
			PoolDataList list = new PoolDataList();
			list.totalCount = Count("Pool", s);
			list.items = Array.ConvertAll(db.select("Pool", s), row => GetPool(new PoolData(L(row["ID"]))));
			return list;
		}

		public PoolData AddPool(PoolData pool) { return GetPool(new PoolData(Insert("Pool", "Name", pool.name))); }

		public PoolData UpdatePool(PoolData pool)
		{
			db.update("Pool", new object[] { "Name", pool.name }, new object[] { "ID", pool.id });
			return GetPool(pool);
		}

		public void DeletePool(PoolData pool) { db.delete("Pool", new object[] { "ID", PoolId(pool) }); }

		/// <summary>What the servers in the pool offer, summed by quota group and type.</summary>
		public QuotaData[] GetPoolCapacity(PoolData pool)
		{
			ArrayList quotas = new ArrayList();
			foreach (Hashtable row in Rows("Resource", "PoolID", PoolId(pool), "ParentID", null))
				quotas.AddRange(GetResourceQuotas(Fill(new ResourceData(), row)));
			return Sum(quotas);
		}

		#endregion

		#region Resources

		public ResourceTypeData[] ListResourceTypes()
		{
			return Array.ConvertAll(db.select("ResourceType", With(null)), row =>
			{
				ResourceTypeData t = new ResourceTypeData();
				t.id = L(row["ID"]);
				t.name = (string)row["Name"];
				return t;
			});
		}

		/// <summary>
		/// Fills the resource in (by ID, else the server of that name) and returns it. Only
		/// resources of CurrentRole, of the roles below it and of the roles above it may be read.
		/// </summary>
		public ResourceData GetResource(ResourceData resource)
		{
			Hashtable row = resource.id != 0 ? Row("Resource", "ID", resource.id) : Row("Resource", "Name", resource.name, "ParentID", null);
			long owner = L(row["RoleID"]), current = RoleId(null);
			if (!Above(current, owner) && !Above(owner, current)) throw new OperationForbiddenException();
			return Fill(resource, row);
		}

		/// <summary>What the resource offers per quota type: limit, what is allocated of it, and what the allocations on it use.</summary>
		public QuotaData[] GetResourceQuotas(ResourceData resource)
		{
			Hashtable usage = new Hashtable();
			foreach (Hashtable c in Rows("Capacity", "ResourceID", resource.id))
				foreach (DictionaryEntry e in Load(false, L(c["ID"])))
					usage[e.Key] = (usage[e.Key] == null ? 0 : (double)usage[e.Key]) + ((Q)e.Value).usage;
			ArrayList list = new ArrayList();
			foreach (DictionaryEntry e in Load(true, resource.id))
			{
				QuotaData d = ToData(G(Row("Resource", "ID", resource.id)["QuotaGroupID"]), (Q)e.Value);
				d.usage = usage[e.Key] == null ? 0 : (double)usage[e.Key];
				list.Add(d);
			}
			return (QuotaData[])list.ToArray(typeof(QuotaData));
		}

		/// <summary>The resources a role (null: CurrentRole) owns.</summary>
		public ResourceDataList ListResources(SearchObject search, RoleData role)
		{
			return Resources(search, "RoleID", RoleId(role));
		}

		public ResourceDataList ListResourcesInPool(SearchObject search, PoolData pool)
		{
			return Resources(search, "RoleID", RoleId(null), "PoolID", PoolId(pool));
		}

		/// <summary>Registers a server: a root resource of the top role in its pool, offering the quotas.</summary>
		public ResourceData RegisterServer(ResourceData resource, QuotaData[] quotas)
		{
			return Atomic(() =>
			{
				string group = resource.quotaGroupId != null ? resource.quotaGroupId : quotas.Length > 0 ? quotas[0].quotaGroupId : null;
				long id = Insert("Resource", "Name", resource.name, "QuotaGroupID", group,
					"Config", resource.config == null ? null : resource.config.ToString(), "RoleID", TopRoleId(),
					"PoolID", resource.poolId != 0 ? (object)resource.poolId : PoolId(resource.poolData), "WarningLevel", resource.warningLevel);
				db.update("Resource", new object[] { "RootID", id }, new object[] { "ID", id });
				foreach (QuotaData q in quotas)
				{
					Q own = new Q();
					own.type = q.quotaTypeId;
					own.limit = q.isFinite ? q.limit : 0;
					own.finite = q.isFinite;
					Save(true, id, own);
				}
				return GetResource(new ResourceData((int)id));
			});
		}

		/// <summary>Removes a server with the parts of it delegated; the allocations on it give back what they took from their roles.</summary>
		public void UnregisterServer(ResourceData resource)
		{
			Atomic(() =>
			{
				long root = L(Row("Resource", "ID", resource.id)["RootID"]);
				DBManager.MultiSubSelect parts = new DBManager.MultiSubSelect("Resource", "ID", new object[] { "RootID", root });
				foreach (Hashtable c in Rows("Capacity", "ResourceID", parts)) Release(c);
				db.delete("ResourceQuota", new object[] { "ResourceID", parts });
				db.delete("Resource", new object[] { "RootID", root });
				db.delete("RoleResource", new object[] { "ResourceID", root });
			});
		}

		/// <summary>Changes a resource's name, configuration, warning level and quotas; a finite quota may not go below what is allocated of it.</summary>
		public ResourceData UpdateResource(ResourceData resource, QuotaData[] quotas)
		{
			return Atomic(() =>
			{
				db.update("Resource", new object[] { "Name", resource.name, "Config", resource.config == null ? null : resource.config.ToString(),
					"WarningLevel", resource.warningLevel }, new object[] { "ID", resource.id });
				OrderedDictionary have = Load(true, resource.id);
				foreach (QuotaData q in quotas ?? new QuotaData[0])
				{
					Q own = Get(have, q.quotaTypeId, false);
					if (q.isFinite && q.limit < own.allocated)
						throw new InsufficientCapacityException(TypeData(G(q.quotaTypeId)).name, own.allocated, q.limit);
					own.limit = q.isFinite ? q.limit : 0;
					own.finite = q.isFinite;
				}
				SaveAll(true, resource.id, have);
				return GetResource(new ResourceData(resource.id));
			});
		}

		/// <summary>
		/// Dedicates a resource of CurrentRole to a child role: a child resource owned by that role
		/// holding what was free of it (taken from it as allocated). A resource has one child.
		/// </summary>
		public ResourceData DelegateResource(ResourceData resource, RoleData role)
		{
			long to = RoleId(role);
			return Atomic(() =>
			{
				Hashtable r = Row("Resource", "ID", resource.id);
				if (L(r["RoleID"]) != RoleId(null)) throw new OperationForbiddenException();
				long child = Insert("Resource", "Name", r["Name"], "ResourceTypeID", r["ResourceTypeID"], "RootID", r["RootID"],
					"QuotaGroupID", r["QuotaGroupID"], "Config", r["Config"], "RoleID", to, "ParentID", r["ID"], "PoolID", r["PoolID"],
					"WarningLevel", r["WarningLevel"]);
				OrderedDictionary have = Load(true, resource.id);
				foreach (Q q in have.Values)
				{
					Q part = new Q();
					part.type = q.type;
					part.finite = q.finite;
					part.limit = q.finite ? q.Free : 0;
					q.allocated += part.limit;
					Save(true, child, part);
				}
				SaveAll(true, resource.id, have);
				Holds(to, r["RootID"]);
				return Fill(new ResourceData(), Row("Resource", "ID", child));
			});
		}

		/// <summary>Dedicates the first count of CurrentRole's free resources of the group in the pool to the role; there must be as many.</summary>
		public void DelegateResources(int count, QuotaGroupData quotaGroup, PoolData pool, RoleData role)
		{
			Atomic(() =>
			{
				ResourceData[] free = ListDelegatableResources(null, quotaGroup, pool).items;
				if (free.Length < count) throw new InsufficientCapacityException(GroupData(GetQuotaGroupId(quotaGroup)).name, count, free.Length);
				for (int i = 0; i < count; i++) DelegateResource(free[i], role);
			});
		}

		/// <summary>Takes a dedicated resource back to the one it came from; the allocations on it stay, on that one.</summary>
		public void UndelegateResource(ResourceData resource)
		{
			Hashtable row = Row("Resource", "ID", GetResource(resource).id);
			if (row["ParentID"] is DBNull) throw new OperationForbiddenException();
			Atomic(() => Undelegate(row));
		}

		void Undelegate(Hashtable r)
		{
			long id = L(r["ID"]), parent = L(r["ParentID"]);
			foreach (Hashtable c in Rows("Resource", "ParentID", id)) Undelegate(c);
			OrderedDictionary up = Load(true, parent);
			foreach (DictionaryEntry e in Load(true, id))
			{
				Q q = (Q)e.Value, p = (Q)up[e.Key];
				if (p != null) p.allocated += q.allocated - q.limit;
			}
			SaveAll(true, parent, up);
			db.update("Capacity", new object[] { "ResourceID", parent }, new object[] { "ResourceID", id });
			db.delete("ResourceQuota", new object[] { "ResourceID", id });
			db.delete("Resource", new object[] { "ID", id });
			Holds(L(r["RoleID"]), r["RootID"]);
		}

		/// <summary>CurrentRole's resources (of the group, in the pool, when given) that may be sold: not dedicated on and with nothing allocated on them.</summary>
		public ResourceDataList ListDelegatableResources(SearchObject search, QuotaGroupData quotaGroup, PoolData pool)
		{
			ArrayList pairs = new ArrayList(new object[] { "RoleID", RoleId(null),
				new Comparison("ID", CompareType.IS_NOT_EQUAL, new DBManager.MultiSubSelect("Resource", "ParentID", With(null, NotNull("ParentID"), null))), null,
				new Comparison("ID", CompareType.IS_NOT_EQUAL, new DBManager.MultiSubSelect("Capacity", "ResourceID", With(null, NotNull("ResourceID"), null))), null });
			if (quotaGroup != null) pairs.AddRange(new object[] { "QuotaGroupID", GetQuotaGroupId(quotaGroup) });
			if (pool != null) pairs.AddRange(new object[] { "PoolID", PoolId(pool) });
			return Resources(search, pairs.ToArray());
		}

		/// <summary>
		/// The resources in the pool a site of the role may be placed on for the quotas: of each
		/// group asked for, those the role owns, then those of the roles above it up to the top
		/// role, not dedicated on, that have free what every finite quota asks.
		/// </summary>
		ArrayList Allocatable(SearchObject search, long role, object pool, QuotaData[] quotas)
		{
			ArrayList result = new ArrayList();
			foreach (string group in Groups(quotas))
				for (object owner = role; !(owner is DBNull); owner = Row("Role", "ID", owner)["ParentID"])
					foreach (Hashtable r in db.select("Resource", With(search, "RoleID", owner, "PoolID", pool, "QuotaGroupID", group)))
						if (Count("Resource", new object[] { "ParentID", r["ID"] }) == 0 && Fits(L(r["ID"]), quotas, group)) result.Add(r);
			return result;
		}

		bool Fits(long resource, QuotaData[] quotas, string group)
		{
			OrderedDictionary have = Load(true, resource);
			foreach (QuotaData q in quotas)
			{
				Q r = (Q)have[G(q.quotaTypeId)];
				if (G(q.quotaGroupId) == group && q.isFinite && r != null && r.finite && r.Free < q.limit) return false;
			}
			return true;
		}

		static ArrayList Groups(QuotaData[] quotas)
		{
			ArrayList groups = new ArrayList();
			foreach (QuotaData q in quotas)
				if (!groups.Contains(G(q.quotaGroupId))) groups.Add(G(q.quotaGroupId));
			return groups;
		}

		/// <summary>Where CurrentRole may place a site's service asking for the quotas, with what each resource offers.</summary>
		public ResourceNQuotas[] ListAllocatableResources(SearchObject search, PoolData pool, QuotaData[] quotas)
		{
			ArrayList result = new ArrayList();
			foreach (Hashtable row in Allocatable(search, RoleId(null), PoolId(pool), quotas))
			{
				ResourceNQuotas r = new ResourceNQuotas();
				r.resource = Fill(new ResourceData(), row);
				r.quotas = GetResourceQuotas(r.resource);
				result.Add(r);
			}
			return (ResourceNQuotas[])result.ToArray(typeof(ResourceNQuotas));
		}

		/// <summary>The allocations placed on the resource.</summary>
		public CapacityDataList GetResourceAllocations(SearchObject search, ResourceData resource)
		{
			return Capacities(search, "ResourceID", resource.id);
		}

		/// <summary>The server an allocation is placed on (null for a capacity not placed on one).</summary>
		public ResourceData GetRealResource(CapacityData capacity)
		{
			object resource = Row("Capacity", "ID", capacity.id)["ResourceID"];
			if (resource is DBNull) return null;
			return Fill(new ResourceData(), Row("Resource", "ID", Row("Resource", "ID", resource)["RootID"]));
		}

		#endregion

		#region Capacities

		public CapacityData GetCapacity(CapacityData capacity) { return ToCapacity(Row("Capacity", "ID", capacity.id)); }

		public QuotaData[] GetCapacityQuotas(CapacityData capacity) { return CapacityQuotas(Row("Capacity", "ID", capacity.id)); }

		/// <summary>The capacities given from this one (to child roles, or allocated to sites).</summary>
		public CapacityDataList GetCapacityAllocations(CapacityData capacity) { return Capacities(null, "ParentID", capacity.id); }

		/// <summary>A role's (null: CurrentRole's) capacities in the pool, or in all pools.</summary>
		public CapacityDataList ListCapacities(SearchObject search, RoleData role, PoolData pool)
		{
			return Capacities(search, "RoleID", RoleId(role), pool == null ? (object)NotNull("PoolID") : "PoolID", PoolId(pool));
		}

		/// <summary>What CurrentRole holds in the pool.</summary>
		public CapacityDataList ListAddedCapacitiesInPool(SearchObject search, PoolData pool)
		{
			return Capacities(search, "RoleID", RoleId(null), "PoolID", PoolId(pool), "ResourceID", null);
		}

		/// <summary>What CurrentRole gave from what it holds in the pool.</summary>
		public CapacityDataList ListUsedCapacitiesInPool(SearchObject search, PoolData pool)
		{
			return Capacities(search, "ParentID", new DBManager.MultiSubSelect("Capacity", "ID", new object[] { "RoleID", RoleId(null), "PoolID", PoolId(pool) }));
		}

		/// <summary>A role's quotas: its system capacity's (system), else those of its capacities in the pool (null: all pools) summed.</summary>
		public QuotaData[] GetRoleCapacity(RoleData role, PoolData pool, bool system)
		{
			if (system) return CapacityQuotas(SystemCapacity(RoleId(role))[0]);
			ArrayList quotas = new ArrayList();
			foreach (CapacityData c in ListCapacities(null, role, pool).items) quotas.AddRange(c.quotas);
			return Sum(quotas);
		}

		/// <summary>The capacity a role holds of the group in the pool (null: its system capacity), made (given from its parent role's) when it holds none.</summary>
		Hashtable Holding(long role, object pool, string group)
		{
			Hashtable[] rows = Rows("Capacity", "RoleID", role, "PoolID", pool, "QuotaGroupID", group, "ResourceID", null);
			if (rows.Length > 0) return rows[0];
			object parent = Row("Role", "ID", role)["ParentID"];
			object from = parent is DBNull ? null : Holding(L(parent), pool, group)["ID"];
			return Row("Capacity", "ID", Insert("Capacity", "RoleID", role, "PoolID", pool, "QuotaGroupID", group, "ParentID", from));
		}

		/// <summary>Gives (or takes back) the quotas from role from's capacities in the pool to role to's, group by group; returns to's capacity of the group named.</summary>
		long Delegate(object pool, long from, long to, string group, QuotaData[] quotas, bool give)
		{
			long result = 0;
			bool top = from == TopRoleId();
			foreach (string g in Groups(Array.ConvertAll(quotas, q => { QuotaData c = new QuotaData(q); c.quotaGroupId = q.quotaGroupId ?? group; return c; })))
			{
				long giver = L(Holding(from, pool, g)["ID"]);
				Hashtable[] held = Rows("Capacity", "RoleID", to, "PoolID", pool, "QuotaGroupID", g, "ParentID", giver, "ResourceID", null);
				if (!give && held.Length == 0) throw new InsufficientCapacityException(GroupData(g).name);
				OrderedDictionary up = Load(false, giver), down = held.Length == 0 ? new OrderedDictionary() : Load(false, L(held[0]["ID"]));
				foreach (QuotaData q in quotas)
					if (G(q.quotaGroupId ?? group) == g) Move(Get(up, q.quotaTypeId, top), Get(down, q.quotaTypeId, false), q, give);
				long receiver = held.Length > 0 ? L(held[0]["ID"]) : Insert("Capacity", "RoleID", to, "PoolID", pool, "QuotaGroupID", g, "ParentID", giver);
				SaveAll(false, giver, up);
				SaveAll(false, receiver, down);
				if (g == G(group) || result == 0) result = receiver;
			}
			return result;
		}

		/// <summary>Delegates the quotas (of the group, where they name none) from CurrentRole's capacity in the pool to the role; returns the role's capacity.</summary>
		public CapacityData DelegateCapacity(PoolData srcPool, QuotaGroupData quotaGroup, RoleData role, QuotaData[] quotas)
		{
			long to = RoleId(role);
			return Atomic(() => GetCapacity(new CapacityData { id = Delegate(PoolId(srcPool), RoleId(null), to, GetQuotaGroupId(quotaGroup), quotas, true) }));
		}

		/// <summary>Delegates the quotas, each of its own group, from CurrentRole's capacities in the pool to the role.</summary>
		public void DelegateCapacities(PoolData pool, RoleData role, QuotaData[] quotas)
		{
			long to = RoleId(role);
			Atomic(() => { Delegate(PoolId(pool), RoleId(null), to, null, quotas, true); });
		}

		/// <summary>Takes the quotas back from a capacity to the one it was given from.</summary>
		public void UndelegateCapacity(CapacityData capacity, QuotaData[] quotas)
		{
			Atomic(() =>
			{
				Hashtable c = Row("Capacity", "ID", capacity.id);
				Delegate(c["PoolID"], L(Row("Capacity", "ID", c["ParentID"])["RoleID"]), L(c["RoleID"]), G(c["QuotaGroupID"]), quotas, false);
			});
		}

		/// <summary>Takes the quotas back from what the role holds of the group in the pool to CurrentRole's.</summary>
		public void UndelegateCapacity(PoolData srcPool, RoleData role, QuotaGroupData quotaGroup, QuotaData[] quotas)
		{
			long from = RoleId(role);
			Atomic(() => { Delegate(PoolId(srcPool), RoleId(null), from, GetQuotaGroupId(quotaGroup), quotas, false); });
		}

		/// <summary>Moves the quotas of a capacity to the same role's capacity in another pool, given from its parent role's there.</summary>
		public CapacityData TransferCapacity(CapacityData capacity, PoolData targetPool, QuotaData[] quotas)
		{
			return Atomic(() =>
			{
				Hashtable c = Row("Capacity", "ID", capacity.id);
				long parent = L(Row("Capacity", "ID", c["ParentID"])["RoleID"]), role = L(c["RoleID"]);
				string group = G(c["QuotaGroupID"]);
				Delegate(c["PoolID"], parent, role, group, quotas, false);
				return GetCapacity(new CapacityData { id = Delegate(PoolId(targetPool), parent, role, group, quotas, true) });
			});
		}

		/// <summary>
		/// Places a site's service: for each quota group asked for, an allocation of the role on a
		/// resource, taken from the role's parent's capacity in the pool and from the resource. A
		/// role that has an allocation of the group keeps its resource (its quotas are changed);
		/// otherwise the resource is the first allocatable one, of the preferred ones (in their
		/// order) when some are named, never one of the idle ones.
		/// </summary>
		public CapacityData[] AllocateCapacities(PoolData pool, RoleData role, QuotaData[] quotas, int[] preferred, int[] idle)
		{
			long site = RoleId(role);
			object poolId = PoolId(pool);
			return Atomic(() =>
			{
				long parent = L(Row("Role", "ID", site)["ParentID"]);
				ArrayList result = new ArrayList();
				foreach (string group in Groups(quotas))
				{
					QuotaData[] asked = Array.FindAll(quotas, q => G(q.quotaGroupId) == group);
					Hashtable[] had = Rows("Capacity", "RoleID", site, "PoolID", poolId, "QuotaGroupID", group, NotNull("ResourceID"), null);
					long resource = had.Length > 0 ? L(had[0]["ResourceID"]) : Pick(Allocatable(null, parent, poolId, asked), preferred, idle, group);
					if (had.Length > 0) Release(had[0]);
					if (!Fits(resource, asked, group)) throw new InsufficientCapacityException(GroupData(group).name);
					long giver = L(Holding(parent, poolId, group)["ID"]);
					OrderedDictionary up = Load(false, giver), own = new OrderedDictionary(), server = Load(true, resource);
					foreach (QuotaData q in asked)
					{
						Q mine = Get(own, q.quotaTypeId, false);
						Move(Get(up, q.quotaTypeId, parent == TopRoleId()), mine, q, true);
						mine.usage = q.usage;
						Q r = (Q)server[G(q.quotaTypeId)];
						if (r != null && q.isFinite) r.allocated += q.limit;
					}
					long id = Insert("Capacity", "RoleID", site, "PoolID", poolId, "QuotaGroupID", group, "ParentID", giver, "ResourceID", resource);
					SaveAll(false, giver, up);
					SaveAll(false, id, own);
					SaveAll(true, resource, server);
					Holds(site, Row("Resource", "ID", resource)["RootID"]);
					result.Add(GetCapacity(new CapacityData { id = id }));
				}
				return (CapacityData[])result.ToArray(typeof(CapacityData));
			});
		}

		long Pick(ArrayList candidates, int[] preferred, int[] idle, string group)
		{
			if (preferred != null && preferred.Length > 0)
			{
				foreach (int p in preferred)
					foreach (Hashtable r in candidates)
						if (L(r["ID"]) == p && Array.IndexOf(idle ?? new int[0], p) < 0) return p;
			}
			else
			{
				foreach (Hashtable r in candidates)
					if (Array.IndexOf(idle ?? new int[0], (int)L(r["ID"])) < 0) return L(r["ID"]);
			}
			throw new InsufficientCapacityException(GroupData(group).name);
		}

		/// <summary>Removes the role's allocations of the group; they give back what they took.</summary>
		public void UnallocateCapacity(RoleData role, QuotaGroupData quotaGroup)
		{
			long site = RoleId(role);
			string group = GetQuotaGroupId(quotaGroup);
			Atomic(() =>
			{
				foreach (Hashtable c in Rows("Capacity", "RoleID", site, "QuotaGroupID", group, NotNull("ResourceID"), null))
				{
					object root = Row("Resource", "ID", c["ResourceID"])["RootID"];
					Release(c);
					Holds(site, root);
				}
			});
		}

		/// <summary>Removes a capacity, giving what it holds back to the capacity and the resource it was taken from.</summary>
		void Release(Hashtable capacity)
		{
			long id = L(capacity["ID"]);
			OrderedDictionary own = Load(false, id);
			foreach (string table in new string[] { "ParentID", "ResourceID" })
			{
				if (capacity[table] is DBNull) continue;
				bool resource = table == "ResourceID";
				OrderedDictionary from = Load(resource, L(capacity[table]));
				foreach (DictionaryEntry e in own)
				{
					Q q = (Q)e.Value, f = (Q)from[e.Key];
					if (f != null && q.finite) f.allocated -= q.limit;
				}
				SaveAll(resource, L(capacity[table]), from);
			}
			db.delete("CapacityQuota", new object[] { "CapacityID", id });
			db.delete("Capacity", new object[] { "ID", id });
		}

		/// <summary>Records what the role's allocations of the group use and allocate (R_OVERRIDE: the figures given replace the stored ones).</summary>
		public void UpdateCapacityUsageNAllocation(RoleData role, QuotaGroupData quotaGroup, UpdateAction action, QuotaData[] quotas)
		{
			long id = RoleId(role);
			string group = GetQuotaGroupId(quotaGroup);
			Atomic(() =>
			{
				foreach (Hashtable c in Rows("Capacity", "RoleID", id, "QuotaGroupID", group, NotNull("ResourceID"), null))
				{
					OrderedDictionary own = Load(false, L(c["ID"]));
					foreach (QuotaData q in quotas)
					{
						Q mine = (Q)own[G(q.quotaTypeId)];
						if (mine == null) continue;
						mine.usage = q.usage;
						mine.allocated = q.allocated;
					}
					SaveAll(false, L(c["ID"]), own);
				}
			});
		}

		/// <summary>
		/// The roles whose capacities (those the search finds) use all of a finite quota, leaving
		/// out the quota types named (keys, lower-case IDs): role ID → one line per such quota.
		/// </summary>
		public Hashtable CheckForThresholds(SearchObject search, Hashtable excludedQuotaTypes)
		{
			Hashtable result = new Hashtable();
			foreach (Hashtable c in db.select("Capacity", With(search)))
				foreach (QuotaData q in CapacityQuotas(c))
				{
					if (!q.isFinite || q.usage < q.limit || (excludedQuotaTypes != null && excludedQuotaTypes.ContainsKey(q.quotaTypeId))) continue;
					string role = L(c["RoleID"]).ToString();
					result[role] = (string)result[role] + string.Format("{0} {1}: {2} of {3} {4} used\r\n",
						q.quotaGroupData.name, q.quotaTypeData.name, q.usage, q.limit, q.quotaTypeData.units);
				}
			return result;
		}

		#endregion
	}

	/// <summary>A role named by its ID or by its name (its OU's short name).</summary>
	[Serializable]
	public class Role : RoleData
	{
		public Role(int id) : base(id) {}
		public Role(string name) { this.name = name; }
	}

	[Serializable]
	public class Pool : PoolData
	{
		public Pool(long id) : base(id) {}
	}

	[Serializable]
	public class QuotaGroup : QuotaGroupData
	{
		public QuotaGroup(string id) : base(id) {}
	}

	[Serializable]
	public class ResourceTypeData
	{
		public long id;
		public string name;
	}

	/// <summary>A resource with what it offers.</summary>
	[Serializable]
	public class ResourceNQuotas
	{
		public ResourceData resource;
		public QuotaData[] quotas;
	}

	[Serializable]
	public class QuotaRequest
	{
		public QuotaGroupData quotaGroup;
	}

	public enum UpdateAction { R_OVERRIDE }

	/// <summary>What is asked does not fit in what the giver (a role's capacity, a resource) has free.</summary>
	[Serializable]
	public class InsufficientCapacityException : SDPException
	{
		public InsufficientCapacityException(params object[] args) : base("InsufficientCapacityException", args) {}
	}

	/// <summary>A role's capacity of a quota group in a pool is still in use or given on.</summary>
	[Serializable]
	public class QuotaGroupNotRemovableFromPoolException : SDPException
	{
		public QuotaGroupNotRemovableFromPoolException(params object[] args) : base("QuotaGroupNotRemovableFromPoolException", args) {}
	}
}
