/*
 * Converts between bytes and standard Base64 text through the framework Convert class and reports
 * no padding bits; malformed input surfaces as the FormatException from Convert.FromBase64String.
 */
using System;
using System.Security.Cryptography;

namespace QuaviRa
{
	public class Base64EncoderDecoder  : IMinonexEncoderDecoder 
	{
		public Base64EncoderDecoder()
		{
		}

        public int PaddingBits
        {
            get
            {
                return 0;
            }
            set
            {
                value = 0;
            }
        }

		public byte[] DecodeData(string dataToDecode)
		{
			
			return Convert.FromBase64String(dataToDecode) ; 
		}

        public string EncodeData(byte[] dataToEncode)
		{
            return Convert.ToBase64String(dataToEncode); 
		}
	}
}
