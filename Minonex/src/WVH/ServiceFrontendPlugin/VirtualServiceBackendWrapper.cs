using Minonex.CP;
using CL = Minonex.CP.Lib;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// Provides the wrapper methods to Virtual Service backend calls
	/// </summary>
	public class VirtualServiceBackendWrapper : GenericBackendWrapper
	{
		private VirtualServiceKey _VSKey;
		private SiteInfo _SiteInfo;
		VirtualServiceInfo _vsinfo = null;
		
		/// <summary>
		/// Constructor for this class. Gets us the configuration information
		/// for this particular Virtual Service
		/// </summary>
		public VirtualServiceBackendWrapper()
		{
			// The order matters here. _SiteInfo must be set before _findVSInfo, because that
			// method iterates SiteInfo.Services.
			_VSKey = CL.VSGlobals.VirtualServiceID;
			_SiteInfo = ProvEngine.GetSiteInfo(new OUKey(CL.Globals.WorkingDomain));
			_vsinfo = _findVSInfo(_VSKey);
			// Config is only mapped for a virtual service that is found and whose CurrentStatus is
			// true.
			if (_vsinfo != null && _vsinfo.VirtualService.CurrentStatus)
			{
				prepareConfig(_vsinfo.VirtualService);
			}
		}

		/// <summary>
		/// Keeps a reference to the VirtualServiceKey
		/// </summary>
		protected VirtualServiceKey VSKey
		{
			get { return _VSKey; }
		}

		/// <summary>
		/// Keeps a reference to the OU/SiteInfo
		/// </summary>
		protected SiteInfo SiteInfo
		{
			get { return _SiteInfo; }
		}

		/// <summary>
		/// Invokes a WS/DiffUpdate method of the plugin
		/// </summary>
		/// <param name="method">method to be invoked</param>
		/// <param name="args">method arguments</param>
		/// <returns>return value of the method being invoked</returns>
		public override object Invoke(string method, params object[] args)
		{
			return ProvEngine.InvokeSvcMethodOnVirtualService(VSKey, method, args);
		}

		/// <summary>
		/// Overriden method to save the changes made to the configuration
		/// through the code in this particular wrapper class
		/// </summary>
		public override void SaveConfigChanges()
		{
			// The whole site's service list is saved, not just this virtual service. Changes made
			// through the mapped config are expected to be held inside si.Services.
			SiteInfo si = SiteInfo;
			ProvEngine.SiteUpdateServices(
				si.Site.OUID, si.Services);
		}

		/// <summary>
		/// This method goes through all of the Virtual Services that
		/// have been provisioned at a particular site and finds the
		/// appropriate one that this plugin refers to
		/// </summary>
		/// <param name="vskey">The key with the Virtual Service ID
		/// that we need to find</param>
		/// <returns>Reference to the VirtualServiceInfo if found,
		/// otherwise null</returns>
		private VirtualServiceInfo _findVSInfo(VirtualServiceKey vskey)
		{
			// The first entry whose PKID equals the key ID wins. If none matches, the result is
			// null.
			foreach (VirtualServiceInfo i in SiteInfo.Services)
			{
				if (vskey.ID == i.VirtualService.PKID)
				{
					return i;
				}
			}
			return null;
		}
	}
}
