using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
    //*******************************************************************
    //FILE               : w3svcinfo.cs
    //DESCRIPTION        : Provides a class for getting Web Publishing component info.
    //*******************************************************************
    /// <summary>
    /// w3svcinfo class defines the properties relevant to a Web Publishing component.
    /// </summary>
    public class w3svcinfo : SvcCompInfo
    {
        #region Public Data Definitions
        /// <summary> Application Pool ID.</summary>
        public string AppPoolId;
        /// <summary>Time interval to maintain connection.</summary>
        public int Timeout;
        /// <summary>User's Home dir.</summary>
        public string HomeDir;
        /// <summary>Html that goes at bottom of every web page.</summary>
        public string DocFooterString;
        /// <summary>Is SSI (Server Side Include) enabled.</summary>
        public bool SSI;
        /// <summary>Is HostHeaders enabled.</summary>
        public bool HostHeaders;
        /// <summary>true - installed certificate for secure web site, false - otherwise.</summary>
        public bool SSL;
        /// <summary> Indicates whether Script and Execute are allowed in the directory.</summary>
        public int IISPermExec;
        /// <summary>true - installed  third party certificate for secure  web site, false  otherwise</summary>
        public bool ThirdyPartySSLCertificateInstalled;
        /// <summary>Web Site Index </summary>
        public int Index;
        /// <summary>true if web site is PDH, otherwise false </summary>
        public bool UseAsPDH;
        /// <summary>IIS Application protection level.  1 = Low , 2 = Medium , 3 = High 4 = custom </summary>
        public int IISApplProtection;
        ///<summary>To specify if user is allowed to change the 'Individual Log Format Specified in the Weblo' field.</summary>
        public bool ChangeLogFormat;
        /// <summary> How many subdomains the customer is allowed</summary>
        public int MaxSubDomains;
        ///<summary> If BandwidthQuota is set to On or OFF.</summary>
        public bool EnableBWQuota;
        /// <summary> Whether reverse DNS lookups are enabled</summary>
        public bool ReverseDNS;
        /// <summary>The host where the shared SSL certificate is installed.</summary>
        public string SharedSSLHost;
        /// <summary> ASP.NET Version </summary>
        public string ASPNetVersion;
        /// <summary> Customer SubDomains list </summary>
        public string SubDomainList;
        /// <summary>
		/// Indicates whether the directory listing is visible when a URL with no document is specified.
		/// </summary>
		public bool IISPermDirectoryBrowsing;
        /// <summary> URL from which files can be downloaded </summary>
        public string URL;
        /// <summary>
        /// Indicates whether read is allowed on the directory.
        /// </summary>
        public bool IISPermRead;
        ///<summary>Hits Statistics</summary>
        public int Hits;
        /// <summary>Customer ParkedDomains  list</summary>
        public string ParkedDomainList;
        /// <summary>Directory of the IIS log files</summary>
        public string IISLogDir;
        ///<summary> HTTP Bandwidth </summary>
        public int BandwidthQuota;
        /// <summary>Whether the Stock html that goes at the bottom of every web page is enabled</summary>
        public bool DocEnableFooter;
        /// <summary>Whether the default document is anabled</summary>
        public bool DocEnableDefault;
        /// <summary> The Format of W3C Log. </summary>
        public string LogType;
        /// <summary>Number of subdomains currently in use</summary>
        public int CurrentSubDomainCount;
        /// <summary>Indicates whether the subscription is an IP based web site.</summary>
        public bool IpBased;
        /// <summary> The host name used with secure web site preview link.  </summary>        
        public string PreviewURL;
        /// <summary>Whether shared certificate installed for secure hosting. true - installed certificate for shared secure web site, false - otherwise.</summary>
        public bool SharedSSL;
        /// <summary>
        /// Indicates if user has Write permissions on files in wwwroot directory
        /// </summary>
        public bool IISPermWrite;
        /// <summary> whether the DOT NET(ASPX) Support is enabled or not.</summary>
        public bool EnableDotNet;        
        /// <summary>user name for the anonomous authentication. </summary> 
        public string AnonymousUserName;
        /// <summary>Flag if logging is enabled.</summary>
        public bool SiteLogs;
        /// <summary>The maximum number of simultaneous connections allowed to the web site.</summary>
        public int MaxConnections;
        /// <summary>Default document of the web site.</summary>
        public string DefaultDocument;
        /// <summary> The host name used with shared secure web site link for the entire server. This makes sense only for the shared secure site. </summary>        
	    public string SharedSSLURL;
        /// <summary> Whether secure site or not</summary>
	    public bool DefaultSSL;
		/// <summary> path to footer file </summary>    
        public string DocFooterFile;
        #endregion
        #region Svc Component Attribute Set Routine
        /// <summary>
        /// This method maps the properties to the fields in the EDictionary.
        /// </summary>
        protected internal override void SetConfig(EDictionary config)
        {
            // The same rule applies to every key below: null or missing means no change, ints are
            // parsed from ToString, and bools and strings are cast directly and throw on a wrong
            // type.
            if (config["AppPoolId"] != null)
                this.AppPoolId  =(string) config["AppPoolId"];

            if (config["Timeout"] != null) 
                this.Timeout  =Int32.Parse(config["Timeout"].ToString());

            if (config["HomeDir"] != null)
                this.HomeDir  =(string) config["HomeDir"];

            if (config["DocFooterString"] != null)
                this.DocFooterString  =(string) config["DocFooterString"];

            if (config["SSI"] != null)
                this.SSI  =(bool) config["SSI"];
            
            if (config["HostHeaders"] != null)
                this.HostHeaders  =(bool) config["HostHeaders"];
            
            if (config["SSL"] != null)
                this.SSL  =(bool) config["SSL"];

			
            // IISPermExec is an int, not a bool like the other IISPerm fields, so it is parsed
            // instead of unboxed.
            if (config["IISPermExec"] != null)
                this.IISPermExec  =Int32.Parse(config["IISPermExec"].ToString());

            if (config["ThirdyPartySSLCertificateInstalled"] != null)
                this.ThirdyPartySSLCertificateInstalled  =(bool) config["ThirdyPartySSLCertificateInstalled"];

            if (config["Index"] != null)
                this.Index  =Int32.Parse(config["Index"].ToString());

            if (config["UseAsPDH"] != null)
                this.UseAsPDH  =(bool) config["UseAsPDH"];

            // The number is stored without checking that it is one of the protection levels listed
            // on the field.
            if (config["IISApplProtection"] != null)
                this.IISApplProtection  =Int32.Parse(config["IISApplProtection"].ToString());

			
            if (config["ChangeLogFormat"] != null)
                this.ChangeLogFormat  =(bool) config["ChangeLogFormat"];
            
            // Neither MaxSubDomains nor CurrentSubDomainCount is compared with the other here.
            if (config["MaxSubDomains"] != null)
                this.MaxSubDomains  =Int32.Parse(config["MaxSubDomains"].ToString());
            
            if (config["EnableBWQuota"] != null)
                this.EnableBWQuota  =(bool) config["EnableBWQuota"];
            
            if (config["ReverseDNS"] != null)
                this.ReverseDNS  =(bool) config["ReverseDNS"];
            

            if (config["SharedSSLHost"] != null)
                this.SharedSSLHost  =(string) config["SharedSSLHost"];

            if (config["ASPNetVersion"] != null)
                this.ASPNetVersion  =(string) config["ASPNetVersion"];

            // Subdomain and parked-domain lists arrive as single strings and are stored without
            // parsing.
            if (config["SubDomainList"] != null)
                this.SubDomainList  =(string) config["SubDomainList"];

						
            if (config["IISPermDirectoryBrowsing"] != null)
                this.IISPermDirectoryBrowsing  =(bool) config["IISPermDirectoryBrowsing"];

            if (config["URL"] != null)
                this.URL  =(string) config["URL"];

            if (config["IISPermRead"] != null)
                this.IISPermRead  =(bool) config["IISPermRead"];
             
			if (config["Hits"] != null)
                this.Hits  =Int32.Parse(config["Hits"].ToString());
            
			if (config["ParkedDomainList"] != null)
                this.ParkedDomainList  =(string) config["ParkedDomainList"];

            if (config["IISLogDir"] != null)
                this.IISLogDir  =(string) config["IISLogDir"];

            // Bandwidth and hit figures must fit in Int32; a larger value throws OverflowException
            // during parsing.
            if (config["BandwidthQuota"] != null)
                this.BandwidthQuota  =Int32.Parse(config["BandwidthQuota"].ToString());

			
            if (config["DocEnableFooter"] != null)
                this.DocEnableFooter  =(bool) config["DocEnableFooter"];
            
            if (config["DocEnableDefault"] != null)
                this.DocEnableDefault  =(bool) config["DocEnableDefault"];

            // LogType stays as text and is not mapped to enumW3SVCLogType.
            if (config["LogType"] != null)
                this.LogType  =(string) config["LogType"];
			
            if (config["CurrentSubDomainCount"] != null)
                this.CurrentSubDomainCount  =Int32.Parse(config["CurrentSubDomainCount"].ToString());
            
            if (config["IpBased"] != null)
                this.IpBased  =(bool) config["IpBased"];
            
            if (config["PreviewURL"] != null)
                this.PreviewURL  =(string) config["PreviewURL"];
            

            if (config["SharedSSL"] != null)
                this.SharedSSL  =(bool) config["SharedSSL"];

			
            if (config["IISPermWrite"] != null)
                this.IISPermWrite  =(bool) config["IISPermWrite"];

            if (config["EnableDotNet"] != null)
                this.EnableDotNet  =(bool) config["EnableDotNet"];
            
            if (config["AnonymousUserName"] != null)
                this.AnonymousUserName  =(string) config["AnonymousUserName"];
			
            if (config["SiteLogs"] != null)
                this.SiteLogs  =(bool) config["SiteLogs"];
            
            // A zero or negative connection limit is stored as given.
            if (config["MaxConnections"] != null) 
                this.MaxConnections  =Int32.Parse(config["MaxConnections"].ToString());

            if (config["DefaultDocument"] != null)
                this.DefaultDocument  =(string) config["DefaultDocument"];            

            if (config["SharedSSLURL"] != null)
                this.SharedSSLURL  =(string) config["SharedSSLURL"];

			
            if (config["DefaultSSL"] != null)
                this.DefaultSSL  =(bool) config["DefaultSSL"];

            if (config["DocFooterFile"] != null)
                this.DocFooterFile  =(string) config["DocFooterFile"];           
            

        }
        #endregion
    }
}
