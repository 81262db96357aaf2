/*
 * Builds two paths from the arguments, passes them to the plugin's mailbox export-import call and
 * exits with its result.
 */
using System;
using IMAILPlugin;

namespace EPostImportDomain
{
	internal class MailboxImporter
	{
		[STAThread]
		static int Main(string[] args)
		{
			// Any argument count other than exactly twelve prints usage and exits with 1.
			if(args.Length != 12)
			{
				System.Console.Out.WriteLine("Usage: EPostImportDomain DomainName MailRootDirectory ExportDataLocation AdminUserName EnableMailinglists EnableDomainAliases EnableDistributionLists EnableSpamFilters EnableUserAliases EnableForwards EnableAutoresponders EnableWebAccess");
				return 1;
			}

			string strPath = System.String.Format("{0}\\{1}", args[2], args[3]);
			// With mail root D:\Mail and fourth argument admin, this gives D:\Mail\Users\admin.
			string strDomainPath = System.String.Format("{0}\\Users\\{1}", args[1], args[3]);

			return IMAILPlugin.IMAILPlugin.ExportImportMailbox(strPath, strDomainPath);
		}
	}
}
