/*
 * Registers the MSDE service with the hosting framework's ServiceComponent base; the constructor
 * only passes the data on and does not keep the service argument.
 */
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;

namespace Minonex.Services.MSDE.backend
{
	public class MSDEServiceComponent :ServiceComponent
	{
		public MSDEServiceComponent(ServiceComponentData data, IService service) : base(data)
		{
		}
	}
}
