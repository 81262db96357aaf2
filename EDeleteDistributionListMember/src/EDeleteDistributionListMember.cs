/*
 * Command-line tool that forwards a domain, list name and member address to the plugin's delete
 * call.
 */
using System;
using IMAILPlugin;

namespace EDeleteDistributionListMember
{
	class EDeleteDistributionListMember
	{
		[STAThread]
		static int Main(string[] args)
		{
			if ((args.Length != 3))
			{
				Console.Out.WriteLine("Usage: EDeleteDistributionListMember DomainName DistributionListName DistributionListMemberEmailAddress");
				return 1;
			}

			// The plugin's result becomes the process exit code.
			return IMAILPlugin.IMAILPlugin.DeleteDistributionListMember(args[0], args[1], args[2]);
		}
    }
}
