/*
 * Shows a single database tool, chosen by the toolid query value, in a view-only form with buttons
 * to edit it, remove it or leave the page. RenderForm builds the form and the buttons, and it
 * looks up the tool row to decide which buttons appear. On the first request Page_Load fills the
 * form through ViewDatabaseToolForm.LoadData, which runs the same GetDBToolsList lookup by ID and
 * copies columns 1 to 4 into the form rows. Button_Command handles all three buttons: it redirects
 * to the edit page, deletes through the provisioning engine, or returns to the tool list.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Web;

using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Web.UI;

using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;

using Minonex.WVH;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.DataBase;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>
	/// Summary description for DatabaseToolsOverview.
	/// </summary>
	public class DatabaseToolsOverview : ISPAdminPage
	{
		private ViewDatabaseToolForm m_ViewDBTool;
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Child controls are built first because m_ViewDBTool is assigned only in RenderForm;
			// the null check below skips loading while it is still unset.
			this.EnsureChildControls();
			if(!Page.IsPostBack)
			{
                			
				if(m_ViewDBTool != null)
				{	  
					// A toolid of "0" leaves the form empty; the data is loaded only on the first
					// request, not on postbacks.
					if(Request.QueryString["toolid"] != "0")
					{
						try
						{
							m_ViewDBTool.LoadData(Request.QueryString["toolid"].ToString());
						}
						catch (Exception ex)
						{
							throw ex;
						}
					}
				}
			}
		}

		public override void RenderForm()
		{
			Html h = new Html();

			m_ViewDBTool = new ViewDatabaseToolForm();
			m_ViewDBTool.Mode = FormTableMode.View;
			m_ViewDBTool.HasButtons = false;
			m_ViewDBTool.Title = _("MSGID_E5226BC");
			HelpId = "appliance_view_database_tool";

			h += m_ViewDBTool;

			 
			IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
			SearchObject filter = new SearchObject();
			// The lookup filters on an ID equal to the toolid query value; if no row matches,
			// Rows[0] below throws, so the page needs an existing tool id.
			filter.AddComparison("ID",Request.QueryString["toolid"]);										 
			System.Data.DataTable dtDbToolz = ((IProvEngine)conn).GetDBToolsList("", filter);

			h += "<br>";
			h += "<P align=\"Right\">";

			// Column 5 of the tool row decides the buttons: "0" after trimming adds Edit and
			// Remove, and any other value leaves only the single closing button.
			if(dtDbToolz.Rows[0][5].ToString().Trim() == "0")
			{
					Button b1 = new Button();
					b1.ID = "Edit";
					b1.Text = "edit";
					b1.CommandName = "Edit";
					b1.Command += new CommandEventHandler(Button_Command);
					b1.Width = System.Web.UI.WebControls.Unit.Pixel(55);
					h += b1;

					h += "&nbsp;&nbsp;&nbsp;";

					b1 = new Button();
					b1.ID = "Remove";
					b1.Text = "remove";
					b1.CommandName = "Remove";
					b1.Command += new CommandEventHandler(Button_Command);
					b1.Width = System.Web.UI.WebControls.Unit.Pixel(55);
					string msg = "Are you sure you want to remove this item?";
					// The browser confirm dialog returns false when the user declines, which stops
					// the postback, so Button_Command never receives Remove.
					b1.Attributes.Add("onclick","javascript: return confirm('"+ msg +"');");
					h += b1;
					
					h += "&nbsp;&nbsp;&nbsp;";
			}

			Button b2 = new Button();
			b2.ID = "Cancel";
			
			// This is the same column test as above: when Edit and Remove are shown the third
			// button reads cancel, otherwise it reads ok, and both post the Cancel command.
			if(dtDbToolz.Rows[0][5].ToString().Trim() == "0")
			{
				b2.Text = "cancel";
			}
			else
			{
				b2.Text = "ok";
			}
			b2.CommandName = "Cancel";
			b2.Command += new CommandEventHandler(Button_Command);
			b2.Width = System.Web.UI.WebControls.Unit.Pixel(55);
			h += b2;
		
			h += "</P>";

			SetHtml(h);
		}


		private void Button_Command(
			object sender, 
			System.Web.UI.WebControls.CommandEventArgs e)
		{
			// Commands are dispatched by the CommandName set on the buttons in RenderForm, so a
			// renamed command must be changed in both places.
			switch (e.CommandName)
			{
				case "Edit":
					string url = "add_databasetool.aspx?toolid=" + 
						Request.QueryString["toolid"].ToString();
				Response.Redirect(url);	
				break;

				case "Remove":
{
					// Only the delete is guarded; an engine failure is shown as an error message
					// on this page instead of redirecting to the list.
					try
					{
						IProvEngineConn provengine = ConnectionManager.CurrentProvEngine();
						((IProvEngine)provengine).DeleteDatabaseTool(Request.QueryString["toolid"].ToString());
						Response.Redirect("database_tools.aspx");
					}
					catch (Exception ex)
					{
						SetErrorMessage(_("MSGID_110AC7D5"), ex);
					}
				}
				break;

				case "Cancel":
				Response.Redirect("database_tools.aspx");
				break;
			}	
		}


		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}

	/// <summary>
	/// View-mode form whose row keys toolname, tooltype, target and helptarget are the same keys
	/// that LoadData puts into its hashtable.
	/// </summary>
	public class ViewDatabaseToolForm : FormTable
	{
		
		/// <summary>
		/// OnInit
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			// Name
			TextBoxRow b1 = new TextBoxRow("toolname", _("MSGID_73B00ED"));  
			Rows.Add(b1);
			
			// Tool type

			DropDownListRow b2 = new DropDownListRow("tooltype","Tool type");
			b2.AddItem("Microsoft SQL Server 2005","Microsoft SQL Server 2005");
			b2.AddItem("MySQL","MySQL");
			Rows.Add(b2);

			// Target
			TextBoxRow b3 = new TextBoxRow("target", _("MSGID_2F1B3AF8"));  
			Rows.Add(b3);

			// Help Target
			TextBoxRow b4 = new TextBoxRow("helptarget", _("MSGID_292DA3E5"));
			Rows.Add(b4);
		}

		/// <summary>
		/// Loads the form from the database tool with the given id.
		/// </summary>
		/// <param name="toolid">Id of the database tool.</param>
		public void LoadData(string toolid)
		{
			IProvEngineConn provengine =ConnectionManager.CurrentProvEngine();
			
			SearchObject filter = new SearchObject();
			filter.AddComparison("ID",toolid);										 
			System.Data.DataTable dtDbToolz = ((IProvEngine)provengine).GetDBToolsList("", filter);
									    
				System.Collections.Hashtable ht = new System.Collections.Hashtable();
				// Columns 1 to 4 of the first matching row become the four form values after
				// trimming; an id with no row makes Rows[0] throw.
				ht.Add("toolname", dtDbToolz.Rows[0][1].ToString().Trim()); 
				ht.Add("tooltype",   dtDbToolz.Rows[0][2].ToString().Trim());  
				ht.Add("target",   dtDbToolz.Rows[0][3].ToString().Trim());  
				ht.Add("helptarget",  dtDbToolz.Rows[0][4].ToString().Trim()); 
				SetFormProperties(ht);
		}

	}
}
