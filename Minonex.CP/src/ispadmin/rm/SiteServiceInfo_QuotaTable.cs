/*
 * Fills a quota table for one reseller service, limited to what a single site actually has. The
 * constructor finds the site's virtual service whose service ID matches the reseller service, and
 * it fails when there is none. The component list keeps only those reseller components that this
 * virtual service also contains, matched by component ID. Names and quotas still come from the
 * reseller data. Available and usage columns are shown, and the sold column is not enabled here.
 */
using System;
using System.Collections;
using Minonex.WVH;
using Minonex.WVH.ServiceFrontendPlugin;
using Minonex.ResourceManager;

using Minonex.Lib.UI;

namespace Minonex.CP.ispadmin.rm
{
	public class SiteServiceInfo_QuotaTable : GenericServiceQuotaTable
	{
		protected ResellerServiceInfo _resellerServiceInfo;
		protected VirtualServiceInfo _vsInfo;

		public SiteServiceInfo_QuotaTable(ResellerServiceInfo rsinfo, SiteInfo sinfo)
		{
			_resellerServiceInfo = rsinfo;

			// The loop does not stop at a match, so if several entries share the ID, the last one
			// is kept.
			foreach (VirtualServiceInfo vs in sinfo.Services)
			{
				if (vs.VirtualService.ServiceID.ID == _resellerServiceInfo.Service.ServiceID.ID)
				{
					_vsInfo = vs;
				}
			}

			if (_vsInfo == null)
			{
				throw new ArgumentException(_("MSGID_955"));
			}

			ShowAvailable = true;
			ShowUsage = true;
		}

		protected override string GetServiceName()
		{
			return _(_resellerServiceInfo.Service.ServiceDisplayName) + " " +
				_resellerServiceInfo.Service.ServiceVersion;
		}

		protected override QuotaData[] GetServiceQuotaDatas()
		{
			return _resellerServiceInfo.Quotas;
		}

		/// <summary>
		/// Linear scan over the site's components; true as soon as one has the same service
		/// component ID.
		/// </summary>
		private bool _ComponentActive(ResellerServiceComponentData c)
		{
			foreach (VirtualServiceComponentData vs in _vsInfo.VirtualServiceComponents)
			{
				if (vs.ServiceComponentID.ID == c.ServiceComponentID.ID)
				{
					return true;
				}
			}
			return false;
		}

		protected override object[] GetServiceComponentObjects()
		{
			ArrayList result = new ArrayList();
			foreach (ResellerServiceComponentData data in _resellerServiceInfo.ServiceComponents)
			{
                if (_ComponentActive(data))
				{
					result.Add(data);
                }
			}

			// Returned as a typed array. Array covariance lets it pass as the object[] that the
			// override declares.
			return (ResellerServiceComponentData[])result.ToArray(typeof(ResellerServiceComponentData));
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
