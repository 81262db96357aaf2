namespace Minonex.Lib.Backend
{
	/// <summary>An account to give rights on a path.</summary>
	public class PermissionsInfo
	{
		public string Account;

		public PermissionsInfo(string account)
		{
			Account = account;
		}
	}

	/// <summary>What SetPermission does with the rights: adds them, makes them the only ones, or removes them.</summary>
	public enum PermissionActionType { ADD, SET, REMOVE }

	/// <summary>File-system rights of accounts, as POSIX ACL entries (setfacl).</summary>
	public class FSPermissions
	{
		/// <summary>Gives each account read, write and execute on path, and on everything below it when recursive.</summary>
		public void AddFSPermissions(string path, bool recursive, PermissionsInfo[] permissions)
		{
			foreach (PermissionsInfo p in permissions)
				Util.Run("setfacl", (recursive ? "-R " : "") + "-m \"u:" + p.Account + ":rwx\" \"" + path + "\"", 60);
		}

		/// <summary>Makes the accounts' rights the only added ones on path (the others' entries go).</summary>
		public void SetFSPermissions(string path, bool recursive, PermissionsInfo[] permissions)
		{
			Util.Run("setfacl", (recursive ? "-R " : "") + "-b \"" + path + "\"", 60);
			AddFSPermissions(path, recursive, permissions);
		}

		public void RemoveFSPermissions(string path, bool recursive, PermissionsInfo[] permissions)
		{
			foreach (PermissionsInfo p in permissions)
				Util.Run("setfacl", (recursive ? "-R " : "") + "-x \"u:" + p.Account + "\" \"" + path + "\"", 60);
		}
	}
}
