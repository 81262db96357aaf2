/*
 * Renders an admin page that lists database tools fetched from the provisioning engine. The list
 * has a toolbar link to add a tool and an overview action on each row that redirects to that
 * tool's overview page. RenderForm builds the list, attaches its data source and command handler,
 * and passes the resulting HTML to SetHtml.
 */
namespace Minonex.CP.ispadmin.appliance
{
	using System;
	using System.Data;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Minonex.Lib.UI;

	using Minonex.CP.Lib;
	using Minonex.WVH;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.Lib.UI.FormTable;
	using SystemException = System.Exception;

	public class DatabaseTools : ISPAdminPage 
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		public override void RenderForm() 
		{
			Html html = new Html();
			dbtoolsDatabaseList list = new dbtoolsDatabaseList();

			ToolbarLink createNewUserLink = new ToolbarLink(
				_("MSGID_39A7226E"),
				"add_databasetool.aspx?toolid=0"
				);
			// The add link passes toolid=0, so the add page receives zero rather than an existing
			// tool's ID.
			list.GlobalActions.Add(createNewUserLink);

			list.DataSource = new DatabaseToolsListData();

			HelpId = "appliance_view_database_tools";
			// The handler must be attached here, because list rows raise their commands through
			// this event.
			list.Command += new CommandEventHandler(List_Action_Handler);
			html += list;
			SetHtml(html);
		}

		private void List_Action_Handler(object sender, CommandEventArgs e)
		{
			if(e.CommandName == "overview")
			{
				// The argument comes from the "id" column that the actions column is keyed on;
				// int.Parse throws on a non-numeric value before any redirect happens.
				int toolID =int.Parse(e.CommandArgument.ToString());
				Response.Redirect("overview_databasetool.aspx?toolid=" + toolID.ToString());
			}
		}

		override protected void OnInit(EventArgs e)
		{
			// Wiring Load before base.OnInit makes sure Page_Load is registered when the base page
			// initialises.
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}

	class dbtoolsDatabaseList : Fliplist
	{

		override protected void OnInit(EventArgs e)
		{
			base.OnInit(e);

			ID = "DatabaseTools";
			ShowAlwaysAllItems = true;

			Title = _("MSGID_23E1A272");

			ActionsColumn actions = new ActionsColumn("id");
			actions.Actions += Minonex.Lib.UI.Fliplist.Action.Overview;
			// Row actions are routed through ParentCommandHandler, and the page's
			// List_Action_Handler reacts to the "overview" command name.
			actions.Command += new CommandEventHandler(ParentCommandHandler);
			AddColumn(actions);

			AddColumn("toolname", _("MSGID_247F7E65"), true, false, false);
			AddColumn("tooltype", _("MSGID_18FC52CD"), true, false, false);
		}
	}

	class DatabaseToolsListData : global::Minonex.Lib.DataSource
	{
		protected override DataView GetData()
		{

			IProvEngineConn PE = ConnectionManager.CurrentProvEngine();

			// The provisioning engine is queried with an empty string and null, and the table's
			// default view is handed to the list unfiltered.
			DataTable data = PE.GetDBToolsList("", null);

			return data.DefaultView;
		}
	}

}
