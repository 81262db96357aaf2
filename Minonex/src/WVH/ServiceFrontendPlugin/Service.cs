using Minonex.CP;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This is the service-level plugin base, and it is the only one whose type is
	/// PluginType.Service.
	/// </summary>
	public abstract class Service : ConfigPageNavigation, IService
	{
		#region  PluginID

		/// <summary>
		/// Unique plugin ID as registered with cpServices
		/// </summary>
		public abstract ServiceComponentID PluginID
		{
			get;
		}
		#endregion

		ServiceData _sdata = null;

		/// <summary>
		/// Keeps the reference to the Service Data (Configuration)
		/// </summary>
		public ServiceData ServiceData
		{
			get { return _sdata; }
			set
			{
				_sdata = value;
				// Setting null clears the data but leaves the previously mapped Config field in
				// place.
				if (_sdata != null)
				{
					prepareConfig(_sdata);
				}
			}
		}

		#region  PluginType
		/// <summary>
		/// The type of this plugin. In this case its always
		/// WVH.SP.PluginType.Service
		/// </summary>
		public PluginType PluginType
		{
			get
			{
				return PluginType.Service;
			}
		}
		#endregion
	}
}
