/*
 * Checks an RSA SHA-1 signature over the bytes in ResponseData and reports the result through the
 * cryptography contract's DecryptData. Set ResponseData first, then pass the signature to
 * DecryptData, which returns a one-byte array holding 1 if the signature verifies and 0 if not.
 */
using System;
using System.Security.Cryptography;

namespace QuaviRa
{
	public class SignatureValidator : IMinonexCryptography
	{
		private byte[] responseData;

		public SignatureValidator()
		{
		}


		#region IMinonexCryptography Members

		public byte[] ILDKey
		{
			get
			{
				return null;
			}
		}

		public byte[] ResponseData
		{
			get
			{
				return responseData;
			}
			set
			{
				responseData = value;
			}
		}

		public byte[] EncryptData(byte[] dataToEncrypt)
		{
			return null;
		}

		public byte[] DecryptData(byte[] dataToDecrypt)
		{
			try
			{
				byte[] returnValue = new byte[1];
				string publicKeyXml = "<RSAKeyValue><Modulus>pNIbUkke+yrerBg8f/OZdTxjxulqebdgZH1NvFLb51dcAA0oGDFYbp5FnIOX9hnXCUoZd3gOzSJ5xzsTykFbLuuuc0h9u+IrNMcZiDMGeENJe12XwQEGpL3OEE0uhQcz+Q69xddNMOJ4tgIjzkH8FB5P4TJ3+Zw/T3nm1fMLqcU=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
				RSACryptoServiceProvider csp = new RSACryptoServiceProvider();
				csp.FromXmlString(publicKeyXml);
				bool ret = csp.VerifyData(responseData, new SHA1Managed(), dataToDecrypt);
				byte temp = (byte)(ret ? 1 : 0);
				returnValue.SetValue(temp, 0);
				return returnValue;
			}
			catch (Exception)
			{
				// Failures such as a null ResponseData or a malformed key surface as a plain
				// Exception without the original details.
				throw new Exception();
			}
		}
		#endregion
	}
}
