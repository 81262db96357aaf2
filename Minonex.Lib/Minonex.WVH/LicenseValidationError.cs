namespace Minonex.WVH.Licensing.Product
{
	/// <summary>
	/// License.ResponseCode values other than -200 (success): 1 the key is refused, 2 the licence
	/// server gave no answer, which starts or continues the grace period.
	/// </summary>
	public enum LicenseValidationError
	{
		InvalidLicenseKey = 1,
		InvalidGracePeriod = 2
	}
}
