/*
 * Contract for encrypting and decrypting byte arrays and exposing a key.
 */
namespace QuaviRa
{
	public interface IMinonexCryptography
	{
		byte[] EncryptData(byte[] dataToEncrypt);
		byte[] DecryptData(byte[] dataToDecrypt);
		byte[] ILDKey
		{
			get;
		}
	}
}
