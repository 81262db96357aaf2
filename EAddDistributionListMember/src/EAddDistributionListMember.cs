using System;

namespace EAddDistributionListMember
{
    class EAddDistributionListMember
    {
        /// <summary>
        /// Add the specified user to the specified list.
        /// </summary>
        /// <param name="args">Name of the domain, name of the mailing list and name of the member</param>
        /// <returns>1 if the arguments are wrong; otherwise the result of the plugin call</returns>
        [STAThread]
        static int Main(string[] args)
        {
            // Exactly three arguments are required; any other count prints usage and exits with 1.
            if (args.Length != 3)
            {
                Console.Out.WriteLine("Usage: EAddDistributionListMember DomainName DistributionListName DistributionListMemberEmailAddress");
                return 1;
            }

            // Arguments pass through in order (domain, list, member address) with no validation
            // here; the plugin's return value becomes the process exit code.
            return IMAILPlugin.IMAILPlugin.AddDistributionListMember(args[0], args[1], args[2]);
        }
    }
}
