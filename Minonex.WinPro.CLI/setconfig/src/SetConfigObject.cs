/*
 * Console entry point for the set-config command: it checks the argument count, runs the operation
 * on the raw arguments, and turns the outcome into exit code 0 on success or 1 on any failure.
 */
using System;

namespace Minonex.WinPro.CLI
{
    internal class SetConfigObject
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.WriteLine(Usage.OperationSetConfigUsage());
                return 1;
            }
            OperationSetConfig operation = new OperationSetConfig();
            try
            {
                operation.PerformOperation(args);
            }
            catch (UsageException)
            {
                Console.WriteLine(Usage.OperationSetConfigUsage());
                return 1;
            }
            catch
            {
                return 1;
            }

            return 0;
        }
    }
    
}
