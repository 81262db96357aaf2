/*
 * Resumes the domain named by the sole argument, exiting with ResumeDomain's returned code.
 */
using System;

namespace DravaTro
{
	class DomainResumer
	{
		[STAThread]
		static int Main(string[] args)
		{
			if(args.Length != 1)
			{
				Console.Out.WriteLine("Usage: DravaTro DomainName");
				// Exit code 1 means the argument count was wrong.
				return 1;
			}
			return IMAILPlugin.IMAILPlugin.ResumeDomain(args[0]);
		}
	}
}
