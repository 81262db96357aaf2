using Minonex.CP;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This interface maps to a Virtual Service Component plugin.  Any Virtual
	/// Service Component plugins must use this base class.
	/// </summary>
	public abstract class VirtualServiceComponent : ParentActionConfigPageNavigation,
		IVirtualServiceComponent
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

		#region  VirtualServiceComponentData
		/// <summary>
		/// This class derives from ParentActionConfigPageNavigation, so it also supports parent
		/// actions rebased on ParentPath.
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
				// Non-null data is mapped into the "Config" field. Null clears only the stored
				// reference.
				if (_vscdata != null)
				{
					prepareConfig(_vscdata);
				}
			}
		}
		#endregion
		
		#region  ServiceComponentID
		/// <summary>
		/// A plain holder with no side effects, which is set by the caller.
		/// </summary>
		private ServiceComponentKey _scid = null;

		/// <summary>
		/// Get/Set the Service Component ID associated with this Session
		/// </summary>
		public ServiceComponentKey ServiceComponentID
		{
			get { return _scid; }
			set { _scid = value; }
		}
		#endregion

		#region  PluginType

		/// <summary>
		/// The type of this plugin.  In this case its always
		/// WVH.SP.PluginType.VirtualServiceComponent
		/// </summary>
		public PluginType PluginType
		{
			get
			{
				return PluginType.VirtualServiceComponent;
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
			// Null is the default when there is no site-plan creation form.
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
				// Null means no quota objects at this level.
				return null;
			}
		}
		#endregion
	} // class VirtualServiceComponent
} // namespace Minonex.WVH.ServiceFrontendPlugin
