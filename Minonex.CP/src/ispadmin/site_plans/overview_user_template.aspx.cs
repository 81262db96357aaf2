/*
 * Shows one organization plan read-only: a form with its name, description and enabled flag,
 * followed by an overview table for each service configuration in the plan. RenderCanvas builds
 * the form and tables and indexes each table by its service ID in _options. InitializePageData,
 * called by the base page on first load, then fills the form from the plan and hands each
 * configuration to the table with the same service ID.
 */
namespace Minonex.CP.ispadmin.site_plans
{
	using Minonex;
	using Minonex.CP;
	using Minonex.CP.Lib;
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.WVH;

	using System.Collections;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	public class overview_user_template : OrgTemplatePage
	{
		FormTable _form;
		IDictionary _options;

		protected override void InitializePageData()
		{
			IDictionary hashtable = new Hashtable();
			hashtable["name"] = PlanInfo.Plan.Name;
			hashtable["description"] = PlanInfo.Plan.Description;
			hashtable["enabled"] = PlanInfo.Plan.Enabled;
			_form.SetFormProperties(hashtable);
			ServicePlanConfigOverviewTable p;
			foreach (ServicePlanConfigInfo config in PlanInfo.ServicePlanConfigs)
			{
				// A configuration whose service ID has no table yields null and is skipped.
				p = _options[config.ServiceID.ID] as ServicePlanConfigOverviewTable;
				if (p != null)
				{
					p.SetConfig(config);
				}
			}
		}

		protected override void RenderCanvas()
		{
			base.SetDiveInToolbar(new OrgTemplateSingularToolbar(PlanInfo));
			Html html = new Html();
			_form = new FormTable();
			HelpId = "overview_organization_plan";
			_form.Title = _("MSGID_1110");
			_form.Mode = FormTableMode.View;
			_form.HasButtons = false;
			_form.Rows.Add(new SubtitleRow(_("MSGID_270")));
			_form.Rows.Add(new TextBoxRow("name", _("MSGID_1035")));
			_form.Rows.Add(new TextBoxRow("description", _("MSGID_535")));
			CheckBoxRow p = new CheckBoxRow("enabled", _("MSGID_992"));
			p.EmbeddedHelpMsg = _("MSGID_4F3FEE5");
			_form.Rows.Add(p);
			html += _form;
			_options = new Hashtable();
			ResellerServiceInfo[] w = ResellerAdminGlobals.WorkingOU().Services;
			ServicePlanConfigOverviewTable v;
			foreach (ServicePlanConfigInfo config in PlanInfo.ServicePlanConfigs)
			{
				html += HtmlUtil.Br(1);
				v = new ServicePlanConfigOverviewTable(config, w);
				// Keyed by service ID, so two configurations for one service would leave only the
				// later table reachable for filling.
				_options[config.ServiceID.ID] = v;
				html += v;
			}
			SetHtml(html);
		}
	}	
}
