/*
 * Passes a domain and distribution list name from the command line to the IMAIL plugin's member
 * lookup.
 */
using System;

namespace EGetDistributionListMemberList
{
  class EDeleteDistributionListMember
  {
    [STAThread]
    static int Main(string[] args)
    {
      if (args.Length != 2) 
      {
        Console.Out.WriteLine("Usage: EGetDistributionListMemberList DomainName DistributionListName");
        return 1;
      }

      IMAILPlugin.DistributionListMember[] members = null;
      // The plugin's return value becomes the process exit code.
      return IMAILPlugin.IMAILPlugin.GetDistributionListMemberList(args[0], args[1], ref members);
    }
  }
}
