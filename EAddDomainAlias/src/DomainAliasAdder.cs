using System;

namespace EAddDomainAlias
{
	class DomainAliasAdder
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			// Exactly two arguments are required: the existing domain name, then the alias.
			if (args.Length != 2) {
				Console.Out.WriteLine("Usage: EAddDomainAlias DomainName DomainAlias");
				return 1;
			}
			// The plugin's return value is passed through unchanged as the process exit code.
			return IMAILPlugin.IMAILPlugin.AddDomainAlias(args[0], args[1]);
		}
	}
}
