using System;
using System.Collections.Specialized;
using System.Web.UI;

namespace Minonex.Lib.UI.Controls
{
	/// <summary>
	/// A hidden field the browser fills with its time-zone offset from UTC in minutes (east positive);
	/// Value holds what was posted.
	/// </summary>
	public class TimeZoneControl : Control, IPostBackDataHandler
	{
		public string Value = "";

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			Value = postCollection[postDataKey];
			return false;
		}

		public void RaisePostDataChangedEvent()
		{
		}

		protected override void OnPreRender(EventArgs e)
		{
			Page.RegisterRequiresPostBack(this);
			base.OnPreRender(e);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<input type=\"hidden\" name=\"{0}\" id=\"{1}\" value=\"\">", UniqueID, ClientID);
			writer.Write("<script>document.getElementById('{0}').value = -new Date().getTimezoneOffset();</script>", ClientID);
		}
	}
}
