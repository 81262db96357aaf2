using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.Lib.DataBase;
using Minonex.Lib.WVH;
using Minonex.Lib.UI;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP;

namespace Minonex.CP.ispadmin.servers
{
	/// <summary>
	/// Shows the most recent monitoring status of the servers; clicks on the list are wired to a
	/// handler that does nothing.
	/// </summary>
	public class monitor : MonitorPage
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			

			
		}

		
		protected override void RenderCanvas(ref Html html)
		{
			MonitorLogList logList = new MonitorLogList ();
			
			logList.Title = _ ("MSGID_76"); // Last Monitoring Status
			// Only the last status is listed, so no timestamp column is shown.
			logList.DisplayTime = false;

			HelpId = "monitoring_logs_server_status_page";
			
			// Each render builds a new data source, so the list always shows the current status.
			logList.DataSource = new MonitorLogDataSource (MonitorDataType.LAST_STATUS);
			logList.Command += new CommandEventHandler( ActionHandler );  
			
			html = html + logList;
		}

		// When the an item within an IGrid is clicked this is called.
		public void ActionHandler ( object sender, CommandEventArgs e )
		{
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
			Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
