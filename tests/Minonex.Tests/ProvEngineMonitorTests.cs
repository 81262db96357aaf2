/*
 * Runs MinonexProvEngineMonitor.CheckApplication against throwaway shell scripts written into a
 * fresh temporary folder for each test. The constructor points the COM+ catalog's record file and
 * Mono's local Event Log into that folder, and Dispose clears both variables and deletes the
 * folder. The assertions then read back the catalog record lines and the Application log to see
 * whether the engine was restarted and what was logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Minonex.ProvEngineMonitor;
using Xunit;

namespace Minonex.Tests
{
	// 005's check routine on a status program that hangs, answers, or is missing; the COM+ catalog is the
	// COMAdmin stand-in (its record file) and the Event Log is Mono's local one in a fresh folder.
	public class ProvEngineMonitorTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own folder; the GUID in
		/// "N" form keeps names from colliding.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "pemon-" + Guid.NewGuid().ToString("N"));
		readonly string catalogLog;

		public ProvEngineMonitorTests()
		{
			Directory.CreateDirectory(dir);
			catalogLog = Path.Combine(dir, "comadmin.log");
			// Catalog calls are appended to this file, and CatalogCalls reads them back.
			Environment.SetEnvironmentVariable("COMADMIN_STANDIN_LOG", catalogLog);
			// The "local:" form makes Mono's EventLog keep its logs as files under the given
			// folder.
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(dir, "eventlog"));
		}

		public void Dispose()
		{
			// Cleared so that later code in the same process does not write into the deleted
			// folder.
			Environment.SetEnvironmentVariable("COMADMIN_STANDIN_LOG", null);
			Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
			Directory.Delete(dir, true);
		}

		string StatusProgram(string body)
		{
			string path = Path.Combine(dir, "ProvEngineStatus-" + Guid.NewGuid().ToString("N") + ".exe");
			// The body runs under sh: "exit 0" answers at once, while a body ending in sleep hangs
			// past the check's limit.
			File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
			// The script must be executable before the monitor starts it, so this waits for chmod
			// to finish.
			Process.Start("chmod", "+x " + path).WaitForExit();
			return path;
		}

		string[] CatalogCalls()
		{
			// Each record line loses everything up to its first tab, so
			// "x\tShutdown\tMinonexProvisionEngine" becomes "Shutdown\tMinonexProvisionEngine".
			// With no tab, IndexOf gives -1 and Substring(0) keeps the whole line. A missing file
			// means no call was made.
			return File.Exists(catalogLog) ? File.ReadAllLines(catalogLog).Select(l => l.Substring(l.IndexOf('\t') + 1)).ToArray() : new string[0];
		}

		[Fact]
		public void HungStatusProgramRestartsTheEngineAndIsKilled_AnAnsweringOneDoesNot()
		{
			// The script exits well inside the 5 s limit, so nothing is restarted.
			MinonexProvEngineMonitor.CheckApplication(TimeSpan.FromSeconds(5), StatusProgram("exit 0"));
			Assert.Empty(CatalogCalls());

			string pidFile = Path.Combine(dir, "pid");
			// $$ is the shell's pid, and exec replaces the shell with sleep under that same pid,
			// so the pid file names the process that must be killed; 500 ms is far below sleep's
			// 60 s.
			MinonexProvEngineMonitor.CheckApplication(TimeSpan.FromMilliseconds(500), StatusProgram("echo $$ > " + pidFile + "; exec sleep 60"));
			// A hang gives exactly two calls, Shutdown and then Start.
			Assert.Equal(new[] { "Shutdown\tMinonexProvisionEngine", "Start\tMinonexProvisionEngine" }, CatalogCalls());

			// The hung checker must not outlive the check (gone, or a zombie waiting to be reaped).
			string stat = "/proc/" + File.ReadAllText(pidFile).Trim() + "/stat";
			// Polls at most 20 times at 100 ms (about 2 s) until /proc/<pid>/stat is gone or shows
			// state Z, which follows the ") " that closes the command name.
			for (int i = 0; i < 20 && File.Exists(stat) && !File.ReadAllText(stat).Contains(") Z "); i++)
				System.Threading.Thread.Sleep(100);
			Assert.True(!File.Exists(stat) || File.ReadAllText(stat).Contains(") Z "), "hung status program still running");
		}

		[Fact]
		public void MissingStatusProgramIsLoggedAndRestartsNothing()
		{
			string missing = Path.Combine(dir, "pe", "ProvEngineStatus.exe");
			MinonexProvEngineMonitor.CheckApplication(TimeSpan.FromSeconds(1), missing);

			Assert.Empty(CatalogCalls());
			EventLogEntry[] entries = new EventLog("Application").Entries.Cast<EventLogEntry>().ToArray();
			Assert.Contains(entries, e => e.Source == "ProvEngineMonitor" && e.EntryType == EventLogEntryType.Warning
				&& e.Message.Contains("failed to check status") && e.Message.Contains(missing));
		}
	}
}
