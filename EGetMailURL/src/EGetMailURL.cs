/*
 * Checks that exactly one domain-name argument was given, then returns IMAILPlugin.GetMailURL's
 * result for it as the process exit code.
 */
using System;

namespace EGetMailURL
{
    class EGetMailURL
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Out.WriteLine("Usage: EGetMailURL DomainName");
                // A wrong argument count prints the usage line and exits with code 1.
                return 1;
            }

            return IMAILPlugin.IMAILPlugin.GetMailURL(args[0]);
        }
    }
}
