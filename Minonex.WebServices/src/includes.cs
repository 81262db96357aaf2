/*
 * Holds the data objects that this web-service namespace passes around for users, user templates,
 * resellers, sites and per-site hosting settings. Most classes only carry values, and their
 * constructors fill in the starting values. SvcComps is the base for one class per hosting
 * service; each subclass stores its own name and version and reports its settings through
 * Gethashtable as a Hashtable keyed by setting name. WebHosting and WebHostingInfo each collect
 * their non-null service objects into an ArrayList through ServiceComponents. WebHostingInfo also
 * fills its scalar fields from a config dictionary through SetConfig.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization; 

namespace Minonex.WebServices {
	
	//
	// DatabaseToolData 
	//
	public class DatabaseToolData {
		/// <summary>
		/// Describes one database tool entry; every field is reached only through the matching
		/// public property below, with no checks on set.
		/// </summary>
		private string id;
		private string toolname;
		private DatabaseToolType tooltype;
		private string target;
		private string helptarget;
		
		/// <summary>
		/// The four strings start empty rather than null, but tooltype is not assigned, so it keeps
		/// the zero value of DatabaseToolType until ToolType is set.
		/// </summary>
		public DatabaseToolData() {
			id = "";
			toolname = "";
			target = "";
			helptarget = "";
		}

		public string ID {
			get { return (this.id); }
			set { this.id = value; }
		}
		
		public string ToolName {
			get { return (this.toolname); }
			set { this.toolname = value; }
		}
		
		public DatabaseToolType ToolType {
			get { return (this.tooltype); }
			set { this.tooltype = value; }
		}
		
		public string Target {
			get { return (this.target); }
			set { this.target = value; }
		}

		public string HelpTarget {
			get { return (this.helptarget); }
			set { this.helptarget = value; }
		}
	}
	
	//
	// UserTemplate
	//			
	public class UserTemplate {
		/// <summary>
		/// A named user template: a description, an enabled flag, and optional per-service user
		/// settings held in the four objects below.
		/// </summary>
		private string name;
		private string description;
		private bool enabled;
		private User_W3SVC w3svcobj;
		private User_MSFTPSVC msftpsvcobj;
		private User_FRONTPAGE frontpageobj;
		private User_MAIL mailobj;
		
		/// <summary>
		/// A new template starts disabled, with no per-service settings attached; each service
		/// object stays null until its property is set.
		/// </summary>
		public UserTemplate() {
			name = "";
			description = "";
			enabled = false;
			w3svcobj = null;
			msftpsvcobj = null;
			frontpageobj = null;
			mailobj = null;
		}

		public string Name {
			get { return (this.name); }
			set { this.name = value; }
		}
		
		public string Description {
			get { return (this.description); }
			set { this.description = value; }
		}
		
		public bool Enabled {
			get { return (this.enabled); }
			set { this.enabled = value; }
		}
		
		/// <summary>
		/// The four lowercase service properties simply get or set the backing objects; null means
		/// no settings of that kind are attached to the template.
		/// </summary>
		public User_W3SVC w3svc {
			get { return (this.w3svcobj); }
			set { this.w3svcobj = value; }
		}

		public User_MSFTPSVC msftpsvc {
			get { return (this.msftpsvcobj); }
			set { this.msftpsvcobj = value; }
		}

		public User_FRONTPAGE frontpage {
			get { return (this.frontpageobj); }
			set { this.frontpageobj = value; }
		}

		public User_MAIL mail {
			get { return (this.mailobj); }
			set { this.mailobj = value; }
		}
	}
	
	//
	// User_W3SVC
	//
	public class User_W3SVC {
		/// <summary>
		/// Has no fields, so an instance only marks that web-service settings are present for a
		/// user.
		/// </summary>
		public User_W3SVC() {
		}
	}
	
	//
	// User_MSFTPSVC
	//
	public class User_MSFTPSVC {
		/// <summary>
		/// Per-user FTP settings: read and write permission, user logging and content-uploader
		/// flags, all false on construction.
		/// </summary>
		private bool iispermread;
		private bool iispermwrite;
		private bool userlog;
		private bool contentuploader;
		
		public User_MSFTPSVC() {
			iispermread = false;
			iispermwrite = false;
			userlog = false;
			contentuploader = false;
		}

		public bool IISPermRead {
			get { return (this.iispermread); }
			set { this.iispermread = value; }
		}
		
		public bool IISPermWrite {
			get { return (this.iispermwrite); }
			set { this.iispermwrite = value; }
		}
		
		public bool UserLog {
			get { return (this.userlog); }
			set { this.userlog = value; }
		}
		
		public bool ContentUploader {
			get { return (this.contentuploader); }
			set { this.contentuploader = value; }
		}
	}
	
	//
	// User_FRONTPAGE
	// 
	public class User_FRONTPAGE {
		/// <summary>
		/// Per-user FrontPage setting; only the content-uploader flag, false by default.
		/// </summary>
		private bool contentuploader;

		public User_FRONTPAGE () {
			contentuploader = false;
		}

		public bool ContentUploader {
			get { return (this.contentuploader); }
			set { this.contentuploader = value; }
		}
	}
	
	//
	// User_MAIL
	//
	public class User_MAIL {
		/// <summary>
		/// Per-user mail options for web access, forwards and autoresponders; all three start
		/// false, so each must be turned on explicitly.
		/// </summary>
		private bool userenablewebaccess;
		private bool userenableforwards;
		private bool userenableautoresponders;
		
		public User_MAIL() {
			userenablewebaccess = false;
			userenableforwards = false;
			userenableautoresponders = false;
		}

		public bool UserEnableWebAccess {
			get { return (this.userenablewebaccess); }
			set { this.userenablewebaccess = value; }
		}
		
		public bool UserEnableForwards {
			get { return (this.userenableforwards); }
			set { this.userenableforwards = value; }
		}
		
		public bool UserEnableAutoresponders {
			get { return (this.userenableautoresponders); }
			set { this.userenableautoresponders = value; }
		}
	}
	
	//
	// User
	//
	public class User {
		/// <summary>
		/// A full user record, including password and template name; fields are public with no
		/// validation, and the constructor only sets starting values.
		/// </summary>
		public string Username;
		public string Password;
		public string Template;
		public string FirstName;
		public string MiddleName;
		public string LastName;
		public bool Admin;
		public string Email;
		public string Phone;
		public string Description;
		/// <summary>
		/// Enabled is the one field that starts true; Admin starts false and every string starts
		/// empty rather than null.
		/// </summary>
		public bool Enabled;
		public string Street;
		public string City;
		public string State;
		public string Country;
		public string Company;
		public string Department;
		public string Office;
		
		public User() {
			Username = "";
			Password = "";
			Template = "";
			FirstName = "";
			MiddleName = "";
			LastName = "";
			Admin = false;
			Email = "";
			Phone = "";
			Description = "";
			Enabled = true;
			Street = "";
			City = "";
			State = "";
			Country = "";
			Company = "";
			Department = "";
			Office = "";		
		}
	}
	
	//
	// UserForUpdate
	//
	public class UserForUpdate {
		/// <summary>
		/// Update form of User: it has no Password or Template field, but it can carry the four
		/// per-service user settings objects.
		/// </summary>
		public string Username;
		public string FirstName;
		public string MiddleName;
		public string LastName;
		public bool Admin;
		public string Email;
		public string Phone;
		public string Description;
		public bool Enabled;
		public string Street;
		public string City;
		public string State;
		public string Country;
		public string Company;
		public string Department;
		public string Office;
		/// <summary>
		/// The per-service objects start null, which leaves no service settings in the update
		/// unless a caller attaches them.
		/// </summary>
		public User_W3SVC w3svc;
		public User_MSFTPSVC msftpsvc;
		public User_FRONTPAGE frontpage;
		public User_MAIL mail;
		
		public UserForUpdate() {
			Username = "";			
			FirstName = "";
			MiddleName = "";
			LastName = "";
			Admin = false;
			Email = "";
			Phone = "";
			Description = "";
			Enabled = true;
			Street = "";
			City = "";
			State = "";
			Country = "";
			Company = "";
			Department = "";
			Office = "";		
			w3svc = null;
			msftpsvc = null;
			frontpage = null;
			mail = null;		
		}
	}
	
	//
	// Reseller
	//
	public class Reseller {
		/// <summary>
		/// Reseller creation data: display and short names, template, contact details and the login
		/// of the reseller's account; all strings start empty.
		/// </summary>
		public string DisplayName;
		public string Name;
		public string ShortName;
		public string TemplateName;
		public string ContactPhone;
		public string ContactEmail;
		public string FullName;
		public string UserName;
		public string Password;
		public string Email;
		
		public Reseller() {
			DisplayName = "";
			Name = "";
			ShortName = "";
			TemplateName = "";
			ContactPhone = "";
			ContactEmail = "";
			FullName = "";
			UserName = "";
			Password = "";
			Email = "";
		}
	}
	
	//
	// ResellerForUpdate
	//
	public class ResellerForUpdate {
		/// <summary>
		/// Add is an int that the constructor does not set, so it starts at 0.
		/// </summary>
		public int Add;
		public string DisplayName;
		public string ContactName;
		public string ShortName;
		public string ContactPhone;
		public string ContactEmail;
		public string Bandwidth;
		public string DiskSpace;
		public string NumberOfUsers;
		public string NumberOfDNSZones;
		public string InstancesOfDNS;
		public string NumberOfSubDomains;
		public string NumberOfInstallationsOfW3Svc;
		public string NumberOfInstallationsOfMSFTPSvc;
		public string NumberOfInstallationsOfPHP;
		public string NumberOfInstallationsOfFrontPage;
		public string NumberOfSQLDSNs;
		public string NumberOfMyODBCDSNs;
		public string NumberOfAccessDSNs;
		public string NumberOfInstallationsOfODBC;
		public string NumberOfInstallationsOfFileManager;
		public string NumberOfInstallationsOfWebalizer;
		public string NumberOfInstallationsOfPerl;
		public string NumberOfInstallationsOfPowerTools;
		public string NumberOfInstallationsOfUrchin;
		public string NumberOfInstallationsOfMySQL;
		public string NumberOfMySQLDatabases;
		public string NumberOfInstallationsOfColdfusion;
		public string TotalDatabasesizeOfMSSQLDatabases;
		public string NumberOfMSSQLDatabases;
		public string NumberOfInstallationsOfMSSQL;
		public string NumberOfInstallationsOfMail;
		public string NumberOfSitesCreated;
		
		public ResellerForUpdate() {
			// The five identity and contact strings start null, while every limit below is held as
			// a string and starts at "0" instead of a number.
			DisplayName = null;
			ContactName = null;
			ShortName = null;
			ContactPhone = null;
			ContactEmail = null;
			Bandwidth = "0";
			DiskSpace = "0";
			NumberOfUsers = "0";
			NumberOfDNSZones = "0";
			InstancesOfDNS = "0";
			NumberOfSubDomains = "0";
			NumberOfInstallationsOfW3Svc = "0";
			NumberOfInstallationsOfMSFTPSvc = "0";
			NumberOfInstallationsOfPHP = "0";
			NumberOfInstallationsOfFrontPage = "0";
			NumberOfSQLDSNs = "0";
			NumberOfMyODBCDSNs = "0";
			NumberOfAccessDSNs = "0";
			NumberOfInstallationsOfODBC = "0";
			NumberOfInstallationsOfFileManager = "0";
			NumberOfInstallationsOfWebalizer = "0";
			NumberOfInstallationsOfPerl = "0";
			NumberOfInstallationsOfPowerTools = "0";
			NumberOfInstallationsOfUrchin = "0";
			NumberOfInstallationsOfMySQL = "0";
			NumberOfMySQLDatabases = "0";
			NumberOfInstallationsOfColdfusion = "0";
			TotalDatabasesizeOfMSSQLDatabases = "0";
			NumberOfMSSQLDatabases = "0";
			NumberOfInstallationsOfMSSQL = "0";
			NumberOfInstallationsOfMail = "0";
			// NumberOfSitesCreated differs from the other counters: it starts as an empty string,
			// not "0".
			NumberOfSitesCreated = "";
		}
	}
	
	//
	// SiteExportImport
	//
	public class SiteExportImport {
		/// <summary>
		/// Site export or import request: site names, a path, and two flags. Nothing is
		/// initialized, so strings start null and both flags start false.
		/// </summary>
		public string SiteName;
		public string SiteShortName;
		public string ExportImportPath;
		public bool ConfigOnly;
		public bool WithAllUsers;
		
		public SiteExportImport() { }
	}
	
	//
	// Site
	//
	public class Site {
		/// <summary>
		/// Site creation data, including the site's admin account and IP options; the empty
		/// constructor leaves strings null and IpBased false.
		/// </summary>
		public string DisplayName;
		public string Name;
		public string ShortName;
		public string TemplateName;
		public string ContactEmail;
		public string AdminDisplayName;
		public string AdminUserName;
		public string AdminPassword;
		public string AdminEmail;
		public bool IpBased;
		public string IpSelection;
		
		public Site() { }
	}
	
	//
	// SiteForUpdate
	//
	public class SiteForUpdate {
		/// <summary>
		/// Site update data; webhosting stays null unless a caller attaches a WebHosting object
		/// with the service settings.
		/// </summary>
		public string DisplayName;
		public string ContactName;
		public string ShortName;
		public string ContactPhone;
		public string ContactEmail;
		public string AdminDisplayName;
		public string AdminUserName;
		public string AdminPassword;
		public string AdminEmail;
		public WebHosting webhosting;
		
		public SiteForUpdate() { }
	}
	
	/// <summary>
	/// Base for each hosting-service settings class; a subclass passes its fixed name and version
	/// to this constructor and exposes them through Name and Version.
	/// </summary>
	public abstract class SvcComps {
		/// <summary>
		/// Every service object starts with Enabled true; no subclass constructor shown changes
		/// that.
		/// </summary>
		public bool Enabled;
		/// <summary>
		/// protected internal so that subclasses can return these from their Name and Version
		/// overrides and the assembly can read them.
		/// </summary>
		protected internal string name;
		protected internal string version;
		
		public SvcComps(string compname, string compversion) {
			Enabled = true;
			name = compname;
			version = compversion;
		}
		
		public abstract string Name {
		  get;
		}

		public abstract string Version {
		  get;
		}

		/// <summary>
		/// Each override returns a new Hashtable keyed by setting name. Several overrides return an
		/// empty table, so a caller must expect zero entries.
		/// </summary>
		public abstract System.Collections.Hashtable Gethashtable();
	}

	/// <summary>
	/// Base for the read-back side of a service: public Name and Version fields, plus SetConfig,
	/// which an override uses to load values from a config dictionary.
	/// </summary>
	public abstract class SvcCompInfo {
		public string Name;
		public string Version;
	
		protected internal abstract void SetConfig(Minonex.Lib.WVH.EDictionary config);
	}
	
	//
	// WebHosting
	//
	public class WebHosting {
		/// <summary>
		/// tempMsdns is not part of ServiceComponents and is not set in the constructor, so it
		/// stays null until assembly code assigns it.
		/// </summary>
		protected internal msdns tempMsdns;
		public bool Enabled;
		public bool IsIpbased;
		public bool IPSelection;
		public string ip;
		public int BandwidthQuota;
		public int BillingCycleStartDay;
		public bool BandwidthActionSendMail;
		public bool BandwidthCapped;
		public int DiskQuota;
		public long MaxUsers;

		/// <summary>
		/// One optional settings object per service; each stays null until assigned, and only
		/// non-null ones take part in ServiceComponents.
		/// </summary>
		public msdns _msdns;
		public msftpsvc _msftpsvc;
		public filemanager _filemanager;
		public perl _perl;
		public urchin _urchin;
		public webalizer _webalizer;
		public mysql _mysql;
		public mssql _mssql;
		public coldfusion _coldfusion;
		public w3svc _w3svc;
		public frontpage _frontpage;
		public php _php;
		public odbc _odbc;
		public mail _mail;
		public powertools _powertools;
		
 		 /// <summary>
 		 /// Builds a new ArrayList on every get, so changes to the list do not touch these fields.
 		 /// Services are added in a fixed order, msdns first and powertools last, and null ones are
 		 /// skipped. For a WebHosting fresh from its constructor, all 15 fields are null and the
 		 /// list is empty.
 		 /// </summary>
 		 public System.Collections.ArrayList ServiceComponents
  		{
    			get {
      				System.Collections.ArrayList arlist = new System.Collections.ArrayList();
      					
      				if (_msdns != null) arlist.Add(_msdns);
      				if (_msftpsvc != null) arlist.Add(_msftpsvc);
      				if (_filemanager != null) arlist.Add(_filemanager);
      				if (_perl != null) arlist.Add(_perl);
      				if (_urchin != null) arlist.Add(_urchin);
      				if (_webalizer != null) arlist.Add(_webalizer);
      				if (_mysql != null) arlist.Add(_mysql);
      				if (_mssql != null) arlist.Add(_mssql);
      				if (_coldfusion != null) arlist.Add(_coldfusion);
      				if (_w3svc != null) arlist.Add(_w3svc);
      				if (_frontpage != null) arlist.Add(_frontpage);
      				if (_php != null) arlist.Add(_php);
      				if (_odbc != null) arlist.Add(_odbc);
      				if (_mail != null) arlist.Add(_mail);
      				if (_powertools != null) arlist.Add(_powertools);
      				
      				return arlist;
    			}
  		}
		/// <summary>
		/// Starting quotas are BandwidthQuota 1024, DiskQuota 25 and MaxUsers 5. Hosting is
		/// enabled, name-based rather than IP-based, and ip starts as an empty string.
		/// </summary>
		public WebHosting() {
			Enabled = true;
			IsIpbased = false;		
			IPSelection = false;		
			ip = "";
			BandwidthQuota = 1024;
			BillingCycleStartDay = 0;
			BandwidthActionSendMail = true;
			BandwidthCapped = false;
			DiskQuota = 25;
			MaxUsers = 5;	
		}
	}
	
	//
	// msdns
	//
	public class msdns : SvcComps {
		/// <summary>
		/// DNS service settings; NumDNSZones is a double, so it defaults to 5.0.
		/// </summary>
		public double NumDNSZones;
		public bool AllowSubdomainsOnly;
		public bool AllowReverseZone; 
		
		public msdns() : base("msdns", "2.0.0") {	
			NumDNSZones = 5;
			AllowSubdomainsOnly = true;
			AllowReverseZone = false;
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		/// <summary>
		/// Returns three entries keyed by field name. NumDNSZones is boxed as a double, so a reader
		/// must cast it to double, not int.
		/// </summary>
		public override System.Collections.Hashtable Gethashtable() {
		
    	        	System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
    	        
    	        	arrayhash.Add("NumDNSZones", NumDNSZones);
    			arrayhash.Add("AllowSubdomainsOnly", AllowSubdomainsOnly);
    			arrayhash.Add("AllowReverseZone", AllowReverseZone);
    			return arrayhash;
		}
	}
	
	//
	// msftpsvc
	//
	public class msftpsvc : SvcComps {
		/// <summary>
		/// FTP service settings; Timeout is a ulong and MaxConnections a long, and both keep those
		/// types when put into the hashtable.
		/// </summary>
		public int UserIsolationMode;
		public bool AnonymousConnections;
		public long MaxConnections;
		public ulong Timeout;
		public bool SiteLogs;
		public enumFTPLogType LogType;
		public bool IISPermRead;
		public bool IISPermWrite;
		public string MessageWelcome;
		public string MessageExit;
		public string MessageMaxClients;
		
		public msftpsvc() : base("msftpsvc", "2.0.0") {
			UserIsolationMode = 0;
			AnonymousConnections = false;
			MaxConnections = 5;
			Timeout = 900;
			SiteLogs = true;
			LogType = enumFTPLogType.W3CExtendedLogFileFormat;
			IISPermRead = true;
			IISPermWrite = false;
			MessageWelcome = "";
			MessageExit = "";
			MessageMaxClients = "";
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		/// <summary>
		/// Adds each key once, because Hashtable.Add throws on a duplicate key. All eleven fields
		/// are written, including the three message strings even when they are empty.
		/// </summary>
		public override System.Collections.Hashtable Gethashtable() {
		
    	        	System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
		
    	        	arrayhash.Add("UserIsolationMode", UserIsolationMode);
			arrayhash.Add("MaxConnections", MaxConnections);
			arrayhash.Add("Timeout", Timeout);
			arrayhash.Add("SiteLogs", SiteLogs);
			// LogType becomes display text rather than the enum value. W3CExtendedLogFileFormat
			// maps to the W3C text, and any other enum value maps to the IIS text.
			if (LogType == enumFTPLogType.W3CExtendedLogFileFormat)
				arrayhash.Add("LogType", "W3C Extended Log File Format");
			else 
				arrayhash.Add("LogType", "Microsoft IIS Log File Format");
			arrayhash.Add("IISPermRead", IISPermRead);
			arrayhash.Add("IISPermWrite", IISPermWrite);
			arrayhash.Add("MessageWelcome", MessageWelcome);
			arrayhash.Add("AnonymousConnections", AnonymousConnections);
			arrayhash.Add("MessageMaxClients", MessageMaxClients);
			arrayhash.Add("MessageExit", MessageExit);	

    			return arrayhash;
		}
	}
	
	//
	// filemanager
	//
	public class filemanager : SvcComps {
		/// <summary>
		/// Has no settings of its own; Gethashtable returns an empty table, and only name, version
		/// and Enabled carry information.
		/// </summary>
		public filemanager() : base("filemanager", "2.0.0") {}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
			
			return arrayhash;
		}
	}
	
	//
	// perl
	//
	public class perl : SvcComps {
		public perl() : base("perl", "2.0.0") {}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
			
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
			
			return arrayhash;
		}
	}
	
	//
	// urchin
	//
	public class urchin : SvcComps {
		public urchin() : base("urchin", "2.0.0") {}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
			
			return arrayhash;
		}
	}
	
	//
	// webalizer
	//
	public class webalizer : SvcComps {
		/// <summary>
		/// Like the other setting-less services, but it is registered with version "1.0.0" instead
		/// of "2.0.0".
		/// </summary>
		public webalizer(): base("webalizer", "1.0.0") {}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
			
			return arrayhash;
		}
	}
	
	//
	// mysql
	//		
	public class mysql : SvcComps {
		/// <summary>
		/// MySQL settings; a new instance allows one database, and DatabaseTools starts as an empty
		/// string.
		/// </summary>
		public int TotalDatabaseCount;
		public string DatabaseTools;
		
		public mysql() : base("mysql", "1.5.0") {
			TotalDatabaseCount = 1;	
			DatabaseTools = "";
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
		
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();

			arrayhash.Add("TotalDatabaseCount", TotalDatabaseCount);
			arrayhash.Add("DatabaseTools", DatabaseTools);
			
			return arrayhash;
		}
	}
	
	//
	// mssql
	//
	public class mssql : SvcComps {
		/// <summary>
		/// Unlike mysql, the SQL Server defaults are zero size and zero databases, with database
		/// management off.
		/// </summary>
		public int TotalDatabaseSize;
		public int TotalDatabaseCount;
		public bool EnableDBMgmt;
		public string DatabaseTools;
		
		public mssql() : base("mssql", "1.5.0") {
			TotalDatabaseSize = 0;	
			TotalDatabaseCount = 0;	
			EnableDBMgmt = false;
			DatabaseTools = "";
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
		
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();

			arrayhash.Add("TotalDatabaseSize", TotalDatabaseSize);
			arrayhash.Add("TotalDatabaseCount", TotalDatabaseCount);
			arrayhash.Add("EnableDBMgmt", EnableDBMgmt);
			arrayhash.Add("DatabaseTools", DatabaseTools);
			
			return arrayhash;
		}
	}
	
	//
	// coldfusion
	//
	public class coldfusion : SvcComps {
		/// <summary>
		/// Returns a new empty Hashtable directly; there are no settings beyond the base fields.
		/// </summary>
		public coldfusion() : base("coldfusion", "1.0.0") {}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
			return(new System.Collections.Hashtable());
		}
	}
		
	//
	// w3svc
	//
	public class w3svc : SvcComps {
		/// <summary>
		/// Web-server settings; most defaults are set in the constructor below, and Gethashtable
		/// exports all 26 fields.
		/// </summary>
		public bool EnableDotNet;
		public string ASPNetVersion;
		public bool DefaultSSL;
		public bool SharedSSL;
		public bool ThirdyPartySSLCertificateInstalled;
		public bool SiteLogs;
		public int IISApplProtection;
		public string SharedSSLHost;
		public bool SSI;
		/// <summary>
		/// SSL is not assigned in the constructor, so it is false until set, yet it is still
		/// written to the hashtable.
		/// </summary>
		public bool SSL;
		public bool HostHeaders;
		public bool UseAsPDH;
		public int MaxSubDomains;
		public enumW3SVCLogType LogType;
		public bool ChangeLogFormat;
		public int Timeout;
		public int MaxConnections;
		public int Hits;
		public bool ReverseDNS;
		public bool EnableBWQuota;
		public int BandwidthQuota;
		public bool IISPermRead;
		public bool IISPermWrite;
		public bool IISPermDirectoryBrowsing;
		public int IISPermExec;
		public string CPUrl;
		
		public w3svc() : base("w3svc", "2.0.0") {
			EnableDotNet = false;
			ASPNetVersion = "";
			DefaultSSL = false;
			ThirdyPartySSLCertificateInstalled = false;
			SiteLogs = true;			
			IISApplProtection = 0;
			SharedSSL = false;
			SharedSSLHost = "";
			SSI = true;
			HostHeaders = true;
			UseAsPDH = false;
			MaxSubDomains = 10;
			LogType = enumW3SVCLogType.W3CExtendedLogFileFormat;
			ChangeLogFormat = true;			
			Timeout = 900;
			MaxConnections = 1000;
			Hits = 1;
			ReverseDNS = true;
			EnableBWQuota = false;
			BandwidthQuota = 1024;
			IISPermRead = true;
			IISPermWrite = false;
			IISPermDirectoryBrowsing = false;
			IISPermExec = 1;
			// CPUrl starts as the COMPUTERNAME environment variable. If that variable is not set,
			// the value is null, and Hashtable accepts a null value, so the entry is stored as
			// null.
			CPUrl = System.Environment.GetEnvironmentVariable("COMPUTERNAME");
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
		
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();

			arrayhash.Add("EnableDotNet", EnableDotNet);
			arrayhash.Add("ASPNetVersion", ASPNetVersion);
			arrayhash.Add("DefaultSSL", DefaultSSL);
			arrayhash.Add("ThirdyPartySSLCertificateInstalled", ThirdyPartySSLCertificateInstalled);
			arrayhash.Add("SiteLogs", SiteLogs);
			arrayhash.Add("IISApplProtection", IISApplProtection);
			arrayhash.Add("SharedSSL", SharedSSL);
			arrayhash.Add("SharedSSLHost", SharedSSLHost);
			arrayhash.Add("SSI", SSI);
			arrayhash.Add("SSL", SSL);
			arrayhash.Add("HostHeaders", HostHeaders);
			arrayhash.Add("UseAsPDH", UseAsPDH);
			arrayhash.Add("MaxSubDomains", MaxSubDomains);
			// Three-way mapping to display text: W3CExtendedLogFileFormat and NCSALogFileFormat
			// get their own text, and every other value falls back to the IIS text.
			if (LogType == enumW3SVCLogType.W3CExtendedLogFileFormat)
				arrayhash.Add("LogType", "W3C Extended Log File Format");
			else if (LogType == enumW3SVCLogType.NCSALogFileFormat)
				arrayhash.Add("LogType", "NCSA Common Log File Format");
			else
				arrayhash.Add("LogType", "Microsoft IIS Log File Format");
			arrayhash.Add("ChangeLogFormat", ChangeLogFormat);
			arrayhash.Add("Timeout", Timeout);
			arrayhash.Add("MaxConnections", MaxConnections);
			arrayhash.Add("Hits", Hits);
			arrayhash.Add("ReverseDNS", ReverseDNS);
			arrayhash.Add("EnableBWQuota", EnableBWQuota);
			arrayhash.Add("BandwidthQuota", BandwidthQuota);
			arrayhash.Add("IISPermRead", IISPermRead);
			arrayhash.Add("IISPermWrite", IISPermWrite);
			arrayhash.Add("IISPermDirectoryBrowsing", IISPermDirectoryBrowsing);
			arrayhash.Add("IISPermExec", IISPermExec);
			arrayhash.Add("CPUrl", CPUrl);
						
			return arrayhash;
		}
	}
	
	//
	// frontpage
	//
	public class frontpage : SvcComps {
		/// <summary>
		/// FrontPage settings; authoring is on by default, and the three mail strings start empty.
		/// </summary>
		public bool EnableAuthoring;
		public bool RequireSSL;
		public string MailSender;
		public string MailReplyTo;
		public string SMTPHost;
		
		public frontpage() : base("frontpage", "2.0.0") {
			EnableAuthoring = true;
			RequireSSL = false;
			MailSender = "";
			MailReplyTo = "";
			SMTPHost = "";
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
		
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
		
			arrayhash.Add("EnableAuthoring", EnableAuthoring);
			arrayhash.Add("RequireSSL", RequireSSL);
			arrayhash.Add("MailSender", MailSender);
			arrayhash.Add("MailReplyTo", MailReplyTo);
			arrayhash.Add("SMTPHost", SMTPHost);

			return arrayhash;
		}
	}
	
	//
	// php
	//
	public class php : SvcComps {
		/// <summary>
		/// PhpType is a plain int with a default of 1; nothing here limits which values it may
		/// take.
		/// </summary>
		public int PhpType;
		
		public php() : base("php", "2.0.0") {
			PhpType = 1;
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
		
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
			
			arrayhash.Add("PhpType", PhpType);

			return arrayhash;
		}
	}
	
	//
	// odbc
	//
	public class odbc : SvcComps {
		/// <summary>
		/// DSN limits for the three ODBC kinds, each 5 by default; Gethashtable exports them under
		/// the same names.
		/// </summary>
		public int TotalSQLDSNCount;
		public int TotalAccessDSNCount;
		public int TotalMyODBCDSNCount;
		
		public odbc() : base("odbc", "2.0.0") {
			TotalAccessDSNCount = 5;
			TotalMyODBCDSNCount = 5;
			TotalSQLDSNCount = 5;
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
		
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
			
			arrayhash.Add("TotalSQLDSNCount", TotalSQLDSNCount);
			arrayhash.Add("TotalAccessDSNCount", TotalAccessDSNCount);
			arrayhash.Add("TotalMyODBCDSNCount", TotalMyODBCDSNCount);

			return arrayhash;
		}
	}
	
	//
	// mail
	//
	public class mail : SvcComps {
		/// <summary>
		/// Mail settings; mailing lists and domain aliases start off, and the other six options
		/// start on.
		/// </summary>
		public bool EnableMailingLists;
		public bool EnableDomainAliases;
		public bool EnableDistributionLists;
		public bool EnableSpamFilters;
		public bool EnableUserAliases;
		public bool EnableWebAccess;
		public bool EnableForwards;
		public bool EnableAutoresponders;
		
		public mail() : base("mail", "1.5.0") {
			EnableMailingLists = false;
			EnableDomainAliases = false;
			EnableDistributionLists = true;
			EnableSpamFilters = true;
			EnableUserAliases = true;
			EnableWebAccess = true;
			EnableForwards = true;
			EnableAutoresponders = true;
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {
			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
			
			arrayhash.Add("EnableMailingLists", EnableMailingLists);
			arrayhash.Add("EnableDomainAliases", EnableDomainAliases); 
			arrayhash.Add("EnableDistributionLists", EnableDistributionLists);
			arrayhash.Add("EnableSpamFilters", EnableSpamFilters);
			arrayhash.Add("EnableUserAliases", EnableUserAliases);
			arrayhash.Add("EnableWebAccess", EnableWebAccess);
			arrayhash.Add("EnableForwards", EnableForwards);
			arrayhash.Add("EnableAutoresponders", EnableAutoresponders);
			
			return arrayhash;
		}
	}

	//
	// powertools
	//
	public class powertools : SvcComps {
		/// <summary>
		/// Comma-separated list of integer tool ids, kept as a string and turned into an int array
		/// only in Gethashtable.
		/// </summary>
		public string PowerToolList;
		
		public powertools() : base("powertools", "1.0.0") {
			PowerToolList = "";
		}
		
		public override string Name {
		  get { return(name); }
		}

		public override string Version {
		  get { return(version); }
		}

		public override System.Collections.Hashtable Gethashtable() {

			System.Collections.Hashtable arrayhash = new System.Collections.Hashtable();
		
			// An empty list adds no key at all, so a reader must treat a missing PowerToolList
			// entry as no tools. A null list passes this check, and Split then throws
			// NullReferenceException.
			if ((PowerToolList != "")) {
			       String str = PowerToolList;
                		String[] arrlist;
                		int[] intlist;
                		// Split keeps empty segments, so "1,,2" gives a "" element that int.Parse
                		// rejects with FormatException, and Gethashtable then throws before
                		// returning.
                		arrlist = str.Split(new char[] {','});

                		intlist = new int[arrlist.Length];
                		for (int i=0;i<arrlist.Length;i++) {
                        		// int.Parse allows surrounding whitespace, so "3, 7" gives {3, 7},
                        		// but a non-numeric or out-of-range piece throws.
                        		intlist[i] = int.Parse(arrlist[i]);
                		}
		
               			// The value stored is an int[], not the original string; "3,7" is stored
               			// as the two-element array {3, 7}.
               			arrayhash.Add("PowerToolList", intlist);
			}
		
			return arrayhash;
		}
	}
	
	//
	// WebHostingInfo
	//
	public class WebHostingInfo : SvcCompInfo {
		/// <summary>
		/// Read-back view of a site's hosting: one optional info object per service, plus the
		/// current scalar settings filled by SetConfig.
		/// </summary>
		public msdnsinfo _msdnsinfo;
		public msftpsvcinfo _msftpsvcinfo;
		public filemanagerinfo _filemanagerinfo;
		public perlinfo _perlinfo;
		public urchininfo _urchininfo;
		public webalizerinfo _webalizerinfo;
		public mysqlinfo _mysqlinfo;
		public mssqlinfo _mssqlinfo;
		public coldfusioninfo _coldfusioninfo;
		public w3svcinfo _w3svcinfo;
		public frontpageinfo _frontpageinfo;
		public phpinfo _phpinfo;
		public odbcinfo _odbcinfo;
		public mailinfo _mailinfo;
		public powertoolsinfo _powertoolsinfo;
		
		/// <summary>
		/// These scalars are set only by SetConfig or direct assignment; there is no constructor,
		/// so they start at the type defaults of false, 0 and null.
		/// </summary>
		public bool ChangeIPNotification;
		public int BillingCycleStartDay;
		public long CurrentUsersCount;
		public string Server;
		public bool IPSelection; 
		public long MaxUsers; 
		public bool GlobalChangeIPNotification;
		public bool BandwidthActionStopOrganization;
		public bool BandwidthCapped; 
		public bool BandwidthActionSendMail; 
		public int BandwidthQuota; 
		public string ip;
		public string currentIP;
		public int DiskQuota;
		public string homedir;
		public bool IsIpbased;
		public bool OldBandwidthCapped;
		public string netmask;
		
    		/// <summary>
    		/// Copies each key that is present into the field of the same name, and a null entry
    		/// leaves the field's current value unchanged. The per-service info objects and the
    		/// inherited Name and Version are not touched here.
    		/// </summary>
    		protected internal override void SetConfig(Minonex.Lib.WVH.EDictionary config) {
			// Boolean and string entries are cast directly, so an entry stored as another type,
			// for example the string "true", throws InvalidCastException.
			if (config["ChangeIPNotification"] != null)
				ChangeIPNotification = (bool) config["ChangeIPNotification"];			
			if (config["BillingCycleStartDay"] != null)
				BillingCycleStartDay = int.Parse(config["BillingCycleStartDay"].ToString());
			if (config["CurrentUsersCount"] != null)
				CurrentUsersCount = long.Parse(config["CurrentUsersCount"].ToString());
			if (config["Server"] != null)
				Server = (string) config["Server"];			
			if (config["IPSelection"] != null)
				IPSelection = (bool) config["IPSelection"];			
			if (config["MaxUsers"] != null)
				MaxUsers = long.Parse(config["MaxUsers"].ToString());
			if (config["GlobalChangeIPNotification"] != null)
				GlobalChangeIPNotification = (bool) config["GlobalChangeIPNotification"];			
			if (config["BandwidthActionStopOrganization"] != null)
				BandwidthActionStopOrganization = (bool) config["BandwidthActionStopOrganization"];			
			if (config["BandwidthCapped"] != null)
				BandwidthCapped = (bool) config["BandwidthCapped"]; 						
			if (config["BandwidthActionSendMail"] != null)
				BandwidthActionSendMail = (bool) config["BandwidthActionSendMail"];			
			if (config["BandwidthQuota"] != null)
				BandwidthQuota = int.Parse(config["BandwidthQuota"].ToString());		
			if (config["ip"] != null)
				ip = (string) config["ip"];			
			if (config["currentIP"] != null)
				currentIP = (string) config["currentIP"];			
			if (config["DiskQuota"] != null)
				DiskQuota = int.Parse(config["DiskQuota"].ToString());		
			if (config["homedir"] != null)
				homedir = (string) config["homedir"];			
			if (config["IsIpbased"] != null)
				IsIpbased = (bool) config["IsIpbased"];			
			if (config["OldBandwidthCapped"] != null)
				OldBandwidthCapped = (bool) config["OldBandwidthCapped"];			
			if (config["netmask"] != null)
				netmask = (string) config["netmask"];			
    		}
    		
     		/// <summary>
     		/// Same scheme as WebHosting.ServiceComponents: a new list on each get, in the same
     		/// service order, and null info objects are skipped.
     		/// </summary>
     		public System.Collections.ArrayList ServiceComponents
     		{	
	       		 get {
    					System.Collections.ArrayList arlist = new System.Collections.ArrayList();
   					
    					if (_msdnsinfo != null) 	arlist.Add(_msdnsinfo);
    					if (_msftpsvcinfo != null) 	arlist.Add(_msftpsvcinfo);
    					if (_filemanagerinfo != null) 	arlist.Add(_filemanagerinfo);
    					if (_perlinfo != null) 		arlist.Add(_perlinfo);
    					if (_urchininfo != null) 	arlist.Add(_urchininfo);
    					if (_webalizerinfo != null) 	arlist.Add(_webalizerinfo);
    					if (_mysqlinfo != null) 	arlist.Add(_mysqlinfo);
    					if (_mssqlinfo != null) 	arlist.Add(_mssqlinfo);
    					if (_coldfusioninfo != null) 	arlist.Add(_coldfusioninfo);
    					if (_w3svcinfo != null) 	arlist.Add(_w3svcinfo);
    					if (_frontpageinfo != null) 	arlist.Add(_frontpageinfo);
    					if (_phpinfo != null) 		arlist.Add(_phpinfo);
    					if (_odbcinfo != null) 		arlist.Add(_odbcinfo);
    					if (_mailinfo != null) 		arlist.Add(_mailinfo);
    					if (_powertoolsinfo != null) 	arlist.Add(_powertoolsinfo);
		
					return arlist;
	    		}
  		}
  	}
}
