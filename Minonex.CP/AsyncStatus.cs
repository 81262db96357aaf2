// The async status page that 008 Globals.RedirectToAsyncStatusPage sends every Async* call to
// ({root}/logs/async_status.aspx?QueueID=&ReturnURL=&HistoryURL=[&OnErrorUrl=]); no first-commit class serves it.
using System;
using System.Threading;
using System.Web;
using Minonex.Lib.UI;
using Minonex.CP.ispadmin;

namespace Minonex.CP.logs
{
	/// <summary>
	/// Waits (up to 20 seconds a request) for the engine's task through the connection's
	/// CheckCompletion, then goes on to ReturnURL; a task that failed shows its error with a link
	/// to OnErrorUrl (else the page that started it); one still running shows a link to look again.
	/// </summary>
	public class async_status : ISPAdminPage
	{
		public override void RenderForm()
		{
			Html html = new Html();
			string back = Request.QueryString["OnErrorUrl"] ?? Request.QueryString["HistoryURL"] ?? Request.QueryString["ReturnURL"];
			try
			{
				object result = null;
				DateTime until = DateTime.Now.AddSeconds(20);
				bool done;
				while (!(done = ProvEngine.CheckCompletion(Request.QueryString["QueueID"], ref result)) && DateTime.Now < until)
					Thread.Sleep(200);
				if (done)
				{
					Response.Redirect(Request.QueryString["ReturnURL"]);
					return;
				}
				html += "<p class=\"status-message\">" + HtmlUtil.Encode(_("MSGID_TASK_RUNNING")) + "</p>";
				html += "<a href=\"" + HttpUtility.HtmlAttributeEncode(Request.RawUrl) + "\">" + HtmlUtil.Encode(_("MSGID_REFRESH")) + "</a>";
			}
			catch (ThreadAbortException)
			{
				throw;
			}
			catch (Exception ex)
			{
				SetErrorMessage(_("MSGID_TASK_FAILED"), ex);
				if (back != null)
					html += "<a href=\"" + HttpUtility.HtmlAttributeEncode(back) + "\">" + HtmlUtil.Encode(_("MSGID_BACK")) + "</a>";
			}
			SetHtml(html);
		}
	}
}
