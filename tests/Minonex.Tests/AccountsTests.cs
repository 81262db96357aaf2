using System;
using System.Security.Principal;
using Microsoft.Win32.Security;
using Minonex.Lib.Backend;
using Minonex.Lib.DataBase;
using Minonex.Lib.Security;
using Minonex.WVH;
using Xunit;

namespace Minonex.Tests
{
	/// <summary>
	/// Accounts and sign-in on the slapd and the accounts scripts/setup makes: Logon checks the
	/// password against the directory, roles are the user's groups, as LoginContext reads them.
	/// </summary>
	public class AccountsTests
	{
		static string Setting(string name)
		{
			return RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine, Constants.SDPKEY, name);
		}

		static bool InRole(IntPtr token, string group)
		{
			Logon.ImpersonateUser(token).Undo();
			return Logon.CurrentPrincipal.IsInRole(Environment.MachineName + "\\" + group);
		}

		/// <summary>As the engine does: duplicate the logon's token, drop the logon, act as the duplicate.</summary>
		[Fact]
		public void IspAdministratorSignsInWithItsPassword()
		{
			IntPtr token = IntPtr.Zero;
			using (Logon logon = new Logon(Setting("AdminUser"), Setting("AdminPassword")))
				Win32.DuplicateToken(logon.Token, SecurityImpersonationLevel.Impersonation, ref token);
			Assert.True(InRole(token, Constants.ISPGROUP));
			Assert.Equal(Setting("AdminUser"), Logon.CurrentPrincipal.Identity.Name);
			Win32.CloseHandle(token);
		}

		/// <summary>PECron's sign-in: the cron user's password kept in the "user" table.</summary>
		[Fact]
		public void CronUserSignsInWithItsStoredPassword()
		{
			using (DBManager db = new DBManager(Environment.MachineName, Constants.WVHDB))
			{
				db.connect();
				string stored = (string)db.singleSelect("User", "EPassword", new DBManager.SearchString("UserName", "cronjob"));
				using (Logon logon = new Logon("", "cronjob", Util.SimpleDecrypt(stored, Util.USERPWD_KEY)))
					Assert.True(InRole(logon.Token, Constants.ISPGROUP));
			}
		}

		[Fact]
		public void UserGetsTheRoleOfItsGroupUntilDeleted()
		{
			string name = "acct" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@test.example";
			using (var user = UserUtil.CreateUser(name, "pw-1", null))
				UserUtil.AddToSecurityGroup(UserUtil.GetSecurityGroup(Constants.ORGUSERSGROUP), user);
			try
			{
				using (Logon logon = new Logon(name, "pw-1"))
				{
					Assert.True(InRole(logon.Token, Constants.ORGUSERSGROUP));
					Assert.False(InRole(logon.Token, Constants.ISPGROUP));
				}
			}
			finally
			{
				UserUtil.RemoveUser(name);
			}
			Assert.Null(UserUtil.GetUser(name));
			Assert.Throws<BadUserPasswordException>(() => new Logon(name, "pw-1"));
		}
	}
}
