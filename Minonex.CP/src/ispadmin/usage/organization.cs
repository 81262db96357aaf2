namespace Minonex.CP.ispadmin.usage
{
	using Minonex.Lib.UI;
	using Minonex.CP.ispadmin.sites;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	/// <summary>
	/// Summary description for organization_usage.
	/// </summary>
	public class organization : UsagePage
	{
		#region Page Functions
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Clears any role selected earlier, so this page always starts with no organization
			// chosen.
			Session["selectedRoleId"] = "";	
		}

		protected override void RenderCanvas(ref Html html)
		{
			SitesUsageList siteslist = new SitesUsageList();
			
			//add help link here
			this.HelpId = "organization_usage_information_page";

			siteslist.DataSource = new SitesListData();
			siteslist.Command += new CommandEventHandler(ActionHandler);
			html += siteslist;

		}
		
		/// <summary>
		/// No commands are handled here; the list's actions navigate through URLs.
		/// </summary>
		public void ActionHandler(object sender, CommandEventArgs e)
		{}
		#endregion //Page Functions        
		
		#region Web Form Designer generated code
		
		///  <summary>
		///  Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		override protected void OnInit(System.EventArgs e)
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
