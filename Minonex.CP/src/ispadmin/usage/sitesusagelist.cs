/*
 * Builds the controls of the usage screens. A flip list shows sites and links each one to its
 * overview and CSV export by role id. A read-only form table counts services and components and,
 * when asked, resellers and organizations; it fills the rows added in OnInit from the data given
 * to its constructor. A toolbar can start usage collection as a background task and send the
 * browser to its status page.
 */
namespace Minonex.CP.ispadmin.usage
{
	using System;
	using Minonex.Lib.UI.Fliplist;
	using Minonex.CP;
	using Minonex.CP.Lib;
	using Minonex.Lib.UI;
	using Minonex.WVH;
	using Minonex.Lib.WVH;
	using Minonex.Lib;
	using System.Collections;

	/// <summary>Summary description for SitesUsageList.</summary>
	public class SitesUsageList : Fliplist
	{
		#region Init
		protected override void OnInit(EventArgs e)
		{
			ID = "sitesusage";
			Title = _("MSGID_106");

			HLinkColumn displaynameColumn = new HLinkColumn("displayname", _("MSGID_1035"));
			displaynameColumn.DataNavigateUrlField = "roleid";
			// The row's roleid replaces {0}; a roleid of 12 gives org_overview.aspx?roleid=12. The
			// name column below links the same way.
			displaynameColumn.DataNavigateUrlFormatString = "org_overview.aspx?roleid={0}";
			this.AddColumn(displaynameColumn, true, true, false);

			HLinkColumn nameColumn = new HLinkColumn("name", _("MSGID_933"));
			nameColumn.DataNavigateUrlField = "roleid";
			nameColumn.DataNavigateUrlFormatString = "org_overview.aspx?roleid={0}";
			this.AddColumn(nameColumn, true, true, false);

			IconsColumn serviceColumn = new IconsColumn("services",_("MSGID_23") );
			this.AddColumn(serviceColumn);

			ActionsColumn actionColumn = new ActionsColumn("roleid", _("MSGID_892"));
			// The actions column is keyed on roleid too, so every action URL gets the same id. Its
			// commands are passed on to the list's parent handler.
			actionColumn.Actions += new ActionLink("usage_report", _("MSGID_7893C16"), "org_overview.aspx?roleid={0}" );
			ActionLink csv_overview = new ActionLink("csv_overview",_("MSGID_12DCE855"),"csv_overview.aspx?roleid={0}&type=org",false);
			// _top opens the CSV export in the whole browser window instead of inside a frame.
			csv_overview.TargetFrame = "_top";
			actionColumn.Actions += csv_overview;
			actionColumn.Command += new System.Web.UI.WebControls.CommandEventHandler(this.ParentCommandHandler);
			actionColumn.ItemStyle.Width = new System.Web.UI.WebControls.Unit(120, System.Web.UI.WebControls.UnitType.Pixel);
			this.AddColumn(actionColumn);
		}
		#endregion // Init
	}

	/// <summary>
	/// Summary description for UsageSummaryTable.
	/// </summary>
	public class UsageSummaryTable : Minonex.Lib.UI.FormTable.FormTable
	{
		#region Variables
		/// <summary>
		/// Its length fills nservices. When a reseller summary is given, the component lists of its
		/// bundles are summed into ncomponents.
		/// </summary>
		protected ComponentBundle[] sinfoList;
		/// <summary>
		/// When not null, it supplies the sites and resellers counts and decides how components are
		/// counted.
		/// </summary>
		protected EDictionary resellerSummary;
		protected bool showResellerCount;
		protected bool showOrgCount;
		protected SiteInfo _siteInfo;
		#endregion //Variables
		
		#region Constructor
		 
		/// <summary>
		/// This overload leaves _siteInfo null, so without a reseller summary the component count
		/// stays 0.
		/// </summary>
		public UsageSummaryTable(ComponentBundle[] sinfoList, EDictionary resellerSummary, bool showResellerCount, bool showOrgCount) 
		{
			this.sinfoList = sinfoList;
			this.resellerSummary = resellerSummary;
			this.showResellerCount = showResellerCount;
			this.showOrgCount = showOrgCount;
                                
		}
			
		#endregion
			
