/*
 * Encrypts and decrypts byte arrays with Triple DES and PKCS7 padding, generating a new random key
 * on every encryption and keeping it in ILDKey. DecryptData uses the key left by the latest
 * EncryptData on the same instance, so encryption must come first; both rethrow any failure as
 * InValidLicenseDataException.
 */
using System;
using System.Web;
using System.Security.Cryptography;
using System.IO;

namespace QuaviRa
{
	public class SymmetricEncryptionDecryption : IMinonexCryptography
	{
		/// <summary>
		/// Null until EncryptData runs, so an earlier DecryptData fails.
		/// </summary>
		private byte[] iLDKey;

		public SymmetricEncryptionDecryption()
		{
		}
	
		#region IMinonexCryptography Members
		
		public byte[] ILDKey
		{
			get
			{
				return iLDKey;
			}
		}
		
		public byte[] EncryptData(byte[] dataToEncrypt)
		{
			try
			{
				//	Set up a triple DES provider
				TripleDESCryptoServiceProvider encryptionProvider = new TripleDESCryptoServiceProvider();
				// Each call replaces the stored key, so data encrypted before it can no longer be
				// decrypted by this instance.
				encryptionProvider.GenerateKey();
				iLDKey = encryptionProvider.Key;
				byte[] encryptedData;
				byte[] IV = new byte[8];
				byte[] Key = encryptionProvider.Key;
				// The IV is the key's first 8 bytes, and DecryptData derives it the same way so
				// both sides match.
				Array.Copy(Key, IV, 8);
				encryptionProvider.Padding = PaddingMode.PKCS7;
				encryptionProvider.IV = IV;
				encryptionProvider.Key = Key;
				//	Instantiate an encryptor
				ICryptoTransform encryptor = encryptionProvider.CreateEncryptor();

				//	Create crypto stream set to write and do a triple des transform on data
				MemoryStream objMemStrm = new MemoryStream();
				CryptoStream cryptStreamEncr = new CryptoStream(objMemStrm,
					encryptor, CryptoStreamMode.Write);
				cryptStreamEncr.Write(dataToEncrypt, 0, dataToEncrypt.Length);
				// FlushFinalBlock writes the last padded block: 10 input bytes yield 16 bytes of
				// ciphertext, and 16 input bytes yield 24.
				cryptStreamEncr.FlushFinalBlock();
				cryptStreamEncr.Close();
				encryptedData = objMemStrm.ToArray();
				objMemStrm.Close();
				return encryptedData;
			}
			catch (Exception)
			{
				throw new InValidLicenseDataException("Data or key is invalid");
			}
		}

		public byte[] DecryptData(byte[] dataToDecrypt)
		{
			try
			{
				//	Set up the encryption objects
				TripleDESCryptoServiceProvider decryptionProvider = new TripleDESCryptoServiceProvider();
				decryptionProvider.Key = iLDKey;
				byte[] decryptedData;
				byte[] IV = new byte[8];
				decryptionProvider.Padding = PaddingMode.PKCS7;
				Array.Copy(decryptionProvider.Key, IV, 8);
				decryptionProvider.IV = IV;
				ICryptoTransform decryptor = decryptionProvider.CreateDecryptor();
				MemoryStream objMemStrm = new MemoryStream();
				CryptoStream cryptoStreamDecr = new CryptoStream(objMemStrm, decryptor, CryptoStreamMode.Write);
				cryptoStreamDecr.Write(dataToDecrypt, 0, dataToDecrypt.Length);
				// A wrong key or damaged data normally fails the padding check here and is
				// rethrown below.
				cryptoStreamDecr.FlushFinalBlock();

				cryptoStreamDecr.Clear();
				decryptedData = objMemStrm.ToArray();
				objMemStrm.Close();
				return decryptedData;
			}
			catch (Exception)
			{
				throw new InValidLicenseDataException("Data or key is invalid");
			}

		}
		#endregion
	}
}
