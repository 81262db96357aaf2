/*
 * Declares the web-service plugin settings as interfaces that extend IPluginConfig. The interfaces
 * carry no logic: each property's default and tags are given only through attributes. W3SvcConfig
 * holds the general options. W3SvcSCConfig and W3SvcSCIConfig hold component-level lists and a
 * sampling interval. W3SvcVSCConfig extends W3SvcConfig with values such as URL, HomeDir and the
 * parked and sub-domain lists, and W3SvcVSCUConfig repeats three generated values. Three
 * interfaces carry the WebHosting quota group and the Instance quota ID taken from QuotaGroupID
 * and GUIDs.
 */
using System;
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Services.w3svc
{

	/// <summary>
	/// Summary description for W3SvcConfig.
	/// </summary>
    [QuotaGroupAttribute(QuotaGroupID.WebHosting)]
    [InstanceQuotaAttribute(GUIDs.Instance)]
	public interface W3SvcConfig : IPluginConfig
	{
		[ParentModifiable, 
		Default("")] 
		string CPUrl  { get; set; }

		// Header
		[ ParentModifiable,  
		ExportAttribute,
		Default(false)]
		bool EnableDotNet  { get; set; }

		// Header
		[ Default(""), 
		ExportAttribute,
		ParentModifiable] 
		string ASPNetVersion  { get; set; }

		// Server Side Includes
		[ Default(true), 
		ParentModifiable] 
		bool SSI  { get; set; } 

		[ ParentModifiable, 
		Default(false)] 
		bool DefaultSSL  { get; set; }
		
		[ ParentModifiable, 
		Default(false)] 
		bool ThirdyPartySSLCertificateInstalled  { get; set; }

		/// <summary>
		/// SSL, DefaultSSL and ThirdyPartySSLCertificateInstalled are three separate flags, all
		/// defaulting to false.
		/// </summary>
		[  
		Default(false), 
		ParentModifiable] 
		bool SSL  { get; set; }
		

		[ 
		ParentModifiable, 
		Default(true)] 
		bool SiteLogs  { get; set; } 


		[  Default(true), 
		ParentModifiable] 
		bool HostHeaders  { get; set; }

			
		// Headers
		[ 
		ParentModifiable, 
		Default(false)] 
		bool UseAsPDH  { get; set; }


		/// <summary>
		/// MinLimit names the CurrentSubDomainCount property as a string, so renaming that property
		/// means changing this string too. Quota ties this value to GUIDs.NumSubDomains, and the
		/// default is 10.
		/// </summary>
		[  MinLimit("CurrentSubDomainCount"), 
		Default(10), 
		Quota(GUIDs.NumSubDomains), 
		ParentModifiable] 
		int MaxSubDomains  { get; set; }


		/// <summary>
		/// Marked SystemGenerated and given no Default, unlike the settable options. MaxSubDomains
		/// refers to it through MinLimit.
		/// </summary>
		[SystemGenerated] 
		int CurrentSubDomainCount  { get; set; }

		[ SystemGenerated] 
		bool IpBased  { get; set; }
		

		// LOG  
		[ 
		ParentModifiable, 
		Default(true)]
		bool ChangeLogFormat  { get; set; }

		/// <summary>
		/// LogType is OUModifiable, while ChangeLogFormat above is ParentModifiable. W3SvcVSCConfig
		/// redeclares LogType with the same default.
		/// </summary>
		[  Default("W3C Extended Log File Format"), 
		ExportAttribute,  
		OUModifiable] string LogType  { get; set; }


		
		// Connections 
		[ Default(1000), 
		ParentModifiable] 
		int MaxConnections  { get; set; }


		// Time 
		[  Default(900), 
		OUModifiable] 
		int Timeout  { get; set; }

		// Hits
		[  Default(1), 
		ParentModifiable] 
		int Hits  { get; set; }


		// Rev DNS boolean
		[  Default(true), 
		OUModifiable] 
		bool ReverseDNS  { get; set; }
		
		// Bandwidth
		[ 
		ParentModifiable,  
		Default(false)] 
		bool EnableBWQuota  { get; set; }

		/// <summary>
		/// Default of 1024, stated separately from EnableBWQuota, whose own default is false.
		/// </summary>
		[ Default(1024), 
		ParentModifiable] 
		int BandwidthQuota  { get; set; }
	
		[ Default(true), OUModifiable] 
		bool DocEnableDefault  { get; set; }


		//  Documents 
		[ Default("default.htm,default.html,default.asp,index.htm,index.html,index.asp"), ExportAttribute, 
		OUModifiable] 
		string DefaultDocument  { get; set; }

		// Doc Footer Enable 
		[ Default(false), 
		OUModifiable] 
		bool DocEnableFooter  { get; set; }

		// Footer file
		[  OUModifiable, 
		Default(".")] 
		string DocFooterFile  { get; set; }

		// Footer string
		[ OUModifiable, 
		Default("")] 
		string DocFooterString  { get; set; }


		// IIS Permissions
		[  Default(true), 
		OUModifiable] 
		bool IISPermRead  { get; set; }

		[ Default(false), 
		OUModifiable] 
		bool IISPermWrite  { get; set; }

		[ OUModifiable, 
		Default(false)] 
		bool IISPermDirectoryBrowsing  { get; set; }

		[ Default(false), 
		ParentModifiable] 
		int IISPermExec  { get; set; }

		// Application Protection
		[ Default(true), 
		ParentModifiable] 
		int IISApplProtection  { get; set; }

		
	}

    // default service component instance
    [QuotaGroupAttribute(QuotaGroupID.WebHosting)]
    [InstanceQuotaAttribute(GUIDs.Instance)]
	public interface W3SvcSCConfig : IPluginConfig
	{
	
		/// <summary>
		/// Defaults to an empty string. W3SvcVSCConfig declares a separate member with the same
		/// name and attributes.
		/// </summary>
		[  ParentModifiable,
		Default("")] 
		string ParkedDomainList  { get; set; }



	}
	/// <summary>
	/// Carries the same quota-group and instance-quota attributes as W3SvcConfig and W3SvcSCConfig.
	/// </summary>
	[QuotaGroupAttribute(QuotaGroupID.WebHosting)]
	[InstanceQuotaAttribute(GUIDs.Instance)]
	public interface W3SvcSCIConfig : IPluginConfig	
	{
		[  ParentModifiable,
		Default(3)] 
		int ServerSamplingInterval  { get; set; }



		[  ParentModifiable,
		Default("")] 
		string componentList  { get; set; }

	}


	/// <summary>
	/// Represents service component config on the Instance level
	/// </summary>
	public interface W3SvcVSCConfig : W3SvcConfig, IPluginConfig
	{
		/// <summary>
		/// W3SvcVSCConfig does not extend W3SvcSCConfig, so this ParkedDomainList is its own
		/// member, though it repeats that interface's attributes.
		/// </summary>
		[ ParentModifiable, 
		Default("")] 
		string ParkedDomainList  { get; set; }

		/// <summary>
		/// Index, URL, IISLogDir, SubDomainList and AnonymousUserName are both SystemGenerated and
		/// exported. HomeDir, AnonymousUserPassword, AppPoolId and SecureURL are SystemGenerated
		/// without ExportAttribute.
		/// </summary>
		[
			ExportAttribute,
			SystemGenerated
		] 
		int Index  { get; set; }


		[  
		SystemGenerated, 
		ExportAttribute 
		] 
		string URL  { get; set; }

		[  
		SystemGenerated
		] 
		string HomeDir  { get; set; }

		[  
		SystemGenerated, 
		ExportAttribute 
		] 
		string IISLogDir  { get; set; }
		
		/// <summary>
		/// Redeclares W3SvcConfig.LogType. Accessed through W3SvcVSCConfig, this declaration hides
		/// the inherited one.
		/// </summary>
		[  Default("W3C Extended Log File Format"), 
		OUModifiable, 
		ExportAttribute 
		] 
		string LogType  { get; set; }

		[  Default(""), 
		ParentModifiable, 
		ExportAttribute ] 
		string PreviewURL  { get; set; }

		[
		 SystemGenerated,
		 ExportAttribute
		] 
		string SubDomainList  { get; set; }


		[ SystemGenerated,
		ExportAttribute] 
		string AnonymousUserName  { get; set; }  

		[  SystemGenerated
		] 
		string AnonymousUserPassword  { get; set; }

		[  SystemGenerated
		] 
		string AppPoolId  { get; set; }

		[  SystemGenerated
		] 
		string SecureURL  { get; set; }


		/// <summary>
		/// SharedSSL and SharedSSLHost are OUModifiable, while SharedSSLURL and SharedSSLPath are
		/// SystemGenerated. All four default to false or an empty string.
		/// </summary>
		[  Default(false), 
		OUModifiable] 
		bool SharedSSL  { get; set; }

		[  Default(""), 
		SystemGenerated] 
		string SharedSSLURL  { get; set; }

		[  SystemGenerated, 
		Default("")] 
		string SharedSSLPath  { get; set; }

		[  Default(""), 
		OUModifiable] 
		string SharedSSLHost  { get; set; }


		/// <summary>
		/// Also redeclared from W3SvcConfig with the same default and attributes, as is
		/// ASPNetVersion below.
		/// </summary>
		[ Default(false), 
		ParentModifiable, 
		ExportAttribute] 
		bool EnableDotNet  { get; set; }

		[ Default(""), 
		ParentModifiable, 
		ExportAttribute] 
		string ASPNetVersion  { get; set; }

	}

	/// <summary>
	/// Unlike the other interfaces here, it has no quota attributes and holds only SystemGenerated
	/// values, which repeat names from W3SvcVSCConfig.
	/// </summary>
	public interface W3SvcVSCUConfig : IPluginConfig
	{
		[ SystemGenerated, 
		ExportAttribute] 
		string URL  { get; set; }

		[ SystemGenerated,  
		ExportAttribute] 
		string AnonymousUserName  { get; set; }

		[SystemGenerated
		] 
		string HomeDir  { get; set; }
	}

}