		#region OnInt Functions
		protected override void OnInit(EventArgs e)
		{

			Rows.Add(new Minonex.Lib.UI.FormTable.TextBoxRow("nservices", _("MSGID_910")));
			Rows.Add(new Minonex.Lib.UI.FormTable.TextBoxRow("ncomponents", _("MSGID_770")));
			// The count rows are added only when requested; the appliance setting chooses their
			// labels.
			if (showResellerCount)
			{
				if (Globals.IsAppliance)
				{
					Rows.Add(new Minonex.Lib.UI.FormTable.TextBoxRow("nresellers", _("MSGID_10ED71A6")));
				}
				else
				{
					Rows.Add(new Minonex.Lib.UI.FormTable.TextBoxRow("nresellers", _("MSGID_491")));
				}
			}
			if (showOrgCount)
			{
				if (Globals.IsAppliance)
				{
					Rows.Add(new Minonex.Lib.UI.FormTable.TextBoxRow("nous", _("MSGID_1B2AA6BD")));
				}
				else
				{
					Rows.Add(new Minonex.Lib.UI.FormTable.TextBoxRow("nous", _("MSGID_575")));
				}
			}
			// The table only displays values, so it shows no buttons.
			HasButtons = false;
		}
		/// <summary>
		/// Adds the site whose services are used to count components when there is no reseller
		/// summary.
		/// </summary>
		public UsageSummaryTable(ComponentBundle[] sinfoList, EDictionary resellerSummary, bool showResellerCount, bool showOrgCount, SiteInfo _siteInfo) 
		{
			this.sinfoList = sinfoList;
			this.resellerSummary = resellerSummary;
			this.showResellerCount = showResellerCount;
			this.showOrgCount = showOrgCount;
			this._siteInfo = _siteInfo;
		}
		#endregion //On Init
		
		#region Display
		public void LoadForm()
		{
			Hashtable t = new Hashtable();
			int numofvscomps = 0;
			if (resellerSummary != null)
			{

				// With a summary, two bundles holding 3 and 2 components give ncomponents 5 and
				// nservices 2.
				for (int i = 0; i < sinfoList.Length; i++)
				{
					numofvscomps += sinfoList[i].ComponentList.Length;
				}
			}
			else if(_siteInfo != null)
			{
				for(int i = 0; i < sinfoList.Length; i++)
				{
					// Without a summary, the site's services are read by bundle index, so the site
					// needs at least as many services as there are bundles.
					numofvscomps += _siteInfo.Services[i].VirtualServiceComponents.Length;
				}
			}
				
			t.Add("ncomponents", numofvscomps );
			t.Add("nservices", sinfoList.Length);
			// nous and nresellers get values only from a reseller summary; otherwise rows shown
			// for them stay empty.
			if(resellerSummary != null)
			{
				t.Add("nous", resellerSummary["sites"]);
				t.Add("nresellers", resellerSummary["resellers"]);

			}
			this.SetFormProperties(t);
		}
		#endregion  //Display 
	}

	public class UsageReportToolbar : IEToolbar
	{
		/// <summary>
		/// 
		/// </summary>
		/// <param name="position"></param>
		/// <param name="bhasresellers"></param>
		public UsageReportToolbar(IEToolbar.Position position, bool bhasresellers)
		{
			ToolbarCommand += new System.Web.UI.WebControls.CommandEventHandler(this.OnToolbarCommand);
			MenuPosition = position;
			NeedSeparator = true;
			_hasresellers = bhasresellers;
		}

		private bool _hasresellers = false;

		private void OnToolbarCommand(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				// Starts usage collection on the current engine as a background task. The status
				// page returns to overview.aspx when it is done.
				case "usage_collection":
					IProvEngineConn wvhObject = Minonex.CP.ConnectionManager.CurrentProvEngine();
					string taskId = wvhObject.AsyncCollectUsage();
					ISPAdminGlobals.RedirectToAsyncStatusPage(taskId, "overview.aspx");
					break;
					
				default:
					break;
			}
		}				
			
		protected override void OnInit(EventArgs e)
		{
			// Only ISP installs get this item, so elsewhere the toolbar never raises
			// usage_collection.
			if (Globals.IsISP)
			{
				this.AddItem(_("MSGID_1142"), "usage_collection");
			}
		}
	}

}
