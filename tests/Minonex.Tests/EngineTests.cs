using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Minonex.Lib.WVH;
using Minonex.PEConnection;
using Minonex.ProvEngine.WWP;
using Minonex.WVH;
using Xunit;
using static Minonex.Tests.ProvisioningTests;

namespace Minonex.Tests
{
	// The engine as the control panel's ConnectionManager joins it: 004 ProvEngineConn → 012
	// MinonexProvEngineService → 052 MinonexProvengine, on the database, slapd and registry of scripts/setup.
	public class EngineTests
	{
		[Fact]
		public void AdminSignsInAndListsTheInstalledServices()
		{
			ProvEngineConn conn = SignIn(admin, password);
			Assert.Equal(LoginRole.Admin, conn.Login.role);
			Assert.Equal(1, conn.Login.OUID);
			Assert.Contains(conn.GetServiceInfoList(), s => s.Service.Name == "Plain");
		}

		[Fact]
		public void AResellerIsRefusedTheProvidersSettings()
		{
			ProvEngineConn conn = SignIn(admin, password);
			ResellerData reseller = new ResellerData { Name = "refused.test", ShortName = "refused.test", DisplayName = "Refused", ContactEmail = "a@refused.test", EnableServices = true, AdministrativeAccess = true };
			UserData user = new UserData { UserName = "radmin", Password = "Secret123", FullName = "R Admin", Email = "a@refused.test", Enabled = true, IsAdmin = true };
			conn.AddReseller(new CreateResellerInfo { Reseller = reseller, Services = new CreateResellerServiceInfo[0] }, user);
			try
			{
				ProvEngineConn resellerConn = SignIn("radmin@refused.test", "Secret123");
				Assert.Equal(LoginRole.Reseller, resellerConn.Login.role);
				Assert.Equal("OperationForbiddenException", Refusal(() => resellerConn.SetGlobalConfig("Settings", "None", new EDictionary())));
			}
			finally
			{
				conn.DeleteReseller(new OUKey("refused.test"), false);
			}
		}

		[Fact]
		public void TheStatusProgramFindsTheEngineAlive()
		{
			string exe = Path.Combine((string)Registry.LocalMachine.OpenSubKey(Constants.SDPKEY).GetValue("InstallPath"), "pe", "ProvEngine", "provenginestatus", "ProvEngineStatus.exe");
			using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
			{
				Assert.Equal("Alive", p.StandardOutput.ReadToEnd().Trim());
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
			}
		}
	}
}
