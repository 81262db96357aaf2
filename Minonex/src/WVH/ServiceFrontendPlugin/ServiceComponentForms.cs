using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.CP;

namespace Minonex.WVH.ServiceFrontendPlugin
{
	#region public definitions
	/// <summary>
	/// Create, view and edit forms that a plugin supplies for one of its instances.
	/// </summary>
	public interface IProvisionForm
	{
		/// <summary>
		/// Data entry form when adding a new virtual service component
		/// </summary>
		/// <returns></returns>
		ServiceComponentForm CreateForm();

		/// <summary>
		/// Data entry form when viewing an existing virtual service component
		/// </summary>
		/// <returns></returns>
		ServiceComponentForm OverviewForm();

		/// <summary>
		/// Data entry form when editing an existing virtual service component
		/// </summary>
		/// <returns></returns>
		ServiceComponentForm EditForm();
	}

	/// <summary>
	/// Site plan forms for quota when an organization is set up, viewed or changed.
	/// </summary>
	public interface IOrganizationPlan
	{
		/// <summary>
		/// Data quota flagging form when adding a new organization to a site
		/// </summary>
		/// <returns></returns>
		ServiceComponentForm CreateSitePlan();

		/// <summary>
		/// Data quota flagging form when viewing the organizations resources
		/// </summary>
		/// <returns></returns>
		ServiceComponentForm OverviewSitePlan();

		/// <summary>
		/// Data quota flagging form when editing an organization's resources
		/// </summary>
		/// <returns></returns>
		ServiceComponentForm EditSitePlan();

		/// <summary>
		/// Must match the sum of the above 3 forms
		/// </summary>
		QuotaObject[] QuotaObjects
		{
			get;
		}
	}

	public interface IEndUserInformation
	{
		/// <summary>
		/// Informs the End User how this component will affect them
		/// </summary>
		EndUserInformation[] EndUserInformation
		{
			get;
		}
	}
	#endregion

	#region plugin

	/// <summary>
	/// The core plugin
	/// </summary>
	public interface IPlugin
	{
		/// <summary>
		/// Allows this plugin to be uniquely idetnified
		/// </summary>
		ServiceComponentID PluginID
		{
			get;
		}

		/// <summary>
		/// This defines the plugin level
		/// </summary>
		PluginType PluginType
		{
			get;
		}
	}

	/// <summary>
	/// The service plugin
	/// </summary>
	public interface IService : IPlugin, IPageNavigation
	{
		ServiceData ServiceData
		{
			get;
			set;
		}
	}

	/// <summary>
	/// The service component plugin
	/// </summary>
	public interface IServiceComponent : IPlugin, IPageNavigation
	{
		// config
		ServiceComponentData ServiceComponentData
		{
			get;
			set;
		}
	}

	/// <summary>
	/// The ServiceComponentInstance plugin
	/// </summary>
	public interface IServiceComponentInstance : IPlugin, IPageNavigation, IProvisionForm
	{
		ServiceComponentInstanceData ServiceComponentInstanceData
		{
			get;
			set;
		}
	}
	/// <summary>
	/// The service component user plugin
	/// </summary>
	public interface IVirtualService : IPlugin, IPageNavigation, IProvisionForm, IOrganizationPlan
	{
		VirtualServiceData VirtualServiceData
		{
			get;
			set;
		}
	}

	/// <summary>
	/// The VirtualServiceComponent plugin.
	/// 1) Manage list of virtual service users
	/// 1.1) Inherits from VirtualServiceComponentUser's API
	/// 2) Manage Quotas
	/// 3) Provides input form for each virtual service user
	/// </summary>
	public interface IVirtualServiceComponent : IPlugin, IPageNavigation, IParentActions, IProvisionForm, IOrganizationPlan
	{
		// config
		VirtualServiceComponentData VirtualServiceComponentData
		{
			get;
			set;
		}
		ServiceComponentKey	ServiceComponentID
		{
			get;
			set;
		}
	}

	/// <summary>
	/// The VirtualServiceUser plugin.
	/// 1) Provides input form for each service component to be provisioned and managed as well
	/// </summary>
	public interface IVirtualServiceUser : IPlugin, IPageNavigation, IProvisionForm
	{
		VirtualServiceUserData VirtualServiceUserData
		{
			get;
			set;
		}
	}
	/// <summary>
	/// The VirtualServiceComponentUser plugin
	/// </summary>
	public interface IVirtualServiceComponentUser : IPlugin, IPageNavigation, IParentActions, IProvisionForm, IEndUserInformation
	{
		VirtualServiceComponentUserData VirtualServiceComponentUserData
		{
			get;
			set;
		}
		VirtualServiceComponentData VirtualServiceComponentData
		{
			get;
			set;
		}
	}

	/// <summary>
	/// Navigation data common to every plugin: trail path, shortcut links, icon and page URLs.
	/// </summary>
	public interface IPageNavigation
	{
		// The 'path' parameter is used to indicate the current TrailNav string..
		string Path
		{
			get;
			set;
		}
		ShortcutLink [] ShortcutURLs
		{
			get;
		}

		string IconURL
		{
			get;
		}

		string OverviewPageURL
		{
			get;
		}

		string EditPageURL
		{
			get;
		}

		/// <summary>
		/// This is the only place where this is needed.. for the
		/// Organization summary page..
		/// </summary>
		bool IsISP
		{
			get;
		}

	}

	/// <summary>
	/// Links shown at the parent level, such as the organization admin area the VSCU handler points
	/// to.
	/// </summary>
	public interface IParentActions
	{
		// The 'path' parameter is used to indicate the current TrailNav string..
		string ParentPath
		{
			get;
			set;
		}

		ShortcutLink [] ParentActionURLs
		{
			get;
		}
	}
	#endregion
}
