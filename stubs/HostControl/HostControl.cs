// Stand-in for the machine-control layer of the hosting servers, which can't be had here: the IIS
// metabase (start/stop of a web site instance), the provisioning-engine hosts (MPF) and server
// reboots. Each such request is recorded as one line "<UTC time> TAB <action> TAB <arguments>" on
// standard error and in the file named by the environment variable HOSTCONTROL_LOG (none when unset).
// ServerManager.ExecuteCommand runs the command for real.
using System;
using System.Diagnostics;
using System.IO;

namespace Minonex.Lib.Backend
{
	static class HostRecord
	{
		internal static void Write(string action, params object[] args)
		{
			string line = string.Format("{0:o}\t{1}\t{2}", DateTime.UtcNow, action, string.Join(" ", args));
			Console.Error.WriteLine(line);
			string file = Environment.GetEnvironmentVariable("HOSTCONTROL_LOG");
			if (!string.IsNullOrEmpty(file))
				lock (typeof(HostRecord)) File.AppendAllText(file, line + Environment.NewLine);
		}
	}

	public static class MetabaseManager
	{
		public static void StartStopServiceInstance(string server, string service, int instance, bool start, int timeoutSeconds)
		{
			HostRecord.Write(start ? "StartServiceInstance" : "StopServiceInstance", server, service, instance);
		}
	}

	public static class MPFManager
	{
		public static void EnableProvisioningEngine(string server) { HostRecord.Write("EnableProvisioningEngine", server); }
		public static void DisableProvisioningEngine(string server) { HostRecord.Write("DisableProvisioningEngine", server); }
	}

	public static class ServerManager
	{
		public static void RebootServer(string server) { HostRecord.Write("RebootServer", server); }

		/// <summary>Runs command with arguments and returns its exit code, or -1 when it could not run; output gets what it wrote (or why it could not run). The callers read the output, so it always waits for the end.</summary>
		public static int ExecuteCommand(string command, string arguments, out string output, bool wait)
		{
			ProcessStartInfo psi = new ProcessStartInfo(command, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
			Process started;
			try { started = Process.Start(psi); }
			catch (System.ComponentModel.Win32Exception e) { output = e.Message; return -1; }
			using (Process p = started)
			{
				output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
				p.WaitForExit();
				return p.ExitCode;
			}
		}
	}
}
