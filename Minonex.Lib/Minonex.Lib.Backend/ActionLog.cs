/*
 * Hands action-log entries to the IActionLogger set with SetLogger, turning arguments into strings
 * on the way. With no logger set, begins and log entries go to LocalLog instead, while ends,
 * description resets and field settings are dropped. Callers pair each begin with an end so the
 * logger can nest actions under the main one.
 */
using System;
using System.Linq;

namespace Minonex.Lib.Backend
{
	/// <summary>Levels of the action log; lower is more important. Several spellings, one value.</summary>
	public enum LogLevel
	{
		Error = 0,
		/// <summary>
		/// As the aliases share a value, parsing any spelling, such as "WARN", gives Warning.
		/// </summary>
		Warning = 1, WARNING = Warning, WARN = Warning,
		Info = 2, INFO = Info,
		Verbose = 3,
		MostVerbose = 4,
		Debug = 5
	}

	/// <summary>What ActionLog hands its entries to (the engine's PELogger implements it): a main action per engine call, nested actions and entries under it.</summary>
	public interface IActionLogger
	{
		void BeginMainAction(string username, int working_uid, int real_uid, Guid actionID, int nestlevel, string description, params string[] args);
		void EndMainAction();
		void ResetMainActionDescription(string description, params string[] args);
		void SetMainActionField(string field, object value);
		void BeginAction(LogLevel level, string description, params string[] args);
		void EndAction();
		void Log(LogLevel level, string description, params string[] args);
		void UpdateDescriptionOfParent(string description, params string[] args);
	}

	/// <summary>
	/// The action log as the code calls it. Entries go to the logger set with SetLogger; until
	/// one is set, to LocalLog.
	/// </summary>
	public static class ActionLog
	{
		/// <summary>
		/// One logger for every thread, replaced without a lock; null until SetLogger is called.
		/// </summary>
		private static IActionLogger logger;

		public static void SetLogger(IActionLogger actionLogger)
		{
			logger = actionLogger;
		}

		public static void BeginMainAction(string username, int workingOUID, int realOUID, Guid actionID, int nestLevel, string description, params object[] args)
		{
			// Without a logger the user, the two ids and the nest level are lost: LocalLog gets
			// only the description and the raw arguments.
			if (logger != null) logger.BeginMainAction(username, workingOUID, realOUID, actionID, nestLevel, description, Strings(args));
			else LocalLog.Write("ACTION BEGIN", description, args);
		}

		public static void EndMainAction()
		{
			// Nothing to do without a logger, as LocalLog writes no end marks.
			if (logger != null) logger.EndMainAction();
		}

		public static void ResetMainActionDescription(string description, params object[] args)
		{
			if (logger != null) logger.ResetMainActionDescription(description, Strings(args));
		}

		public static void SetMainActionField(string field, object value)
		{
			if (logger != null) logger.SetMainActionField(field, value);
		}

		public static void BeginAction(LogLevel level, string description, params object[] args)
		{
			// The level is dropped on the LocalLog path; every nested begin reads like a main one.
			if (logger != null) logger.BeginAction(level, description, Strings(args));
			else LocalLog.Write("ACTION BEGIN", description, args);
		}

		public static void EndAction()
		{
			if (logger != null) logger.EndAction();
		}

		public static void UpdateDescriptionOfParent(string description, params object[] args)
		{
			if (logger != null) logger.UpdateDescriptionOfParent(description, Strings(args));
		}

		public static void Log(LogLevel level, string description, params object[] args)
		{
			Write(level, description, args);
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
			// Read once into a local, so a SetLogger(null) between the check and the call cannot
			// leave a null to call through.
			IActionLogger current = logger;
			if (current != null)
				current.Log(level, description, Strings(args));
			else
				LocalLog.Write(level == LogLevel.Error ? "ACTION ERR" : level == LogLevel.Warning ? "ACTION WARN" : "ACTION INFO", description, args);
		}
	
		private static string[] Strings(object[] args)
		{
			// A null array gives no strings; null arguments stay null and others use ToString, so
			// (5, null) becomes ["5", null].
			return (args ?? new object[0]).Select(a => a == null ? null : a.ToString()).ToArray();
		}
	}
}
