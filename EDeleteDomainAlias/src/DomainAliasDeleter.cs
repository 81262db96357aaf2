/*
 * Deletes one alias of a domain through the IMAILPlugin call and returns that call's result as the
 * exit code.
 */
using System;
using IMAILPlugin;

namespace EDeleteDomainAlias
{
	class DomainAliasDeleter
	{
		[STAThread]
		static int Main(string[] args)
		{
			// Any argument count other than two prints usage and exits with 1.
			if(args.Length != 2)
			{
				Console.Out.WriteLine("Usage: EDeleteDomainAlias DomainName DomainAlias");
				return 1;
			}

			return IMAILPlugin.IMAILPlugin.DeleteDomainAlias(args[0], args[1]);
		}
	}
}
