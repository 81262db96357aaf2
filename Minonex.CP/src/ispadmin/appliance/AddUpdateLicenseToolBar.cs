/*
 * Toolbar for the license pages. One item links to update_license.aspx. The other posts a "renew"
 * command, which starts an asynchronous license renewal and sends the browser to the status page
 * with view_license.aspx as the page to return to. If starting the renewal throws, the page shows
 * an error message instead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.CP;

namespace Minonex.CP.ispadmin.appliance
{
	public class AddUpdateLicenseToolBar : IEToolbar
	{
		public AddUpdateLicenseToolBar () : base ()
		{
			base.ToolbarCommand += new CommandEventHandler (OnToolbarCommand);
		}
		
		protected override void OnInit (EventArgs e)
		{
			AddItem (_("MSGID_26221F8B"), "update_license.aspx", "add");
			AddItem (_("MSGID_3180F8D0"), "renew"); // renew
		}
		
		private void OnToolbarCommand( object sender, CommandEventArgs e )
		{
			switch( e.CommandName )
			{

				case "renew":
					try
					{
						string asyncKey = ConnectionManager.CurrentProvEngine().AsyncRenewLicense ();
						
						ISPAdminGlobals.RedirectToAsyncStatusPage ( asyncKey, "view_license.aspx" );
					}
					catch( Exception ex )
					{
						Page.SetErrorMessage( _("MSGID_2F697621"), ex );//Error while Renewing License. Error
					}

					break;

				default:
					break;
			}
		}
	}
}
