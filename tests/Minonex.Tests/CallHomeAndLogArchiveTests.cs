using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace Minonex.Tests
{
	// Runs the built programs as a scheduler would, each in a network namespace of its own
	// (unshare -n, only loopback) with its own Mono registry (MONO_REGISTRY_PATH) and install folder.
	// In the namespace the machine name resolves to 127.0.0.1, where the code's SQL Server is looked
	// for: no SQL Server can be had, and a port that closes every connection makes SqlClient fail at
	// once rather than retry for the 90 s Connect Timeout the code sets.
	static class Harness
	{
		public static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(Harness).Assembly.CodeBase).LocalPath);

		/// <summary>The port of the licence server in the shipped QuaviRa.xml.</summary>
		public static int ElsPort
		{
			get
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(Path.Combine(Bin, "QuaviRa.xml"));
				return new Uri(doc.SelectSingleNode("/QuaviRa/Servers/*").InnerText).Port;
			}
		}

		/// <summary>Sets the registry values, starts the refusing SQL port and the ELS stand-in, then runs commands in dir.</summary>
		public static int Run(string dir, IDictionary<string, string> registry, string commands)
		{
			string sets = string.Concat(registry.Select(v => string.Format("k.SetValue(\"{0}\", \"{1}\");", v.Key, v.Value)));
			string script = string.Join("\n",
				"set -e",
				"ip link set lo up",
				"export MONO_REGISTRY_PATH=\"$PWD/registry\"",
				"csharp -e 'var k = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"SOFTWARE\\Minonex\\WEBppliance\"); " + sets + " k.Close();'",
				"csharp -e 'var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 1433); l.Start(); while (true) l.AcceptTcpClient().Close();' & sql=$!",
				"mono '" + Bin + "/ELSStandIn.exe' " + ElsPort + " > els.out & els=$!",
				"for port in 1433 " + ElsPort + "; do for i in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done; done",
				"set +e",
				commands,
				"rc=$?",
				"kill $sql $els; wait",
				"exit $rc");
			File.WriteAllText(Path.Combine(dir, "run.sh"), script);
			ProcessStartInfo psi = new ProcessStartInfo("unshare", "-n bash run.sh") { WorkingDirectory = dir, UseShellExecute = false };
			using (Process p = Process.Start(psi))
			{
				Assert.True(p.WaitForExit(120000), "run.sh did not end");
				return p.ExitCode;
			}
		}
	}

	public class CallHomeAndLogArchiveTests : IDisposable
	{
		readonly string dir = Path.Combine(Path.GetTempPath(), "callhome-" + Guid.NewGuid().ToString("N"));

		public CallHomeAndLogArchiveTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "cp", "bin"));
			File.Copy(Path.Combine(Harness.Bin, "QuaviRa.xml"), Path.Combine(dir, "cp", "bin", "QuaviRa.xml"));
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		Dictionary<string, string> Settings()
		{
			return new Dictionary<string, string> {
				{ "InstallPath", dir + "/install/" }, { "CPInstallPath", dir + "/cp/" },
				{ "ServerFQDN", "host.example" }, { "ServerIP", "127.0.0.1" } };
		}

		/// <summary>ZennoRo's log, one list of messages per run (the runs told apart by process id).</summary>
		List<List<string>> ZennoRoRuns()
		{
			var runs = new List<List<string>>();
			string pid = null;
			foreach (string line in File.ReadAllLines(Path.Combine(dir, "install", "Logs", "ZennoRo.log")))
			{
				Match m = Regex.Match(line, @"^\S+ \S+ \[(\d+)\] (.*)$");
				if (!m.Success) continue;
				if (m.Groups[1].Value != pid) { runs.Add(new List<string>()); pid = m.Groups[1].Value; }
				runs[runs.Count - 1].Add(m.Groups[2].Value);
			}
			return runs;
		}

		void CallHomeTwice(Dictionary<string, string> settings, string outcome)
		{
			Assert.Equal(0, Harness.Run(dir, settings, "mono '" + Harness.Bin + "/ZennoRo.exe' && mono '" + Harness.Bin + "/ZennoRo.exe'"));
			List<List<string>> runs = ZennoRoRuns();
			Assert.Equal(2, runs.Count);
			Assert.Equal(runs[0], runs[1]);
			Assert.StartsWith("LOG Problem in getting domain count", runs[0][0]);
			Assert.Equal(outcome, runs[0].Last());
		}

		[Fact]
		public void ZennoRoRegistersWithTheKeySetAndIsRefused()
		{
			Dictionary<string, string> settings = Settings();
			settings["LicenseKey"] = "ABCD2345EFGH6789JKLMNPQRSTUVWXYZ";
			CallHomeTwice(settings, "LOG Called ELS Server to Get New License from CronJobMSGID_9035A07");
			Assert.Contains("LOG Supplied MLK is not valid", ZennoRoRuns()[0]);
			// The key is refused by the licence code itself: nothing reaches the licence server.
			Assert.DoesNotContain("refused", File.ReadAllText(Path.Combine(dir, "els.out")));
		}

		[Fact]
		public void ZennoRoRenewsWithoutAKeyAndIsRefused()
		{
			CallHomeTwice(Settings(), "LOG Called ELS Server to Get ReNew License from CronJobLicense data not valid. Renew license.");
			Assert.Contains(ZennoRoRuns()[0], m => m.StartsWith("LOG License data is not valid-----"));
			Assert.DoesNotContain("refused", File.ReadAllText(Path.Combine(dir, "els.out")));
		}

		[Fact]
		public void LogArchiveReadsItsSettingsAndLogsWhatItCannotReach()
		{
			Assert.Equal(0, Harness.Run(dir, Settings(), "mono '" + Harness.Bin + "/LogArchiveUtility.exe'"));
			string[] errors = Directory.GetFiles(Path.Combine(dir, "install", "Logs", "LogArchiveErr"), "Err*");
			Assert.Single(errors);
			string[] lines = File.ReadAllLines(errors[0]);
			Assert.Equal("Archive Files :", lines[1]);
			Assert.Contains("Snix_", lines[2]);
		}
	}
}
