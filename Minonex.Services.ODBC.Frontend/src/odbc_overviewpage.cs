/*
 * Shows the ODBC overview page. RenderForm builds an ODBCOverviewForm in overview mode from the
 * backend config, and OnLoad fills it with data on the first request only.
 */
using System;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;


namespace Minonex.Services.ODBC
{
	public class odbc_overviewpage : ODBCOrgAdminPage
	{
		private ODBCOverviewForm m_ODBCOverviewForm;
		
		protected override void OnLoad(EventArgs e)
		{
			if(!IsPostBack)
			{
				// m_ODBCOverviewForm is assigned only in RenderForm, so child controls are ensured
				// before LoadForm uses it.
				this.EnsureChildControls();		

				m_ODBCOverviewForm.LoadForm();
			}
		}

		public override void RenderForm()
		{
			Html html = new Html();
			m_ODBCOverviewForm = new ODBCOverviewForm(VSCBackend.Config);
			m_ODBCOverviewForm.Title = _("MSGID_WVH_1633DC96");
			m_ODBCOverviewForm.Mode = FormTableMode.Overview;

			HelpId = "iis_odbc_overview_ds";

			html += m_ODBCOverviewForm;
			
			SetHtml(html);
		}	
	}
}
