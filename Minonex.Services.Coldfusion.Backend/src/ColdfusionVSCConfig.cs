using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.Coldfusion.Backend
{
	/// <summary>
	/// Configuration of a site's ColdFusion component (ColdfusionVirtualServiceComponent.config);
	/// the component reads its site's values from w3svc, so it declares none.
	/// </summary>
	public interface ColdfusionVSCConfig : IPluginConfig {}
}
