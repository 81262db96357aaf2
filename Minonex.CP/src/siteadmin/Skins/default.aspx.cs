/*
 * Site-admin skin list plus the page that applies a skin. SASkinList builds a drop-down filter and
 * a SkinList fliplist over SkinListData. In OnPreRender it narrows the rows to the working site's
 * OUID when the second item is chosen and sorts them by skin name; it also handles delete and edit
 * commands from rows. SkinList's row links post to SAApplySkin.aspx with a skin ID and a settings
 * constant. SAApplySkin turns that constant into an enmsettings value, then stores the ID as the
 * current or default skin in the OU Settings config, or as the session's preview skin, and
 * redirects back.
 */
namespace Minonex.CP.siteadmin.Skins
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Data;

	using Minonex.Lib;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Controls;
	using Minonex.Lib.WVH;
	using Minonex.Lib.UI.Fliplist;

	using Minonex.WVH;
	using Minonex.CP.Lib;
	using Minonex.CP;

	public class SASkinList : SiteAdminPage
	{
		/// <summary>
		/// Created with the page, so that RenderForm can bind it and OnPreRender can filter and
		/// sort it.
		/// </summary>
		SkinListData m_skinlistdata = new SkinListData();
		private SkinList m_skinlist;
		private System.Web.UI.WebControls.WebControl _totalContainer;
		private System.Web.UI.WebControls.DropDownList ddshowskin;
		Html html = new Html();

		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}

		protected override void OnPreRender(System.EventArgs e)
		{
			// Index 1 keeps only skins whose OUID matches the working site, while index 0 leaves
			// every row. Both controls are assigned only in RenderForm, which must have run before
			// this point.
			if (ddshowskin.SelectedIndex == 1)
			{
				SiteInfo si = new SiteInfo();
				si = Globals.WorkingSiteInfo();
				// The owner ID comes from the working site rather than from the login.
				int SiteID = si.Site.OUID.ID;
					
				Comparison c = new Comparison("OUID", SiteID);
				m_skinlistdata.SetFilter(c, false);
			}

			// The sort direction follows the list's SortAscending flag, and UpdateData reloads
			// only after the filter and the sort are set.
			m_skinlistdata.SetSortBy("SkinName", m_skinlist.SortAscending, false);
			m_skinlist.UpdateData();
			base.OnPreRender (e);
		}

		public override void RenderForm()
		{
			MinonexTable etbl = new MinonexTable();
			TableRow tr1 = new TableRow();
			TableCell tc1 = new TableCell();
			tc1.CssClass = "tableContent-leftColumn";
			EncLabel lbcategory = new EncLabel(_("MSGID_758"));
			lbcategory.CssClass = "subhead";
			tc1.Controls.Add(lbcategory);
			tc1.Controls.Add(HtmlUtil.nbsp(2));
			ddshowskin = new DropDownList();
			ddshowskin.Items.Add(_("MSGID_17004977"));
			ddshowskin.Items.Add(_("MSGID_12E0A201"));
			tc1.Controls.Add(ddshowskin);
			tc1.Controls.Add(HtmlUtil.nbsp(2));
			Button b1 = new Button();
			b1.Text = _("MSGID_304E911A");
			b1.Command += new System.Web.UI.WebControls.CommandEventHandler(this.btnGo_Command);
			tc1.Controls.Add(b1);
			tr1.Cells.Add(tc1);
			etbl.Rows.Add(tr1);
			html += etbl;

			m_skinlist = new SkinList();
			// The add link opens saeditskin.aspx with ID=0.
			ToolbarLink link = new ToolbarLink(_("MSGID_1EACE97"),"saeditskin.aspx?ID=0");
			m_skinlist.GlobalActions.Add(link);
			m_skinlist.DataSource=m_skinlistdata;
			HelpId = "appliance_skins";
			m_skinlist.Command += new System.Web.UI.WebControls.CommandEventHandler(this.List_Action_Handler);
			_totalContainer = new Panel();
			_totalContainer.Controls.Add(m_skinlist);
			html.Add(_totalContainer);

			this.SetHtml(html);
		}

		/// <summary>
		/// The handler does nothing; the postback caused by the button is what lets OnPreRender
		/// apply the chosen filter.
		/// </summary>
		private void btnGo_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
		}

		private void List_Action_Handler (object sender, CommandEventArgs e)
		{
			// figure out what the pressed button was based on the command.
			if (e.CommandName == "remove")
			{
				try
				{
					ConnectionManager.CurrentProvEngine ();

					// The remove argument goes straight to DeleteSkin, which signals refusals with
					// the exceptions caught below.
					string skinname = (string)e.CommandArgument;
					ProvEngine.DeleteSkin (skinname);
					// Passing false lets the request run to completion after the redirect is set.
					Response.Redirect ("..\\default.aspx", false);
				}
				catch (SystemGeneratedSkinDeletionException)
				{
					// Each refusal maps to its own localized message, and any other error shows
					// its raw message.
					SetErrorMessage(_("MSGID_102E"));
					return;
				}
				catch (SkinOwnersCanDeleteException)
				{
					SetErrorMessage(_("MSGID_103E"));
					return;
				}
				catch (SkinIsDefaultException)
				{
					SetErrorMessage(_("MSGID_100E"));
					return;
				}
				catch (Exception ex)
				{
					SetErrorMessage(ex.Message);
				}
			} 
			else if (e.CommandName == "edit")
			{
				try
				{
					// The ID lookup uses only the first returned row; when no row comes back, the
					// general catch reports the error with its prefix.
					string id = (string)e.CommandArgument;
					IProvEngineConn ipec = ConnectionManager.CurrentProvEngine();
					SearchObject so = new SearchObject();
					so.AddComparison("ID", id);
					DataTable dt = ipec.GetSkinsList(so);
					
					SiteInfo si = new SiteInfo();
					si = Globals.WorkingSiteInfo();
					int SiteID = si.Site.OUID.ID;

					// System-generated skins are refused first, then skins owned by a different
					// site.
					if (int.Parse(dt.Rows[0]["systemgenerated"].ToString()) == 1)
					{
						throw new SkinSystemGeneratedException();
					}
					else if (int.Parse(dt.Rows[0]["ouid"].ToString()) != SiteID)
					{
						throw new SkinOwnersCanEditException();
					}
							
					Response.Redirect("saeditskin.aspx?ID="+id);
				}
				catch (SkinSystemGeneratedException)
				{
					SetErrorMessage(_("MSGID_F981D3D"));
				}
				catch (SkinOwnersCanEditException)
				{
					SetErrorMessage(_("MSGID_293605AA"));
				}
				catch(SkinIsDefaultException)
				{
					// The edit branch also catches SkinIsDefaultException and shows the same
					// message the remove branch uses for it.
					SetErrorMessage(_("MSGID_100E"));
				}
				catch (Exception ex)
				{
					SetErrorMessage(_("MSGID_305B9AF6") + ex.Message);
				}
			}
		}

		protected override void OnInit(EventArgs e)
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
	}
	
	/// <summary>
	/// Same column layout as the ISP admin list, but with its own control ID and links to
	/// SAApplySkin.aspx.
	/// </summary>
	internal class SkinList : Fliplist    
	{
		protected override void OnInit(System.EventArgs e)
		{
			base.OnInit(e);	
			this.ID = "SASkinList";
			this.Title = _("MSGID_12459150");

			ActionsColumn ac = new ActionsColumn("ID");
			ac.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.EDIT);
			ac.Actions += new Minonex.Lib.UI.Fliplist.Action(ActionType.REMOVE);
			// Each link puts the row value into ID={0}, which SAApplySkin reads back as ID, and
			// adds a settings value that it compares against the three SKIN_CONFIG constants.
			ActionLink a = new ActionLink(ActionType.POSTBACK, "SAApplySkin.aspx?ID={0}&settings="+Constants.SKIN_CONFIG_CURRENT);
			a.Init("apply", _("MSGID_FDEE50D"));
			ac.Actions += a;
			ActionLink a1 = new ActionLink(ActionType.POSTBACK, "SAApplySkin.aspx?ID={0}&settings="+Constants.SKIN_CONFIG_DEFAULT);
			a1.Init("Set default", _("MSGID_3175CBCA"));
			ac.Actions += a1;
			ActionLink a2 = new ActionLink(ActionType.POSTBACK, "SAApplySkin.aspx?ID={0}&settings="+Constants.SKIN_CONFIG_PREVIEW);
			a2.Init("Preview", _("MSGID_2BE125B1"));
			ac.Actions += a2;
			ac.Command += new System.Web.UI.WebControls.CommandEventHandler(this.ParentCommandHandler);
			AddColumn(ac);			
			AddColumn("SkinName", _("MSGID_22864050"), true, false, false);			
		}		
	}
	internal class SkinListData : DataSource
	{		
		// Calls the provisioning engine to get the data from the browser.
		protected override System.Data.DataView GetData()
		{
			// No search object is passed; the page narrows the rows afterwards with SetFilter and
			// SetSortBy.
			IProvEngineConn pec = ConnectionManager.CurrentProvEngine ();
			DataTable dt = pec.GetSkinsListConfig(null);
			return dt.DefaultView;
		}
	}

	#region CLASS : SAApplySkin
	public class SAApplySkin : Page
	{
		enum enmsettings
		{
			/// <summary>
			/// currentskin is 1, so defaultskin is 2 and previewskin is 3; UpdateSkinSettings
			/// compares against these values.
			/// </summary>
			currentskin=1,
			defaultskin,
			previewskin
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Put user code to initialize the page here
			if ((!this.Page.IsPostBack) && (Request.QueryString["ID"] != "0"))
			{
				// Runs only on the first request and skips ID "0". A settings value that matches
				// none of the constants changes nothing but still redirects.
				string id = Request.QueryString["ID"];
				if ((Request.QueryString["settings"] == Constants.SKIN_CONFIG_CURRENT))
				{
					UpdateSkinSettings(id, (int)enmsettings.currentskin);
				}
				else if ((Request.QueryString["settings"] == Constants.SKIN_CONFIG_DEFAULT))
				{
					UpdateSkinSettings(id, (int)enmsettings.defaultskin);
				}
				else if ((Request.QueryString["settings"] == Constants.SKIN_CONFIG_PREVIEW))
				{
					UpdateSkinSettings(id, (int)enmsettings.previewskin);
				}
				// Redirect without a second argument ends the request at this point.
				Response.Redirect("..\\default.aspx");
			}
		}

		private void UpdateSkinSettings(string pID, int pskinsettings)
		{
			try
			{
				IProvEngineConn ipec = ConnectionManager.CurrentProvEngine ();
				// The whole Settings/None hashtable is read, one key is replaced and the full
				// table is written back, so the other keys in it are kept.
				System.Collections.Hashtable oudata = (System.Collections.Hashtable)ipec.GetOUConfig("Settings", "None");
				if(pskinsettings == (int)enmsettings.currentskin)
				{	
					oudata[Constants.SKIN_CONFIG_CURRENT] = pID;
					EDictionary dic = new EDictionary(oudata);
					ipec.SetOUConfig("Settings","None",dic);
				}
				else if(pskinsettings == (int)enmsettings.defaultskin)
				{
					oudata[Constants.SKIN_CONFIG_DEFAULT] = pID;
					EDictionary dic = new EDictionary(oudata);
					ipec.SetOUConfig("Settings","None",dic);
				}
				else if(pskinsettings == (int)enmsettings.previewskin)
				{
					// The preview choice lives only in the session, so the stored OU settings stay
					// untouched.
					Session[Constants.SKIN_CONFIG_PREVIEW] = pID;
				}
			}
			catch (Exception ex)
			{
				throw ex;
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
	#endregion

}
