using System;

namespace SoldaLia
{
	class PluginInstallChecker
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static int Main(string[] args)
		{
			// Any argument is rejected, so the exit code only reports installation state.
			if (args.Length != 0)
			{
				Console.Out.WriteLine("Usage: SoldaLia");
				return 1;
			}

			// The plugin's IsInstalled result becomes the process exit code unchanged.
			return IMAILPlugin.IMAILPlugin.IsInstalled();
		}
	}
}
