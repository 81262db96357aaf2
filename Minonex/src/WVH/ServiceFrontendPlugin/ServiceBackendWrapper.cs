using Minonex.CP;
using CL = Minonex.CP.Lib;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// Wrapper class to the Service's Backend calls
	/// </summary>
	public class ServiceBackendWrapper : GenericBackendWrapper
	{
		private ServiceKey _SKey;
		ServiceInfo _scinfo = null;
		
		/// <summary>
		/// Constructor for this class. Prepares the necessary configuration
		/// and sets us up for performing what we need
		/// </summary>
		public ServiceBackendWrapper()
		{
			// This runs in the base-class-derived constructor. SKey and ProvEngine are resolved
			// here, before any subclass constructor body runs.
			_scinfo = ProvEngine.GetServiceInfo(SKey);
			// A missing service or missing data leaves the config unprepared, and
			// SaveConfigChanges then does nothing.
			if (_scinfo != null && _scinfo.Data != null)
			{
				prepareConfig(_scinfo.Data);
			}
		}

		/// <summary>
		/// Used to access the SKey. Doesn't initialize it so it will stay
		/// blank, which means that it gets it from the Provisioning Engine,
		/// instead of DiffUpdate box.
		/// </summary>
		protected ServiceKey SKey
		{
			get 
			{
				if (_SKey == null)
				{
					lock (this)
					{
						if (_SKey == null)
						{
							// The key is built from the ServiceID on CL.SGlobals the first time it
							// is read, and the same key is reused afterwards.
							_SKey = new ServiceKey(CL.SGlobals.ServiceID);
						}
					}
				}
				return _SKey;
			}
		}
		
		/// <summary>
		/// This method invokes a DiffUpdate/Web Service method remotely.
		/// </summary>
		/// <param name="method">Method to be invoked</param>
		/// <param name="args">Arguments to the method</param>
		/// <returns>Return value from the method</returns>
		public override object Invoke(string method, params object[] args)
		{
			return ProvEngine.InvokeSvcMethodOnService(SKey, method, args);
		}

		/// <summary>
		/// This method saves the changed data that was made by the user
		/// with help of the form. This calls into the Provisioning Engine
		/// to save the data.
		/// </summary>
		public override void SaveConfigChanges()
		{
			// This matches the guard in the constructor, so only data that was loaded is written
			// back.
			if (_scinfo != null && _scinfo.Data != null)
			{
				ProvEngine.SetServiceConfig(SKey, _scinfo.Data.config);
			}
		}
	} // class ServiceBackendWrapper
} // namespace Minonex.WVH.ServiceFrontendPlugin
