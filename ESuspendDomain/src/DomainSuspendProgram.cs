using System;
using IMAILPlugin;

namespace ESuspendDomain
{
	class DomainSuspendProgram
	{
		[STAThread]
		static int Main(string[] args)
		{
			// Exactly one argument, the domain name, is accepted; any other count prints usage and
			// exits 1.
			if ( args.Length != 1 )
			{
				System.Console.Out.WriteLine("Usage: ESuspendDomain DomainName");
				return 1;
			}
			// The process exit code is SuspendDomain's return value, passed through unchanged.
			return IMAILPlugin.IMAILPlugin.SuspendDomain(args[0]);
		}	
	}
}
