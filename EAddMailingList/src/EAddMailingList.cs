/*
 * Passes a domain and mailing-list name to AddMailingList and exits with the code it returns.
 */
using System;
using System.Runtime.InteropServices;

namespace EAddMailingList
{
	class EAddMailingList
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length != 2)
			{
				Console.Out.WriteLine("Usage: EAddMailingList DomainName MailingListName");
				// Exit code 1 means the argument count was wrong.
				return 1;
			}

			return IMAILPlugin.IMAILPlugin.AddMailingList(args[0], args[1]);
		}
	}
}
