// Stand-in for the machine-control layer of the hosting servers, which can't be had here: the IIS
// metabase (start/stop of a web site instance; virtual directories, applications and their
// properties, kept in this process by path), the provisioning-engine hosts (MPF) and server
// reboots. Each such request is recorded as one line "<UTC time> TAB <action> TAB <arguments>" on
// standard error and in the file named by the environment variable HOSTCONTROL_LOG (none when unset).
// ServerManager.ExecuteCommand runs the command for real.
using System;
using System.Collections;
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

		// Metabase path (lower case) -> its properties.
		static readonly Hashtable nodes = new Hashtable();

		public static void CreateVirtualDir(string parent, string name, string keyType, string path)
		{
			HostRecord.Write("CreateVirtualDir", parent, name, keyType, path);
			lock (nodes)
			{
				if (nodes.ContainsKey((parent + "/" + name).ToLower())) throw new InvalidOperationException(parent + "/" + name + " exists");
				nodes[(parent + "/" + name).ToLower()] = new Hashtable { { "KeyType", keyType }, { "Path", path } };
			}
		}

		public static void RemoveVirtualDir(string parent, string name, string keyType)
		{
			HostRecord.Write("RemoveVirtualDir", parent, name, keyType);
			lock (nodes) nodes.Remove((parent + "/" + name).ToLower());
		}

		public static void CreateApplication(string path, string name)
		{
			HostRecord.Write("CreateApplication", path, name);
			SetProperties(path, new Hashtable { { "AppFriendlyName", name }, { "AppRoot", path } });
		}

		/// <summary>The properties named that the node at path holds (a missing one: null); a missing node throws.</summary>
		public static Hashtable GetProperties(string path, string[] names)
		{
			lock (nodes)
			{
				Hashtable node = (Hashtable)nodes[path.ToLower()];
				if (node == null) throw new InvalidOperationException(path + " not found");
				Hashtable result = new Hashtable();
				foreach (string n in names) result[n] = node[n];
				return result;
			}
		}

		public static void SetProperties(string path, Hashtable properties)
		{
			HostRecord.Write("SetProperties", path, string.Join(",", new ArrayList(properties.Keys).ToArray()));
			lock (nodes)
			{
				Hashtable node = (Hashtable)nodes[path.ToLower()];
				if (node == null) throw new InvalidOperationException(path + " not found");
				foreach (DictionaryEntry e in properties) node[e.Key] = e.Value;
			}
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

		/// <summary>Sets an environment variable of this process (and so of the programs it starts).</summary>
		public static void SetEnv(string name, string value) { Environment.SetEnvironmentVariable(name, value); }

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
