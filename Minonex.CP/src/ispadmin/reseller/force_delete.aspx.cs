/*
 * Confirmation page shown for a reseller whose removal could not finish. RenderCanvas shows the
 * message with a Delete button and a Cancel button. Delete starts an asynchronous deletion of the
 * reseller through the provisioning engine and sends the user to the status page for that task.
 * Cancel returns to ReturnUrl.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Minonex;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.CP;
using Minonex.CP.Lib;
using Table = Minonex.Lib.UI.Table;


namespace Minonex.CP.ispadmin.reseller
{
	/// <summary>
	/// Summary description for form.
	/// </summary>
	[Minonex.CP.Lib.SecRoleAccess(Minonex.WVH.SecondaryLoginRole.ResellerAdmin)]
	public class force_delete_page : ResellerBasePage
	{
		protected override void RenderCanvas()
		{
			string _resellerName = ResellerName;

			if(_resellerName == null || _resellerName  == "")
			{
				// With no reseller name there is nothing to delete, so the user goes back to the
				// list; passing false leaves the response running, which is why the explicit
				// return follows.
				Response.Redirect("list.aspx", false);
				return;
			}

			Html h = new Html();

			h += CreateMessage(_resellerName);
			h += "<br>";
			h += "<Center>";

			Button ok_button = new Button();
			ok_button.Text = "Delete";
			ok_button.Command += new CommandEventHandler(OK_Button_Command);
			ok_button.Width = System.Web.UI.WebControls.Unit.Pixel(50);
			h += ok_button;
			h += "&nbsp;&nbsp;&nbsp;&nbsp;";

			Button cancel_button = new Button();
			cancel_button.Text = "Cancel";
			cancel_button.Command += new CommandEventHandler(Cancel_Button_Command);
			cancel_button.Width = System.Web.UI.WebControls.Unit.Pixel(50);
			h += cancel_button;
			h += "</Center>";

			SetHtml(h);
		}

		private Table CreateMessage(string  sitename)
		{
			string msg = "Unable to remove reseller <b>\'"
				+ sitename
				+ "\'</b> as the services for some of its sub-organizations were not accessible. <br><br>"
				+ " Click <b>Delete</b> if you still want to remove reseller <b>\'"
				+ sitename
				+ "\'</b>. Those services will have to be removed separately.<br><br>"
				+ " Click <b>Cancel</b> if you don't want to proceed with the removal.";

			Table tbl = new Table();
			// The message body uses the error cell class, so it is styled as an error.
			tbl.body_cell_class = "class=error";
			tbl.Title = _("MSGID_737");
			tbl.AddRow(msg);
			return tbl;
		}

		/// <summary>
		/// Builds a centered cell holding a Delete button wired to the same handler as the button
		/// in RenderCanvas.
		/// </summary>
		private TableCell RenderOKButtonCell()
		{
			TableCell cell = new TableCell();
			cell.HorizontalAlign = HorizontalAlign.Center;
			Button b = new Button();
			b.Text = "Delete";
			cell.Controls.Add(b);
			b.Command += new CommandEventHandler(OK_Button_Command);
			b.Width= System.Web.UI.WebControls.Unit.Pixel(50);
			return cell;
		}


		private TableCell RenderCancelButtonCell()
		{
			TableCell cell = new TableCell();
			cell.HorizontalAlign = HorizontalAlign.Center;
			Button b = new Button();
			b.Text = "Cancel";
			cell.Controls.Add(b);
			b.Command += new CommandEventHandler(Cancel_Button_Command);
			b.Width= System.Web.UI.WebControls.Unit.Pixel(50);
			return cell;
		}


		private void OK_Button_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			try
			{
				// The engine returns a task id for the deletion, and the redirect helper receives
				// it together with list.aspx.
				string asyncTaskId = ProvEngine.AsyncDeleteReseller(new OUKey(ResellerName),true);
                ISPAdminGlobals.RedirectToAsyncStatusPage(asyncTaskId, "list.aspx");
			}
			catch (System.Threading.ThreadAbortException te)
			{
				// A ThreadAbortException, which ending a response with a redirect raises, is
				// rethrown so the general catch below does not report it as a delete error.
				throw te;
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_849"), ex);
			}
		}

		private void Cancel_Button_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			Response.Redirect(ReturnUrl.ToString());
		}
	}
}
