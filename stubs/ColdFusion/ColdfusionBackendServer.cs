// Stand-in for the ColdFusion back-end server (the object 001 creates in appliance mode, or reaches
// over Remoting on port 19638) together with the ColdFusion application server it configures: both
// outside code that can't be had here. It keeps, per IIS site (by name), whether ColdFusion is
// installed on it: a file named after the site in the folder named by the environment variable
// COLDFUSION_ROOT (default: coldfusion under the system's temporary folder). Compiled into 001's
// assembly (Minonex.Services.Coldfusion.Backend), whose interface it implements.
using System;
using System.IO;

namespace Minonex.Services.Coldfusion.Backend
{
	public class ColdfusionBackendServer : MarshalByRefObject, ColdfusionRemotingInterface
	{
		static string SiteFile(string site)
		{
			if (string.IsNullOrEmpty(site) || site.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				throw new ArgumentException("Not a site name: " + site);
			string root = Environment.GetEnvironmentVariable("COLDFUSION_ROOT") ?? Path.Combine(Path.GetTempPath(), "coldfusion");
			Directory.CreateDirectory(root);
			return Path.Combine(root, site);
		}

		/// <summary>Installs ColdFusion on the site; installing it again leaves it installed.</summary>
		public void InstallColdfusion(string site)
		{
			File.WriteAllText(SiteFile(site), site + Environment.NewLine);
		}

		/// <summary>Removes ColdFusion from the site; refused where it is not installed.</summary>
		public void UninstallColdfusion(string site)
		{
			string file = SiteFile(site);
			if (!File.Exists(file))
				throw new InvalidOperationException("ColdFusion is not installed on " + site);
			File.Delete(file);
		}
	}
}
