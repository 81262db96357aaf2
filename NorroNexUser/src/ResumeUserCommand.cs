using System;

namespace NorroNexUser
{
	class ResumeUserCommand
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			// Exactly two arguments required; anything else prints usage and exits with 1.
			if(args.Length != 2)
			{
				Console.Out.WriteLine("Usage: NorroNexUser DomainName UserName");
				return 1;
			}

			// Exit code is whatever ResumeUser returns, so callers can tell plugin failures apart.
			return IMAILPlugin.IMAILPlugin.ResumeUser(args[0],args[1]);
		}
	}
}
