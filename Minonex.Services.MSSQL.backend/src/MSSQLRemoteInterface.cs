/*
 * Declares the remote contract for SQL Server operations: creating and removing databases,
 * managing users, starting and stopping the server, and setting passwords and permissions.
 */
using System.Collections;
using Minonex;
using Minonex.WVH;
using Minonex.Services.MSSQL.backend;

namespace Minonex.Services.MSSQL.backend {
	public interface MSSQLRemoteInterface {
		//ms sql common functions
		void Provision(ref Hashtable ht, string dbname);
		void Destroy(ref Hashtable ht, string dbname);
		void AddUser(UserData admin);
		void RemoveUser(string AnonymousUser, UserData admin);
		void Start(ref Hashtable ht);
		void Stop(ref Hashtable ht);
		void SetPassword(ref Hashtable ht);
		/// <summary>
		/// Unlike the other table-taking members, the table is passed by value, so an
		/// implementation cannot replace the caller's reference.
		/// </summary>
		void SetDBPermission(Hashtable ht);
		void SetFSPermission(string filepath);
	}
}
