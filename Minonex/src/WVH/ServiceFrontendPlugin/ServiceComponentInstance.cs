using CP = Minonex.CP.Lib;
using CL = Minonex.Lib.WVH;
using Minonex.CP;
using Minonex.WVH.ServicePlugin;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	/// <summary>
	/// This is the base for instance-level plugins. Its form methods are optional and return null
	/// unless they are overridden.
	/// </summary>
	public abstract class ServiceComponentInstance : ConfigPageNavigation,
		IServiceComponentInstance
	{	
		// IPlugin Variables

		#region  PluginID

		/// <summary>
		/// Unique plugin ID as registered with cpServices
		/// </summary>
		public abstract ServiceComponentID PluginID
		{
			get;
		}
		#endregion

		private ServiceComponentInstanceData _scidata = null;

		/// <summary>
		/// Keeps track of the reference to the Service Component Instance Data
		/// </summary>
		public ServiceComponentInstanceData ServiceComponentInstanceData
		{
			get { return _scidata; }
			set
			{
				_scidata = value;
				// Only non-null data triggers mapping into the "Config" field. Null keeps the old
				// mapping.
				if (_scidata != null)
				{
					prepareConfig(_scidata);
				}
			}
		}

		#region  PluginType

		/// <summary>
		/// The type of this plugin.  In this case its always
		/// WVH.SP.PluginType.ServiceComponentInstance
		/// </summary>
		public PluginType PluginType
		{
			get
			{
				return PluginType.ServiceComponentInstance;
			}
		}
		#endregion
		
		
		// IProvisionForm Variables
		#region  CreateForm()
		/// <summary>
		/// Create the form for this plugin, when used in provisioning forms.
		/// The form and the actions have to be created in the method.  This
		/// function has the ability to throw exceptions if it encounters
		/// input,permission,or system type exceptions.  The services
		/// base will automatically catch these exceptions, and use it to set
		/// the status and the error message in the portal.
		/// </summary>
		public virtual ServiceComponentForm CreateForm()
		{
			// Null is the default for subclasses that provide no create form. Any exceptions a
			// subclass throws are meant to reach the caller.
			return null;
		}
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
		public virtual ServiceComponentForm EditForm()
		{
			// Null is the default when no edit form is provided.
			return null;
		}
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
		public virtual ServiceComponentForm OverviewForm()
		{
			// Null is the default when no overview form is provided.
			return null;
		}
		#endregion
	} // class ServiceComponentInstance
} // namespace Minonex.WVH.ServiceFrontendPlugin
