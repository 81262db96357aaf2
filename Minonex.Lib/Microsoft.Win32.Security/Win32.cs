using System;
using Minonex.Lib.Security;

// The token calls of the Win32Security library that the engine uses (DuplicateToken and
// CloseHandle of advapi32/kernel32), on this machine's tokens: a process token (Mono's uid of the
// process) duplicates to itself; a Logon's token duplicates to a new handle of the same logon,
// which lives until closed.
namespace Microsoft.Win32.Security
{
	/// <summary>SECURITY_IMPERSONATION_LEVEL; the engine spells it both ways.</summary>
	public enum SecurityImpersonationLevel
	{
		SecurityAnonymous = 0, Anonymous = SecurityAnonymous,
		SecurityIdentification = 1, Identification = SecurityIdentification,
		SecurityImpersonation = 2, Impersonation = SecurityImpersonation,
		SecurityDelegation = 3, Delegation = SecurityDelegation
	}

	public static class Win32
	{
		public static bool DuplicateToken(IntPtr existingToken, SecurityImpersonationLevel level, ref IntPtr duplicateToken)
		{
			string user = Logon.UserOf(existingToken);
			duplicateToken = user == null ? existingToken : Logon.NewHandle(user);
			return true;
		}

		public static bool CloseHandle(IntPtr handle)
		{
			Logon.CloseHandle(handle);
			return true;
		}
	}
}
