/*
 * Serves as the admin page base for one service, reading and writing its service configuration and
 * its reseller service configuration through the current provisioning engine.
 */
using System;

using Minonex.CP.Lib;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.CP.ispadmin
{
	public class ServicePage : ISPAdminPage
	{
		public int ServiceID
		{
			get
			{
				return SGlobals.ServiceID;
			}
		}
		public ServiceInfo ServiceInfo
		{
			get
			{
				if (this._serviceInfo == null)
				{
					try
					{
						this._serviceInfo = ((IProvEngine) ConnectionManager.CurrentProvEngine()).GetServiceInfo(new Minonex.WVH.ServiceKey(ServiceID));
					}
					catch (Exception ex)
					{
						SetSessionErrorMessage(_("MSGID_1164"), ex);
					}
				}

				return this._serviceInfo;
			}
		}
		public EDictionary ResellerServiceConfig
		{
			get
			{
				if (this._resellerServiceConfig == null)
				{
					try
					{
						// Loaded once per page object; a failure records the session error message
						// and leaves the value null, so the next read tries again.
						this._resellerServiceConfig = ((IProvEngine) ConnectionManager.CurrentProvEngine()).GetResellerServiceConfig(new Minonex.WVH.ServiceKey(ServiceID));
					}
					catch (Exception ex)
					{
						SetSessionErrorMessage(_("MSGID_3A132AFC"), ex);
					}
				}

				return this._resellerServiceConfig;
			}
		}
		/// <summary>
		/// config must actually be an EDictionary, or the cast throws InvalidCastException.
		/// </summary>
		public void SetService(System.Collections.IDictionary config)
		{
			((IProvEngine) ConnectionManager.CurrentProvEngine()).SetServiceConfig(new Minonex.WVH.ServiceKey(ServiceID), (EDictionary) config);
		}
		public void SetResellerService(System.Collections.IDictionary config)
		{
			((IProvEngine) ConnectionManager.CurrentProvEngine()).SetResellerServiceConfig(new Minonex.WVH.ServiceKey(ServiceID), (EDictionary) config);
		}

		private Minonex.WVH.ServiceInfo _serviceInfo = null;
		private Minonex.Lib.WVH.EDictionary _resellerServiceConfig = null;
	}
}
