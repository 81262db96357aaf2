/*
 * Checks for exactly three command-line arguments and passes them in order to
 * IMAILPlugin.DeleteForward, whose return value becomes the exit code.
 */
using System;

namespace EDeleteForward
{
	class DeleteForwardCommand
	{
		[STAThread]
		static int Main(string[] args)
		{
			// Any other argument count prints usage and exits with 1 without calling the plugin.
			if (args.Length != 3)
			{
				Console.WriteLine("Usage: EDeleteForward DomainName UserName UserForward");
				return 1;
			}

			return IMAILPlugin.IMAILPlugin.DeleteForward(args[0], args[1], args[2]);
		}
	}
}
