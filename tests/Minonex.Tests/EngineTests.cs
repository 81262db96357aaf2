using System;
using Microsoft.Win32;
using Minonex.PEConnection;
using Minonex.ProvEngine.WWP;
using Minonex.WVH;
using Xunit;

namespace Minonex.Tests
{
	// The engine as its callers join it: 004 ProvEngineConn → 012 MinonexProvEngineService → 052 MinonexProvengine,
	// on the database, slapd and registry that scripts/setup prepares.
	public class EngineTests
	{
		static readonly string admin, password;

		static EngineTests()
		{
			new MinonexProvEngineService().Startup(null);
			RegistryKey k = Registry.LocalMachine.OpenSubKey(Constants.SDPKEY);
			admin = (string)k.GetValue("AdminUser");
			password = (string)k.GetValue("AdminPassword");
		}

		static ProvEngineConn SignIn(string user, string pw)
		{
			ProvEngineConn conn = new ProvEngineConn();
			conn.SetLoginInfo(user, pw, null, true);
			return conn;
		}

		[Fact]
		public void AdminSignsInAndReadsTheGlobalConfig()
		{
			ProvEngineConn conn = SignIn(admin, password);
			Assert.Equal(LoginRole.Admin, conn.Login.role);
			Assert.Equal(1, conn.Login.OUID);
		}

		[Fact]
		public void AWrongPasswordIsRefused()
		{
			Assert.ThrowsAny<Exception>(() => SignIn(admin, password + "x"));
		}
	}
}
