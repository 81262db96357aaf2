/*
 * Command-line entry point that checks for at least four arguments, runs a suspend operation
 * through its base class, and turns the outcome into an exit code. The operation's per-object step
 * provisions the object instance with the operation's XML data.
 */
using System;
using System.Xml.Xsl;
using Minonex.WinPro.CLI;
using System.Security.Principal;
using Microsoft.Win32;

namespace Minonex.WinPro.CLI
{
	/// <summary>
	/// Command-line operation that suspends an object.
	/// </summary>
	public class OperationSuspendObj : Operation
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public OperationSuspendObj() : base()
		{
		}

		/// <summary>
		/// Provision the object instance with the operation's XML data.
		/// </summary>
		protected override void PerformOperationOnObject()
		{
            LocalLog.Log("Inside suspendobj PerformOperationOnObject");
			ObjectInstance.Provision(XMLData);
		}
	}

    internal class SuspendObject
    {
        [STAThread]
        static int Main(string[] args)
        {
            // With fewer than four arguments (for example three), usage is printed and 1 is
            // returned before any operation object is created.
            if (args.Length < 4)
            {
                Console.WriteLine(Minonex.WinPro.CLI.Usage.OperationSuspendObjUsage());
                return (1);  /* 1 = Failure */
            }

            OperationSuspendObj objSuspend = new OperationSuspendObj();

            try
            {
                objSuspend.PerformOperation(args);
                return (0);  /* 0 = Success */
            }
            catch (UsageException)
            {
                // A usage error from the operation prints the same usage text as a short argument
                // list.
                Console.WriteLine(Minonex.WinPro.CLI.Usage.OperationSuspendObjUsage());
                return (1);  /* 1 = Failure */
            }
            catch
            {
				// Any other exception is swallowed without output, so the caller sees only exit
				// code 1.
				return (1);  /* 1 = Failure */
            }
        }
    }
}
