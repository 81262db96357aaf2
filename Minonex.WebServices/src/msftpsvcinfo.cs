using System;
using Minonex.Lib;
using Minonex.Lib.WVH;

namespace Minonex.WebServices
{
    //*******************************************************************
    //FILE               : msftpsvcinfo.cs
    //DESCRIPTION        : Provides a class for getting FTP component info.
    //*******************************************************************
    /// <summary>
    /// msftpsvcinfo class defines the properties relevant to an FTP component.
    /// </summary>
    public class msftpsvcinfo : SvcCompInfo
    {
        #region Public Data Definitions

        /// <summary>URL of the FTP site.</summary>
        public string URL;
        /// <summary>FTPSVC User Isolation Mode</summary>
        public int UserIsolationMode;
        /// <summary>FTP port</summary>
        public int FtpPort;
        /// <summary>Flag if logging is enabled.</summary>
        public bool SiteLogs;
        /// <summary>FTP user group name</summary>
        public string UploaderGrpName;
        /// <summary>Type of FTP Logging</summary>
        public string LogType;
        /// <summary>Web Site Index </summary>
        public int Index;
        /// <summary>Ftp Welcome message</summary>
        public string MessageWelcome;
        /// <summary>Number of customers that are currently connected to the FTP web site instance.</summary>
        public int CurrentUsersCount;
        /// <summary>The maximum number of simultaneous connections allowed to the FTP site.</summary>
        public int MaxConnections;
		  /// <summary>
		  /// Indicates if user has Read permissions on files in wwwroot directory
		  /// </summary>
		  public bool IISPermRead;

        /// <summary>This is the timeout interval for the Ftp connection. </summary>
        public int Timeout;

        /// <summary>Ftp Exit message</summary>
        public string MessageExit;
		  /// <summary>
		  /// Indicates if user has Write permissions on files in WWW  root directory
		  /// </summary>
		  public bool IISPermWrite;
        /// <summary>A flag to indicate whether the FTP site accepts anonymous connections.</summary>
        public bool AnonymousConnections;
        /// <summary>Ftp maximun conections exceeded message</summary>
        public string MessageMaxClients;
        /// <summary>Status of the FTP site.</summary>
        public bool Status;
        #endregion

        #region Svc Component Attribute Set Routine
        /// <summary>
        /// This method maps the properties to the fields in the EDictionary.
        /// </summary>
        protected internal override void SetConfig(EDictionary config)
        {
            // Every key below is optional: when it is absent the field keeps its current value,
            // which is the type default on a new object.
            if (config["URL"] != null)
                this.URL = (string)config["URL"];

            // Parsing the ToString text accepts a boxed int, long or numeric string alike, but a
            // value beyond Int32 range throws OverflowException.
            if (config["UserIsolationMode"] != null)
                this.UserIsolationMode = Int32.Parse(config["UserIsolationMode"].ToString());

            if (config["FtpPort"] != null)
                this.FtpPort = Int32.Parse(config["FtpPort"].ToString());

            // Boolean keys must hold a boxed bool; unboxing any other type throws
            // InvalidCastException and stops the remaining assignments.
            if (config["SiteLogs"] != null)
                this.SiteLogs = (bool)config["SiteLogs"];

            if (config["UploaderGrpName"] != null)
                this.UploaderGrpName = (string)config["UploaderGrpName"];

            // LogType is kept as raw text and is not converted to enumFTPLogType here.
            if (config["LogType"] != null)
                this.LogType = (string)config["LogType"];

            if (config["Index"] != null)
                this.Index = Int32.Parse(config["Index"].ToString());

            if (config["MessageWelcome"] != null)
                this.MessageWelcome = (string)config["MessageWelcome"];

            if (config["CurrentUsersCount"] != null)
                this.CurrentUsersCount = Int32.Parse(config["CurrentUsersCount"].ToString());

            // No range check is made, so zero or a negative number is stored unchanged.
            if (config["MaxConnections"] != null)
                this.MaxConnections = Int32.Parse(config["MaxConnections"].ToString());
				
            // The order of assignments carries no meaning, but a throw partway through leaves the
            // fields before it already set.
            if (config["IISPermRead"] != null)
                this.IISPermRead = (bool) config["IISPermRead"];
            
            if (config["Timeout"] != null)
                this.Timeout = Int32.Parse(config["Timeout"].ToString());

            if (config["MessageExit"] != null)
                this.MessageExit = (string)config["MessageExit"];
				
            if (config["IISPermWrite"] != null)
                this.IISPermWrite = (bool) config["IISPermWrite"];

            if (config["AnonymousConnections"] != null)
                this.AnonymousConnections = (bool)config["AnonymousConnections"];

            if (config["MessageMaxClients"] != null)
                this.MessageMaxClients = (string)config["MessageMaxClients"];

            if (config["Status"] != null)
                this.Status = (bool)config["Status"];
        }
        #endregion
    }
}
