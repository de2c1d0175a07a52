using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace RenleDex.Standard.Helper
{
    public class Encryption
    {

        /// <summary>
        /// Converts the string to MD5 hash
        /// </summary>
        /// <param name="key">key input string that needs to be converted</param>
        /// <returns>Converted string</returns>
        public static string GetMD5String(string key)
        {
            byte[] bytes = GetMD5Key(key);
            string md5String = "";
            foreach (byte b in bytes)
            {
                md5String += $"{b:x2}";
            }
            return md5String;
        }

        /// <summary>
        /// Converts the given string to MD5 hash
        /// </summary>
        /// <param name="key">key input that needs to be converted</param>
        /// <returns>Converted byte array of MD5 hash</returns>
        public static byte[] GetMD5Key(string key)
        {

            byte[] input = Encoding.ASCII.GetBytes(key);
            return MD5.Create().ComputeHash(input);
        }

        /// <summary>
        /// Encode the given string into a base64 encoded string. The string is first encrypted 
        /// using TripleDES with a key derived by MD5 and then encoded through base64 encoding function.
        /// </summary>
        /// <param name="key">key that needs to be encoded</param>
        /// <param name="data">data to be encoded for</param>
        /// <returns>encoded data as base64 string.</returns>
        public static string EncryptToBase64(string key, string data)
        {
            var des3 = CreateTripleDES(key);

            var encryptedbytes = des3.CreateEncryptor().TransformFinalBlock(Encoding.UTF8.GetBytes(data), 0, Encoding.UTF8.GetBytes(data).Length);
            return Convert.ToBase64String(encryptedbytes, Base64FormattingOptions.None);
        }

        /// <summary>
        /// Decrypts the given encoded data with a TripleDES key derived from the given key
        /// and returns the result as a UTF-8 string.
        /// </summary>
        /// <param name="key">key used for decryption</param>
        /// <param name="data">encoded data that needs to be decrypted</param>
        /// <returns>Decoded string from the byte array</returns>
        public static string Decrypt(string key, string data)
        {
            var inputbytes = DecodeEncryptedStringToBytes(data);
            var des3 = CreateTripleDES(key);
            var resultbytes = des3.CreateDecryptor().TransformFinalBlock(inputbytes, 0, inputbytes.Length);
            return Encoding.UTF8.GetString(resultbytes);
        }

        /// <summary>
        /// Encodes the given byte array using the input function using the given key.
        /// </summary>
        /// <param name="key">key used for encoding</param>
        /// <param name="data">data that needs to be encoded</param>
        /// <returns>Encoded byte array of the string</returns>
        public static byte[] ByteEncryptToBytes(string key, byte[] data)
        {
            var des3 = CreateTripleDES(key);

            return des3.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Decodes the given byte array using the input function using the give key.
        /// </summary>
        /// <param name="key">key used for decoding</param>
        /// <param name="data">Encoded byte array</param>
        /// <returns>Decoded byte array</returns>
        public static byte[] ByteDecryptToBytes(string key, byte[] data)
        {
            var des3 = CreateTripleDES(key);
            return des3.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>
        /// Encrypts the string to a byte array.
        /// </summary>
        /// <param name="key">key used for encryption</param>
        /// <param name="data">string that needs to be encrypted</param>
        /// <returns>Encrypted byte array</returns>
        public static byte[] ByteEncrypt(string key, string data)
        {
            var des3 = CreateTripleDES(key);

            byte[] inputBytes = C2DmStringToBytes(data);
            return des3.CreateEncryptor().TransformFinalBlock(inputBytes, 0, inputBytes.Length);
        }

        /// <summary>
        /// Decodes the given byte array into a string
        /// </summary>
        /// <param name="key">key used for decryption</param>
        /// <param name="data">encrypted byte array</param>
        /// <returns>Decoded string</returns>
        public static string ByteDecrypt(string key, byte[] data)
        {
            var des3 = CreateTripleDES(key);
            var resultbytes = des3.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
            return C2DmBytesToString(resultbytes);
        }

        /// <summary>
        /// Creates a Triple DES cipher whose key is the MD5 hash of the given string
        /// and whose IV is the first 8 bytes of that hash
        /// </summary>
        /// <param name="key">input string that needs to be converted</param>
        /// <returns>Triple DES cipher</returns>
        private static TripleDES CreateTripleDES(string key)
        {
            // Generate the hash value from the key
            var md5Hash = GetMD5Key(key);

            //Create the IV to be used
            var iv = new byte[8];
            Array.Copy(md5Hash, iv, 8);

            // Create a new TripleDESCryptoServiceProvider object
            return new TripleDESCryptoServiceProvider
            {
                //Assign the key and IV values
                Key = md5Hash,
                IV = iv
            };
        }

        /// <summary>
        /// Converts the encoded string to bytes: as base64 when it is valid base64,
        /// otherwise character by character.
        /// </summary>
        /// <param name="str">string value that needs to be converted</param>
        /// <returns>Byte array of the encoded value</returns>
        private static byte[] DecodeEncryptedStringToBytes(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentException("str cannot be null or empty");
            }

            // Treat the string as base64 only when it uses the base64 alphabet and has a valid length
            var re = new Regex(@"^[A-Za-z0-9+/=]+$");
            var correctedString = str.Replace(' ', '+');
            if (correctedString.Length % 4 == 0 && re.IsMatch(correctedString))
            {
                try
                {
                    return Convert.FromBase64String(correctedString);
                }
                catch (FormatException) { }
            }
            return Array.ConvertAll(str.ToCharArray(), (Converter<char, byte>)(c => (byte)c));
        }

        /// <summary>
        /// Converts the given string into its equivalent byte array.
        /// </summary>
        /// <param name="str">string value that needs to be converted.</param>
        /// <returns>Byte array value of the same string</returns>
        private static byte[] C2DmStringToBytes(string str)
        {
            Converter<char, byte> charToByte = delegate (char c)
            {
                return (byte)c;
            };
            return Array.ConvertAll(str.ToCharArray(), charToByte);
        }

        /// <summary>
        /// Decodes the give byte array to a string, one character per byte.
        /// </summary>
        /// <param name="bytes">byte array that needs to be converted</param>
        /// <returns>String value of the given byte array.</returns>
        private static string C2DmBytesToString(byte[] bytes)
        {
            var result = "";
            foreach (byte b in bytes)
            {
                result += ((char)b).ToString();
            }

            return result;
        }
        public static string GetSafeEventId(string eventId)
        {
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes((string.Format("{0}", eventId))));
        }
    }
}
