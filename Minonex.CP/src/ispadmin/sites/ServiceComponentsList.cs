/*
 * Sets up the columns of a site's service-component list: status, name, version only when
 * Globals.HasServices is true, and an actions column offering a status toggle and removal. Column
 * keys match the data table built by ServiceComponentsListData, and the actions column carries
 * that table's serialized service and component IDs.
 */
namespace Minonex.CP.ispadmin.sites
{
	using System;
	
	using Minonex;
	using Minonex.CP.Lib;
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.WVH;

	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;

	/// <summary>
	///		Summary description for ServiceComponentsList.
	/// </summary>
	public class ServiceComponentsList : Fliplist 
	{
		public ServiceComponentsList()
		{
		}

		protected override void OnInit(EventArgs e)
		{
			ID ="services";
			Title = _("MSGID_39");
			ShowAlwaysAllItems = true;
			StatusColumn status = new StatusColumn("status", _("MSGID_261"));
			status.StatusOnToolTip = _("MSGID_967");
			status.StatusOffToolTip = _("MSGID_1177");
			AddColumn(status);
			AddColumn("ServiceComponentName", _("MSGID_1108"));

			if(Globals.HasServices)
			{
				AddColumn("Version", _("MSGID_537"));
			}

			//Add action columns
			ActionsColumn actionsCol = new ActionsColumn("servicecomp", _("MSGID_892"));		
			
			actionsCol.Actions +=
				new Minonex.Lib.UI.Fliplist.Action("servicestatus", "status", ActionType.BooleanStatus, _("MSGID_552"), _("MSGID_EE6B"));

			
			actionsCol.Actions += 
				new Minonex.Lib.UI.Fliplist.Action("removestatus", ActionType.Remove);
			// Action commands are passed to ParentCommandHandler; the page receives list commands
			// through the list's Command event.
			actionsCol.Command += new CommandEventHandler(ParentCommandHandler);
			actionsCol.ItemStyle.Width = new Unit(120, UnitType.Pixel);
			AddColumn(actionsCol);
		}
	}
}
