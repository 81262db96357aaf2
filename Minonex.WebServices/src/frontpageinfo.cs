using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

	namespace Minonex.WebServices
	{
		//*******************************************************************
		//FILE               : frontpageinfo.cs
		//DESCRIPTION        : Provides a class for getting Frontpage component info.
		//*******************************************************************
		/// <summary>
		/// frontpageinfo class defines the properties relevant to a Frontpage component.
		/// </summary>	
		public class frontpageinfo : SvcCompInfo
		{
			#region Public Data Definitions

			/// <summary>EMail address that Server Extensions use when they send mail.</summary>
			public string MailSender;
			/// <summary>Reply-to EMail address that Server Extensions use when they send mail.</summary>
			public string MailReplyTo;
			/// <summary>User name which will auth the user to the extensions.</summary>
			public string UserSAMAccountName;
			/// <summary>find out if authoring is currently disabled or not.</summary>
			public bool EnableAuthoring;
			/// <summary>Require SSL for Authoring.</summary>
			public bool RequireSSL;
			/// <summary>The name of the SMTP Mail Server.</summary>
			public string SMTPHost;

		#endregion

			#region Svc Component Attribute Set Routine		
			/// <summary>
			/// This method maps the properties to the fields in the EDictionary.
			/// </summary>	
			protected internal override void SetConfig(EDictionary config)
			{	
				// Absent keys leave the field unchanged; every value except EnableAuthoring and
				// RequireSSL must be a string.
				if (config["MailSender"] != null)
					this.MailSender  =(string) config["MailSender"];

				if (config["MailReplyTo"] != null)
					this.MailReplyTo  =(string) config["MailReplyTo"];

				if (config["UserSAMAccountName"] != null)
					this.UserSAMAccountName  =(string) config["UserSAMAccountName"];

				// These flags must be boxed bools; a string value throws InvalidCastException.
				if (config["EnableAuthoring"] != null)
					this.EnableAuthoring  =(bool) config["EnableAuthoring"];

				if (config["RequireSSL"] != null)
					this.RequireSSL  =(bool) config["RequireSSL"];

				// The host name is stored as text with no validation.
				if (config["SMTPHost"] != null)
					this.SMTPHost  =(string) config["SMTPHost"];

			}	
			#endregion	
		
		}
	}
