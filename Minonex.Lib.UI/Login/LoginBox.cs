/*
 * Builds a login form from three editable rows (user name, password, language) and, after whatever
 * the base class creates, adds a button cell with a login button and a forgot-password link. A
 * login click is re-raised as this control's Click event, and the link's command is handed to
 * OnCommand. A page therefore handles both on this control and reads what was entered through
 * Username, Password and Language.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;

namespace Minonex.Lib.UI.Login
{
	/// <summary>
	/// The login form: user name, password and language, a login button (Click) and a
	/// "forgot password" link (Command "ForgotPassword").
	/// </summary>
	public class LoginBox : Minonex.Lib.UI.FormTable.FormTable
	{
		private TextBoxRow _user;
		private PasswordRow _password;
		private DropDownListRow _language;
		public event EventHandler Click;

		public LoginBox(Unit width)
		{
			Width = width;
			HasButtons = false;
			CssClass = "formtable loginbox";
			_user = new TextBoxRow("username", _("MSGID_USERNAME"), FormTableFlags.Editable);
			_password = new PasswordRow("password", _("MSGID_PASSWORD"), FormTableFlags.Editable);
			_language = new DropDownListRow("language", _("MSGID_LANGUAGE"), FormTableFlags.Editable);
			Rows.Add(_user);
			Rows.Add(_password);
			Rows.Add(_language);
		}

		public DropDownListRow LanguageList
		{
			get { return _language; }
		}

		public string Username
		{
			// EnsureChildControls runs CreateChildControls first if it has not run yet, so the
			// rows exist before their DataItem is read.
			get { EnsureChildControls(); return (string)_user.DataItem; }
		}

		public string Password
		{
			get { EnsureChildControls(); return (string)_password.DataItem; }
		}

		public string Language
		{
			get { EnsureChildControls(); return (string)_language.DataItem; }
			// The setter writes straight to the row, without calling EnsureChildControls.
			set { _language.DataItem = value; }
		}

		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			Controls.Add(new LiteralControl("<tr><td></td><td class=\"formtable-buttons\">"));
			Button login = new Button();
			login.ID = "login";
			login.Text = _("MSGID_LOGIN");
			// With CausesValidation off, neither the button nor the link runs the page's
			// validators before its handler.
			login.CausesValidation = false;
			login.Click += new EventHandler(LoginClick);
			Controls.Add(login);
			Controls.Add(new LiteralControl(" "));
			LinkButton forgot = new LinkButton();
			forgot.ID = "forgot";
			forgot.Text = _("MSGID_FORGOT_PASSWORD");
			forgot.CommandName = "ForgotPassword";
			forgot.CausesValidation = false;
			forgot.Command += new CommandEventHandler(ForgotCommand);
			Controls.Add(forgot);
			Controls.Add(new LiteralControl("</td></tr>"));
		}

		private void LoginClick(object sender, EventArgs e)
		{
			// The sender becomes this LoginBox rather than the inner Button, and a click with no
			// subscriber is simply dropped.
			if (Click != null) Click(this, e);
		}

		private void ForgotCommand(object sender, CommandEventArgs e)
		{
			OnCommand(e);
		}
	}
}
