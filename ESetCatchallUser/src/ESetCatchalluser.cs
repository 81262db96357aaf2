/*
 * Checks for exactly two arguments, then passes the domain and address to
 * IMAILPlugin.SetCatchallUser and returns its result as the process exit code.
 */
using System;
using IMAILPlugin;

namespace ESetCatchallUser
{
	// Usage: ESetCatchallUser <DomainName> <CatchallUserEmailAddress>
	internal class ESetCatchallUser
	{
		[System.STAThread()]
		static int Main(String[] args)
		{
			if(args.Length != 2)
			{
				Console.Out.WriteLine("Usage: ESetCatchallUser DomainName CatchallUserEmailAddress");
				// Returns 1 on any other argument count.
				return 1;
			}

			return IMAILPlugin.IMAILPlugin.SetCatchallUser(args[0], args[1]);
		}
	}
}
