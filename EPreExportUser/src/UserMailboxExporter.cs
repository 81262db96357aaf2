/*
 * Validates that exactly seven arguments were given, builds the user's mailbox directory and a
 * mailbox export folder, and returns the plugin's result as the exit code.
 */
using System;

namespace EPreExportUser {
	class UserMailboxExporter {
		[STAThread]
		static int Main(string[] args) {
			if (args.Length != 7) {
				// Usage: EPreExportUser DomainName UserName MailRootDirectory ExportDataLocation UserEnableForwards UserEnableAutoresponders UserEnableWebAccess
				System.Console.Out.WriteLine("Usage: EPreExportUser DomainName UserName MailRootDirectory ExportDataLocation UserEnableForwards UserEnableAutoresponders UserEnableWebAccess");
				return 1;
			}
			// For example, mail root C:\Mail and user bob give C:\Mail\Users\bob.
			string userDirectory      = string.Format("{0}\\Users\\{1}", args[2], args[1]);
			string destinationRootDir = string.Format("{0}\\mailbox", args[3]);
			return IMAILPlugin.IMAILPlugin.ExportImportMailbox(userDirectory, destinationRootDir);
		}
	}
}
