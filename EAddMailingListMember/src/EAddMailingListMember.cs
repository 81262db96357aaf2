/*
 * Adds one mailing-list member by passing four command-line arguments to the plugin and returning
 * its result as the exit code.
 */
using IMAILPlugin;
using System;

namespace EAddMailingListMember
{
    class EAddMailingListMember
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Any other argument count prints usage and exits with 1 without calling the plugin.
            if (args.Length != 4)
            {
                Console.Out.WriteLine("Usage: EAddMailingListMember DomainName MailingListName MailingListMemberName MailingListMemberEmailAddress");
                return 1;
            }

            return IMAILPlugin.IMAILPlugin.AddMailingListMember( args[0], args[1], args[2], args[3] );
        }
    }
}
