/*
 * Checks for exactly seven arguments, builds a source mailbox path and a destination user folder
 * from them, and returns the plugin's import result as the exit code.
 */
namespace EPostImportUser
{
    using System;

    class UserMailboxImporter
    {
        [STAThread]
        static int Main(string[] args)
        {
            // Check parameters numer
            if (args.Length != 7)
            {
                System.Console.Out.WriteLine( 
					@"Usage: EPostImportUser DomainName UserName MailRootDirectory ExportDataLocation UserEnableForwards UserEnableAutoresponders UserEnableWebAccess");
                // Exit code 1 means a wrong argument count.
                return 1;
            }

            string sourcePath = string.Format(@"{0}\mailbox", args[3]);
            // For example, mail root C:\Mail and user bob give C:\Mail\Users\bob.
            string destinationPath = string.Format(@"{0}\Users\{1}", args[2], args[1]);

            int result = IMAILPlugin.IMAILPlugin.ExportImportMailbox( sourcePath, destinationPath );
            
            return result;
        }
    }
}
