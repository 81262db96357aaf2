/*
 * Declares a single generic call that carries credentials, a child value, an action ID, a method
 * name and its arguments.
 */
using System;

namespace Minonex.ProvEngine.WWP
{
	public interface IMinonexProvEngineService
	{
		/// <summary>
		/// The result is untyped, so callers must cast it themselves.
		/// </summary>
		object Invoke(string username, string password, string child, Guid actionID, string method, params object[] parameters);
	}
}
