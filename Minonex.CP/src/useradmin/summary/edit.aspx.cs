/*
 * Edits the working user's own account details and then notifies the user by mail. Page_Load reads
 * the working username on every request and, on the first one, loads the user's data into a
 * UsersForm. On a valid save, EditUser maps the form onto the loaded user and stores it through
 * the provisioning engine. It then looks up the user's OU and mails a notice from that OU's
 * contact address to the user's alternate address. GetUser caches the user info for each page
 * instance and, on failure, stores an error in the session and redirects to the summary default
 * page.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.Backend;
using Minonex.Lib.WVH;


namespace Minonex.CP.useradmin.summary
{
	/// <summary>
	/// Summary description for edit.
	/// </summary>
	public class edit : UserAdminPage
	{
		private string userName;
		private UsersForm m_user_form;
		Minonex.WVH.UserInfo _userinfo;

		
		private void Page_Load(object sender, System.EventArgs e)
		{
			// This is set on every request, postbacks included, because GetUser reads it when
			// EditUser runs during a save.
			userName = Minonex.CP.Lib.Globals.WorkingUsername;
			if (!this.Page.IsPostBack)
			{
				this.EnsureChildControls();
				// The form is filled from the engine only on the first request, which is also the
				// first GetUser call on this page instance.
				m_user_form.LoadForm(GetUser());
			}
		}

		public override void RenderForm()
		{
			Html html = new Html();
			m_user_form = new UsersForm();
			m_user_form.Command += new CommandEventHandler(this.Action_Handler);
			html += m_user_form;
			SetHtml(html);
		}

		public override void Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "cancel":
					this.Response.Redirect("overview.aspx", false);
					break;
				case "save": 
					if (this.Page.IsValid)
					{
						try
						{
							this.EditUser();
							this.Context.Response.Redirect("overview.aspx", false);
						}
						catch(System.Exception ex)
						{
							this.SetErrorMessage( _("MSGID_222"), ex );
						}
					}
					break;
			}
		}
		
		private Minonex.WVH.UserInfo GetUser()
		{
			try 
			{
				// The cache lasts only for this page instance, so a save on a postback fetches the
				// user again.
				if (this._userinfo == null)
				{
					IProvEngineConn conn = ConnectionManager.CurrentProvEngine();
					this._userinfo = ((IProvEngine)conn).GetUserInfo(new UserKey(userName));
				}
				return this._userinfo;
			}
			catch(Exception ex) 
			{
				// The error goes into the session because the page is left by redirect, and null
				// is returned to the caller.
				this.SetSessionErrorMessage(_("MSGID_1178") + "", ex);
				this.Response.Redirect("../default.aspx", false);
				return null;
			}
		}

		private void EditUser()
		{
			// The form's values are mapped onto the user fetched by GetUser, and the result is
			// then stored with null as the second SetUserData argument.
			Minonex.WVH.UserInfo uinfo = m_user_form.mapToUserInfo(GetUser());
			((IProvEngine)ConnectionManager.CurrentProvEngine()).SetUserData(uinfo.User,null);

			// The OU is looked up by the ID stored on the user, and its ContactEmail becomes the
			// sender of the notice.
			OUKey ouKey = new OUKey(uinfo.User.OUID.ID);
			Minonex.WVH.OUData ouData = ((IProvEngine)ConnectionManager.CurrentProvEngine()).GetOUData(ouKey);
			// The mail is sent only after SetUserData has stored the change, so if sending throws,
			// Action_Handler shows the error even though the data is already saved.
			SendPasswordHintEditMail(uinfo.User.FullName, ouData.ContactEmail, uinfo.User.AlternateEMail);
		}
    
		private void SendPasswordHintEditMail(string UserFullName, string FromAddress, string ToAddress)
		{
			SendMail localMail = null;
            string mailSubject = "";
			string mailBody = "";
					
			try
			{
				// string.Format with an empty argument array returns the text unchanged.
				mailSubject = string.Format("Password Hint details changed", new object[0]);
                mailBody = string.Format("Dear {0}", UserFullName);
                mailBody += Environment.NewLine + Environment.NewLine;
				mailBody += string.Format("Kindly note the password security information has been updated for your account." +
					" Please logon to the system for further details.", new object[0]);
				
                mailBody += Environment.NewLine + Environment.NewLine;
				mailBody += "This is an auto generated mail and kindly do not reply back to" +
					" this email. For further assistance, contact the administrator";

				mailBody += Environment.NewLine;
				
				//Do not remove this as the OS mail when called by API will not send mail by default
				mailBody.Replace("\n", "\r\n");	
			
				// The message is built as subject plus a body of greeting, notice and footer, with
				// blank lines between them, and is sent from FromAddress to ToAddress.
				localMail = new SendMail(FromAddress, ToAddress, mailSubject, mailBody, null);
				localMail.Send();		
			}
			catch(Exception ex)
			{
				throw ex;
			}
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
