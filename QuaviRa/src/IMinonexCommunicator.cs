 

namespace QuaviRa
{
	public interface IMinonexCommunicator
	{
		/// <summary>
		/// Sends the license object and returns the reply untyped.
		/// </summary>
		object CallHome(Minonex.WVH.License objDataToSend);

		/// <summary>
		/// This method returns the product license versions
		/// </summary>
		object GetProductLicenseVersion();
	}
}
