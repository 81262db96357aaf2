namespace Minonex.CP.login
{
	using System;
	using System.Web;
	using Minonex.CP.Lib;
	using Minonex.Lib.UI.I18N;
	using Minonex.WVH;
	using Minonex.WVH.Licensing.Product;

	/// <summary>
	/// The lost half of LoginPage: signing in through ConnectionManager, the licence and grace-period
	/// checks, and the ticket with the redirect to the role's home.
	/// </summary>
	public partial class LoginPage
	{
		/// <summary>
		/// A refused sign-in shows its message on the login page. With licensing on, a licence the
		/// engine refuses (expired, grace period over) takes an administrator to the licence-key page
		/// and keeps anyone else out; a key still in its grace period is noted in the session for the
		/// licence pages. Users below the ISP get their password-retrieval count reset, and a user
		/// without a password hint is sent to the profile page to set one.
		/// </summary>
		private void _login(string username, string password, string language, bool singleSignOn)
		{
			IProvEngineConn engine;
			try
			{
				ConnectionManager.Login(username, password, language);
				engine = ConnectionManager.CurrentProvEngine();
			}
			catch (Exception ex)
			{
				SetErrorMessage(_(Helper.GetLocalizedMessage(ex.GetBaseException())));
				return;
			}

			LoginInfo li = engine.Login;
			bool isAdmin = li.role == LoginRole.Admin || li.role == LoginRole.Reseller;

			if (Globals.HasLicensing)
			{
				try
				{
					engine.ValidateLicense();
					if (CheckLicenseKey())
					{
						epwProductLicense = engine.GetLicenseInformation();
						Session["connectionFailed"] = epwProductLicense.ResponseCode == (int)LicenseValidationError.InvalidGracePeriod ? "true" : "false";
						if (epwProductLicense.IsGracePeriod)
							Session["GracePeriodTime"] = epwProductLicense.GracePeriodTime;
						if (epwProductLicense.isGracePeriodTimeOver)
						{
							SendEndGracePeriodMail(epwProductLicense);
							throw new Exception(_("Grace period is over"));
						}
					}
				}
				catch (Exception ex)
				{
					string message = _(Helper.GetLocalizedMessage(ex.GetBaseException()));
					if (isAdmin)
					{
						// The licence-key page registers through this connection, so it stays.
						Response.Redirect("InvalidLicenseKey.aspx?messageId=" + HttpUtility.UrlEncode(message), false);
					}
					else
					{
						ConnectionManager.Logout();
						SetErrorMessage(message);
					}
					return;
				}
			}

			string home = Globals.CurrentRootPath + "/default.aspx";
			if (li.role != LoginRole.Admin)
			{
				UserData user = engine.GetUserInfo(new UserKey(li.user)).User;
				ResetPasswordRetrievalAttempts(user);
				if (li.role == LoginRole.User && CheckIfPasswordHintDetailsSet(user))
					home = Globals.UserAdminPath + "/summary/edit.aspx";
			}
			CreateTicketAndRedirect(li.user, RoleName(li.role), language, home);
		}

		/// <summary>The role as the ticket holds it.</summary>
		private static string RoleName(LoginRole role)
		{
			switch (role)
			{
				case LoginRole.Admin: return "ispadmin";
				case LoginRole.Reseller: return "reselleradmin";
				case LoginRole.SiteAdmin: return "siteadmin";
				default: return "useradmin";
			}
		}
	}
}
