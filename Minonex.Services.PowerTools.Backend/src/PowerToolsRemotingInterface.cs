using System.Collections;
using Minonex.WVH;

namespace Minonex.Services.PowerTools.Backend
{
	/// <summary>
	/// The power-tools server that works on the site's host: key names the tool's package, conf
	/// is the instance's settings. In appliance mode it runs in the engine's process
	/// (PowerToolsBackendServer).
	/// </summary>
	public interface PowerToolsRemotingInterface
	{
		void Install(string key, SiteInfo site, IDictionary conf);
		void Edit(string key, SiteInfo site, IDictionary conf);
		void Uninstall(string key, SiteInfo site, IDictionary conf);
		void ChangePassword(string key, SiteInfo site, string userName, string password, IDictionary conf);
		void Export(string path, PowerToolInstanceData instance, string key, SiteInfo site);
		void Import(string path, PowerToolInstanceData instance, string key, SiteInfo site);
		IDictionary GetInstanceConfiguration(string key, SiteInfo site);
		void HandleASPNetVersionChange(string key, SiteInfo site, IDictionary conf, bool enable);
	}
}
