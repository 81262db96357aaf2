/*
 * Lets the working user change their own password. RenderForm builds a PasswordForm with a verify
 * row, and Page_Load fills in the user's full name and login name on the first request.
 * Action_Handler either returns to the summary default page or, on a valid save, calls
 * Change_Password and then redirects. Change_Password checks the entered old password against the
 * stored one before asking the provisioning engine for the change, and then updates the
 * connection's login password unless the session was logged in automatically.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.CP;
using Minonex.CP.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.WVH;
using Minonex.WVH;

namespace Minonex.CP.useradmin.summary
{
	/// <summary>
	/// Summary description for change_password.
	/// </summary>
	public class change_password : UserAdminPage
	{
		private Minonex.CP.PasswordForm m_password_form;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				this.EnsureChildControls();
				// The form is filled only on the first request and not on postbacks.
				m_password_form.LoadForm(Minonex.CP.Lib.Globals.WorkingUserInfo.User.FullName, Minonex.CP.Lib.Globals.WorkingUsername );
			}
		}
		
		public override void RenderForm()
		{
			Html html = new Html();
			m_password_form = new Minonex.CP.PasswordForm();
			m_password_form.VerifyRow = true;
			m_password_form.Command += new CommandEventHandler(this.Action_Handler);
			html += m_password_form;
			SetHtml(html);
		}

		public override void Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel":
					this.Response.Redirect("../default.aspx");
					break;
				case "save": 
					// IsValid reflects the page's validators, and an invalid save does nothing
					// here, so the form stays on screen.
					if (this.Page.IsValid)
					{
						try
						{
							this.Change_Password();
							this.Response.Redirect("../default.aspx");
						}
						catch(System.Exception ex)
						{
							// Any failure from Change_Password, including a wrong old password, is
							// shown with this message and no redirect happens.
							this.SetErrorMessage( _("MSGID_1059"), ex );
						}
					}
					break;
			}
		}
		
		private void Change_Password()
		{
			IProvEngineConn pconn = ConnectionManager.CurrentProvEngine();
			IDictionary result = m_password_form.GetFormData();			
			string pass = (string)result["password"];
			string oldpass = (string)result["oldpassword"];
			
			// The typed old password is encrypted with the user password key and compared with the
			// stored EPassword. A mismatch throws before the engine is asked for any change.
			if(Util.SimpleEncrypt(oldpass,Util.USERPWD_KEY) != this.UserInfo.User.EPassword)
			{
				throw new InvalidOldPasswordException();
			}
					
			// The change is made by working username, and both the old and the new password are
			// passed to the engine.
			string name = Globals.WorkingUsername;
			((IProvEngine)pconn).ChangeUserPassword(new UserKey(name),oldpass,pass);
			// A session that was logged in automatically keeps its login credential, and otherwise
			// the connection's login password is switched to the new one.
			if(!Minonex.CP.ConnectionManager.IsAutoLoggedIn)
				((ILogin)pconn).SetLoginPass(pass);
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
