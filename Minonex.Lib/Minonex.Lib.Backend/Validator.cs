namespace Minonex
{
	/// <summary>How much of an object Validator checks: a Dirty object is one the caller changed.</summary>
	public enum DirtyLevel { Clean, Dirty }
}

namespace Minonex.Lib.Backend
{
	/// <summary>Checks an argument the engine is handed before it acts on it.</summary>
	public static class Validator
	{
		public static void Validate(object obj)
		{
			if (obj == null)
				throw new Minonex.WVH.InternalErrorException("Invalid argument: null");
		}

		public static void Validate(object obj, int level) { Validate(obj); }
		public static void Validate(object obj, Minonex.WVH.UpdateMode mode) { Validate(obj); }
		public static void Validate(object obj, Minonex.DirtyLevel level) { Validate(obj); }
	}
}
