using System;
using IMAILPlugin;

namespace EDeleteDistributionList
{
	class EDeleteDistributionList
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			// Exactly two arguments required; any other count prints usage and exits with 1.
			if ( args.Length != 2 )
			{
				Console.Out.WriteLine("Usage: EDeleteDistributionList DomainName DistributionListName");
				return 1;
			}

			// Exit code is the plugin's result, so scripts see the delete outcome directly.
			return IMAILPlugin.IMAILPlugin.DeleteDistributionList(args[0], args[1]);
		}
	}
}
