using System;
using System.Collections;

namespace Minonex.WVH
{
	/// <summary>
	/// The licence state that QuaviRa fills in and the engine, the CP and ZennoRo read: what the
	/// master licence key and the licence server's answer hold, the host's fingerprint, and the
	/// outcome of the last call (ResponseCode -200 success, 1 invalid, 2 no answer).
	/// </summary>
	[Serializable]
	public class License
	{
		public string CallhomeMethod = "";
		public string MasterLicenseKey = "";
		public string DomainCount = "";
		public string ActualDomainCount = "";
		public string ClientData = "";
		public string SessionKey = "";
		public string ResponseMessage = "";
		public string LicenseSignature = "";
		public string ExpiryDate = "";
		public string LicenseExpiryDate = "";
		public string ActivationDate = "";
		public string LicenseActivationDate = "";
		public string Product = "";
		public string ProductVersion = "";
		public string ProductStatus = "";
		public string FQDN = "";
		public string HostName = "";
		public string IPAddress = "";
		public string MACAddress = "";
		public string OperatingSystem = "";
		public string OsVersion = "";
		public string FailedTime = "";
		public string ELSVersion = "";
		public string DaysRemaining = "";

		public object ResponseData;

		public int ResponseCode;
		public int GracePeriod;
		public int GracePeriodTime;
		public int ExpiryDays;
		public int EncryptionTime;
		public int SlotValue;

		public bool IsExpired;
		public bool IsCallTime;
		public bool IsGracePeriod;
		public bool isGracePeriodTimeOver;

		/// <summary>periodN/frequencyN (hours) of the four call-home phases.</summary>
		[System.Xml.Serialization.XmlIgnore] public Hashtable PhaseTable;
	}
}
