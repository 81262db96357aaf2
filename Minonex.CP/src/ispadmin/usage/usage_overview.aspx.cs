/*
 * Renders the reseller usage summary. RenderCanvas picks the reseller from the roleid query value,
 * or the working domain when none is given. It then fetches that reseller's capacity and usage
 * summary from the provisioning engine. It adds a UsageSummaryTable followed by one quota table
 * for each service that has content. Page_Load loads the summary table's form on the first request
 * only.
 */
namespace Minonex.CP.ispadmin.usage
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using Minonex.Lib;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.UI;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI.Controls;
	using System.Web.UI.WebControls;
	using Minonex.WVH;
	using Minonex.CP;
	using Minonex.ResourceManager;
	using Minonex.CP.Lib;
	using Minonex.CP.ispadmin.rm;
	#endregion
	
	public class overview : UsagePage
	{
		#region Variables

		/// <summary>
		/// Assigned in RenderCanvas; Page_Load calls its LoadForm after EnsureChildControls.
		/// </summary>
		protected UsageSummaryTable utbl;
		protected bool _showSubResellerCount;
		/// <summary>
		/// Nothing here changes this value, so the summary always includes the organization count.
		/// </summary>
		protected bool _showOrganizationCount=true;		

		#endregion

		ResellerData GetResellerData(int role_id) 
		{
			IProvEngineConn ipec = ConnectionManager.CurrentProvEngine ();
			SearchObject so = new SearchObject();
			so.AddComparison("RoleID", role_id);
			ResellerDataList l = ipec.GetResellerDataList(so);
			// Exactly one reseller must match the role; zero matches and several matches both
			// raise SDPException.
			if (l.totalCount != 1)
				throw new SDPException(_("MSGID_1028"), _("MSGID_930"));
			
			return l.resellers[0];
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if ( !this.Page.IsPostBack ) 
			{
				Minonex.Lib.LocalLog.Log ("Loading UsagePage.");
				EnsureChildControls();
				
				utbl.LoadForm();
				
			}
		}

		protected override void RenderCanvas (ref Html html)
		{
			// Toolbar is not supported in the end-user control panel.
			if (Globals.IsSystems)
				SetDiveInToolbar (new UsageReportToolbar (IEToolbar.Position.Top, ResellerAdminGlobals.SubResellersEnabled));
			
			IProvEngineConn provEngine = ConnectionManager.CurrentProvEngine();
			OUKey roleKey;
			string q = Request.QueryString["roleid"];
			// A missing roleid is treated the same as an empty one.
			if (q == null)
				q = "";						

			string roleName = "";

			if (q != "")
			{						
				// A non-numeric roleid makes int.Parse throw.
				int roleid = int.Parse(q);
				ResellerData myData = GetResellerData(roleid);
				_showSubResellerCount = myData.EnableSubResellers;

				// ISP logins see the bare reseller name; other logins see it in parentheses after
				// a localized label.
				if (Globals.IsISP)
					Globals.LoginLevelData["RoleName"] = myData.Name;
				else
					Globals.LoginLevelData["RoleName"] = _("MSGID_38787464") + " (" + myData.Name + ")";
									
				RoleData roleData = new RoleData(roleid);

				roleKey = myData.OUID;
				roleName = myData.Name;
			}
			else
			{
				// Without a roleid, the sub-reseller count follows the global setting and both
				// engine calls below receive a null key.
				_showSubResellerCount = ResellerAdminGlobals.SubResellersEnabled;
				Globals.LoginLevelData["RoleName"] = Globals.WorkingDomain;
				roleKey = null;
			}

			ResellerServiceInfo[] rmcap =
					provEngine.GetResellerCapacity(roleKey, null);

			EDictionary summary = provEngine.GetResellerUsageSummary(roleKey);
			
			utbl = new UsageSummaryTable(rmcap, summary,_showSubResellerCount, _showOrganizationCount);
			utbl.Title = _("MSGID_163") + " : " + roleName;
			// Only type=reseller selects the detail help topic; any other value, or none, gets the
			// summary topic.
			string type = Request.QueryString["type"];
			
			if(type != "reseller")
			{
				HelpId = "usage_reports_summary_information";
			}
			else
			{
				HelpId = "reseller_usage_detail";
			}
			//add reseller information
			html += utbl;
			html += HtmlUtil.Br();	

			for (int i = 0; i < rmcap.Length; i++)
			{
				ResellerServiceInfo_QuotaTable t = new ResellerServiceInfo_QuotaTable (rmcap[i]);
				t.ShowAllocated = false;
				t.ShowUsage = true;
				// The available column appears only when multi-level resellers are enabled.
				if (!(ResellerAdminGlobals.HasNLevelResellers)) t.ShowAvailable = false;
				// Empty quota tables are skipped together with their line break.
				if (!t.IsEmpty)
				{
					html += t;
					html += HtmlUtil.Br();
				}
			}
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
