namespace Minonex.Services.Coldfusion.Backend
{
	/// <summary>
	/// What a site's ColdFusion component asks of the ColdFusion back-end server (in-process in
	/// appliance mode, else over Remoting): install or remove ColdFusion on an IIS site, by name.
	/// </summary>
	public interface ColdfusionRemotingInterface
	{
		void InstallColdfusion(string site);
		void UninstallColdfusion(string site);
	}
}
