using Minonex.CP;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This interface maps to a Service Component plugin. It has to be
	/// inherited by your plugin
	/// </summary>
	public abstract class ServiceComponent : ConfigPageNavigation,
		IServiceComponent
	{
		#region  PluginID
		/// <summary>
		/// Override this variable, which identifies this Plugin uniquely.
		/// Also this has to be registered in cpServices' main.  Check the
		/// development guides for help.
		/// </summary>
		public abstract ServiceComponentID PluginID
		{
			get;
		}
		#endregion

		/// <summary>
		/// Assigning this runs prepareConfig, which fills the subclass's "Config" field.
		/// </summary>
		private ServiceComponentData _scdata = null;

		/// <summary>
		/// Keeps track of the reference to the Service Component Data
		/// </summary>
		public ServiceComponentData ServiceComponentData
		{
			get { return _scdata; }
			set
			{
				_scdata = value;
				// A null assignment does not reset the config field that was mapped before.
				if (_scdata != null)
				{
					prepareConfig(_scdata);
				}
			}
		}

		#region  PluginType
		/// <summary>
		/// The type of this plugin.  In this case its always
		/// WVH.SP.PluginType.ServiceComponent
		/// </summary>
		public PluginType PluginType
		{
			get
			{
				return PluginType.ServiceComponent;
			}
		}
		#endregion
	}
}
