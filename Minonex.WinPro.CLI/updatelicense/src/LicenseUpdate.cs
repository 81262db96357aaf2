/*
 * Validates command-line arguments, then runs the license-update operation; usage errors print or
 * log the usage text and return 1.
 */
using System;

namespace Minonex.WinPro.CLI
{
	class LicenseUpdate
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length < 4 || args[1] != "updatelicense")
			{
				Console.WriteLine(Usage.OperationLicenseUpdate());
				return 1;
			}

			OperationUpdateLicense operation = new OperationUpdateLicense();
			try 
			{
				operation.PerformOperation(args);
				return 0;
			}
			catch(UsageException)
			{
				// Usage problems found during the operation are logged, not printed to the
				// console.
				LocalLog.Log(Usage.OperationLicenseUpdate());
				return 1;
			}
			catch
			{
				return 0;
			}
		}
	}
}
