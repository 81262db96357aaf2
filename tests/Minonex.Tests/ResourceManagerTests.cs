/*
 * Tests that capacity delegated down a chain of roles, and capacity placed on a registered server,
 * stay within what the giver and the server have free. The resource manager and the test share one
 * database connection. The constructor opens a transaction before inserting the test's quota group
 * and disk type, and Dispose rolls it back. As a result, no rows written by a test outlive it.
 */
using System;
using System.Collections;
using System.Linq;
using Minonex.Lib.DataBase;
using Minonex.ProvEngine;
using Minonex.ResourceManager;
using Minonex.WVH;
using Xunit;

namespace Minonex.Tests
{
	/// <summary>
	/// The rules the engine's resource and IP jobs rest on, on the databases scripts/setup creates.
	/// Each test works inside a transaction that is rolled back, with a quota group of its own.
	/// </summary>
	public class ResourceManagerTests : IDisposable
	{
		const string Group = "0d7c1e52-6a1f-4c55-9b0e-5e2f3a4b6c01", Disk = "0d7c1e52-6a1f-4c55-9b0e-5e2f3a4b6c02";
		readonly DBManager db = new DBManager(Environment.MachineName, Constants.RMDB);
		readonly ResourceManager.ResourceManager rm;
		readonly PoolData pool = new PoolData(1);

		public ResourceManagerTests()
		{
			// On the resource manager's own database, its connection is the one given.
			rm = new ResourceManager.ResourceManager(db, new Role(Environment.MachineName));
			// The transaction must be open before the batch runs, so the rollback in Dispose also
			// removes the quota group and quota type rows.
			rm.BeginTransaction();
			db.ExecuteBatch(new DBManager.Insert("QuotaGroup", new Hashtable { { "ID", Group }, { "Name", "rmt-service" } }),
				new DBManager.Insert("QuotaType", new Hashtable { { "ID", Disk }, { "Name", "rmt-disk" }, { "QuotaGroupID", Group } }));
		}

		public void Dispose()
		{
			// The rollback runs before Dispose, while the transaction is still open.
			rm.RollbackTransaction(true);
			rm.Dispose();
		}

		/// <summary>
		/// Builds a single finite quota of the given limit on this test's disk type; the test
		/// comments read the limits as MB.
		/// </summary>
		static QuotaData[] MB(double limit)
		{
			return new[] { new QuotaData { quotaGroupId = Group, quotaTypeId = Disk, limit = limit, isFinite = true } };
		}

		RoleData AddRole(string name, string type)
		{
			RoleData role = rm.AddRole(new RoleData { name = name, roleTypeData = rm.GetRoleTypeByName(type) });
			rm.SetupSystemCapacityForRole(role);
			return role;
		}

		[Fact]
		public void ARoleDelegatesNoMoreThanItHasFree()
		{
			RoleData reseller = AddRole("rmt-reseller", "reseller");
			rm.DelegateCapacity(pool, new QuotaGroupData(Group), reseller, MB(100));
			// From here on, capacity given out is taken from the reseller's own holding.
			rm.CurrentRole = new Role(reseller.id);
			RoleData sub = AddRole("rmt-sub", "reseller");

			// The reseller holds 100: 101 is refused, 60 fits, and then 41 exceeds the 40 left.
			Assert.Throws<InsufficientCapacityException>(() => rm.DelegateCapacity(pool, new QuotaGroupData(Group), sub, MB(101)));
			rm.DelegateCapacity(pool, new QuotaGroupData(Group), sub, MB(60));
			Assert.Throws<InsufficientCapacityException>(() => rm.DelegateCapacity(pool, new QuotaGroupData(Group), sub, MB(41)));
			QuotaData held = rm.GetRoleCapacity(reseller, pool, false).Single();
			Assert.Equal(new double[] { 100, 60 }, new[] { held.limit, held.allocated });
		}

		[Fact]
		public void ASiteIsPlacedOnAServerWithRoomAndTakesFromItsReseller()
		{
			ResourceData server = rm.RegisterServer(new ResourceData { name = "rmt-server", poolId = 1, quotaGroupId = Group }, MB(50));
			RoleData reseller = AddRole("rmt-reseller", "reseller");
			rm.DelegateCapacity(pool, new QuotaGroupData(Group), reseller, MB(100));
			rm.CurrentRole = new Role(reseller.id);
			RoleData a = AddRole("rmt-a", "ou"), b = AddRole("rmt-b", "ou");

			// The site takes 40 of the server's 50.
			CapacityData placed = rm.AllocateCapacities(pool, a, MB(40), null, new int[0]).Single();
			Assert.Equal(server.id, rm.GetRealResource(placed).id);
			// 10 MB are left on the server: b's 20 do not fit, though the reseller has 60 free.
			Assert.Throws<InsufficientCapacityException>(() => rm.AllocateCapacities(pool, b, MB(20), null, new int[0]));
			// Freeing a's 40 restores room on the server, so b's 20 now fits.
			rm.UnallocateCapacity(a, new QuotaGroupData(Group));
			rm.AllocateCapacities(pool, b, MB(20), null, new int[0]);
			Assert.Equal(20, rm.GetRoleCapacity(reseller, pool, false).Single().allocated);
			// The assertion expects a sites usage of 2, counting both a and b, even though a's
			// disk capacity was freed.
			Assert.Equal(2, rm.GetRoleCapacity(reseller, null, true).Single(q => q.quotaTypeData.name == "sites").usage);
		}
	}
}
