/*
 * Builds the organization template list page: a PlanList bound to an OrgTemplatesDataSource, with
 * overview and edit links. In marketing mode every template is shown and an add action is offered.
 * Otherwise only enabled templates appear, the status column is hidden and EditUrl is cleared.
 */
using System.Web;
using System.Web.UI.WebControls;
using Minonex.CP.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.CP.common.widgets.plans;

namespace Minonex.CP.ispadmin.site_plans
{
    public class list_org_templates : ISPAdminPage
    {
	public override void RenderForm()
        {
            Html html = new Html();

            Minonex.CP.common.widgets.plans.PlanList list = new Minonex.CP.common.widgets.plans.PlanList();
            list.Title = @_("MSGID_40");
	    list.OverviewUrl = "overview_org_template.aspx";
            list.EditUrl = "edit_org_template.aspx";

            HelpId = "list_org_templates";

	    OrgTemplatesDataSource datasrc = new OrgTemplatesDataSource();
	    

	    // The data source is attached before ShowOnlyActiveRecords is set below; the flag is read
	    // only when LoadPlanList runs.
	    list.DataSource = datasrc;

	    if (Globals.IsMarketing)
	    {

	      datasrc.ShowOnlyActiveRecords = false;
	      list.GlobalActions.Add(new ToolbarLink(@_("MSGID_42"), "add_org_template.aspx"));
	    }
	    else
	    {
	      datasrc.ShowOnlyActiveRecords = true;
 	      list.ShowStatusColumn = false;
	      list.EditUrl = null;
	    }

	    html += list;

	    SetHtml(html);
	 }
    }
}
