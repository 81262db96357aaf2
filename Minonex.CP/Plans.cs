// Missing Minonex.CP list, toolbar and table of 002's site-plan pages.
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI.FormTable;
using Minonex.WVH;

namespace Minonex.CP.common.widgets.plans
{
	/// <summary>
	/// Plans from a PlansDataSource: status (unless ShowStatusColumn is off), name linked to
	/// OverviewUrl, description, services; overview and (when EditUrl is set) edit links, each
	/// given the plan's PlanDefID.
	/// </summary>
	public class PlanList : Fliplist
	{
		public string OverviewUrl;
		public string EditUrl;
		public bool ShowStatusColumn = true;

		protected override void OnInit(EventArgs e)
		{
			ID = "plans";
			if (ShowStatusColumn)
			{
				StatusColumn status = new StatusColumn("Enabled", _("MSGID_261"));
				status.StatusOnToolTip = _("MSGID_967");
				status.StatusOffToolTip = _("MSGID_1177");
				AddColumn(status);
			}
			HLinkColumn name = new HLinkColumn("Name", _("MSGID_1035"));
			name.DataNavigateUrlField = "PlanDefID";
			name.DataNavigateUrlFormatString = OverviewUrl + "?planDefID={0}";
			AddColumn(name, true, true, false);
			AddColumn("Description", _("MSGID_535"));
			AddColumn(new IconsColumn("Services", _("MSGID_23")));
			ActionsColumn actions = new ActionsColumn("PlanDefID", _("MSGID_892"));
			actions.Actions += new ActionLink("overview", _("MSGID_OVERVIEW"), OverviewUrl + "?planDefID={0}");
			if (EditUrl != null) actions.Actions += new ActionLink("edit", _("MSGID_EDIT"), EditUrl + "?planDefID={0}");
			AddColumn(actions);
			base.OnInit(e);
		}
	}
}

namespace Minonex.CP.ispadmin.site_plans
{
	/// <summary>The toolbar of one site plan: its edit page.</summary>
	public class OrgTemplateSingularToolbar : IEToolbar
	{
		public OrgTemplateSingularToolbar(SitePlanInfo plan)
		{
			AddItem(_("MSGID_EDIT"), "edit_org_template.aspx?planDefID=" + plan.SitePlan.PlanDefID.ID, "edit");
		}
	}

	/// <summary>
	/// One service of a plan: the service's name and version (from the reseller's services, else
	/// the plan's own), then each component the plan gives, read-only.
	/// </summary>
	public class ServicePlanConfigOverviewTable : FormTable
	{
		private ServicePlanConfigInfo _config;
		private ResellerServiceInfo[] _services;

		public ServicePlanConfigOverviewTable(ServicePlanConfigInfo config, ResellerServiceInfo[] services)
		{
			_config = config;
			_services = services;
			Mode = FormTableMode.Overview;
			HasButtons = false;
		}

		protected override void OnInit(EventArgs e)
		{
			Title = _(_config.ServicePlanConfig.DisplayName);
			foreach (ResellerServiceInfo s in _services == null ? new ResellerServiceInfo[0] : _services)
				if (s.Service.ServiceID != null && _config.ServiceID != null && s.Service.ServiceID.ID == _config.ServiceID.ID)
					Title = _(s.Service.ServiceDisplayName);
			Rows.Add(new TextBoxRow("version", _("MSGID_537")));
			ComponentData[] components = _config.ComponentList == null ? new ComponentData[0] : _config.ComponentList;
			for (int i = 0; i < components.Length; i++)
				Rows.Add(new TextBoxRow("component" + i, _("MSGID_1108")));
			base.OnInit(e);
		}

		public void SetConfig(ServicePlanConfigInfo config)
		{
			_config = config;
			Hashtable t = new Hashtable();
			t["version"] = config.ServicePlanConfig.Version;
			ComponentData[] components = config.ComponentList == null ? new ComponentData[0] : config.ComponentList;
			for (int i = 0; i < components.Length; i++)
				t["component" + i] = _(components[i].ComponentName) + " " + components[i].ComponentVersion;
			SetFormProperties(t);
		}
	}
}
