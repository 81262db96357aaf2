/*
 * Passes domain and user arguments to IMAILPlugin.DeleteUser and exits with its result.
 */
namespace EDeleteUser
{
	using System;

	class DomainUserDeleter
	{
		[STAThread]
		static int Main(string[] args)
		{
			// Any other argument count prints usage and exits with 1.
			if (2 != args.Length)
			{
				Console.Out.WriteLine("Usage: EDeleteUser DomainName UserName");
				return 1;
			}

			return IMAILPlugin.IMAILPlugin.DeleteUser(args[0], args[1]);
		}
	}
}
