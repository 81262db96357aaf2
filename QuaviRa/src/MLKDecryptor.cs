/*
 * Checks a master license key and recovers a seven-byte serial from it, using Triple DES with a
 * key derived from an embedded secret. DecryptData decrypts input bytes 7 to 14, then builds a
 * second block from the first seven input bytes plus the first byte of that result, and decrypts
 * it too. The key is accepted only if both decryptions give the same seven bytes. TDESDecryptor
 * performs each decryption with a key from GeneratePasswordHashKey.
 */
using System;
using System.IO;
using System.Text ; 
using Minonex ; 
using QuaviRa;
using System.Security.Cryptography;
using System.Web.Services;
using System.Management;
using System.Web.Services.Protocols; 

namespace QuaviRa
{
	public class MLKDecryptor  : IMinonexCryptography
	{
        private const string _secreteKey = "MLK_SECRET_KEY_PLACEHOLDER";

		public MLKDecryptor()
		{
			
		}

        public byte[] ILDKey
        {
            get
            {
                return null;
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
                byte[] serialNumberConvertedBytes = new byte[7];
                byte[] serialNumberBytes = new byte[7];
                byte[] decryptedDataBytes = new byte[8];
                byte[] firstEightBytesEncrptdData = new byte[8];
                byte[] firstEightBytesDecryptedData = new byte[8];

                // The input must hold at least 15 bytes; a shorter array makes Array.Copy throw,
                // which is reported as InValidMLKException.
                Array.Copy(dataToDecrypt, 7, firstEightBytesEncrptdData, 0, 8);
                // No padding is used here, so the whole eight-byte result is kept; its bytes 1 to
                // 7 are the check copy of the serial.
                firstEightBytesDecryptedData = TDESDecryptor(firstEightBytesEncrptdData, PaddingMode.None);
                Array.Copy(firstEightBytesDecryptedData, 1, serialNumberConvertedBytes, 0, 7);
            
                Array.Copy(dataToDecrypt, decryptedDataBytes, 7);
                // Byte 0 of the first decryption completes the second block, so the two blocks
                // depend on each other.
                Array.Copy(firstEightBytesDecryptedData, 0, decryptedDataBytes, 7, 1);
                // PKCS7 strips at least one byte from this single block, leaving at most seven
                // bytes; fewer than seven make the comparison index out of range, which also ends
                // in InValidMLKException.
                serialNumberBytes = TDESDecryptor(decryptedDataBytes, PaddingMode.PKCS7);

                // A mismatch in any of the seven bytes rejects the key.
                for (int i = 0; i < 7; i++)
                {
                    if (serialNumberConvertedBytes[i] != serialNumberBytes[i])
                    {
                        throw new Exception("Invalid MasterLicense Key");
                    }
                }
                return serialNumberBytes;
            }
            catch (Exception)
            {
                throw new InValidMLKException("License Not valid");
            }
        }

        /// <summary>
        /// This function is used to decrypt any license. As license keys are typed at cpadmin/installer
        /// wizard minimum cares needs to be taken while changing the steps. Instead of using Hardware
        /// dependent data encryption, DES is used here.
        /// </summary>
        private byte[] TDESDecryptor(byte[] dataToDecrypt, PaddingMode paddingMode)
        {
            try
            {
                TripleDESCryptoServiceProvider DES = new TripleDESCryptoServiceProvider();

                byte[] decryptedData;

                byte[] Key = new byte[8];
                byte[] Key_Temp = new byte[24];
                int KeySize = Key_Temp.Length * 8;

                // KeySize is 192 here, so the derived key is 24 bytes.
                Key_Temp = GeneratePasswordHashKey(_secreteKey, KeySize);

                // The IV is the first eight key bytes; because each call decrypts one block in the
                // default CBC mode, the IV is XORed into that block's output.
                Array.Copy(Key_Temp, Key, 8);
                DES.Padding = paddingMode;
                DES.IV = Key;
                DES.Key =Key_Temp;


                ICryptoTransform cryptoDecryption = DES.CreateDecryptor();
                MemoryStream memoryStream = new MemoryStream();
                CryptoStream cryptoStream = new CryptoStream(memoryStream, cryptoDecryption, CryptoStreamMode.Write);
                cryptoStream.Write(dataToDecrypt, 0, dataToDecrypt.Length);
                // FlushFinalBlock finishes the last block and, under PKCS7, checks and removes the
                // padding.
                cryptoStream.FlushFinalBlock();
                cryptoStream.Close();

                decryptedData = memoryStream.ToArray();

                memoryStream.Close();

                return decryptedData;
            }
            catch (Exception)
            {
                throw new Exception();
            }
        }

        private byte[] GeneratePasswordHashKey(string key, int keySize)
        {
            SHA1CryptoServiceProvider SHA = new SHA1CryptoServiceProvider();
            byte[] result = SHA.ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
            // key1 is keySize/8 bytes long, 24 here, while the SHA-1 hash has 20 bytes.
            byte[] key1 = new byte[keySize / 8];

            if (result.Length > key1.Length)
            {
                Array.Copy(result, key1, key1.Length);
            }
            else
            {
                Array.Copy(result, key1, result.Length);
                // For 24 bytes, hash bytes 0-19 fill positions 0-19 and hash bytes 0-3 fill
                // positions 20-23. The wrap copies at most one more hash, so keySize may not
                // exceed 320 bits.
                Array.Copy(result, 0, key1, result.Length, key1.Length - result.Length);
            }

            return key1;

        }


	}
}
