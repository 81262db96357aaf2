using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Minonex.Lib;
using Minonex.Lib.DataBase;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.CP.Lib;
using Minonex.CP;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>
	/// Defines the page functionality to display and update Restart Server
	/// </summary>
	public class restart_server : ISPAdminPage
	{
		private restartServerForm m_restartServerForm;
		
		private int itemCount;
		
		int serverid;
		
		/// <summary>
		/// Returns the id of the last server in the list, since the loop overwrites the first one;
		/// an empty or failed list leaves the previous serverid, 0 at first.
		/// </summary>
		public int getserverID (SearchObject search)
		{
			SystemServerList serverList;
			
			try
			{ 
				IProvEngineConn conn = ConnectionManager.CurrentProvEngine ();
				serverList = (SystemServerList) conn.GetSystemServerList (search);
				itemCount = serverList.totalCount;
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_1179"), ex); // Unable to get list of servers. 
				
				// On failure an empty list is built, so the loop below runs zero times.
				serverList = new SystemServerList();
				serverList.servers = new SystemServerData[0];
				serverList.totalCount = 0;
			}

			if (serverList.servers != null && serverList.servers.Length > 0)
				serverid = (serverList.servers[0].SystemServerID).ID;
			
			foreach(SystemServerData server in serverList.servers){
				serverid = (int) server.SystemServerID.ID;
			}
			return serverid;
		}
		private void Form_Action_Handler(object sender, CommandEventArgs e)
		{
			SearchObject search = new SearchObject();
			
			// The server list is fetched on every command, including "no".
			int servid = Convert.ToInt32(getserverID(search));
			
			switch(e.CommandName)
			{
				case "no":
					// false keeps the thread from being aborted by the redirect.
					Response.Redirect ("resources/overview.aspx", false);
					return;

				case "yes":
					{
						IProvEngineConn conn;
						
						conn = ConnectionManager.CurrentProvEngine();
						
						try
						{
							conn.RebootSystemServer(new SystemServerKey(servid));							
						}
						catch ( System.Threading.ThreadAbortException e1 )
						{	
							//just defensive, to make sure if the
							//Session keeper renders a page and cause the thread
							//to abort then page does not throw the exception
							throw e1;
						}
						catch (Exception Ex)
						{
							SetErrorMessage (_("MSGID_388D68CF"), Ex);		//Shutdwon operation failed.
						}

					}
					break;
				default:
					break;
			}
		}

		public override void RenderForm()
		{
			Html main = new Html ();
			// Only an ISP-level login gets the restart form; other users see a plain message.
			if(Minonex.CP.Lib.Globals.IsISP)
			{
				this.m_restartServerForm = new restartServerForm ();				
				HelpId="appliance_restart_server";
				this.m_restartServerForm.Command += new CommandEventHandler(this.Form_Action_Handler);
				main += this.m_restartServerForm;
			}
			else
			{
				main += new LiteralControl("This page is not available at this level");
			}
			
			SetHtml (main);
		}
	}

	public class restartServerForm : FormTable 
	{
		protected override void OnInit (EventArgs e)
		{
			base.Title = _ ("MSGID_90"); // "Restart Server"
			// The first request shows the question; a postback shows a different subtitle.
			if(!Page.IsPostBack)
			{
				this.Rows.Add (new SubtitleRow (_("MSGID_102800E8")));
				//Are you sure you want shutdown the System?
			}
			else
			{
				this.Rows.Add (new SubtitleRow (_("MSGID_352E89FF")));
			}
			
			Button button = this.AddButton ("yes", _("MSGID_874"), true);	// Yes
			string conf = _("MSGID_21571B11");	// Are you sure you want to restart the server?
			// The text is placed inside single quotes in script, so a translation containing an
			// apostrophe would break the confirm call.
			button.Attributes.Add("onclick","javascript: return confirm('" + conf  + "');");
			this.AddButton ("no", _("MSGID_395"), false);					// No
		}
	}
}
