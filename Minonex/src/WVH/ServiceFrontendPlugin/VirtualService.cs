using Minonex.CP;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This interface maps to a Virtual Service plugin.  Any Virtual Service
	/// plugins must use this base class.
	/// </summary>
	[ProvisioningLevelAttribute(ProvType.Site)]
	public abstract class VirtualService : ConfigPageNavigation, IVirtualService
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

		#region  Virtual Service Data
		/// <summary>
		/// The attribute marks this base as site-level provisioning. The three form methods are
		/// mandatory, while the site-plan methods and the quotas are optional.
		/// </summary>
		private VirtualServiceData _vsdata = null;

		/// <summary>
		/// Get/Set the Virtual Service Data associated with this Session
		/// </summary>
		public VirtualServiceData VirtualServiceData
		{
			get { return _vsdata; }
			set
			{
				_vsdata = value;
				// Each non-null assignment remaps the "Config" field, and null leaves it as it
				// was.
				if (_vsdata != null)
				{
					prepareConfig(_vsdata);
				}
			}
		}
		#endregion
		
		#region  PluginType
		/// <summary>
		/// The type of this plugin.  In this case its always
		/// WVH.SP.PluginType.VirtualService
		/// </summary>
		public PluginType PluginType
		{
			get
			{
				return PluginType.VirtualService;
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
		
		#region  CreateSitePlan()
		/// <summary>
		/// Create the form for this plugin, when used in provisioning forms.
		/// The form and the actions have to be created in the method.  This
		/// function has the ability to throw exceptions if it encounters
		/// input,permission,or system type exceptions.  The services
		/// base will automatically catch these exceptions, and use it to set
		/// the status and the error message in the portal.
		/// </summary>
		public virtual ServiceComponentForm CreateSitePlan()
		{
			// Null is the default when no site-plan creation form exists.
			return null;
		}
		#endregion
		
		#region  EditSitePlan()
		/// <summary>
		/// Create the form for this plugin, when used in provisioning forms.
		/// The form and the actions have to be created in the method.  This
		/// function has the ability to throw exceptions if it encounters
		/// input,permission,or system type exceptions.  The services
		/// base will automatically catch these exceptions, and use it to set
		/// the status and the error message in the portal.
		/// </summary>
		public virtual ServiceComponentForm EditSitePlan()
		{
			// Null is the default when there is no site-plan edit form.
			return null;
		}
		#endregion
		
		#region  OverviewSitePlan()
		/// <summary>
		/// Create the form for this plugin, when used in provisioning forms.
		/// The form and the actions have to be created in the method.  This
		/// function has the ability to throw exceptions if it encounters
		/// input,permission,or system type exceptions.  The services
		/// base will automatically catch these exceptions, and use it to set
		/// the status and the error message in the portal.
		/// </summary>
		public virtual ServiceComponentForm OverviewSitePlan()
		{
			// Null is the default when there is no site-plan overview form.
			return null;
		}
		#endregion
		
		#region  QuotaObjects
		/// <summary>
		/// Return the quota objects for this plugin.  The quota object is
		/// used to limit resources to this provisioning level
		/// </summary>
		public virtual QuotaObject[] QuotaObjects
		{
			get
			{
				// Null means the plugin declares no quotas at this level.
				return null;
			}
		}
		#endregion
	} // class VirtualService
} // namespace Minonex.WVH.ServiceFrontendPlugin
