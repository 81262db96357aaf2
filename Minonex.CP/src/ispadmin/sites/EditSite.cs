namespace Minonex.CP.ispadmin.sites
{
	using System;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Minonex.CP;
	using Minonex.CP.Lib;
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.I18N;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.WVH;
	using Minonex.WVH;
	using Minonex.Lib.DataBase;
	/// <summary>
	/// Summary description for EditSite.
	/// </summary>
	
	[SecRoleAccess(SecondaryLoginRole.NOROLE)]
	public class EditSite : ISPAdminPage 
	{
		#region Page Load
        
		private SitesForm _siteform;
		private void Page_Load(object sender, System.EventArgs e)
		{
			//get the org name and id from the session cache.
			if(! IsPostBack)
			{
				SiteInfo _sinfo = null;
				if (Request.QueryString["siteName"] != null)
				{
					// A siteName in the query string replaces the stored one for the rest of the
					// login session.
					Globals.LoginLevelData["siteName"] = Request.QueryString["siteName"];
				}
				try
				{
					string sitename = (string)Globals.LoginLevelData["siteName"];
					_sinfo = ProvEngine.GetSiteInfo(new OUKey(sitename));
				}
				catch(Exception ex)
				{
					this.SetSessionErrorMessage( _("MSGID_964"), ex);
					Response.Redirect("list.aspx", false);
					return;
				}
				Globals.LoginLevelData["OrgName"] = _sinfo.Site.Name;
				// The loaded site is cached so that a save can start from it without loading it
				// again.
				AddToCache("orig_siteinfo", _sinfo);
				
				// RenderForm creates the form, so child controls must be built before LoadForm is
				// called on it.
				EnsureChildControls();
				//load the form table
				_siteform.LoadForm(_sinfo);
			} //eof NOT POSTBACK
		} //eof Page_Load
		#endregion//Page Load

		public override void RenderForm()
		{
			// Users without the READ secondary role are sent back to the admin home page.
			if (!RequireRole( SecondaryLoginRole.READ ))
			{
				Response.Redirect(Globals.ISPAdminPath);
			}
			
			Html html = new Html();

			_siteform = new SitesForm();
			_siteform.Title = _("MSGID_400");
            this.HelpId = "changing_an_organinzations_information"; 
			_siteform.Mode = FormTableMode.EDIT;
			_siteform.Command +=new CommandEventHandler(FormTable_Command);
				
			html += _siteform;

			SetHtml(html);
			
		} //eof RenderForm

		private void FormTable_Command(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "cancel":
					// This redirect has no false argument, so it ends the request at once.
					Response.Redirect("overview.aspx");
					break;
				case "save":
					// Saves only when the page's validators pass.
					if (Page.IsValid) 
					{
						UpdateSite();
					}
					break;
				default:
					break;
			}
		} //eof FormTable_Command

        private void UpdateSite()
		{
			try
			{
				// If the cache entry has gone, the site is loaded again by the name kept in the
				// login data.
				SiteInfo orig_siteinfo=(SiteInfo)GetFromCache("orig_siteinfo");
				if(orig_siteinfo==null)
				{
					string sitename = (string)Globals.LoginLevelData["siteName"];
					orig_siteinfo = ProvEngine.GetSiteInfo(new OUKey(sitename));
				}
				// Cloned before mapping, as mapToSiteInfo receives the original and may change it.
				SiteInfo org_siteinfo = (SiteInfo)orig_siteinfo.Clone();
				SiteInfo new_siteinfo = _siteform.mapToSiteInfo(orig_siteinfo);
				// Enabled services and administrative access are copied from the stored site, so
				// this form cannot change them.
				new_siteinfo.Site.EnableServices = org_siteinfo.Site.EnableServices;
				
				//Same for administrative Access if not set to NONE earlier
				new_siteinfo.Site.AdministrativeAccess = org_siteinfo.Site.AdministrativeAccess;
				string orgName = new_siteinfo.Site.Name;
				// These checks set an error message and stop before the update below.
				if (orgName == null || orgName == "") 
				{
					UpdateOrgErrorException ex = new UpdateOrgErrorException("Organization Name is unknown");
					this.SetErrorMessage("Cannot update Organization", ex);
					return;
				}
				
				if (orgName != org_siteinfo.Site.Name) 
				{
					UpdateOrgErrorException ex = new UpdateOrgErrorException("Trying to update: " + orgName + " instead of " + org_siteinfo.Site.Name); 
					this.SetErrorMessage("Cannot update Organization", ex);
					return;
				}
				
				// Start the replication
				string taskId = ProvEngine.AsyncSetSiteData( new_siteinfo.Site.OUID, new_siteinfo.Site );
			
				// Redirect to async status
				Minonex.CP.Lib.ISPAdminGlobals.RedirectToAsyncStatusPage( taskId, "overview.aspx" );

			}
			catch (System.Threading.ThreadAbortException ex)
			{
				// Lets the abort raised by the status redirect pass through instead of being shown
				// as a save error.
				throw ex;
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_449"), ex);
			}

		}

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
