/*
 * Runs the forgotten-password page. It shows the user's secret question, checks the typed answer
 * and, on success, emails the stored password to the user's alternate address. RenderForm reads
 * UserName from the query string, loads the user through GetUserDetails and fills the form, and
 * PasswordHintBoxCommand handles Cancel and EmailMePassword. Wrong answers raise an attempt
 * counter kept inside the serialized UserDetails. At the threshold a notice mail is sent and later
 * tries are refused. Fields such as userdata, UserPassword and UserIPAddress are set by earlier
 * steps and read by the mail methods, so call order matters.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.WVH;
using Minonex.Lib.UI.PasswordHint;
using Minonex.Lib.DataBase;
using Minonex.Lib.Backend;
using Minonex.WVH;
using System.Collections;
using System.Text;
using System.Net;

using Minonex.CP;
using Minonex.CP.Lib;

using SearchString = Minonex.Lib.DataBase.DBManager.SearchString;

namespace Minonex.CP.login
{
    public class ValidatePasswordHintAnswer : BaseWebForm
    {
        ValidatePasswordHint m_password_hint_box;
        /// <summary>
        /// Loaded by GetUserDetails in RenderForm; the command handler and
        /// UpdatePasswordRetrievalAttempts read and change it.
        /// </summary>
        UserData userdata;
        /// <summary>
        /// UserFullName and UserPassword come from the user row and UserIPAddress from the
        /// EmailMePassword handler; all three go into mail templates.
        /// </summary>
        string m_user_name, UserFullName, UserPassword, UserIPAddress;
        /// <summary>
        /// Set by GetPasswordRetrievalThreshold and read again by UpdatePasswordRetrievalAttempts,
        /// which therefore depends on the threshold having been read first.
        /// </summary>
        int iThreshold;
        /// <summary>
        /// Cleared before sending and set to true by FillTemplateAndSendMail on a mail error;
        /// callers check it to decide whether to log, reset attempts and redirect.
        /// </summary>
        bool m_mail_send_failed;
        
        public ValidatePasswordHintAnswer()
        {
            CssFiles.Add(GetApplicationPath() + "/brandingFiles/isp/isp_standard.css");
            CssFiles.Add(Globals.CssPath + "/styles/" + Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css");
        }
        
        public override void RenderForm()
        {
            Html html = new Html();
	    
	    html.Add( HtmlUtil.Br() );
	    html.Add( HtmlUtil.Br() );
	    html.Add( HtmlUtil.Br() );
	    html.Add( HtmlUtil.Br() );

	    Unit width = new Unit (520);
		
	    m_password_hint_box = new ValidatePasswordHint(width);
	    m_password_hint_box.Command += new CommandEventHandler(PasswordHintBoxCommand);
            m_password_hint_box.Title = @_("forgot your password");
            m_password_hint_box.Mode = FormTableMode.Modify;

	    Panel p = new Panel();
	    p.HorizontalAlign = HorizontalAlign.Center;
	    
	    BackendMsgSummary bms = new BackendMsgSummary(width);
	    bms.Table.Attributes.Add("align","center");
	    p.Controls.Add(bms);
	   

	    p.Controls.Add(m_password_hint_box);
	    html.Add(p);
	    SetHtml(html);
	    
	  
	    // If no user row matches, GetUserDetails returns an empty UserData, and the question is
	    // taken from that object.
	    m_user_name = Request.QueryString["UserName"];
	    userdata = GetUserDetails(m_user_name);

	    SortedList info = new SortedList();
            info.Add("SecretQuestion", userdata.SecretQuestion);
	    
	    m_password_hint_box.LoadForm(info);
        }
	
	UserData GetUserDetails(string UserName)
	
	{
	    	// Opens the WVH database on this machine; the finally block disposes it whether or not
	    	// the lookup succeeds.
	    	DBManager db = new DBManager(System.Environment.MachineName.ToString(), Constants.WVHDB);
            	Hashtable[] h;
		
		UserData userdata = new UserData();
	    try
            {
		db.connect();
		SearchString s = new SearchString("UserName",UserName);
		h = db.select("[User]",s);
		// With no matching row nothing is set, and a newly constructed UserData is returned.
		if( h.Length > 0 )
		{
		  UserFullName = h[0]["FullName"].ToString();

		  UserPassword = h[0]["EPassword"].ToString();
		  if(UserPassword != null)
		  {
		    // The stored password is decrypted with the shared user password key so it can be
		    // placed into the mail.
		    UserPassword = Util.SimpleDecrypt(UserPassword, Util.USERPWD_KEY);
		  }
		
		
		  string str = h[0]["UserDetails"].ToString();
      		  if(str != null)
		   {
                     // UserDetails holds a serialized UserData, and that object, not the row's
                     // columns, supplies the secret question, answer and attempt count.
                     userdata = MinonexFormatter.Deserialize(str) as UserData;
                   }
		}
	    }
	    catch(Exception exc)
	    {
		throw exc;
	    }
	    finally
	    {
		    if ( db != null )
		    {
			db.Dispose();
		    }
	    }
	    return userdata;
	 	

	}


      public void PasswordHintBoxCommand(object sender, CommandEventArgs e)
      {
        // Room for at most five local addresses, of which only the first is used.
        string[] IPAddrList = new string[5];
	int IPCount = 0;
	
	switch (e.CommandName)
	{
	

		case "Cancel":
			 	Response.Redirect("login.aspx");
			break;

		case "EmailMePassword":
		        // Nothing happens unless page validation passes.
		        if(this.Page.IsValid)
			{
			 try
			 {
			   UserIPAddress = Request.UserHostAddress;
			   // A loopback caller is replaced by the first address DNS lists for this machine's
			   // host name, so the mail does not report 127.0.0.1.
			   if (UserIPAddress == "127.0.0.1")
			   {
			     string HostName = System.Net.Dns.GetHostName();
        		     IPHostEntry ipentry = System.Net.Dns.GetHostByName(HostName);
			   

			     foreach(IPAddress ipadd in ipentry.AddressList)
			     {
			       // Copying stops after five addresses; any further addresses are ignored.
			       if (IPCount >= IPAddrList.Length)
			       {
			         break;
			       }
			       IPAddrList[IPCount] = ipadd.ToString();
			       IPCount++;

			     }
			     UserIPAddress = IPAddrList[0];
			   }
			    
			    //
			    // Check if the number of retries allowed for password
			    // retrieval has been reached or not.
			    // 
			    iThreshold = GetPasswordRetrievalThreshold();
			    // A threshold of zero or less switches the limit off. With threshold 5 and 5
			    // recorded attempts, the request is refused before the answer is checked.
			    if (userdata.PasswordRetrievalAttempts >= iThreshold && iThreshold > 0)
			    {
			        throw new PasswordRetrievalThresholdReachedException( userdata.UserName, null );
			    }
			    
			    bool bResult = ValidateAnswer();
			    if(bResult)
			    {
			       
			       m_mail_send_failed = false;
			       // Attempts are reset and the user redirected only when no mail error occurred;
			       // on a mail error the page stays, showing the message set in
			       // FillTemplateAndSendMail.
			       GetPasswordCommunicationMailTemplateAndSendMail();
			       if (!m_mail_send_failed)
			       {
			         ResetPasswordRetrievalAttempts(m_user_name);
			         Response.Redirect("PasswordSentConfirmation.aspx");
			       }
			    }
			    else
			    {
			       SetErrorMessage(@_("Hint Answer entered is not correct"));
			       // Counts the wrong answer, using the iThreshold value read just above.
			       UpdatePasswordRetrievalAttempts();

			    }
			   
			  }
			  catch (PasswordRetrievalThresholdReachedException thresholdPRException)
			  {
			    // The threshold exception is turned into a localized error message on the page
			    // instead of propagating.
			    string errormsg = @_( Helper.GetLocalizedMessage( thresholdPRException.GetBaseException() ) );
			    SetErrorMessage(errormsg);

			  }
			  catch (Exception exc)
			  {
			    throw exc;
			  }
			 }	
			break;

	 }
      }

      bool ValidateAnswer()
	{
	  try
	  {

	      // The stored answer is decrypted with the same key as the password and compared with the
	      // typed answer through ToUpper, so case is ignored: Blue matches BLUE.
	      string salt = Util.SimpleDecrypt(userdata.SecretAnswer, Util.USERPWD_KEY);
	      string s1 = salt;
	      string s2 = m_password_hint_box.SecretAnswer;
	      if( s1.ToUpper() == s2.ToUpper())
	       {
	          return true;
	       }
	      else
	      {
	          return false;
	      }

	  }
	  catch (Exception exc)
	  {
	      throw exc;
	  }
	  
	}


      int GetPasswordRetrievalThreshold()
        {
	    DBManager db = new DBManager( System.Environment.MachineName.ToString(), Constants.WVHDB );
	    // The default of 5 stays when there is no settings row or the row lacks
	    // PasswordRetrievalThreshold.
	    iThreshold = 5;		 
            try
	    {
	       db.connect();
		// The search pairs alternate column and value: OUID 1, Name Settings, Category None.
		string[] pair = { "OUID", "1", "Name", "Settings", "Category", "None" };
		SearchString search = new SearchString (pair);

		Hashtable[] h = db.select("[OUConfig]", search);
		if (h.Length > 0)
        	{
			string dataObj = h[0]["Data"].ToString();

		        Hashtable deserializedObject = new Hashtable();

			if (dataObj != null)
			{
			    // Data may deserialize to a Hashtable or to a DictionaryEntry array, and both
			    // forms are copied into one Hashtable for the key check.
			    object obj = MinonexFormatter.Deserialize(dataObj);
		            if (obj is System.Collections.Hashtable)
			    {
			       deserializedObject = (Hashtable)obj;
			    }
			    else
			    {
			        // works both when its a sorted list or when its an empty object
                                DictionaryEntry[] dt = (DictionaryEntry[])obj;
                                foreach (DictionaryEntry de in dt)
                                {
                                    deserializedObject[de.Key] = de.Value;
                                }
			    }

			    if(deserializedObject.ContainsKey("PasswordRetrievalThreshold"))
			    {
				// Convert.ToInt32 accepts a number or a numeric string, so a stored "3" gives a
				// threshold of 3.
				iThreshold = System.Convert.ToInt32(deserializedObject["PasswordRetrievalThreshold"]);
			    }
			}
		 }
	    }
	    catch (Exception e)
	    {
		throw e;
	    }
	    finally
	    {
		    if ( db != null )
		    {
			db.Dispose();
		    }
	    }
	    return iThreshold;
	}

    void UpdatePasswordRetrievalAttempts()
    {
       DBManager db = new DBManager( System.Environment.MachineName.ToString(), Constants.WVHDB );
       try
       {
	   db.connect();

	   // No counting is done when the threshold is zero or less.
	   if (iThreshold > 0)
	   {
              // The count is raised only while below the limit, so the stored count never exceeds
              // the threshold: with threshold 3 it goes 1, 2, 3 and stops.
              if( userdata.PasswordRetrievalAttempts < iThreshold ) 
	      {
		userdata.PasswordRetrievalAttempts = userdata.PasswordRetrievalAttempts + 1;
	        // The whole UserData, including the new count, is serialized back into the UserDetails
	        // column of the row matched by UserName.
	        string dataString = MinonexFormatter.Serialize(userdata);
	        userdata.UserDetails = dataString;

		Hashtable setVHash = new Hashtable (1);
	        Hashtable searchVHash = new Hashtable (1);
	        searchVHash.Add("UserName", userdata.UserName );	
	        setVHash.Add("UserDetails", userdata.UserDetails);
	        db.update ("[User]", setVHash, searchVHash);
	      }

	      // Reaching the limit on this attempt sends the notice mail and raises the exception,
	      // which the catch below turns into an error message; later requests are stopped earlier
	      // by the check in the command handler.
	      if (userdata.PasswordRetrievalAttempts >= iThreshold)
	      {
		GetThresholdMailTemplateAndSendMail(userdata.UserName,iThreshold);
	        throw new PasswordRetrievalThresholdReachedException( userdata.UserName, null );
              }
	   }
       }
       catch (PasswordRetrievalThresholdReachedException thresholdPRException)
       {
	    string errormsg = @_( Helper.GetLocalizedMessage( thresholdPRException.GetBaseException() ) );
	    SetErrorMessage(errormsg);

       }

       finally
       {
	    if ( db != null )
	    {
	        db.Dispose();
	    }
       }

    }


    /// <summary>
    /// Reads the user row again instead of using the userdata field, sets the attempts to zero and
    /// writes the serialized object back. A missing user raises UserDoesNotExistException, and an
    /// empty UserDetails leaves the row unchanged.
    /// </summary>
    void ResetPasswordRetrievalAttempts(string UserName)
    {
       DBManager db = new DBManager( System.Environment.MachineName.ToString(), Constants.WVHDB );
       try
       {
	   db.connect();
	   SearchString search = new SearchString( "UserName", UserName );
	   Hashtable[] h = db.select("[User]", search);
	   if( h.Length == 0 )
	   {
	   throw new UserDoesNotExistException (UserName, null );
	   }

	   string userdetails = h[0]["UserDetails"].ToString();

	   UserData userdata = new UserData();
	   if( userdetails.ToString() != "" )
	   {
	   	userdata = MinonexFormatter.Deserialize(userdetails) as UserData;
		userdata.PasswordRetrievalAttempts = 0 ;

		string dataString = MinonexFormatter.Serialize(userdata);
	        userdata.UserDetails = dataString;

		Hashtable setVHash = new Hashtable (1);
	        Hashtable searchVHash = new Hashtable (1);
	        searchVHash.Add("UserName", UserName );
	        setVHash.Add("UserDetails", userdata.UserDetails);
	        db.update ("[User]", setVHash, searchVHash);
	    }   

	   
       }
       catch (Exception exc)
       {
	   throw exc;
       }
       finally
       {
	    if ( db != null )
	    {
	        db.Dispose();
	    }
       }

    }

    /// <summary>
    /// Admins use the password_communication template under their parent OU when it has one, and
    /// other users use site_password_communication under their own OU. The template row is found by
    /// OU and template type, and MyOrg is the OU's display name followed by its name in brackets,
    /// as Sales(sales).
    /// </summary>
    void GetPasswordCommunicationMailTemplateAndSendMail()
    {
	DBManager db = new DBManager( System.Environment.MachineName.ToString(), Constants.WVHDB );
	 Hashtable[] h;
	Hashtable[] g;
	Hashtable[] p;

	string templateTypeID = "";
	string OUName = "";
	string TemplateName = "password_communication";
	Hashtable emailconfig = new Hashtable();
      
	 // Starts from the user's own OU ID, which may be replaced by the parent below.
	 object OUID = ((Key)this.userdata.OUID).ID;
	
	
	try
	{
	    db.connect();
	    SearchString search;
	    search = new SearchString( "OUID", OUID );
            p = db.select("OU", search);
            if( p.Length > 0 )
            {
                if(userdata.IsAdmin)
                {
                    // get the reseller's ID, if booking for site, or leave it as the customer ID
                    // if booking for the customer
                    if(p[0]["ParentOUID"].ToString() != "")
                    {
                        // ParentOUID is read as a string, so OUID changes from the key's ID value
                        // to text for the later queries.
                        OUID = p[0]["ParentOUID"].ToString();
                    }

                }
                else
                {
                    TemplateName = "site_password_communication";
                }

            }
	    


	    SearchString search1 = new SearchString( "Name", TemplateName );
	    h = db.select("TemplateType", search1);
	    // If the template type or the template row is missing, no mail is sent and
	    // m_mail_send_failed stays false, so the caller still resets attempts and redirects.
	    if(h.Length > 0)
	    {
		 templateTypeID = h[0]["TemplateTypeID"].ToString();

		object[] pair = { "OUID",OUID, "TemplateTypeID", templateTypeID  };
		SearchString search2 = new SearchString (pair);
		g = db.select("[EmailTemplate]", search2);

        
		 search = new SearchString( "OUID", OUID );
            	 p = db.select("OU", search);
            	 if( p.Length > 0 )
            	 {
		  OUName = p[0]["DisplayName"] + "(" + p[0]["Name"] + ")";

            	 }

		 if(g.Length > 0)
		 {
	            // Each key becomes a $-prefixed placeholder in FillTemplateAndSendMail, and To,
	            // From and Subject also address the mail.
	            emailconfig.Add("To", userdata.AlternateEMail);
	            emailconfig.Add("From", g[0]["FromAddress"].ToString());
		    emailconfig.Add("Subject", g[0]["Subject"].ToString());
		    emailconfig.Add("UserName", UserFullName);
		    emailconfig.Add("Password", UserPassword);
		    emailconfig.Add("IPAddress", UserIPAddress);
		    emailconfig.Add("MyOrg", OUName);
	
		 
		    string templateData = g[0]["Data"].ToString();
		    FillTemplateAndSendMail(templateData,emailconfig);
		    if (!m_mail_send_failed)
		    {
		      LogMailSentActionToTraceFile(userdata.AlternateEMail);
		    }
		 }
	    }

	}
	catch (Exception exc)
	{
            throw exc;
	}
	 finally
	 {
		    if ( db != null )
		    {
			db.Dispose();
		    }
	    }
	
	

    }

    /// <summary>
    /// Uses the same lookup as the password mail, but with the threshold-reached template names and
    /// a Threshold value in place of the password; it is called from
    /// UpdatePasswordRetrievalAttempts when the limit is reached.
    /// </summary>
    void GetThresholdMailTemplateAndSendMail(string UserName, int Threshold)
    {
	DBManager db = new DBManager( System.Environment.MachineName.ToString(), Constants.WVHDB );
	 Hashtable[] h;
	Hashtable[] g;
	Hashtable[] p;

	string templateTypeID = "";
	string OUName = "";
	string TemplateName = "password_retrieval_threshold_reached";
	Hashtable emailconfig = new Hashtable();
      
	object OUID = ((Key)this.userdata.OUID).ID;
	
	try
	{
	    db.connect();

	    SearchString search;
	    search = new SearchString( "OUID", OUID );
            p = db.select("OU", search);
            if( p.Length > 0 )
            {
                if(userdata.IsAdmin)
                {
                    // get the reseller's ID, if booking for site, or leave it as the customer ID
                    // if booking for the customer
                    if(p[0]["ParentOUID"].ToString() != "")
                    {
                        OUID = p[0]["ParentOUID"].ToString();
                    }

                }
                else
                {
                    TemplateName = "site_password_retrieval_threshold_reached";
                }

            }
	    
	    SearchString search1 = new SearchString( "Name", TemplateName );

	    h = db.select("TemplateType", search1);
	    if(h.Length > 0)
	    {
		 templateTypeID = h[0]["TemplateTypeID"].ToString();
		object[] pair = { "OUID",OUID, "TemplateTypeID", templateTypeID  };
		SearchString search2 = new SearchString (pair);
		g = db.select("[EmailTemplate]", search2);

        
		 search = new SearchString( "OUID", OUID );
            	 p = db.select("OU", search);
            	 if( p.Length > 0 )
            	 {
		  OUName = p[0]["DisplayName"] + "(" + p[0]["Name"] + ")";

            	 }
		 if(g.Length > 0)
		 {
	            emailconfig.Add("To", userdata.AlternateEMail);
	            emailconfig.Add("From", g[0]["FromAddress"].ToString());
		    emailconfig.Add("Subject", g[0]["Subject"].ToString());
		    emailconfig.Add("UserName", UserFullName);
		    emailconfig.Add("Threshold", Threshold.ToString());
		    emailconfig.Add("MyOrg", OUName);
		    emailconfig.Add("IPAddress", UserIPAddress);
		    string templateData = g[0]["Data"].ToString();
		    FillTemplateAndSendMail(templateData,emailconfig);
		 }
	    }
	}
	catch (Exception exc)
	{
            throw exc;
	}	
	finally
	{
		    if ( db != null )
		    {
			db.Dispose();
		    }
	 }
    }

    /// <summary>
    ///
    /// This function parses templateData and replaces all keywords with 
    /// corresponding values from template config.
    /// 
    /// currently supported Template config keys : 
    /// 	To , From , Subject, Username, Password
    /// </summary>

    public void FillTemplateAndSendMail(string templateData, Hashtable config)
    {
        char delimiter = '$'; // All keywords are starting with $
	string Recepient;
        try
        {
	    Recepient = ((string)config["To"]);
	    // Without a recipient no mail is sent, no error is set and m_mail_send_failed keeps its
	    // value.
	    if((Recepient == "") || (Recepient == null))
	    {
		return; 
	    }
	    
            StringBuilder template = new StringBuilder(templateData);

            // Every key K replaces each $K in the template, so $UserName becomes the full name;
            // To, From and Subject are replaced as well.
            foreach (String key in config.Keys)
            {
                template.Replace(delimiter.ToString() + key, (string)config[key]);

            }

            // Only MailSendingException is caught here, setting the error message and the failure
            // flag that callers check; other exceptions propagate.
            SendMail sendmail = new SendMail((string)config["From"], (string)config["To"], (string)config["Subject"], template.ToString(), null);
            sendmail.Send();
        }
        catch (MailSendingException mailsendingException)
        {
            string mailStatus = @_(Helper.GetLocalizedMessage(mailsendingException.GetBaseException()));
            SetErrorMessage(mailStatus);
            m_mail_send_failed = true;

        }
        
    }

    void LogMailSentActionToTraceFile(string SenderEmailAddress)
    {
	  // The log folder is the InstallPath value from the local machine registry with
	  // Logs\eTraceLogs appended directly, so that value is expected to end with a backslash.
	  String installPath=RegistryManager.GetValue(Microsoft.Win32.Registry.LocalMachine,
                 "SOFTWARE\\Minonex\\WEBppliance","InstallPath");
         string LocalMailTimeStamp;
         string TraceString;
	DateTime timeStamp = DateTime.Now;
        // Local time, written as month abbreviation, day and year, an underscore, then hours,
        // minutes and seconds in 24-hour form separated by hyphens.
        LocalMailTimeStamp= timeStamp.ToString( "MMM-dd-yyyy_HH-mm-ss");
        TraceString="Password retrieval mail for user " +
                   m_user_name + " sent to "+ 
		   SenderEmailAddress + " at "+ 
		   LocalMailTimeStamp;

	string LogFileDirPath;
	string LogFileFullName;
	System.IO.StreamWriter fs;
	
	try
	{
          LogFileDirPath = installPath+ "Logs\\eTraceLogs";
          if(!System.IO.Directory.Exists(LogFileDirPath))
          {
             System.IO.Directory.CreateDirectory(LogFileDirPath);

          }

	  LogFileFullName = LogFileDirPath + "\\App_Mail.txt";
          System.IO.FileInfo appFile = new System.IO.FileInfo(LogFileFullName);
	  if(appFile.Exists)
          {
	     // Appends when the file exists and creates it otherwise; WriteLine already ends the line,
	     // so appending NewLine leaves a blank line after each entry.
	     fs = appFile.AppendText();
          }
          else
          {
              fs = appFile.CreateText();
          }

	  fs.WriteLine(TraceString + fs.NewLine);
          fs.Close();


	}
	catch (Exception exc)
	{
	  throw exc;
	}
	
    }

	#region Overrides
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit (e);
        }
		
        private void InitializeComponent()
        {
        }
	#endregion

    }
}
