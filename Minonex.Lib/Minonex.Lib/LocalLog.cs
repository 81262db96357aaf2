using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Minonex.Lib.Backend;

namespace Minonex.Lib
{
	/// <summary>
	/// The program's own log file: {InstallPath}Logs/{program}.log, InstallPath read from
	/// HKLM\SOFTWARE\Minonex\WEBppliance; without it the current folder. Logging never throws.
	/// </summary>
	public static class LocalLog
	{
		private static readonly object sync = new object();
		private static string file;
		private static string prefix = "";
		private static LogLevel level = LogLevel.Debug;

		/// <summary>Sets the level above which entries are dropped, and the log file: path, or {InstallPath}Logs/{prefix}{program}.log.</summary>
		public static void Init(LogLevel maxLevel, string path, string filePrefix)
		{
			lock (sync)
			{
				level = maxLevel;
				prefix = filePrefix ?? "";
				file = path;
			}
		}

		public static void Log(LogLevel entryLevel, string message, params object[] args)
		{
			if (entryLevel <= level)
				Write(entryLevel.ToString().ToUpper(), message, args);
		}

		public static void Error(string message, params object[] args)
		{
			Write("ERROR", message, args);
		}

		public static void Log(string message, params object[] args)
		{
			Write("LOG", message, args);
		}

		public static void Info(string message, params object[] args)
		{
			if (level >= LogLevel.Info)
				Write("INFO", message, args);
		}

		/// <summary>
		/// A message with "{0}" is a format for args; otherwise the non-empty args (the callers
		/// pass e.g. an exception's message there) are appended.
		/// </summary>
		internal static string Format(string message, object[] args)
		{
			message = message ?? "";
			if (args == null || args.Length == 0)
				return message;
			if (message.Contains("{0"))
			{
				try { return string.Format(message, args); }
				catch (FormatException) { }
			}
			string[] extra = args.Where(a => a != null && a.ToString() != "").Select(a => a.ToString()).ToArray();
			return extra.Length == 0 ? message : message + " : " + string.Join(" | ", extra);
		}

		internal static void Write(string level, string message, object[] args)
		{
			try
			{
				string line = string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2} {3}{4}",
					DateTime.Now, Process.GetCurrentProcess().Id, level, Format(message, args), Environment.NewLine);
				lock (sync)
				{
					if (file == null)
						file = LogFile();
					File.AppendAllText(file, line);
				}
			}
			catch (Exception)
			{
			}
		}

		private static string LogFile()
		{
			string root = RegistryManager.GetValue(Registry.LocalMachine, @"SOFTWARE\Minonex\WEBppliance", "InstallPath");
			if (string.IsNullOrEmpty(root))
				root = Directory.GetCurrentDirectory();
			string dir = Path.Combine(root, "Logs");
			Directory.CreateDirectory(dir);
			string program = AppDomain.CurrentDomain.FriendlyName;
			if (program.EndsWith(".exe", StringComparison.OrdinalIgnoreCase) || program.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
				program = program.Substring(0, program.Length - 4);
			return Path.Combine(dir, prefix + program + ".log");
		}
	}
}
