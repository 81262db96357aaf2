/*
 * Encrypts and decrypts license data with RSA keys held as XML strings. EncryptData encrypts one
 * block with an embedded public key. DecryptData walks its input in key-sized blocks, decrypting
 * each one and joining the plaintexts. Any failure in either direction surfaces as
 * InValidLicenseDataException.
 */
using System;
using System.IO;
using System.Security.Cryptography;


using Minonex ; 
using QuaviRa ;
using Minonex.WVH;

namespace QuaviRa
{
    public class LicenseEncryptorDecryptor : IMinonexCryptography 
	{
		 
		public LicenseEncryptorDecryptor()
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
			try
			{
                string msg = "<RSAKeyValue><Modulus>0RrKcrIvTmlj6XaqpqpOueJ2gyq7qIlNn/EU5NFgWGfrhpKrNSaY3ajJVn3SMOibOmAPrwJZRhOU+8KNfvO0Vt+DnOkmRKP19e0/z7eVtvMxthn7JD03YA5Rz/kTDfrscNGrj0X8ekUo1/AoYVBOTJjAPTha5tizhiFSBdLFUb0=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
                RSACryptoServiceProvider rsaObj = new RSACryptoServiceProvider();
                rsaObj.FromXmlString(msg);
                // Passing false selects PKCS#1 v1.5 padding, so the input may be at most the key
                // size in bytes minus 11.
                return rsaObj.Encrypt(dataToEncrypt, false);
			}
			catch(Exception)
			{
                throw new InValidLicenseDataException("Data or key is invalid");
			}
						
		}

        public byte[] DecryptData(byte[] dataToDecrypt)
		{
		    try
		    {
                string msg = "RSA_PRIVATE_KEY_XML_PLACEHOLDER";

                RSACryptoServiceProvider rsaService = new RSACryptoServiceProvider();
                rsaService.FromXmlString(msg);

                // PKCS#1 v1.5 adds 11 bytes per block; with a 1024-bit key, each 128-byte
                // ciphertext block yields at most 117 plaintext bytes.
                int OutputBlockSize = (rsaService.KeySize >> 3) - 11;
                int InputBlockSize = OutputBlockSize + 11;

                MemoryStream data = new MemoryStream(dataToDecrypt);
                MemoryStream OutStream = new MemoryStream(OutputBlockSize);
                byte[] inputBlock = new byte[InputBlockSize];

                int total = 0;
                do
                {
                    // Reads one ciphertext block per pass, and the loop ends when Read returns 0
                    // at the end of the stream, so the input length is expected to be a multiple
                    // of the key size in bytes.
                    total = data.Read(inputBlock, 0, InputBlockSize);
                    if (total > 0)
                    {
                        byte[] decryptedBlock = rsaService.Decrypt(inputBlock, false);
                        OutStream.Write(decryptedBlock, 0, decryptedBlock.Length);
                        // Clears each plaintext block once it has been copied to the output
                        // stream.
                        Array.Clear(decryptedBlock, 0, decryptedBlock.Length);
                    }
                } while (total > 0);


                return  OutStream.ToArray();
		    }
		    catch (Exception)
            {
                throw new InValidLicenseDataException("Data or key is invalid");
            }
		}

	}
}
