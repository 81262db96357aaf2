using System;
using Minonex.ProvEngine.WWP;

namespace Minonex.ProvEngine.Status
{
	/// <summary>
	/// The engine's status probe that 005's watchdog runs (InstallPath/pe/ProvEngine/provenginestatus):
	/// asks the engine host whether it is alive; exit 0 when it answers, 1 when it fails. A hung
	/// engine hangs this program, which the watchdog treats as the engine needing a restart.
	/// </summary>
	class ProvEngineStatus
	{
		static int Main(string[] args)
		{
			try
			{
				object answer = new MinonexProvEngineService().Invoke(null, null, null, Guid.NewGuid(), "CheckIfAlive");
				Console.WriteLine(answer);
				return "Alive".Equals(answer) ? 0 : 1;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}
	}
}
