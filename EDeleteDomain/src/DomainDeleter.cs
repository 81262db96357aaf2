/*
 * Deletes the one domain named on the command line; the plugin's return value becomes the exit
 * code.
 */
using System;
using IMAILPlugin;
namespace EDeleteDomain
{
	class DomainDeleter
	{
		[STAThread]
		static int Main(string[] args)
		{
			// Zero or several arguments print usage and exit with 1.
			if (args.Length != 1) 
			{
				Console.WriteLine("Usage: EDeleteDomain DomainName");
				return 1;
			}
			return IMAILPlugin.IMAILPlugin.DeleteDomain(args[0]);
		}
	}
}
