/*
 * Command-line tool that passes a domain and list name to AddDistributionList and returns its
 * result as the exit code.
 */
using System;
using IMAILPlugin;

namespace EAddDistributionList
{
	class EAddDistributionList
	{
		[STAThread]
		static int Main(string[] args)
		{
			// Anything other than two arguments prints usage and exits with 1.
			if (args.Length != 2)
			{
				Console.Out.WriteLine("Usage: EAddDistributionList DomainName DistributionListName");
				return 1;
			}
			
			return(IMAILPlugin.IMAILPlugin.AddDistributionList(args[0], args[1]));
		}
	}
}
