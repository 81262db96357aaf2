/*
 * Turns a base-32 text key into bytes. Each character is looked up in a 32-symbol alphabet, and
 * its index supplies five bits that are appended to a BitArray. A configurable number of trailing
 * bits is then dropped, and the remaining bits are packed into bytes. Any failure on the way ends
 * as InValidMLKException.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Management;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Security.Cryptography;
using Minonex;

namespace QuaviRa
{
    public class Base32Decoder : IMinonexEncoderDecoder
    {
        private const int CHARBITS = 5;
        /// <summary>
        /// Must stay in ascending character order, because lookups use binary search; 0, 1, I, O
        /// and lowercase letters are absent, so they are rejected.
        /// </summary>
        public static char[] characterSet = new char[] {'2', '3', '4', '5', '6', '7', '8', '9',
                                                       'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H',
                                                       'J', 'K', 'L', 'M', 'N', 'P', 'Q', 'R',
                                                       'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z'};

        private int paddingBits;

        public Base32Decoder()
        {
        }

        public int PaddingBits
        {
            get
            {
                return this.paddingBits;
            }
            set
            {
                this.paddingBits = value;
            }
        }

        public string EncodeData(byte[] dataToEncode)
        {
            return null;
        }

        public byte[] DecodeData(string dataToDecode)
        {
            try
            {
                byte[] dataTobeReturned = null;
                // A PaddingBits of 0 means five bits, one character's worth, are dropped from the
                // end.
                if (this.paddingBits == 0)
                {
                    BitArray dataInBits = DecodeData(dataToDecode, CHARBITS);

                    // After padding, the bit count must be a multiple of 8, or CopyTo rejects the
                    // short array; for example, 9 characters give 45 bits, minus 5 is 40, which
                    // makes 5 bytes. Bit i lands in byte i/8, lowest bit first.
                    dataTobeReturned = new byte[(dataInBits.Length) / 8];
                    dataInBits.CopyTo(dataTobeReturned, 0);
                }
                else
                {
                    BitArray dataInBits = DecodeData(dataToDecode, this.paddingBits);
                    dataTobeReturned = new byte[(dataInBits.Length) / 8];
                    dataInBits.CopyTo(dataTobeReturned, 0);
                }
                return dataTobeReturned;
            }
            catch (Exception)
            {
                throw new InValidMLKException("Invalid License Key");
            }
        }

        public BitArray DecodeData(string dataToDecode, int knownPaddingBits)
        {
            try
            {
                BitArray characters = new BitArray(dataToDecode.Length * 5);
                int charValLength = 0;
                foreach (char data in dataToDecode.ToCharArray())
                {
                    BitVector32 bits = new BitVector32(0);
                    // A negative result means the character is not in the alphabet.
                    int charValue = Array.BinarySearch(Base32Decoder.characterSet, data);
                    if (charValue < 0)
                    {
                        throw new InValidMLKException("Invalid License Key");
                    }
                    // Setting the mask charValue stores the index itself. The five reads below
                    // then take its bits from lowest to highest; for example, 'A' at index 8 gives
                    // 0,0,0,1,0.
                    bits[charValue] = true;
                    characters.Set(charValLength, bits[1]);
                    characters.Set(charValLength + 1, bits[2]);
                    characters.Set(charValLength + 2, bits[4]);
                    characters.Set(charValLength + 3, bits[8]);
                    characters.Set(charValLength + 4, bits[16]);
                    charValLength += 5;
                }
                // A negative length, such as padding larger than the bit count, throws here, and
                // the outer DecodeData turns that into InValidMLKException.
                characters.Length = characters.Length - knownPaddingBits;
                return characters;

            }
            catch (Exception)
            {
                throw new Exception();
            }
        }
    }
}
