using V = Minonex.CP.Lib.VSCGlobals;
using Minonex.CP;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// Wrapper class to the Virtual Service Component backend calls
	/// </summary>
	public class VirtualServiceComponentBackendWrapper :
		GenericBackendWrapper
	{
		private VirtualServiceComponentKey _VSCKey;
		private ServiceComponentKey _SCKey;
		VirtualServiceComponentData _vscdata = null;
		
		/// <summary>
		/// Constructor for this class. Gets us the configuration for
		/// this particular Virtual Service Comoponent
		/// </summary>
		public VirtualServiceComponentBackendWrapper()
		{
			_SCKey = V.ServiceComponentID;
			_VSCKey = V.VirtualServiceComponentID;
			// Config is mapped only when the component exists and its CurrentStatus is true.
			_vscdata =
				ProvEngine.GetVirtualServiceComponent(_VSCKey);
			if (_vscdata != null && _vscdata.CurrentStatus)
			{
				prepareConfig(_vscdata);
			}
		}

		/// <summary>
		/// Keeps a reference to the Virtual Service Component Key
		/// </summary>
		protected VirtualServiceComponentKey VSCKey
		{
			get { return _VSCKey; }
		}

		/// <summary>
		/// Keeps a reference to the ServiceComponentKey
		/// </summary>
		protected ServiceComponentKey SCKey
		{
			get { return _SCKey; }
		}

		/// <summary>
		/// Invokes a WS/DiffUpdate method of the plugin
		/// </summary>
		/// <param name="method">method to be invoked</param>
		/// <param name="args">method arguments</param>
		/// <returns>return value of the method being invoked</returns>
		public override object Invoke(string method, params object[] args)
		{
			return ProvEngine.InvokeSvcMethodOnSite(VSCKey, method, args);
		}

		/// <summary>
		/// Overridden method to save the changes made to the configuration
		/// </summary>
		public override void SaveConfigChanges()
		{
			// _vscdata is not null-checked here. Saving after a failed load will therefore throw.
			ProvEngine.SetVirtualServiceComponent(VSCKey, 
				_vscdata.config);
		}
	}
}
