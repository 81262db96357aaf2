// The error page NavBaseForm sends an unhandled page error to (login/UnhandledException.aspx).
using Minonex.Lib.UI;
using Minonex.WVH;

namespace Minonex.CP.login
{
	/// <summary>The message NavBaseForm kept in the session (BaseWebForm shows it once) and a link back to the page before.</summary>
	public class UnhandledException : BaseWebForm
	{
		public UnhandledException()
		{
			CssFiles.Add(GetApplicationPath() + "/brandingFiles/isp/isp_standard.css");
			CssFiles.Add(Minonex.CP.Lib.Globals.CssPath + "/styles/" + Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css");
		}

		public override void RenderForm()
		{
			Html html = new Html();
			html += new BackendMsgSummary();
			html += "<p><a href=\"" + HtmlUtil.Encode(ReturnUrl) + "\">" + HtmlUtil.Encode(_("MSGID_BACK")) + "</a></p>";
			SetHtml(html);
		}
	}
}
