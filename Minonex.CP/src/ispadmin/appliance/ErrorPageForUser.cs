using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>
	/// Summary description for ErrorPageForUser.
	/// </summary>
	public class ErrorPageForUser : FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			// Shown for an unlicensed copy; the only action is to try logging in again.
			string errorTitle = _("MSGID_1B33F6EC"); // Unlicensed Copy of WEBppliance

			Rows.Add (new SubtitleRow(errorTitle));
			AddButton ("login", _("MSGID_306D4CEA"), false); // Try Again
		}
	}
}
