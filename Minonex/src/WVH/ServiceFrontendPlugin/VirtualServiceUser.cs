using Minonex.CP;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This interface maps to a Virtual Service User plugin.
	/// </summary>
	public abstract class VirtualServiceUser : ConfigPageNavigation,
		IVirtualServiceUser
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

		#region  VirtualServiceUser
		/// <summary>
		/// User-level plugin base. All three form methods must be implemented.
		/// </summary>
		private VirtualServiceUserData _vsudata = null;

		/// <summary>
		/// Get/Set the Virtual Service User Data associated with this Session
		/// </summary>
		public VirtualServiceUserData VirtualServiceUserData
		{
			get { return _vsudata; }
			set
			{
				_vsudata = value;
				// Non-null data is mapped into "Config", and null keeps the previous mapping.
				if (_vsudata != null)
				{
					prepareConfig(_vsudata);
				}
			}
		}
		#endregion
		
		#region  PluginType
		/// <summary>
		/// The type of this plugin.  In this case its always
		/// WVH.SP.PluginType.VirtualServiceUser
		/// </summary>
		public PluginType PluginType
		{
			get
			{
				// This value is fixed for every subclass.
				return PluginType.VirtualServiceUser;
			}
		}
		#endregion
		
		#region  CreateForm()
		/// <summary>
		/// Create the form for this plugin, when used in provisioning forms.
		/// The form and the actions have to be created in the method.  This
		/// function has the ability to throw exceptions if it encounters
		/// input,permission,or system type exceptions.  The services
		/// base will automatically catch these exceptions, and use it to set
		/// the status and the error message in the portal.
		/// </summary>
		public abstract ServiceComponentForm CreateForm();
		#endregion
		
		#region  EditForm()
		/// <summary>
		/// Create the form for this plugin, when used in provisioning forms.
		/// The form and the actions have to be created in the method.  This
		/// function has the ability to throw exceptions if it encounters
		/// input,permission,or system type exceptions.  The services
		/// base will automatically catch these exceptions, and use it to set
		/// the status and the error message in the portal.
		/// </summary>
		public abstract ServiceComponentForm EditForm();
		#endregion
		
		#region  OverviewForm()
		/// <summary>
		/// Create the form for this plugin, when used in provisioning forms.
		/// The form and the actions have to be created in the method.  This
		/// function has the ability to throw exceptions if it encounters
		/// input,permission,or system type exceptions.  The services
		/// base will automatically catch these exceptions, and use it to set
		/// the status and the error message in the portal.
		/// </summary>
		public abstract ServiceComponentForm OverviewForm();
		#endregion
	} // class VirtualServiceUser
} // namespace Minonex.WVH.ServiceFrontendPlugin
