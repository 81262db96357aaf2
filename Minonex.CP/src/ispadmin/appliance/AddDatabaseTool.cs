/*
 * Page that adds or edits a database tool entry. The toolid query value "0" means add, and any
 * other value is the ID of the tool to edit. RenderForm builds the form and picks the title and
 * help topic for that mode. On the first load, Page_Load fills the form from the stored tool. The
 * save command sends the data to the provisioning engine and returns to the tool list.
 */
namespace Minonex.CP.ispadmin.appliance
{
	using System;
	using System.Data;
	using Minonex.CP.ispadmin;   
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.I18N;
	using Minonex.CP.Lib;
	using Minonex.Lib;
	using Minonex.WVH;
	using Minonex.Lib.DataBase;

	public class AddDatabaseTool : ISPAdminPage
	{
		private AddDatabaseToolForm m_AddDBTool;


		private void Page_Load(object sender, System.EventArgs e)
		{         
			// Builds the form through RenderForm before LoadData uses m_AddDBTool.
			this.EnsureChildControls();

			//To load the data only the first time
			if (!Page.IsPostBack)
			{
				// Postbacks skip this so that the user's edits are not overwritten by the stored
				// values.
				if((m_AddDBTool != null) && (Request.QueryString["toolid"] != "0"))
					m_AddDBTool.LoadData(Request.QueryString["toolid"].ToString());
			}
		}

		public override void RenderForm()
		{
			Html canvas = new Html();
			m_AddDBTool = new AddDatabaseToolForm();
			m_AddDBTool.Mode = FormTableMode.ReadWrite;
			m_AddDBTool.Command +=new CommandEventHandler (OnClick);
			if (Request.QueryString["toolid"]=="0")
			{
				m_AddDBTool.Title = @_("MSGID_1C4BD3B5");
				HelpId = "appliance_add_database_tool";
			}
			else
			{
				m_AddDBTool.Title = @_("MSGID_9BAD27D");
				HelpId = "appliance_edit_database_tool";
			}
			canvas += m_AddDBTool;
			SetHtml (canvas);
		}

		private void OnClick ( object sender, CommandEventArgs e)
		{
			
			switch (e.CommandName)
			{
				case "save":
					try
					{
						// If validation fails, nothing is saved and the page is shown again with
						// the validator messages.
						if (Page.IsValid)
						{
							string addedit = "";
							DatabaseToolsData data = m_AddDBTool.GetData();
							IProvEngineConn conn = ConnectionManager.CurrentProvEngine();

							if(Request.QueryString["toolid"] == "0")
							{
								addedit= "add";
							}
							else
							{
								addedit= "edit";
								// A non-numeric toolid makes int.Parse throw, and the catch below
								// reports it as an edit failure.
								data.ID = new DatabaseToolsKey(int.Parse(Request.QueryString["toolid"]));
							}
						
							// The engine receives the mode as the string "add" or "edit".
							conn.EditDatabaseTool(data,addedit);

							Response.Redirect( "database_tools.aspx" );
						}
					}
					catch(Exception ex)
					{
						// The error text follows the same add/edit split as the title.
						if (Request.QueryString["toolid"] == "0")
							SetErrorMessage(@_("MSGID_294651FD"),ex);		
						else 
							SetErrorMessage(@_("MSGID_145ABFF3"),ex);		
					}
					break;

				// Cancel leaves without validating or saving.
				case "cancel":
					Context.Response.Redirect("database_tools.aspx");
					break;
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
}
