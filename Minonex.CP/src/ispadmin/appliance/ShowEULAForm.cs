using System;
using System.Collections;
using System.IO;
using System.Web;
using System.Web.UI;
using Minonex.Lib.UI.FormTable;

namespace Minonex.CP.ispadmin.appliance
{
	/// <summary>
	/// Lost code of 002 (EULAForm's form): shows the end-user licence agreement, the text file
	/// login/eula.txt of the web application, with an "agree" button (Command "agree").
	/// </summary>
	public class ShowEULAForm : FormTable
	{
		private string _appPath;
		private string _text = "";

		public ShowEULAForm(string appPath)
		{
			_appPath = appPath;
			HasButtons = false;
			AddButton("agree", _("MSGID_AGREE"), false);
		}

		public void LoadData()
		{
			_text = File.ReadAllText(Path.Combine(Path.Combine(_appPath, "login"), "eula.txt"));
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			Controls.AddAt(Title == null || Title == "" ? 0 : 1, new LiteralControl(
				"<tr><td colspan=\"2\"><pre class=\"eula\">" + HttpUtility.HtmlEncode(_text) + "</pre></td></tr>"));
		}
	}
}
