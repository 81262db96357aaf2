/*
 * Exercises DBManager's statement builders against the live configuration database. xUnit makes a
 * new instance for each test, so each test gets its own connection and its own open transaction,
 * and Dispose rolls that transaction back. Add turns alternating column/value arguments into a
 * Hashtable, runs it as a SaveInsert batch and returns the ID the insert saved. UserNames runs a
 * select of UserName on [User] for whatever search form select accepts, either a SearchObject or a
 * name/value array, and returns the names in the order the select gives.
 */
using System;
using System.Collections;
using System.Linq;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Xunit;

namespace Minonex.Tests
{
	/// <summary>
	/// The statement builders on the configuration database scripts/setup creates. Each test works
	/// inside a transaction that is rolled back afterwards, so it leaves nothing behind.
	/// </summary>
	public class DataBaseTests : IDisposable
	{
		/// <summary>
		/// The one manager serves the constructor, every test and Dispose, so every statement a
		/// test runs shares the transaction opened below.
		/// </summary>
		readonly DBManager db = new DBManager(Environment.MachineName, Constants.WVHDB);

		public DataBaseTests()
		{
			db.connect();
			db.beginTransaction();
		}

		public void Dispose()
		{
			db.rollbackTransaction();
			db.Dispose();
		}

		int Add(string table, params object[] pairs)
		{
			Hashtable row = new Hashtable();
			// Pairs are read two at a time: ("UserName", "dbt-a", "OUID", 5) gives row["UserName"]
			// = "dbt-a" and row["OUID"] = 5, so the count must be even.
			for (int i = 0; i < pairs.Length; i += 2) row[pairs[i]] = pairs[i + 1];
			DBManager.SaveInsert insert = new DBManager.SaveInsert(table, row);
			db.ExecuteBatch(insert);
			// The insert's var holds the new row's ID once ExecuteBatch has run; the cast expects
			// that ID to be an int.
			return (int)insert.var.Var;
		}

		string[] UserNames(object where)
		{
			// The row order is kept as the select returns it, which the descending-order assertion
			// depends on.
			return db.select("[User]", new[] { "UserName" }, where).Select(h => (string)h["username"]).ToArray();
		}

		[Fact]
		public void SearchConditionsAreAndedWithSubSelectsListsAndComparisons()
		{
			// The site's new ID is used as the OU of the first two users and as a search value
			// below.
			int site = Add(OUData.TABLE_NAME, "Name", "dbt-site", "Type", "Site", "ParentOUID", 1);
			Add(UserData.TABLE_NAME, "UserName", "dbt-a", "OUID", site);
			Add(UserData.TABLE_NAME, "UserName", "dbt-b", "OUID", site);
			// dbt-c sits directly under OU 1, given as an OUKey rather than an int, so it is
			// outside the site's sub-select.
			Add(UserData.TABLE_NAME, "UserName", "dbt-c", "OUID", new OUKey(1));

			// The users of dbt-a's OU (a sub-select, as a key named through another key gives),
			// but not dbt-b, whose names are like "DBT-%" (Like ignores case, as on SQL Server).
			SearchObject search = new SearchObject();
			// Trace: the sub-select keeps dbt-a and dbt-b, IS_NOT_EQUAL drops dbt-b, and the
			// uppercase Like keeps dbt-a, which leaves exactly one name.
			search.AddComparison("OUID", new DBManager.MultiSubSelect(UserData.TABLE_NAME, "OUID", new object[] { "UserName", "dbt-a" }));
			search.AddComparison(new Comparison("UserName", CompareType.IS_NOT_EQUAL, "dbt-b"));
			search.AddComparison(new Comparison("UserName", CompareType.Like, "DBT-%"));
			Assert.Equal(new[] { "dbt-a" }, UserNames(search));

			// An OR of a text value against the int column and a name, AND-ed with an IN list,
			// ordered descending.
			search = new SearchObject();
			// OUID equal to the site (passed as text) matches dbt-a and dbt-b, and the name
			// matches dbt-c. The OR gives all three, the IN list keeps a and c (dbt-x matches
			// nothing), and the descending order puts dbt-c first.
			search.AddComparison(new CompositeComparison(new[] {
				new Comparison("OUID", CompareType.EQUAL, site.ToString()), new Comparison("UserName", "dbt-c") },
				CompositeComparison.ComparisonType.OR));
			search.AddComparison("UserName", new[] { "dbt-a", "dbt-c", "dbt-x" });
			search.OrderBy.Add(new SearchOrder("UserName", false));
			Assert.Equal(new[] { "dbt-c", "dbt-a" }, UserNames(search));
			// The pairs of a plain object array are AND-ed: OUID 1 and UserName dbt-c.
			Assert.Equal(new[] { "dbt-c" }, UserNames(new object[] { "OUID", 1, "UserName", "dbt-c" }));
			// An empty list as a value matches no row at all, rather than every row or an error.
			Assert.Empty(UserNames(new object[] { "UserName", new string[0] }));
		}

