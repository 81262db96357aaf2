/*
 * Passes exactly four command-line arguments to IMAILPlugin.SetAutoResponder and returns its
 * result as the exit code.
 */
using System;

namespace ESetAutoResponder
{
	internal class AutoResponderProgram
	{
		[STAThread]
		private static int Main(string[] args)
		{
			// Any other argument count prints usage and exits with 1.
			if(args.Length != 4)
			{
				System.Console.Out.WriteLine("Usage: ESetAutoResponder DomainName UserName Subject Message");
				return 1;
			}

			return IMAILPlugin.IMAILPlugin.SetAutoResponder(args[0], args[1], args[2], args[3]);
		}
	}
}
