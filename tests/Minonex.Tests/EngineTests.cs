/*
 * Checks the engine the way the control panel reaches it: the sign-in role and OU, a reseller
 * refused the provider's settings, resource use over many calls, and the status program. Held
 * reads /proc/self. It counts the thread entries under task and the descriptors under fd whose
 * link target starts with "socket:", and the leak test compares these two counts before and after
 * 200 sign-ins.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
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
			// The administrator's OU is 1, the root under which the other tests make their OUs.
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
				// The reseller's refusal message names OperationForbiddenException.
				Assert.Equal("OperationForbiddenException", Refusal(() => resellerConn.SetGlobalConfig("Settings", "None", new EDictionary())));
			}
			finally
			{
				// The reseller is deleted even if the sign-in or the check fails.
				conn.DeleteReseller(new OUKey("refused.test"), false);
			}
		}

		[DllImport("libc")]
		static extern int readlink(string path, byte[] buffer, int size);

		/// <summary>The process's threads and its open sockets.</summary>
		static int[] Held()
		{
			// Only the first 7 bytes are compared. readlink returns the number of bytes it wrote,
			// so a result above 7 means there is something beyond the prefix.
			byte[] link = new byte[64];
			return new[] { Directory.GetDirectories("/proc/self/task").Length,
				Directory.GetFiles("/proc/self/fd").Count(fd => readlink(fd, link, link.Length) > 7 && Encoding.ASCII.GetString(link, 0, 7) == "socket:") };
		}

		/// <summary>Each call gives back the directory connections and threads it used.</summary>
		[Fact]
		public void ManyEngineCallsHoldAFixedNumberOfThreadsAndConnections()
		{
			// A warm-up call comes first, so threads and connections made only once are already in
			// the count before the loop.
			SignIn(admin, password).GetOUConfig("Settings", "None");
			int[] before = Held();
			for (int i = 0; i < 200; i++)
				SignIn(admin, password).GetOUConfig("Settings", "None");
			int[] after = Held();
			// The allowed growth is 40 threads and 20 sockets over 200 calls, so keeping even one
			// per call would go past it.
			Assert.InRange(after[0], 0, before[0] + 40);
			Assert.InRange(after[1], 0, before[1] + 20);
		}

		[Fact]
		public void TheStatusProgramFindsTheEngineAlive()
		{
			string exe = Path.Combine((string)Registry.LocalMachine.OpenSubKey(Constants.SDPKEY).GetValue("InstallPath"), "pe", "ProvEngine", "provenginestatus", "ProvEngineStatus.exe");
			// The program runs under mono with its path quoted. Its output is read to the end
			// before WaitForExit, so a full pipe cannot hold up the exit.
			using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
			{
				Assert.Equal("Alive", p.StandardOutput.ReadToEnd().Trim());
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
			}
		}
	}
}
