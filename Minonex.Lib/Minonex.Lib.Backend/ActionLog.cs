using System;
using System.Linq;

namespace Minonex.Lib.Backend
{
	/// <summary>Levels of the action log; lower is more important. Several spellings, one value.</summary>
	public enum LogLevel
	{
		Error = 0,
		Warning = 1, WARNING = Warning, WARN = Warning,
		Info = 2, INFO = Info,
		Verbose = 3,
		MostVerbose = 4,
		Debug = 5
	}

	/// <summary>What ActionLog hands its entries to (the engine's PELogger implements it).</summary>
	public interface IActionLogger
	{
		void Log(LogLevel level, string description, params string[] args);
	}

	/// <summary>
	/// The action log as the code calls it. Entries go to the logger set with SetLogger; until
	/// one is set, to LocalLog.
	/// </summary>
	public static class ActionLog
	{
		private static IActionLogger logger;

		public static void SetLogger(IActionLogger actionLogger)
		{
			logger = actionLogger;
		}

		public static void Info(string description, params object[] args)
		{
			Write(LogLevel.Info, description, args);
		}

		public static void Warn(string description, params object[] args)
		{
			Write(LogLevel.Warning, description, args);
		}

		public static void Err(string description, params object[] args)
		{
			Write(LogLevel.Error, description, args);
		}

		private static void Write(LogLevel level, string description, object[] args)
		{
			IActionLogger current = logger;
			if (current != null)
				current.Log(level, description, (args ?? new object[0]).Select(a => a == null ? null : a.ToString()).ToArray());
			else
				LocalLog.Write(level == LogLevel.Error ? "ACTION ERR" : level == LogLevel.Warning ? "ACTION WARN" : "ACTION INFO", description, args);
		}
	}
}
