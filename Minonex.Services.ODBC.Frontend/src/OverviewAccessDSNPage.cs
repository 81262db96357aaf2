using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Minonex.WVH;
using Minonex.Lib.UI;

namespace Minonex.Services.ODBC
{
	public class OverviewAccessDSNPage : OverviewDSNPage
	{

		protected override DSNForm ODBCDSNForm
		{
			get
			{
				if (m_dsnform == null)
					m_dsnform = new AccessDSNForm();
				return m_dsnform;
			}
		}
		protected override string ContextHelpId
		{
			get
			{
				return "iis_access_overview_ds";
			}
		}
		public override void RenderForm()
		{
			// The toolbar is set before base.RenderForm so it is included when the page renders.
			SetDiveInToolbar(new AccessDSNOverviewToolbar(_dataSourceName, _dataSourceDriver));
			
			base.RenderForm();

		}
		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so Page_Load is hooked before the base page
		/// initialises.
		/// </summary>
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
			this.ID = "odbc_add";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}

	public class AccessDSNOverviewToolbar : IEToolbar 
	{
		private string _dataSourceName;
		private string _dataSourceDriver;

		public AccessDSNOverviewToolbar(string dataSourceName, string dataSourceDriver)
		{
			_dataSourceName = dataSourceName;
			_dataSourceDriver = dataSourceDriver;
		}
		
		override protected void OnInit(EventArgs e)
		{
			// The edit link passes "name,driver" as datasource_info, the same shape the list links
			// use.
			AddItem(_("MSGID_WVH_3763DA31"), "edit_access_dsn.aspx?datasource_info=" + _dataSourceName + "," + _dataSourceDriver, "EditAccessDSN");
		}
	}
}
