/*
 * Deletes one mailing list in a domain by passing both arguments to IMAILPlugin and exiting with
 * its result.
 */
using System ;
using IMAILPlugin ;

namespace EDeleteMailingList {
	class EDeleteMailingList {
		[STAThread]
		static int Main(string [] args) {
	    // Any other argument count prints usage and exits with 1 before anything is deleted.
	    if (args.Length != 2) {
				Console.Out.WriteLine("Usage: EDeleteMailingList DomainName MailingListName");
				return 1;
			}

			return IMAILPlugin.IMAILPlugin.DeleteMailingList(args[0], args[1]);
		}
	}
}
