using Minonex.CP;
using CL = Minonex.CP.Lib;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// Provides wrapper methods for the Service Component backends
	/// </summary>
	public class ServiceComponentBackendWrapper : GenericBackendWrapper
	{
		private ServiceComponentKey _SCKey;
		ServiceComponentData _scdata = null;
		
		/// <summary>
		/// Constructor for this class, gets us the configuration
		/// </summary>
		public ServiceComponentBackendWrapper()
		{
			// The key comes from CL.SCGlobals when it is first read. A null result skips the
			// config mapping and makes saving a no-op.
			_scdata = ProvEngine.GetServiceComponentConfig(SCKey);
			if (_scdata != null)
			{
				prepareConfig(_scdata);
			}
		}

		/// <summary>
		/// Property to help us with the ServiceComponentKey
		/// </summary>
		protected ServiceComponentKey SCKey
		{
			get
			{
				if (_SCKey == null)
				{
					lock (this)
					{
						if (_SCKey == null)
						{
							// The first read caches the value, so later changes to the global are
							// not seen by this instance.
							_SCKey = CL.SCGlobals.ServiceComponentID;
						}
					}
				}
				return _SCKey;
			}
		}

		/// <summary>
		/// Invokes a WS/DiffUpdate method of the plugin
		/// </summary>
		/// <param name="method">method to be invoked</param>
		/// <param name="args">method arguments</param>
		/// <returns>return value of the method being invoked</returns>
		public override object Invoke(string method, params object[] args)
		{
			return ProvEngine.InvokeSvcMethodOnServiceComponent(SCKey,
				method, args);
		}

		/// <summary>
		/// Overridden method to save the changes made to the configuration
		/// </summary>
		public override void SaveConfigChanges()
		{
			if (_scdata != null)
			{
				ProvEngine.SetServiceComponentConfig(SCKey, _scdata.config);
			}
		}
	}
}
