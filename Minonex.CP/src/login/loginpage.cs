namespace Minonex.CP.login
{
	using System;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.Security;
	using Minonex.CP;
	using Minonex.CP.Lib;
	using System.Collections;
	using System.Threading;
	using Minonex.WVH;
	using Minonex.Lib;
	using Minonex.Lib.UI;
	using Minonex.Lib.UI.Controls;
	using Minonex.Lib.UI.FormTable;
	using Minonex.Lib.UI.Login;
	using Minonex.Lib.UI.I18N;
	using Minonex.Lib.DataBase;
	using Minonex.Lib.WVH;
	using Microsoft.Win32;
	using System.Data;
	using System.Resources;

	/// <summary>
	/// Summary description for LoginPage.
	/// </summary>
	public partial class LoginPage : BaseWebForm
	{
		
		private Minonex.WVH.License epwProductLicense = null;
		private string masterLicense;


		public LoginPage()
		{
			this.CssFiles.Add( this.GetApplicationPath() + "/brandingFiles/isp/isp_standard.css" );
			this.CssFiles.Add( Globals.CssPath + "/styles/" + GetSkinConfig() + "/styles.css" );
		}
	    private string GetSkinConfig()
	    {
	        return Constants.SYSTEMS_DEFAULT_SKIN;
	    }

		private TimeZoneControl _timezone;			
		private Minonex.Lib.UI.Login.LoginBox login;
		
		
		/// <summary>
		/// Clears the session, checks for a first time login and handles single signon.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			
			
			// clear out the session because this is the general login page
			Session.Clear();

			//check for licensing
			if( Globals.HasLicensing )
			{
                try
                {
					// The first-login flag is only checked when licensing is on; Server.Transfer
					// ends the request with a ThreadAbortException, which the catch below
					// swallows; under Mono the request may go on, so the login page itself renders nothing.
					if( IsFirstTimeLogin() )
					{
						Visible = false;
						Server.Transfer("EULAForm.aspx",false);		
					}
                }
                catch (System.Threading.ThreadAbortException )
				{
                    // A forced redirection that we intentionall did: the EULA is shown, and no
                    // single sign-on follows it.
                    return;
                }

			}

			// Runs on every load, so a GET or POST carrying a "username" field logs in without the
			// login box.
			_singlesignon();	
		}
	
		
		/// <summary>
		/// Builds the login box together with the backend message summary
		/// and the timezone control.
		/// </summary>
		public override void RenderForm()
		{

			// Now Render the login box
			Html html = new Html();
            
			html.Add(HtmlUtil.Br());
			html.Add(HtmlUtil.Br());
			html.Add(HtmlUtil.Br());
			html.Add(HtmlUtil.Br());

			Unit columnWidth = Unit.Pixel(400);

            // Create new login box
			login = new LoginBox(columnWidth);
			
			// Setup the languages
			foreach (string language in Language.INSTANCE.LanguageList)
				login.LanguageList.AddItem(language);

			login.Click += new System.EventHandler(LoginBoxClick);
			login.Command += new CommandEventHandler(LoginBoxCommand);
			login.Mode = FormTableMode.EDIT;
            
			Panel panel = new Panel();
            
			panel.HorizontalAlign = HorizontalAlign.Center;

			BackendMsgSummary backendMsgSummary = new BackendMsgSummary( columnWidth );
			
			backendMsgSummary.Table.Attributes.Add("align", "center");
			
			panel.Controls.Add(backendMsgSummary);
			panel.Controls.Add(login);
			
			html.Add(panel);
			
			_timezone = new TimeZoneControl();
			html.Add(_timezone);
           
			this.SetHtml(html);
		}
		
		/// <summary>
		/// Override to set the language from the cookie just before rendering
		/// </summary>
		/// <param name="writer"></param>
		protected override void Render(System.Web.UI.HtmlTextWriter writer)
		{
			// The login box must exist before this runs, so RenderForm has to have been called
			// first.
			SetLanguage();
			base.Render(writer);
		}

		/// <summary>
		/// Will create a ticket and then redirect to the default page.
		/// </summary>
		/// <param name="username"></param>
		/// <param name="primaryRole"></param>
		/// <param name="language"></param>
		public void CreateTicketAndRedirect(string username, string primaryRole, string language)
		{
			CreateTicketAndRedirect( username, primaryRole, language, "");
		}
		
		public void CreateTicketAndRedirect(string username, string primaryRole, string language, string redirectUrl)
		{

			// The reselleradmin role is stored in the ticket as plain "reseller"; role checks
			// elsewhere see only that value.
			if (primaryRole == "reselleradmin") primaryRole = "reseller";

			// The ticket is session-only and lasts 30 minutes from issue, e.g. issued at 10:00, it
			// expires at 10:30.
			FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(
				1, // version
				username, // user-name
				DateTime.Now, // issued date
				DateTime.Now.AddMinutes(30), // expiry date
				false, // persistent
				primaryRole // primary role
				);

			// The encrypted ticket becomes the forms cookie; HttpOnly keeps script from reading
			// it, and Secure follows the RequireSSL setting.
			string cookiestr = FormsAuthentication.Encrypt(ticket);
			
			HttpCookie cookie;
			cookie = new HttpCookie(FormsAuthentication.FormsCookieName, cookiestr);
			cookie.HttpOnly = true;
			cookie.Secure = FormsAuthentication.RequireSSL;

			Response.Cookies.Add(cookie);
			// SetLanguage reads this cookie on later renders of the login page.
			Response.Cookies.Add(new HttpCookie("login_language", language));
			
			if (redirectUrl.Equals(""))
			{
				// Passing false lets the page finish instead of aborting the thread, so the
				// cookies added above are sent with the redirect.
				Response.Redirect(Globals.ApplicationPath,false);
			}
			else
			{
				Response.Redirect(redirectUrl,false);
			}
		}
		
		/// <summary>
		/// Will handle the login action.
		/// </summary>
		public void LoginBoxClick(object sender, EventArgs e)
		{
			LoginBox loginBox = (LoginBox) sender;
            		
			String username = loginBox.Username;
			String password = loginBox.Password;
			String language = loginBox.Language;
		
			// Set the timezone
			try
			{
				// A missing or non-numeric offset from the timezone control falls back to an
				// offset of 0.
				Session["timezoneOffset"] = Int32.Parse(_timezone.Value);
			}
			catch(Exception )
			{
				Session["timezoneOffset"] = 0;
			}
			// Login to the system using the entered username password
			this.Login(username, password, language);
		}
		
		
		/// <summary>
		/// login related function..
		/// Logs in with the given username, password and language.
		/// </summary>
		/// <param name="username"></param>
		/// <param name="password"></param>
		/// <param name="language"></param>
		protected void Login(string username, string password, string language)
		{
			this._login(username, password, language, false);
		}
				
		/// <summary>
		/// Event handler function for the command event on login.
		/// </summary>
		public void LoginBoxCommand(object sender, CommandEventArgs e)
		{
			switch (e.CommandName)
			{
				case "ForgotPassword" :
					ValidateUser();
					break;				
			}
		}
		/// <summary>
		/// Method will check if the password hint are set and call appropriate page ..
		/// </summary>
		public void ValidateUser()
		{
			//validate the values entered and according redirect to respective pages...
			string strUserName = this.login.Username;
			// Looks the user up by the name typed in the login box, without a password.
			DBManager.SearchString searchString = new DBManager.SearchString("UserName",strUserName);
			string errorString;
			
		
			Hashtable[] results = null;
			Hashtable[] ouconfigResults;
			int threshold = 0;
			DBManager db = null;
            db = new DBManager(Environment.MachineName.ToString(),Constants.WVHDB);
			try
			{
				db.connect();
				try
				{
					//first need to check if userName entered is of isp...
					results =
						db.select("[User]", searchString);
					// An empty result and a user in an ISP-type organization both give the same
					// "user does not exist" message.
					if (results.Length == 0)
						throw new UserDoesNotExistException(strUserName,null);
					string ouid = results[0]["OUID"].ToString();
					DBManager.SearchString searchStringOU = new DBManager.SearchString("OUID",ouid);
					Hashtable[] orgResults;
					orgResults =
						db.select("OU", searchStringOU);
				
					// If the user's OU row is missing, no branch runs, so the page neither
					// redirects nor shows an error.
					if (orgResults.Length > 0)
					{
						if (orgResults[0]["Type"].ToString() == "ISP")
							throw new UserDoesNotExistException(strUserName,null);

						//get the userdata to verify that secret question and secret answer is set
						string strUserData;
						strUserData =results[0]["UserDetails"].ToString();
						UserData userdata = new UserData();
						if (strUserData.ToString() != "")
						{
							userdata = MinonexFormatter.Deserialize(strUserData) as UserData;
							if (userdata.SecretQuestion != null && userdata.SecretQuestion != "")
							{
								// The arguments are name/value pairs for the OUConfig lookup,
								// taken from OUID 1.
								string[] arguements = {"OUID", "1", "Name","Settings","Category","None"};
								DBManager.SearchString ouConfigSearchString =
									new DBManager.SearchString(arguements);
								ouconfigResults =
									db.select("[OUConfig]",ouConfigSearchString);
								if (ouconfigResults.Length > 0)
								{
									string values = ouconfigResults[0][ "Data" ].ToString();
									Hashtable table = new Hashtable();
									// The stored settings may deserialize to a Hashtable or to a
									// DictionaryEntry array; both are copied into one table.
									if (values != null)
									{
										object obj = MinonexFormatter.Deserialize(values);
										if (obj is Hashtable)
											table = (Hashtable)obj;
										else
										{
											DictionaryEntry[] returnData =
												(DictionaryEntry[]) obj;

                                            foreach (DictionaryEntry returnEntry in returnData)
                                            {
                                                table[returnEntry.Key] = returnEntry.Value;
                                            }
                                        }
                                        if ( table.ContainsKey( "PasswordRetrievalThreshold" ) )
                                            threshold = Convert.ToInt32( table["PasswordRetrievalThreshold"] );
                                        else {
                                            // With no PasswordRetrievalThreshold setting the limit
                                            // is 5; if no OUConfig row is found, threshold stays 0
                                            // and the limit check is skipped.
                                            threshold = 5;
                                        }
                                    }
								}
								
								// A threshold of 0 or less turns the limit off; otherwise, e.g.
								// with threshold 5, the fifth recorded attempt blocks any further
								// recovery.
								if (threshold > 0 && userdata.PasswordRetrievalAttempts >= threshold)
								{
									throw new PasswordRetrievalThresholdReachedException(strUserName,null);
								}
								
								//Redirect to answer the SecretAnwer Question.
								Response.Redirect("ValidatePasswordHintAnswer.aspx?UserName=" + HttpUtility.UrlEncode(strUserName), false);
							}
								
							else
								throw new SecretQuestionAnswerNotSetException(strUserName,null);
						}
						else
							throw new SecretQuestionAnswerNotSetException(strUserName,null);
					}
				}
				catch (UserDoesNotExistException ex)
				{
					errorString=_(Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage( ex.GetBaseException() ));
					this.SetErrorMessage( errorString );
					return;
				}
				catch (SecretQuestionAnswerNotSetException ex)
				{
					errorString=_(Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage( ex.GetBaseException() ));
					this.SetErrorMessage( errorString );
					return;
				}
				catch(PasswordRetrievalThresholdReachedException ex)
				{
					errorString=_(Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage( ex.GetBaseException() ));
					this.SetErrorMessage( errorString );
					return;
				}
			}
			catch (Exception ex)
			{
				// Only the three expected exceptions become on-page messages; anything else
				// propagates after the finally block disposes the connection.
				throw ex;
			}
			finally
			{
				if (null != db)
					db.Dispose();
			} //end of finally
		}

		/// <summary>
		/// Zeroes the retrieval attempt counter stored in the serialized UserDetails and saves it
		/// through the provisioning engine; errors are shown on the page, not thrown.
		/// </summary>
		private void ResetPasswordRetrievalAttempts(UserData userdata)
		{
			try
			{
				if (userdata.UserDetails != null) 
				{
					UserData objUserData = MinonexFormatter.Deserialize(userdata.UserDetails) as UserData;
					objUserData.PasswordRetrievalAttempts = 0;

					string strUserData = MinonexFormatter.Serialize(objUserData);
					objUserData.UserDetails = strUserData;
					((IProvEngine) ConnectionManager.CurrentProvEngine()).SetUserData(objUserData,null);
				}
			}
			catch (Exception ex)
			{
				string errorString=_(Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage( ex.GetBaseException() ));
				this.SetErrorMessage( errorString );
			}
			
		}

		/// <summary>
		/// Returns true when no secret question is set, that is, when the hint details are missing,
		/// despite the method name.
		/// </summary>
		private bool CheckIfPasswordHintDetailsSet(UserData userdata)
		{
			bool bRet = false;
			try
			{
				if (userdata.UserDetails != null && userdata.UserDetails.ToString() != "") 
				{
					UserData objUserData = MinonexFormatter.Deserialize(userdata.UserDetails) as UserData;
					if (objUserData.SecretQuestion == null || objUserData.SecretQuestion.ToString()=="")
					{
						bRet = true;
					}
				}
				else
					bRet=true;
			}
			catch (Exception ex)
			{
				string errorString=_(Minonex.Lib.UI.I18N.Helper.GetLocalizedMessage( ex.GetBaseException() ));
				this.SetErrorMessage( errorString );
			}
			return bRet;
		}
	
		/// <summary>
		/// Mails the administrator that the grace period is over and the product was deactivated.
		/// </summary>
		/// <param name="objLicense"></param>
		private void SendEndGracePeriodMail(License objLicense)
		{
			SendMail objSendMail = null;

			string strFromAddress = "";
			string strSubject = ""; 
			string sToAddress="";
			string messageText="";
			string licenseURL="";
			try
			{
			QuaviRa.NewLicenseManager objNewLicenseManager = new QuaviRa.NewLicenseManager();
			objNewLicenseManager.GetClientData(ref objLicense); 
			
			RegistryKey objRegistry=null;
			
			//Getting the FQDN			
			objRegistry=Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance",true);
                        // The FQDN from the registry is used both in the reactivation link and as
                        // the display name of the sender.
                        licenseURL="https://" + objRegistry.GetValue("ServerFQDN");
			
			//Getting Admin Email Address
			IProvEngineConn wvhObject = ConnectionManager.CurrentProvEngine();
			UserInfo userInfo = ((IProvEngine) wvhObject).GetAdminUserInfo(new UserKey("admin"));
			sToAddress = userInfo.User.Email;

			// No mail is sent when the admin has no email address; the sender address reuses the
			// admin's own address.
			if (!sToAddress.Equals(""))				
			{	strFromAddress = objRegistry.GetValue("ServerFQDN") + @"<" + sToAddress + @">";
				
				strSubject="Minonex Pro on " + objLicense.IPAddress + " deactivated: grace period over";
				messageText="Dear " + userInfo.User.FullName;
				messageText += Environment.NewLine + Environment.NewLine;  
				messageText= messageText + "The Minonex Pro " + objLicense.ProductVersion + " for Windows installation on the server " + objLicense.IPAddress + " has been deactivated because the license key was rejected by Minonex License Server for registration and the 7-day grace period has now expired.";
				messageText += Environment.NewLine + Environment.NewLine;
                                messageText=messageText + "Details of the installation are as follows:";
                                messageText += Environment.NewLine + Environment.NewLine;        
                                messageText=messageText + "Server name:" + objLicense.HostName;
                                messageText += Environment.NewLine;                               

                                messageText=messageText + "Server IP:" + objLicense.IPAddress;
                                messageText += Environment.NewLine;                               

                                messageText=messageText + "Server MAC address:" + objLicense.MACAddress;
                                messageText += Environment.NewLine;                                

				// The grace end date is the activation date plus GracePeriod days, e.g. an
				// activation on the 1st plus 7 gives the 8th.
				if (!objLicense.ActivationDate.ToString().Equals("") && !objLicense.GracePeriod.ToString().Equals(""))
				{
					messageText=messageText + "Date of registration: Not registered. Product on grace period from " + objLicense.ActivationDate.ToString() + " to " + DateTime.Parse(objLicense.ActivationDate).AddDays(objLicense.GracePeriod).ToString() + ".";
					messageText += Environment.NewLine;
				}
				else
				{
					messageText=messageText + "Date of registration:";
					messageText += Environment.NewLine;
				}
                                messageText=messageText + "Date of deactivation:" + objLicense.ExpiryDate;
                                messageText += Environment.NewLine + Environment.NewLine;      
                                messageText=messageText + "To reactivate the product, ensure that the server can access Minonex License Server through the Internet, then go to " + licenseURL + ", login with administrator credentials, and register the product with a valid license key.";
				string strEncoding = ((IProvEngine) wvhObject).GetEncodingTypeForSendmail();
				objSendMail = new SendMail(strFromAddress, sToAddress, strSubject, messageText, strEncoding);
				objSendMail.Send();
			}
			}
			catch
			{}

		}

		
		/// <summary>
		/// This function will basically take the posted username and password, login and check
		/// whether singlesignon is specified..
		/// </summary>
		private void _singlesignon()
		{
		
			// First check if this is a single signon request. 
			// If yes, get the username and password and then call the login page again..
			String ssousername = Request["username"];

			if (ssousername != null)
			{
				String ssopassword = Request["password"];
				String sso_language = Request["language"];
				
				// A missing or unknown language falls back to the default language instead of
				// being passed on.
				if (sso_language == null)
				{
					sso_language = Language.INSTANCE.GetDefaultLanguage();
				}
				else
				{
					ArrayList languageList = new ArrayList(Language.INSTANCE.LanguageList);
					if (! languageList.Contains(sso_language))
						sso_language = Language.INSTANCE.GetDefaultLanguage();
				}
				
				// The offset is reset to 0 first, so a non-numeric tzoffset still leaves a value
				// in the session.
				Session["timezoneOffset"] = 0;
				string ssotimezoneoffset = Request["tzoffset"];
				if (ssotimezoneoffset !=null )
				{
					try
					{
						Session["timezoneOffset"] = Int32.Parse(ssotimezoneoffset);
					}
					catch(Exception )
					{
					}
				
				}

				this._login(ssousername, ssopassword, sso_language, true);
			}
		}
		/// <summary>
		/// Will set the language from the cookie
		/// </summary>
		private void SetLanguage()
		{
			string language;
			HttpCookie languageCookie = Page.Request.Cookies[ "login_language" ];
			if( languageCookie == null )
			{
				// Without the cookie, the browser's first Accept-Language entry picks the
				// language, or the default if there is none.
				if( this.Request.UserLanguages == null || this.Request.UserLanguages.Length == 0 )
					language = Language.INSTANCE.GetDefaultLanguage();
				else
					language = Language.INSTANCE.GetLanguageByLocale(this.Request.UserLanguages[0].ToString() );
			}
			else
				language = languageCookie.Value;

			this.login.Language = language;
		}
		
		/// <summary>
		/// CheckLicenseKey reads the license key from the registry
		/// and reports whether it is present.
		/// </summary>
		/// <returns></returns>
		
		private bool CheckLicenseKey()
		{
			try
			{
				RegistryKey parentKey = null;
				parentKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
				this.masterLicense = (string)parentKey.GetValue("LicenseKey");
				parentKey.Close();
				parentKey = null;
				// Returns true only when the LicenseKey value exists; a missing registry key
				// throws inside the try and gives false.
				if(this.masterLicense!=null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch(Exception )
			{
				return false;
			}

		}


		/// <summary>
		/// Checks the registry whether this is the first login.
		/// </summary>
		/// <returns></returns>
		private bool IsFirstTimeLogin()
        {
            RegistryKey parentKey = null;
            parentKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\Minonex\\WEBppliance");
            string firstLogin = (string)parentKey.GetValue("FirstLogin");
			// Only the exact string "1" counts as a first login; a missing value gives false.
			if(firstLogin == "1" )
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }

		///  <summary>
		///  Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
	}

}
