using System ; 
using System.Resources ; 

namespace QuaviRa
{
	/// <summary>
	/// This class represent the Master License Key is Invalid
	/// </summary>
	[Serializable]	
	public class InValidMLKException : Minonex.WVH.SDPException
	{
		/// <summary>
		/// Default description
		/// </summary>
		public const string description = "License is not valid" ; 
		#region constructors
		/// <summary>
		/// Constructor with these parameters as initSDP parameters
		/// </summary>
		/// <param name="innerException"></param>
		/// <param name="message"></param>
		/// <param name="description"></param>
		public InValidMLKException( Exception innerException, string message , string description )
			: base ( innerException,  message, description )
		{
		}

		/// <summary>
		/// Constructor with  this parameter as initSDP parameters, uses 
		/// the default description
		/// </summary>
		/// <param name="message"></param>
		public InValidMLKException( string message)
			: base ( message, description )
		{
		}
		#endregion constructors

	}

    /// <summary>
    /// ELSConnector throws this when a call to a licensing server fails with anything other than a
    /// WebException, and GetProductLicenseVersion throws it on any failure. The single-argument
    /// constructor pairs the message with the default description above, and the cause is not
    /// attached.
    /// </summary>
    [Serializable]
    public class ELSTimeOutException : Minonex.WVH.SDPException
    {
        /// <summary>
        /// Default description
        /// </summary>
        public const string description = "Not Able to communicate to ELS";
        #region constructors
        /// <summary>
        /// Constructor with these parameters as initSDP parameters
        /// </summary>
        /// <param name="innerException"></param>
        /// <param name="message"></param>
        /// <param name="description"></param>
        public ELSTimeOutException(Exception innerException, string message, string description)
            : base(innerException, message, description)
        {
        }

        /// <summary>
        /// Constructor with  this parameter as initSDP parameters, uses 
        /// the default description
        /// </summary>
        /// <param name="message"></param>
        public ELSTimeOutException(string message)
            : base(message, description)
        {
        }
        #endregion constructors
    }
	
    /// <summary>
    /// LicenseEncryptorDecryptor throws this whenever RSA key loading, encryption or decryption
    /// fails. The original exception is dropped, so only the fixed message and the default
    /// description reach the caller.
    /// </summary>
    [Serializable]
    public class InValidLicenseDataException : Minonex.WVH.SDPException
    {
        /// <summary>
        /// Default description
        /// </summary>
        public const string description = "License Data Invalid";
        #region constructors
        /// <summary>
        /// Constructor with these parameters as initSDP parameters
        /// </summary>
        /// <param name="innerException"></param>
        /// <param name="message"></param>
        /// <param name="description"></param>
        public InValidLicenseDataException(Exception innerException, string message, string description)
            : base(innerException, message, description)
        {
        }

        /// <summary>
        /// Constructor with  this parameter as initSDP parameters, uses 
        /// the default description
        /// </summary>
        /// <param name="message"></param>
        public InValidLicenseDataException(string message)
            : base(message, description)
        {
        }
        #endregion constructors
    }

    /// <summary>
    /// As with the other exception types here, the single-argument constructor supplies the default
    /// description. The three-argument form passes innerException, message and description
    /// unchanged to the base SDPException.
    /// </summary>
    [Serializable]
    public class MACAddressRetrievalException : Minonex.WVH.SDPException
    {
        /// <summary>
        /// Default description
        /// </summary>
        public const string description = "Failed to Retrieve MAC Address";
        #region constructors
        /// <summary>
        /// Constructor with these parameters as initSDP parameters
        /// </summary>
        /// <param name="innerException"></param>
        /// <param name="message"></param>
        /// <param name="description"></param>
        public MACAddressRetrievalException(Exception innerException, string message, string description)
            : base(innerException, message, description)
        {
        }

        /// <summary>
        /// Constructor with  this parameter as initSDP parameters, uses 
        /// the default description
        /// </summary>
        /// <param name="message"></param>
        public MACAddressRetrievalException(string message)
            : base(message, description)
        {
        }
        #endregion constructors
    }



	
}
