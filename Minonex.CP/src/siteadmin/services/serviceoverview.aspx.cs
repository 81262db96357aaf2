/*
 * Shows the components of the service selected for the working domain as a list. RenderForm first
 * takes a serviceID from the query string, if one is present, and stores it as a ServiceKey in
 * login-level data, so later requests without the parameter show the same service. It then builds
 * a ServiceComponentsList bound to a data source for that domain and service, and routes the
 * list's commands to the page's Action_Handler. ServiceComponentsList defines its columns when it
 * initialises: actions, status, a name linking to each row's overview URL, and version.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.WVH;
using Minonex.Lib.DataBase;
using Minonex.CP.Lib;
using Minonex.WVH;


namespace Minonex.CP.siteadmin.services
{
	/// <summary>
	/// Summary description for serviceoverview.
	/// </summary>
	public class service_overview : SiteAdminPage
	{
		public ServiceComponentsList list;

		public override void RenderForm()
		{
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
			string domain = Globals.WorkingDomain;
			
			// A present parameter replaces the stored selection. Int32.Parse throws on a
			// non-numeric value, such as serviceID=abc, before anything is stored.
			if (Request.QueryString["serviceID"] != null)
			{
				Globals.LoginLevelData["SelectedService"] = new ServiceKey(Int32.Parse(Request.QueryString["serviceID"]));
			}

			// The as-cast yields null when nothing was ever selected and when the stored object is
			// not a ServiceKey, and both cases stop rendering with the localised message.
			ServiceKey service = Globals.LoginLevelData["SelectedService"] as ServiceKey;
			if ( service == null )
				throw new Exception(_("MSGID_875"));
			
			this.list = new ServiceComponentsList();
			this.HelpId = "list_service_components";
			this.list.DataSource = new Minonex.CP.ispadmin.sites.ServiceComponentsListData(domain, service.ID);
			this.list.Command += new CommandEventHandler(this.Action_Handler);
			html += this.list;
			SetHtml(html);
		}
	}

	/// <summary>
	/// Summary description for ServiceComponentsList
	/// </summary>
	public class ServiceComponentsList : Minonex.Lib.UI.Fliplist.Fliplist
	{
		protected override void OnInit(EventArgs e) 
		{
			base.OnInit(e);
			this.ID = "services";
			this.Title = _("MSGID_39");
			this.ShowAlwaysAllItems = true;
			
			Minonex.Lib.UI.Fliplist.ActionsColumn cmdcol = new Minonex.Lib.UI.Fliplist.ActionsColumn("servicecomp", _("MSGID_892"));
			// Both actions are OPTIONAL, and commands from this column are passed to the list's
			// ParentCommandHandler.
			cmdcol.Actions += new Minonex.Lib.UI.Fliplist.Action("hasoverview", (Minonex.Lib.UI.Fliplist.ActionType)ActionType.OPTIONAL);
			cmdcol.Actions += new Minonex.Lib.UI.Fliplist.Action("isconfigurable", (Minonex.Lib.UI.Fliplist.ActionType)ActionType.OPTIONAL);
			cmdcol.Command += new System.Web.UI.WebControls.CommandEventHandler(this.ParentCommandHandler);
			this.AddColumn(cmdcol);


			Minonex.Lib.UI.Fliplist.StatusColumn statusColumn = new Minonex.Lib.UI.Fliplist.StatusColumn("status", _("MSGID_261"));
			statusColumn.StatusOnToolTip = _("MSGID_967");
			statusColumn.StatusOffToolTip = _("MSGID_1177");
			this.AddColumn(statusColumn);

			HLinkColumn linkColumn = new HLinkColumn("ServiceComponentName", _("MSGID_1035"));
			// Each link's target is taken from the row's overviewurl field without change, because
			// the format string {0} inserts it as it is and EncodeUrl is off.
			linkColumn.DataNavigateUrlField = "overviewurl";
			linkColumn.EncodeUrl = false;
			linkColumn.DataNavigateUrlFormatString = "{0}";
			base.AddColumn( linkColumn, true, false, false );

			this.AddColumn("Version", _("MSGID_537"));
		}
	}

}
