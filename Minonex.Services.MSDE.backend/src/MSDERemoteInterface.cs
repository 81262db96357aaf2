/*
 * Declares the operations a caller uses to manage one site's database on a SQL Server host:
 * create, remove, enable or disable its logins, change the admin password, reset database
 * permissions and grant folder rights. Provision, Destroy, Start, Stop and SetPassword take the
 * hashtable by ref, the two permission calls take it by value, and SetFSPermission takes only a
 * folder path.
 */
using System.Data.SqlClient;

namespace Minonex.Services.MSDE.backend
{
	public interface MSDERemoteInterface
	{
		void Provision(ref System.Collections.Hashtable ht);

		void Destroy(ref System.Collections.Hashtable ht);
		
		void Start(ref System.Collections.Hashtable ht);
		
		void Stop(ref System.Collections.Hashtable ht);
		
		void SetPassword(ref System.Collections.Hashtable ht);
		
		void SetDBPermission(System.Collections.Hashtable ht);
		
		void SetFSPermission(string filepath);
		
		void SyncDBPermissionAfterImport(System.Collections.Hashtable ht);
	}
}
