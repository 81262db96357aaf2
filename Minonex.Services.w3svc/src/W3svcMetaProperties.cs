using System;
using Minonex.Lib.WVH;

namespace Minonex.Services.w3svc
{
	
	/// <summary>
	/// Represents service component instance meta data.
	/// </summary>
	[Serializable]
	public class W3svcMetaProperties
	{
		// .NET
		public bool EnableDotNet				= false;

		// SSI
		public bool SSI           				= true;

		// SSL
		public bool SSL            				= true;
		public bool DefaultSSL           		= false;
		public bool ThirdyPartySSLCertificateInstalled = false;

		// Site Logs
		public bool SiteLogs       				= true;

		// Host Heads
		public bool HostHeaders    				= true;

		// Sub domains
		public int  MaxSubDomains  				= 1;
	
		// Change Logging Format
		public bool ChangeLogFormat				= false;
		public string LogType				= "W3C Extended Log File Format";
		
		// Connections
		public int MaxConnections 				= -1;
		
		// Time
		public int Timeout 						= 900;
		public int Hits 						= 1;
		public bool ReverseDNS 						= false;

		// Bandwidth
		public bool EnableBWQuota 				= true;
		/// <summary>
		/// Only meant to apply when EnableBWQuota is true.
		/// </summary>
		public int BandwidthQuota				= 1024;

		// IIS Perms
		public bool IISPermRead 				= true;
		public bool IISPermWrite 				= false;
		public bool IISPermDirectoryBrowsing	= false;
		public int IISPermExec 					= 1;
		public int IISApplProtection 			= 0;
		
		/// <summary>
		/// Returns the serialized form of all public fields, not a readable summary, so adding or
		/// renaming a field changes this output.
		/// </summary>
		public override string ToString()
		{
			return MinonexFormatter.Serialize(this);
		}
	
	}
}
