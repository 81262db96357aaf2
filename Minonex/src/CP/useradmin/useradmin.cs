/*
 * Base page for the end-user console, plus a component-user page and a toolbar. UserAdminPage
 * hides the left column, shows only the main canvas and adds a logout button and the working
 * username to the top bar; on Load it lets only the user role through. The component-user page
 * parses vscuid and vscid from the query into login-level data before base initialization. The
 * toolbar always offers edit, and offers change password only when the login was not automatic.
 */
namespace Minonex.CP.useradmin {
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Minonex.WVH;
using Minonex.CP.Lib;
using Minonex.CP.Lib.Pages;
using Minonex.Lib.UI;
using Minonex.Lib.UI.Navigation;
using Minonex.Lib.UI.Portal;
using Minonex.Lib.UI.Controls;

using Minonex.CP.Lib.Commands;
public class UserAdminPage : NavBaseForm {
    protected override IBasePageFrame CreateBasePageFrame()
     {
		TwoColumnPageFrame frame = new TwoColumnPageFrame();
		frame.ShowLeftColumn = false;
		return frame;
	}
    protected override void PrepareFrame(IBasePageFrame frame,Html html)
     {
		PrepareMainCanvas(frame.Content,html);
	}
    protected override TopLevelNavigationBar CreateTopLevelNavigationBar()
     {
		TopLevelNavigationBar nb = base.CreateTopLevelNavigationBar();
		
		TableCell cell = new TableCell();
		cell.CssClass = "login";
		cell.HorizontalAlign = HorizontalAlign.Left;

		Panel p1 = new Panel();
		p1.CssClass = "float-left";
		cell.Controls.Add(p1);
		HtmlButton logoutButton = new HtmlButton();
		logoutButton.InnerText = _("MSGID_ABEA945");
		logoutButton.CausesValidation = false;
		logoutButton.Attributes.Add("class", "button-small");
		String logoutConfirmEncoded = _("MSGID_28D08209");
		// The click asks for confirmation and navigates the top window to LogoutPath only on OK;
		// it returns false either way, so the button doesn't submit the form.
		String scriptc = String.Format("javascript: response=confirm('" + logoutConfirmEncoded + "');if (response) top.window.location.href='{0}'; return false;", (Minonex.CP.Lib.Globals.LogoutPath));
		logoutButton.Attributes.Add("onclick", scriptc);
		p1.Controls.Add(logoutButton);
		
		nb.AddCustomCell(cell);

		cell = new TableCell();
		cell.CssClass = "login";
		cell.HorizontalAlign = HorizontalAlign.Left;
		// This cell, added after the logout cell, takes the remaining width of the bar.
		cell.Width = Unit.Percentage(100);

		EncLabel identity = new EncLabel(String.Format(this._("MSGID_14CFA17B"), Globals.WorkingUsername));
		
		cell.Controls.Add(identity);
		nb.AddCustomCell(cell);

		return nb;
	}

    public UserAdminPage() {
    	
	    this.Load += new EventHandler(this.VerifyLoginRole);
    }

    /// <summary>
    /// Same flow as the site admin check: the raw URL is loaded again after a logout, else the user
    /// goes to the logout path; both redirects pass true, so the request ends there.
    /// </summary>
    private void VerifyLoginRole(object sender, EventArgs e) {
		// Only the user role passes; other logins are logged out and reloaded, or sent to the
		// logout path.
		if (this.GoodRole) return;
		if (!ConnectionManager.IsStackEmpty) {
			ConnectionManager.Logout();
			Response.Redirect(Request.RawUrl, true);
		}
		else
			Response.Redirect(Globals.LogoutPath, true);
	}

    private bool GoodRole {
		get {
			LoginRole role = ((ILogin)ProvEngine).Login.role;
			return role == LoginRole.user;
		}
	}

    /// <summary>
    /// Goes through UserInfo, so the first read triggers the same lazy load.
    /// </summary>
    public UserKey UserID {
	    get {
		    return UserInfo.User.UserID;
	    }
    }

    /// <summary>
    /// Cached in LoginLevelData under "SelectedUserInfo"; a read finding no entry loads
    /// Globals.WorkingUserInfo, and RefreshUserInfo replaces the entry with a fresh copy.
    /// </summary>
    public UserInfo UserInfo {
	    get {
		    if (Globals.LoginLevelData["SelectedUserInfo"] == null) {
			    this.RefreshUserInfo();
		    }
		    return (UserInfo) Globals.LoginLevelData["SelectedUserInfo"];
	    }
    }

    public void RefreshUserInfo() {
		Globals.LoginLevelData["SelectedUserInfo"] = Globals.WorkingUserInfo;
	}

    protected override bool DisplayAbout
     {
		get { return false; }
	}
    protected override HelpAnchor HelpAnchor
     {
		get { 
			IContextHelp help = new HelpSystem("online_help");
			return help.getAnchor();
		}
	}
}

public class VirtualServiceComponentUserPage : UserAdminPage {
	protected override void OnInit(EventArgs e)
	{
		ReadQueryString();
		base.OnInit(e);
	}
	
	protected virtual void ReadQueryString()
	{
		// Each absent parameter leaves its LoginLevelData entry untouched; any parse failure of
		// vscuid is wrapped in InternalErrorException.
		String vscuIDStr	= Request["vscuid"];
		if (vscuIDStr != null)
		{
			try
			{
				int vscuID = Int32.Parse(vscuIDStr);
				Globals.LoginLevelData["SelectedVirtualServiceComponentUser"] = new VirtualServiceComponentUserKey(vscuID);
			}
			catch (Exception e) 
			{
				throw new InternalErrorException(String.Format("Invalid argument for VirtualServiceComponentUserID: {0}", vscuIDStr), e);
			}
		}

		String vscIDStr	= Request["vscid"];
		if (vscIDStr != null)
		{
			try
			{
				// Only FormatException is wrapped for vscid, so an overflowing value surfaces as
				// OverflowException.
				int vscID = Int32.Parse(vscIDStr);
				Globals.LoginLevelData["SelectedVirtualServiceComponent"] = new VirtualServiceComponentKey(vscID);
			}
			catch(FormatException e) 
			{
				throw new InternalErrorException(String.Format("Invalid argument for VirtualServiceComponentID: {0}", vscIDStr), e);
			}
		}
	}
	
	public VirtualServiceComponentUserKey VirtualServiceComponentUserID
	{
		get {
			return VSCUGlobals.VirtualServiceComponentUserID;
		}
	}
	
	public VirtualServiceComponentKey VirtualServiceComponentID
	{
		get {
			return VSCUGlobals.VirtualServiceComponentID;
		}
	}
	
}

public class UserSingularToolbar : IEToolbar
{
	protected override void OnInit(EventArgs e)
	{
		base.AddItem(this._("MSGID_31"), Minonex.CP.Lib.Globals.UserAdminPath + "/summary/edit.aspx", "edit");
		// Automatically logged-in sessions get no change-password item.
		if (!Minonex.CP.Lib.Globals.IsAutoLoggedIn)
		{
			base.AddItem(this._("MSGID_53"), Minonex.CP.Lib.Globals.UserAdminPath + "/summary/change_password.aspx", "changepassword/*-");
		}
	}
}
}
