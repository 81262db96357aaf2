/*
 * Holds the fields of an SSL certificate: subject details, issuer, validity dates kept as strings,
 * a key identifier as raw bytes, and an SSL-required flag. It has no behaviour.
 */
using System;

namespace Minonex.Services.w3svc
{
	/// <summary>
	/// Represents SSL Certificate data
	/// </summary>
	[Serializable]
	public class W3SVCSSLCertificate
	{
		public string CountryCode;
		public string State;
		public string City;
		public string Company;
		public string Organization;
		public string CommonName;
		public string Email;
		public string Issuer;
		
		
		public System.String ValidFrom;
		public System.String ValidTill;
		
		public System.Byte[] KeyId;
		public System.Boolean RequiresSSL;
	}
}
