/*
 * Fills a generic quota table with the data of one reseller service, through overrides of
 * GenericServiceQuotaTable. The service title and the component names are translated.
 * Service-level quotas, the component list and each component's quotas come straight from the
 * ResellerServiceInfo. Components are passed around as plain objects and cast back to
 * ResellerServiceComponentData. Available, usage and sold columns are all enabled.
 */
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.ResourceManager;

using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.rm
{
	public class ResellerServiceInfo_QuotaTable : GenericServiceQuotaTable
	{
		protected ResellerServiceInfo _resellerServiceInfo;

		public ResellerServiceInfo_QuotaTable(ResellerServiceInfo rsinfo)
		{
			_resellerServiceInfo = rsinfo;

			ShowAvailable = true;
			ShowUsage = true;
			ShowSold = true;
		}

		protected override string GetServiceName()
		{
			// Only the display name is translated; the version is appended unchanged after a
			// single space.
			return _(_resellerServiceInfo.Service.ServiceDisplayName) + " " +
				_resellerServiceInfo.Service.ServiceVersion;
		}

		protected override QuotaData[] GetServiceQuotaDatas()
		{
			return _resellerServiceInfo.Quotas;
		}

		protected override object[] GetServiceComponentObjects()
		{
			return _resellerServiceInfo.ServiceComponents;
		}

		protected override string GetServiceComponentName(object svccomp)
		{
			ResellerServiceComponentData data = (ResellerServiceComponentData)svccomp;
			
			return _(data.DisplayName);
		}

		protected override QuotaData[] GetServiceComponentQuotaDatas(object svccomp)
		{
			ResellerServiceComponentData data = (ResellerServiceComponentData)svccomp;
			
			return data.Quotas;
		}
	}
}