		[Fact]
		public void AnUpdateSetsOnlyTheGivenColumnsOfTheMatchingRows()
		{
			Add(UserData.TABLE_NAME, "UserName", "dbt-a", "OUID", 1, "FullName", "A A");
			Add(UserData.TABLE_NAME, "UserName", "dbt-b", "OUID", 1, "FullName", "B B");

			// The casts turn the name/value arrays into the set list and the search. Only Email
			// and IsAdmin are written, and only on rows named dbt-a.
			db.update(UserData.TABLE_NAME, (DBManager.SetString)new object[] { "Email", "a@example.com", "IsAdmin", 1 },
				(DBManager.SearchString)new object[] { "UserName", "dbt-a" });

			Hashtable a = db.singleSelect("[User]", new[] { "Email", "FullName", "IsAdmin", "OUID" }, new object[] { "UserName", "dbt-a" });
			Assert.Equal("a@example.com", a["Email"]);
			// IsAdmin was set from the int 1 but reads back as the bool true.
			Assert.Equal(true, a["IsAdmin"]);
			Assert.Equal("A A", a["FullName"]);
			Assert.Equal(1, a["OUID"]);
			// The table is named without brackets here and with them above; both reach the same
			// rows.
			Hashtable b = db.singleSelect("User", new[] { "Email", "FullName", "IsAdmin" }, new object[] { "UserName", "dbt-b" });
			// dbt-b is not matched by the update's search, so it keeps a DBNull Email and an
			// IsAdmin of false.
			Assert.Equal(DBNull.Value, b["Email"]);
			Assert.Equal(false, b["IsAdmin"]);
		}

		[Fact]
		public void ARollbackAfterAnErrorUndoesTheWholeTransactionAndItsQueue()
		{
			// This second begin sits on top of the constructor's. After the single rollback,
			// commitTransaction throws InvalidOperationException, so no transaction is left open.
			db.beginTransaction();
			Add(UserData.TABLE_NAME, "UserName", "dbt-a", "OUID", 1);
			// The queued insert does not run at once. After the rollback, FlushQueue writes
			// nothing, so dbt-q is not found.
			db.QueueRequests(new DBManager.Insert(UserData.TABLE_NAME, new Hashtable { { "UserName", "dbt-q" } }));
			// The unknown column makes this insert fail; that failure comes before the rollback.
			Assert.ThrowsAny<Exception>(() => Add(UserData.TABLE_NAME, "UserName", "dbt-b", "NoSuchColumn", 1));
			db.rollbackTransaction();

			Assert.Throws<InvalidOperationException>(() => db.commitTransaction());
			Assert.Empty(UserNames(new object[] { "UserName", new[] { "dbt-a", "dbt-b" } }));
			db.FlushQueue();
			string[] queued = UserNames(new object[] { "UserName", "dbt-q" });
			// The delete comes before the assertion, so a queued row that did get written is still
			// removed.
			db.delete(UserData.TABLE_NAME, new object[] { "UserName", "dbt-q" });
			Assert.Empty(queued);
		}

		[Fact]
		public void ARepeatedUniqueValueThrowsDBDuplicateKeyException()
		{
			Add(UserData.TABLE_NAME, "UserName", "dbt-a", "OUID", 1);
			// The same UserName under a different OU still throws, so OUID is not part of the
			// unique value.
			Assert.Throws<DBDuplicateKeyException>(() => Add(UserData.TABLE_NAME, "UserName", "dbt-a", "OUID", 2));
		}

		[Fact]
		public void LastInsertIDAndASavedIDReachTheStatementsAfterTheInsert()
		{
			// Once the batch runs, root's var receives the new ActionLog ID for the statements
			// after it.
			DBManager.SaveInsert root = new DBManager.SaveInsert("ActionLog", new Hashtable { { "Description", "dbt root" }, { "TransactionID", Guid.NewGuid() } });
			// LastInsertID stands for the ID of the insert just before, so this update makes root
			// its own RootID.
			DBManager.Update self = new DBManager.Update("ActionLog", new DBManager.SetString("RootID", DBManager.LastInsertID),
				new DBManager.SearchString("ID", DBManager.LastInsertID));
			// The var itself is passed, not its value, because root's ID is unknown until the
			// batch runs; child's ParentID and RootID take it then.
			DBManager.SaveInsert child = new DBManager.SaveInsert("ActionLog", new Hashtable { { "Description", "dbt child" }, { "ParentID", root.var }, { "RootID", root.var } });
			db.ExecuteBatch(root, self, child);

			// The rows whose RootID is root's ID are root itself (through the self update) and
			// child.
			Hashtable[] rows = db.select("v_ActionLog", new[] { "ID", "ParentID", "RootID" }, new object[] { "RootID", root.var });
			// The IDs are sorted before the comparison. The expected array puts root's ID first,
			// so root's ID is expected to be the smaller.
			Assert.Equal(new object[] { root.var.Var, child.var.Var }, rows.Select(h => h["ID"]).OrderBy(i => i).ToArray());
			Assert.Equal(root.var.Var, rows.Single(h => h["ID"].Equals(child.var.Var))["ParentID"]);
		}
	}
}
