/*
 * Passes a domain name and an IP address from the command line to ChangeDomainIP, and returns its
 * result as the exit code.
 */
using System;
using IMAILPlugin;

namespace EChangeDomainIP
{
    class EChangeDomainIP
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Any argument count other than two prints the usage line and exits with 1.
            if (args.Length != 2)
            {
                Console.Out.WriteLine("Usage: EChangeDomainIP DomainName IPAddress");
                return 1;
            }

            return IMAILPlugin.IMAILPlugin.ChangeDomainIP(args[0], args[1]);
        }
    }
}
