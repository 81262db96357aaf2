// Stand-in for the COM+ catalog (COMAdmin.COMAdminCatalogClass of the interop over comadmin.dll,
// ProgID "COMAdmin.COMAdminCatalog"), a Windows host that can't be had here.
// It holds only what the project calls (005: ShutdownApplication, StartApplication) and records
// each call as one line "<UTC time ISO 8601> TAB <Shutdown|Start> TAB <application>",
// written to stdout and appended to the file named by the environment variable
// COMADMIN_STANDIN_LOG (no file when it is unset or empty).
using System;
using System.IO;

namespace COMAdmin
{
	public class COMAdminCatalogClass
	{
		static readonly object Gate = new object();

		public void ShutdownApplication(string bstrApplIdOrName)
		{
			Record("Shutdown", bstrApplIdOrName);
		}

		public void StartApplication(string bstrApplIdOrName)
		{
			Record("Start", bstrApplIdOrName);
		}

		static void Record(string action, string application)
		{
			if (string.IsNullOrEmpty(application))
				throw new ArgumentException("No application named", "bstrApplIdOrName");
			string line = string.Format("{0:o}\t{1}\t{2}", DateTime.UtcNow, action, application);
			Console.Out.WriteLine(line);
			string file = Environment.GetEnvironmentVariable("COMADMIN_STANDIN_LOG");
			if (string.IsNullOrEmpty(file)) return;
			lock (Gate)
			{
				string dir = Path.GetDirectoryName(Path.GetFullPath(file));
				Directory.CreateDirectory(dir);
				File.AppendAllText(file, line + Environment.NewLine);
			}
		}
	}
}
