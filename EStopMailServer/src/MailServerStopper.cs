/*
 * Console entry point whose process exit code is the result of the plugin's StopMailServer call.
 */
using System;
using IMAILPlugin;

namespace EStopMailServer
{
    class MailServerStopper
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Any argument at all is a usage error and exits with code 1.
            if (args.Length != 0)
            {
                Console.Out.WriteLine("Usage: EStopMailServer");
                return 1;
            }
            return IMAILPlugin.IMAILPlugin.StopMailServer();
        }
    }
}
