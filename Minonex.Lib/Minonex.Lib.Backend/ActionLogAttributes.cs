using System;

namespace Minonex.Lib.Backend
{
	/// <summary>
	/// Describes the action-log record of an engine or plug-in method (read by
	/// MinonexProvengine.InvokePEMethod and SvcManager.InvokeSvcMethod): its description (a
	/// message id), level and nesting depth.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = true)]
	public class ActionLogAttribute : Attribute
	{
		public readonly string Description;
		public readonly int NestLevel;
		public LogLevel Level { get; protected set; }

		public ActionLogAttribute(string description) : this(description, 0) {}
		public ActionLogAttribute(string description, int nestLevel) { Description = description; NestLevel = nestLevel; Level = LogLevel.Info; }
	}

	public class ActionLogVerboseAttribute : ActionLogAttribute
	{
		public ActionLogVerboseAttribute(string description) : base(description) { Level = LogLevel.Verbose; }
	}

	public class ActionLogInfoAttribute : ActionLogAttribute
	{
		public ActionLogInfoAttribute(string description) : base(description) {}
	}
}
