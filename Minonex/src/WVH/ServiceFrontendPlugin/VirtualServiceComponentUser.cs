using Minonex.CP;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This interface maps to a Virtual Service Component User plugin.  Any Virtual
	/// Service Component User plugins must use this base class.
	/// </summary>
	public abstract class VirtualServiceComponentUser : ParentActionConfigPageNavigation,
		IVirtualServiceComponentUser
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

		#region  VirtualServiceComponentUser
		/// <summary>
		/// Holds the user-level data, which maps into "Config". The component data below maps into
		/// a separate field.
		/// </summary>
		private VirtualServiceComponentUserData _vscudata = null;

		/// <summary>
		/// Get/Set the Virtual Service Component User Data associated with this
		/// Session
		/// </summary>
		public VirtualServiceComponentUserData VirtualServiceComponentUserData
		{
			get { return _vscudata; }
			set
			{
				_vscudata = value;
				if (_vscudata != null)
				{
					// Goes to the "Config" field, so it does not collide with the component data.
					prepareConfig(_vscudata);
				}
			}
		}
		#endregion

		#region  VirtualServiceComponent
		/// <summary>
		/// Stored separately from the user data, so that both configs can be active at the same
		/// time.
		/// </summary>
		private VirtualServiceComponentData _vscdata = null;

		/// <summary>
		/// Get/Set the Virtual Service Component Data associated with this
		/// Session
		/// </summary>
		public VirtualServiceComponentData VirtualServiceComponentData
		{
			get { return _vscdata; }
			set
			{
				_vscdata = value;
				if (_vscdata != null)
				{
					// Mapped into a field named "VSCConfig", not "Config". Subclasses need an
					// IPluginConfig-derived interface field with that exact name for this to take
					// effect.
					prepareConfig("VSCConfig", _vscdata);
				}
			}
		}
		#endregion

		#region  EndUserInformation

		/// <summary>
		/// Return the customer care information for this plugin
		/// </summary>
		public virtual EndUserInformation[] EndUserInformation
		{
			// Null means there is no customer care information.
			get
			{
				return null;
			}
		}
		#endregion
		
		#region  PluginType
		/// <summary>
		/// The type of this plugin.  In this case its always
		/// WVH.SP.PluginType.VirtualServiceComponentUser
		/// </summary>
		public PluginType PluginType
		{
			get
			{
				// This value is fixed for every subclass.
				return PluginType.VirtualServiceComponentUser;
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
	} // class VirtualServiceComponentUser
} // namespace Minonex.WVH.ServiceFrontendPlugin
