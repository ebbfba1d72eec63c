/*
 * Reversibly scrambles strings. Encrypt adds a key byte to each UTF-8 byte and returns Base64, and
 * Decrypt reverses this from Base64 back to text. Both walk the bytes in blocks of KEY_LENGTH,
 * with byte i of each block using KEY[i], so decryption needs the same KEY.
 */
using UnityEngine;
using System;
using System.Text;

namespace Util
{
    static public class EncryptionUtil
    {
        #region Static Field

        private static byte[] KEY = Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER");
        private static int KEY_LENGTH = KEY.Length;

        #endregion Static Field

        #region Static Method

        static public string Encrypt(string val)
        {
            byte[] source = Encoding.UTF8.GetBytes(val);
            int count = source.Length;

            for (int sourceOffset = 0; sourceOffset < count; sourceOffset += KEY_LENGTH)
            {
                // calcCount shortens the last block: for 10 bytes and a 4-byte key, the blocks
                // cover 4, 4 and 2 bytes.
                for (int keyIndex = 0,
                    calcCount = Mathf.Min(count - sourceOffset, KEY_LENGTH); keyIndex < calcCount; keyIndex++)
                {
                    int index = sourceOffset + keyIndex;
                    int newVal = source[index] + KEY[keyIndex];
                    // Sums above 0xFF wrap by subtracting 0xFF. For example, byte 200 plus key
                    // byte 100 gives 300, which is stored as 45.
                    if (newVal > 0xFF)
                    {
                        source[index] = (byte)(newVal - 0xFF);
                    }
                    else
                    {
                        source[index] = (byte)newVal;
                    }
                }
            }

            string returnVal = Convert.ToBase64String(source);
            return returnVal;
        }

        static public string Decrypt(string val)
        {
            byte[] source = Convert.FromBase64String(val);
            int count = source.Length;

            for (int sourceOffset = 0; sourceOffset < count; sourceOffset += KEY_LENGTH)
            {
                for (int keyIndex = 0,
                    calcCount = Mathf.Min(count - sourceOffset, KEY_LENGTH); keyIndex < calcCount; keyIndex++)
                {
                    int index = sourceOffset + keyIndex;
                    int newVal = source[index] - KEY[keyIndex];
                    // Mirrors Encrypt's wrap: 45 minus key byte 100 gives -55, and adding 0xFF
                    // gives 200, the original byte.
                    if (newVal < 0)
                    {
                        source[index] = (byte)(newVal + 0xFF);
                    }
                    else
                    {
                        source[index] = (byte)newVal;
                    }
                }
            }

            string returnVal = Encoding.UTF8.GetString(source);
            return returnVal;
        }

        #endregion Static Method
    }
}
