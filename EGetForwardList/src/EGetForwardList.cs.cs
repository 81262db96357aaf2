/*
 * Checks for exactly two arguments, domain then user, and returns IMAILPlugin.GetForwardList's
 * result as the exit code; otherwise prints usage and exits with 1.
 */
using System;

namespace EGetForwardList
{
	class EGetForwardList
	{
		[STAThread]
		static int Main(string[] args)
		{
			// 引数チェック
			if( 2 != args.Length )
			{
				Console.Out.WriteLine("Usage: EGetForwardList DomainName UserName");
				return 1;
			}

			IMAILPlugin.ForwardAddress[] fwdaddr = null;

			//転送情報を標準出力へ転送する
			return IMAILPlugin.IMAILPlugin.GetForwardList( args[0], args[1], ref fwdaddr );
		}
	}
}
