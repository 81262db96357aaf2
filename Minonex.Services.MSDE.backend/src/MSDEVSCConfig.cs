using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.MSDE.backend
{
	/// <summary>
	/// Configuration of a site's MSDE component (MSDEVirtualServiceComponent.config); the
	/// component keeps all it needs in the site and service data, so it declares no values.
	/// </summary>
	public interface MSDEVSCConfig : IPluginConfig {}
}
