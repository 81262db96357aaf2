using System;
using System.Collections;
using System.Security.Principal;
using System.Threading;
using Microsoft.Win32.Security;
using Minonex.Lib.Backend;
using Minonex.WVH;

namespace Minonex.Lib.Security
{
	/// <summary>
	/// A logon of one of the machine's accounts (LogonUser on Windows). The password is checked by
	/// binding to the directory as the user (UserUtil); a wrong one, or none, throws
	/// BadUserPasswordException. Token is a handle of this logon (Win32.DuplicateToken makes more,
	/// Win32.CloseHandle ends them). Under Mono everything runs as the process, so impersonating a
	/// token keeps the process's identity and makes the token's user this thread's
	/// CurrentPrincipal, whose roles are MACHINE\group for each of the user's groups.
	/// </summary>
	public class Logon : IDisposable
	{
		static readonly Hashtable users = Hashtable.Synchronized(new Hashtable());
		// Handles start above any uid, which is what a process token is under Mono.
		static int lastHandle = 0x40000000;
		[ThreadStatic] static IPrincipal current;

		IntPtr token;

		public Logon(string user, string password) : this(null, user, password)
		{
		}

		/// <summary>domain is not used: the accounts are this machine's.</summary>
		public Logon(string domain, string user, string password)
		{
			if (string.IsNullOrEmpty(password) || !UserUtil.CheckPassword(user, password))
				throw new BadUserPasswordException();
			token = NewHandle(user);
		}

		public IntPtr Token
		{
			get { return token; }
		}

		public void Dispose()
		{
			Win32.CloseHandle(token);
			token = IntPtr.Zero;
		}

		/// <summary>
		/// Acts as the token's user: runs on as the process (the returned context's Undo returns to
		/// it) with the user as CurrentPrincipal. A token that is no logon's stands for the process.
		/// </summary>
		public static WindowsImpersonationContext ImpersonateUser(IntPtr token)
		{
			current = Principal(UserOf(token) ?? Environment.UserName);
			return WindowsIdentity.Impersonate(WindowsIdentity.GetCurrent().Token);
		}

		/// <summary>The user this thread last impersonated, else the process's account.</summary>
		public static IPrincipal CurrentPrincipal
		{
			get { return current ?? Principal(Environment.UserName); }
		}

		static IPrincipal Principal(string user)
		{
			string[] roles = UserUtil.GetGroups(user);
			for (int i = 0; i < roles.Length; i++)
				roles[i] = Environment.MachineName + "\\" + roles[i];
			return new GenericPrincipal(new GenericIdentity(user, "LDAP"), roles);
		}

		internal static IntPtr NewHandle(string user)
		{
			IntPtr handle = new IntPtr(Interlocked.Increment(ref lastHandle));
			users[handle] = user;
			return handle;
		}

		/// <summary>The user of a logon's handle; null for any other token.</summary>
		internal static string UserOf(IntPtr handle)
		{
			return (string)users[handle];
		}

		internal static void CloseHandle(IntPtr handle)
		{
			users.Remove(handle);
		}
	}
}
