using System;
using IMAILPlugin;

namespace EAddUserAlias
{
	/// <summary>
	/// Command-line wrapper whose exit code is the plugin's result, or 1 on wrong argument count.
	/// </summary>
	class UserAliasCli
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			// Exactly three arguments are required, in order: domain, user, alias.
			if (args.Length != 3)
			{
				Console.Out.WriteLine ("Usage: EAddUserAlias DomainName UserName UserAlias");
				return 1;
			}

			// The plugin's return value becomes the process exit code unchanged.
			return IMAILPlugin.IMAILPlugin.AddUserAlias(args[0],args[1],args[2]);
		}
	}
}
