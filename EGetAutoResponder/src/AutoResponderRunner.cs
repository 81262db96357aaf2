/*
 * Console entry that passes a domain and user name to IMAILPlugin.GetAutoResponder and exits with
 * its result.
 */
using System;
using IMAILPlugin;

namespace EGetAutoResponder
{
	class AutoResponderRunner
	{

		[STAThread]
		static int Main(string[] args)
		{
			if(args.Length != 2)
			{
				Console.Out.WriteLine("Usage: EGetAutoResponder DomainName UserName");
				// Any other argument count prints usage and exits with 1.
				return 1;
			}

			return IMAILPlugin.IMAILPlugin.GetAutoResponder(args[0], args[1]);

		}
	}
}
