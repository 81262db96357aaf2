/*
 * Serves as the admin page base that exposes the virtual service component ID held by VSCGlobals.
 */
using Minonex.CP.Lib;
using Minonex.WVH;

namespace Minonex.CP.ispadmin
{
	public class VirtualServiceComponentISPAdminPage : ISPAdminPage
	{
		public VirtualServiceComponentKey VirtualServiceComponentID
		{
			get
			{
				return VSCGlobals.VirtualServiceComponentID;
			}
		}
	}
}
