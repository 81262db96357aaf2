namespace Minonex.CP.login
{
	using System;
	using System.Web.Security;
	using Minonex.CP.Lib;

	/// <summary>
	/// Lost code of 002 (Logout.aspx, Globals.LogoutPath): ends the sign-in (every level of the
	/// session's connection stack, the forms ticket, the session) and returns to the login page.
	/// </summary>
	public class Logout : System.Web.UI.Page
	{
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			while (!ConnectionManager.IsStackEmpty)
				ConnectionManager.Logout();
			FormsAuthentication.SignOut();
			Session.Abandon();
			Response.Redirect(Globals.LoginPath, false);
		}
	}
}
