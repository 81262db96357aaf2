using Minonex.CP;
using CL = Minonex.CP.Lib;
using Minonex.ResourceManager;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// Provides wrapper methods to the Service Component Instance backend
	/// calls
	/// </summary>
	public class ServiceComponentInstanceBackendWrapper : GenericBackendWrapper
	{
		private ServiceComponentKey _SCKey;
		ServiceComponentInstanceData _scidata = null;
		
		private int _ResourceID = 0;

		/// <summary>
		/// Constructor for this class, gets us the configuration
		/// </summary>
		public ServiceComponentInstanceBackendWrapper()
		{
			// Both ResourceID and SCKey are read lazily from CL.SCIGlobals on their first use
			// here.
			_scidata = ProvEngine.GetServiceComponentInstance(
				ResourceData.IDKey(ResourceID), SCKey);
			if (_scidata != null)
			{
				prepareConfig(_scidata);
			}
		}
		
		/// <summary>
		/// Property to help us with the resource ID
		/// </summary>
		protected int ResourceID
		{
			get
			{
				// Zero is the "not yet loaded" marker. If the global itself holds 0, it is read
				// again on every access.
				if (_ResourceID == 0)
				{
					lock(this)
					{
						if (_ResourceID == 0)
						{
							_ResourceID = CL.SCIGlobals.ResourceID;
						}
					}
				}
				return _ResourceID;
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
							_SCKey = CL.SCIGlobals.ServiceComponentID;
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
			return ProvEngine.InvokeSvcMethodOnServer(
				ResourceData.IDKey(ResourceID), SCKey, method, args);
		}

		/// <summary>
		/// Overridden method to save the changes made to the configuration
		/// </summary>
		public override void SaveConfigChanges()
		{
			// Unlike the other wrappers, this has no null guard, so _scidata must have been loaded
			// by the constructor.
			ProvEngine.SetServiceComponentInstance(ResourceData.IDKey(
				ResourceID), SCKey, _scidata.config);
		}
	}
}
