/*
 * Gets, sets and validates a License by reference, or builds one from a master key string.
 */
namespace QuaviRa
{
	public interface IMinonexLicenseManager
	{
		void GetLicense(ref Minonex.WVH.License licenseObj);
		void SetLicense(ref Minonex.WVH.License licenseObj);
		void ValidateLicense(ref Minonex.WVH.License licenseObj);
		Minonex.WVH.License GetMLKDecryptor(string masterLicenseKey);
	}
}
