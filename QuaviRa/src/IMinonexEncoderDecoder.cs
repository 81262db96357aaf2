/*
 * Contract for turning bytes into strings and back, with a padding setting.
 */
namespace QuaviRa
{
	public interface IMinonexEncoderDecoder
	{		
		string EncodeData(byte[] dataToEncode);	
		byte[] DecodeData(string dataToDecode);
		int PaddingBits
		{
			get;
			set;
		}
	}
}
