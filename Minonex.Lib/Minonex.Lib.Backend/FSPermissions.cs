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

	/// <summary>File-system rights of accounts, as POSIX ACL entries (setfacl).</summary>
	public class FSPermissions
	{
		/// <summary>Gives each account read, write and execute on path, and on everything below it when recursive.</summary>
		public void AddFSPermissions(string path, bool recursive, PermissionsInfo[] permissions)
		{
			foreach (PermissionsInfo p in permissions)
				Util.Run("setfacl", (recursive ? "-R " : "") + "-m \"u:" + p.Account + ":rwx\" \"" + path + "\"", 60);
		}
	}
}
