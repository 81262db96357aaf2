/*
 * Lists the organisation's ODBC data sources and handles their removal. RenderForm builds a
 * fliplist with toolbar links to the three add pages and feeds it from DataSourceListData, which
 * turns the backend's dictionary into table rows. Each row's datasource_info column carries an
 * ODBCDataSource object that the overview, edit and remove actions use. A remove command deletes
 * the source by name and driver and redirects back to the list.
 */
namespace Minonex.Services.ODBC {

using System;
using System.Collections;

using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.WVH;
using Minonex.CP.siteadmin;
using System.Data;
using System.Web.UI.WebControls;

public class odbc_list : ODBCOrgAdminPage
{
	public override void RenderForm()
	{
		Html _html = new Html();

		DataSourceList list = new DataSourceList();

		list.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_295803F1"), "add_mssql_dsn.aspx"));
		list.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_3762EBA8"), "add_access_dsn.aspx"));
		list.GlobalActions.Add(new ToolbarLink(_("MSGID_WVH_2C2DFB3"), "add_myodbc_dsn.aspx"));

		list.DataSource = new DataSourceListData(VSCBackend);

		list.Command += new CommandEventHandler(this.OnDataSourceListCommand);

		HelpId = "iis_odbc_list_ds";
		_html += list;

		SetHtml(_html);
	}

	private void OnDataSourceListCommand(Object sender, CommandEventArgs e)
	{
		// Commands other than "remove" are ignored.
		if (e.CommandName != "remove")
			return;

		// The argument is the row's datasource_info object, which keeps the internal driver name
		// the backend expects rather than the displayed one.
		ODBCDataSource dsn = (ODBCDataSource) e.CommandArgument;

		// The form submit, call the backend service
		try
		{
			VSCBackend.DeleteDataSource(dsn.DataSourceName, dsn.Driver);
			// Redirecting reloads the list so the deleted entry disappears.
			Response.Redirect("list.aspx");
		}
		catch (Exception ex)
		{
			SetErrorMessage(_("MSGID_WVH_125400CD"), ex);
		}
	}	
}

internal class DataSourceList : Fliplist {
  protected override void OnInit(EventArgs e) {
    base.OnInit(e);

    // UniqueID is required for this fliplist
    this.ID = "datasources";

    ShowAlwaysAllItems = true;

    ActionsColumn actions = new ActionsColumn("datasource_info");
    // Each link fills {0} from the row's datasource_info value, which EditDSNPage.ReadQueryString
    // later parses back into a name and a driver.
    actions.Actions += new OverviewActionLink(ActionType.Overview, "overview.aspx?datasource_info={0}");
    actions.Actions += new EditActionLink(ActionType.Edit, "edit.aspx?datasource_info={0}");
    // Removal is set up without a confirmation step.
    actions.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.Remove, /*confirmation=*/false);
    actions.Command += new CommandEventHandler(this.ParentCommandHandler);
    AddColumn(actions);

    AddColumn("DataSourceName", _("MSGID_WVH_1D5B4EB9"), /*issortable=*/true, /*ishtml=*/false, /*isurl=*/false);
    AddColumn("Driver", _("MSGID_WVH_3203D2A0"), /*issortable=*/true, /*ishtml=*/false, /*isurl=*/false);
  } 
}

internal class DataSourceListData : DataSource {
  private ODBCVSCBackend _backend = null;

  public DataSourceListData(ODBCVSCBackend backend) {
    _backend = backend;
  }

  protected override DataView GetData() {
	EDictionary edict = _backend.GetAllDataSource();

	// A null result from the backend is treated as an empty dictionary, which gives a table with
	// no rows.
	if (edict == null) 
		edict = new EDictionary();

	Hashtable ht = (Hashtable) edict;

    // Create the DataSource for the fliplist
    //
    // If the data is to be sorted, then you need to use no DataView or the
    // default sort order created by calling _table.DefaultView.
    DataTable _table    = new DataTable("Fliplist Data Table");        
    DataRow newrow    = null;            
  
    _table.Columns.Add(new DataColumn("DataSourceName", typeof(string)));
    _table.Columns.Add(new DataColumn("Driver", typeof(string)));
    _table.Columns.Add(new DataColumn("datasource_info", typeof(ODBCDataSource)));

	foreach (DictionaryEntry entry in ht)
	{
		// The two-argument constructor builds the data source from the string forms of each
		// entry's key and value.
		ODBCDataSource odsn = new ODBCDataSource(entry.Key.ToString(), entry.Value.ToString());

		newrow = _table.NewRow();

		newrow["DataSourceName"] = odsn.DataSourceName;
		// The Driver column gets the display name through ODBCDriverNames, while datasource_info
		// keeps the internal name for later actions.
		newrow["Driver"] = ODBCDriverNames.MapInternalNametoDisplayName(odsn.Driver);
		newrow["datasource_info"] = odsn;

		_table.Rows.Add(newrow);
	}

    return _table.DefaultView;
  }
}
}
