/*
 * Provides a base page for administering one selected user, plus a page that confirms and performs
 * that user's removal. UserPage.OnInit takes the user ID from the userid request value or, when it
 * is absent, from login-level data, and caches a display name there when the selection changes.
 * Derived pages override InitializePageData, which runs on the first load, and RenderCanvas, which
 * RenderForm calls and whose exceptions become an error message. removemsg renders a yes/no form
 * and, on yes, deletes the user through the provisioning engine, then redirects to the list or to
 * a forced-delete page, or else shows an error.
 */
using System;
using System.Web.UI;
using Minonex.Lib.UI.Fliplist;
using Minonex.Lib.UI;
using Minonex.Lib.DataBase;
using Minonex.WVH;
using Minonex.Lib;
using Minonex.CP.Lib;

namespace Minonex.CP.siteadmin.users
{
	/// <summary>
	/// Summary description for userpagecs.
	/// </summary>
	public class UserPage : SiteAdminPage
	{
		/// <summary>
		/// Stays -1 until OnInit resolves an ID from the request or from login-level data.
		/// </summary>
		protected int UserID = -1;
		/// <summary>
		/// Filled on first use by the UserInfo property, so there is one engine lookup per page
		/// instance.
		/// </summary>
		private Minonex.WVH.UserInfo _UserInfo;
		
		protected override void OnInit(EventArgs e)
		{
			try
			{
				bool bChanged = false;
				if (Request["userid"] != null)
				{
					UserID = Int32.Parse(Request["userid"]);
					// Only a different ID counts as a change, so requesting userid=5 twice keeps
					// the cached name.
					if ((Globals.LoginLevelData["SelectedUserID"] == null) ||
						((int)Globals.LoginLevelData["SelectedUserID"] != UserID))
					{
						Globals.LoginLevelData["SelectedUserID"] = UserID;
						bChanged = true;
					}
				}
				else
				{
					UserID = (int)Globals.LoginLevelData["SelectedUserID"];
				}
						
				// ensure the Page title is set
				if ((Globals.LoginLevelData["SelectedUserName"] == null) || (bChanged == true))
				{
					String fullName = UserInfo.User.FullName;
					if (fullName == null || fullName == "")
					{
						fullName = UserInfo.User.UserName;
					}
					Globals.LoginLevelData["SelectedUserName"] = fullName;
				}
			}
			catch (System.FormatException)
			{
			}
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}
	
  
		private void Page_Load(object sender, System.EventArgs e) 
		{	
			if(!IsPostBack)
			{
				this.EnsureChildControls();
				InitializePageData();
			}
		}

		protected virtual void InitializePageData()
		{
		}
		
		protected virtual void RenderCanvas()
		{
		}

		protected Minonex.WVH.UserInfo UserInfo
		{
			get
			{
				if(_UserInfo == null)
				{
					_UserInfo = ((IProvEngine)ProvEngine).GetUserInfo(UserKey);
				}
				return _UserInfo;
			}
		}

		protected Minonex.WVH.UserKey UserKey
		{
			get
			{
				return new UserKey(UserID);
			}
		}

		/// <summary>
		/// Exceptions from a derived RenderCanvas are shown as an on-page error message instead of
		/// propagating.
		/// </summary>
		public override void RenderForm()
		{
			try {
				RenderCanvas();
			} catch(Exception e) {
				SetErrorMessage(e);
			}
		}
	}

    public class removemsg : UserPage
	{
		private removemsgForm m_removemsgForm;

		protected override void  InitializePageData()
		{
      		if(!IsPostBack)
           		 this.EnsureChildControls();

      
		}
	
		private void Form_Action_Handler(object sender, System.Web.UI.WebControls.CommandEventArgs e)
		{
			switch(e.CommandName)
			{
				case "no":
					// The false argument lets the request carry on after setting the redirect
					// instead of ending it there.
					Response.Redirect("overview.aspx", false);
					break;
				case "yes":
					try
					{	
						((IProvEngine)ProvEngine).DeleteUser(UserInfo.User.UserID, false);
						Response.Redirect("list.aspx", false);
					}
					catch (SDPException  sex) 
					{
						// The exception is matched by the end of its reported type name. The text
						// of suberrors[0] is logged and the user is sent to force_delete.aspx,
						// while any other engine error is shown with a localised message.
						if (sex != null && sex.ExcDetails.Type.EndsWith("CannotAccessServicesException"))
						{
							Minonex.Lib.LocalLog.Error("Some user services unreachable. "+
													 ((ExceptionDetails)sex.ExcDetails.suberrors[0]).Format);
							Context.Response.Redirect("force_delete.aspx", false);
						}
						else
								SetErrorMessage(_("MSGID_1190"), sex);
					}
					break;
			}
		}
		
		/// <summary>
		/// The form is rebuilt on every render, and its yes and no buttons raise the commands that
		/// Form_Action_Handler switches on.
		/// </summary>
		protected override void RenderCanvas()
		{
			Minonex.Lib.UI.Html html = new Minonex.Lib.UI.Html();
			m_removemsgForm = new removemsgForm();
			HelpId = "removing_user";
			m_removemsgForm.Command += new System.Web.UI.WebControls.CommandEventHandler(this.Form_Action_Handler);
			html += m_removemsgForm;
			SetHtml(html);
		}
	}

	public class removemsgForm : Minonex.Lib.UI.FormTable.FormTable
	{
		protected override void OnInit(EventArgs e)
		{
			
			this.Title = _("MSGID_96");
			
			this.Rows.Add(new Minonex.Lib.UI.FormTable.SubtitleRow(_("MSGID_735")));
			// The button names yes and no are the command names checked in Form_Action_Handler.
			this.AddButton("yes", _("MSGID_650"), true);
			this.AddButton("no", _("MSGID_284"), false);
		}
	}
}
