using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Minonex.Lib.UI.Portal
{
	/// <summary>One column of a portal page: a div of boxes, each may start with a title row.</summary>
	public class PortalColumn : WebControl
	{
		public PortalColumn() : base(HtmlTextWriterTag.Div)
		{
		}

		public void AddTitleRow(string title)
		{
			Controls.Add(new LiteralControl("<div class=\"portal-title\">" + HttpUtility.HtmlEncode(title) + "</div>"));
		}
	}
}
