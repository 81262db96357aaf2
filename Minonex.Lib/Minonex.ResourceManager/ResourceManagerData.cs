/*
 * Serializable data holders for pools, quota groups and types, quotas, resources, roles and
 * capacities, with list wrappers that pair an item array with a total count. A comparer sorts
 * quotas by group id and then by type id, ignoring case. Several types carry both an id field and
 * a nested data object for the same item, and each is set separately.
 */
using System;
using Minonex.Lib.WVH;

namespace Minonex.ResourceManager
{
	[Serializable]
	public class PoolData
	{
		public long id;
		public string name;
		public bool isDefault;
		public PoolData() {}
		public PoolData(long id) { this.id = id; }
	}

	[Serializable]
	public class PoolDataList
	{
		public PoolData[] items;
		/// <summary>
		/// Nothing here ties totalCount to items.Length.
		/// </summary>
		public int totalCount;
	}

	[Serializable]
	public class QuotaGroupData
	{
		public string id;
		public string name;
		public string description;
		public QuotaGroupData() {}
		public QuotaGroupData(string id) { this.id = id; }
	}

	[Serializable]
	public class QuotaTypeData
	{
		public string id;
		public string name;
		public string description;
		public string units;
		public QuotaTypeData() {}
		public QuotaTypeData(string id) { this.id = id; }
	}

	[Serializable]
	public class QuotaGroupDetails
	{
		public QuotaGroupData quotaGroup;
		public QuotaTypeData[] quotaTypes;
	}

	/// <summary>One quota type's limit and use; isFinite false means no limit.</summary>
	[Serializable]
	public class QuotaData
	{
		public string quotaGroupId;
		public string quotaTypeId;
		public QuotaGroupData quotaGroupData;
		public QuotaTypeData quotaTypeData;
		public double limit;
		public double usage;
		public double allocated;
		public double subAllocated;
		public bool isFinite;
		public QuotaData() {}
		/// <summary>
		/// Copies field by field; the nested group and type data objects are shared with other, not
		/// duplicated, so a change to their fields shows through both quotas.
		/// </summary>
		public QuotaData(QuotaData other)
		{
			quotaGroupId = other.quotaGroupId;
			quotaTypeId = other.quotaTypeId;
			quotaGroupData = other.quotaGroupData;
			quotaTypeData = other.quotaTypeData;
			limit = other.limit;
			usage = other.usage;
			allocated = other.allocated;
			subAllocated = other.subAllocated;
			isFinite = other.isFinite;
		}
	}

	[Serializable]
	public class ResourceData
	{
		public int id;
		public string name;
		public int rootId;
		public int poolId;
		public PoolData poolData;
		public int? childId;
		public string childName;
		public string childRoleName;
		public long numAllocations;
		public string quotaGroupId;
		public QuotaGroupData quotaGroupData;
		public EDictionary config;
		public float? warningLevel;
		public ResourceData() {}
		public ResourceData(int id) { this.id = id; }
		/// <summary>The resource as a key: only its id set.</summary>
		public static ResourceData IDKey(int id) { return new ResourceData(id); }
	}

	[Serializable]
	public class ResourceDataList
	{
		public ResourceData[] items;
		public int totalCount;
	}

	[Serializable]
	public class RoleTypeData
	{
		public long id;
		public string name;
	}

	[Serializable]
	public class RoleData
	{
		public int id;
		public string name;
		public RoleTypeData roleTypeData;
		public RoleData() {}
		public RoleData(int id) { this.id = id; }
	}

	[Serializable]
	public class CapacityData
	{
		public long id;
		public RoleData roleData;
		public string quotaGroupId;
		public PoolData pool;
		public QuotaData[] quotas;
	}

	[Serializable]
	public class CapacityDataList
	{
		public CapacityData[] items;
		public int totalCount;
	}
}

namespace Minonex.ResourceManager
{
	/// <summary>A quota a service asks of the resource it is placed on.</summary>
	[Serializable]
	public class ResourceQuotaData : QuotaData {}
}

namespace Minonex.ResourceManager
{
	/// <summary>Orders quotas by quota group, then quota type.</summary>
	public class QuotaDataComparer : System.Collections.IComparer
	{
		/// <summary>
		/// When false, every result of Compare is negated, which gives descending order.
		/// </summary>
		readonly bool ascending;

		public QuotaDataComparer(bool ascending) { this.ascending = ascending; }

		public int Compare(object x, object y)
		{
			// Both arguments must be QuotaData: any other type throws InvalidCastException, and a
			// null argument fails when its field is read on the next line.
			QuotaData a = (QuotaData)x, b = (QuotaData)y;
			// This is an ordinal compare that ignores case, so group ids "A" and "a" tie and fall
			// through to the type ids. A null id sorts before any non-null one.
			int c = string.Compare(a.quotaGroupId, b.quotaGroupId, StringComparison.OrdinalIgnoreCase);
			// Example: for (g1, t2) against (g1, T1), the groups tie and t2 compared to T1 is
			// positive, so the first quota sorts after the second.
			if (c == 0) c = string.Compare(a.quotaTypeId, b.quotaTypeId, StringComparison.OrdinalIgnoreCase);
			return ascending ? c : -c;
		}
	}
}
