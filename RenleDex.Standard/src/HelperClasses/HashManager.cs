/*
 * Produces and checks salted hashes kept as one Base64 string. ComputeHash appends the salt to the
 * UTF-8 text, hashes that with the chosen algorithm, then appends the same salt to the digest
 * before encoding. VerifyHash relies on that layout: it decodes the string, takes everything after
 * the digest length known for the algorithm as the salt, recomputes with that salt and compares
 * the two Base64 strings for equality. Both calls must use the same algorithm name, since the
 * salt's start position comes only from that name.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RenleDex.Standard.HelperClasses
{
   ///  <summary>
   ///    Hashing is the process of converting a binary sequence into a unique set of characters that represents the original binary sequence. 
   ///    In this way, the original binary data is mapped into a (usually shorter) set of characters.
   ///    Hashing can be used when comparing two sequences of bits, by comparing hashed values instead of bit sequences themselves. 
   ///    The hash functions are mostly one-way functions, meaning that the hashing process cannot be reversed. That is, there is no way to recover the original data from hashed values. 
   ///    This is exactly what makes those functions so suitable for applications like password hashing, where we want to prevent malicious users from recovering the original passwords, even in case if the hashed password file becomes compromised.
   /// </summary>
    public class HashManager
    {
      
        /// <summary>
        /// Generates a hash for the given plain text value and returns a Base64-encoded result.
        /// </summary>
        /// <param name="plainText">
        /// Plain text to be hashed. The function does not check 
        /// whether this parameter is null.
        /// </param>
        /// <param name="hashAlgorithm">
        /// Name of the hash algorithm. Allowed values are: SHA1, SHA256, SHA384, SHA512, and MD5 (if any other value is specified, 
        /// the method will fall back to MD5).
        /// </param>
        /// <param name="saltBytes">
        /// Salt bytes. This parameter can be null, in which case a random salt value 
        /// will be generated.
        /// </param>
        /// <returns>
        /// Hash value and salt formatted as a base64-encoded string.
        /// </returns>
        public static string ComputeHash(string plainText, string hashAlgorithm, byte[] saltBytes)
        {
            // If salt is not specified, generate it on the fly.
            if (saltBytes == null)
            {
                // Define min and max salt sizes.
                int minSaltSize = 4;
                int maxSaltSize = 8;

                // Generate a random number for the size of the salt.
                Random random = new Random();
                // Random.Next excludes its upper bound, so the salt is 4, 5, 6 or 7 bytes long;
                // those bytes end up in the returned string, which is how VerifyHash recovers
                // them.
                int saltSize = random.Next(minSaltSize, maxSaltSize);

                // Allocate a byte array, which will hold the salt.
                saltBytes = new byte[saltSize];

                // Initialize a random number generator.
                RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();

                // Fill the salt with cryptographically strong byte values.
                rng.GetNonZeroBytes(saltBytes);
            }

            // Convert plain text into a byte array.
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

            // Allocate array, which will hold plain text and salt.
            byte[] plainTextWithSaltBytes =
                    new byte[plainTextBytes.Length + saltBytes.Length];

            // Copy plain text bytes into resulting array.
            for (int i = 0; i < plainTextBytes.Length; i++)
            {
                plainTextWithSaltBytes[i] = plainTextBytes[i];
            }

            // Append salt bytes to the resulting array.
            for (int i = 0; i < saltBytes.Length; i++)
            {
                // The salt goes after the text bytes; example: "abc" with a 4-byte salt fills a
                // 7-byte buffer, text at indexes 0 to 2 and salt at 3 to 6.
                plainTextWithSaltBytes[plainTextBytes.Length + i] = saltBytes[i];
            }

            // A null name is treated as empty so ToUpper does not throw; it then falls to the MD5
            // default like any unrecognised name.
            if (hashAlgorithm == null)
            {
                hashAlgorithm = "";
            }

            // A new algorithm object is created per call; its digest length, 20, 32, 48, 64 or 16
            // bytes, is the length VerifyHash must assume to find the salt.
            HashAlgorithm hash;
            switch (hashAlgorithm.ToUpper())
            {
                // SHA-1 hash
                case "SHA1":
                    hash = new SHA1Managed();
                    break;

                case "SHA256":
                    hash = new SHA256Managed();
                    break;

                case "SHA384":
                    hash = new SHA384Managed();
                    break;

                case "SHA512":
                    hash = new SHA512Managed();
                    break;

                default:
                    hash = new MD5CryptoServiceProvider();
                    break;
            }

            // Compute hash value of our plain text with appended salt.
            byte[] hashBytes = hash.ComputeHash(plainTextWithSaltBytes);

            // Create array which will hold hash and original salt bytes.
            byte[] hashWithSaltBytes = new byte[hashBytes.Length +
                                                saltBytes.Length];

            // Copy hash bytes into resulting array.
            for (int i = 0; i < hashBytes.Length; i++)
            {
                hashWithSaltBytes[i] = hashBytes[i];
            }

            // Append salt bytes to the result.
            for (int i = 0; i < saltBytes.Length; i++)
            {
                // Final layout is digest then salt; example: SHA256 with a 4-byte salt gives 32 +
                // 4 = 36 bytes, which encode to 48 Base64 characters, while MD5 with the same salt
                // gives 20 bytes and 28 characters.
                hashWithSaltBytes[hashBytes.Length + i] = saltBytes[i];
            }

            // Convert result into a base64-encoded string.
            string hashValue = Convert.ToBase64String(hashWithSaltBytes);

            // Return the result.
            return hashValue;
        }

        /// <summary>
        /// Verifies a plain text value against a hash produced by ComputeHash.
        /// The salt is taken from the end of the given hash, the hash is recomputed 
        /// with that salt and compared with the given hash.
        /// </summary>
        /// <param name="plainText">Plain text to be verified against the specified hash. The function does not check 
        /// whether this parameter is null.
        /// </param>
        /// <param name="hashAlgorithm">Name of the hash algorithm. Allowed values are: "MD5", "SHA1", "SHA256", "SHA384", and "SHA512" (if any other value is specified, 
        /// MD5 hashing algorithm will be used). This value is case-insensitive.
        /// </param>
        /// <param name="hashValue">Base64-encoded hash value.</param>
        /// <returns>
        /// If computed hash mathes the specified hash the function the return value is true; otherwise, the function returns false. 
        /// </returns>
        public static bool VerifyHash(string plainText,
                                      string hashAlgorithm,
                                      string hashValue)
        {
            // Convert base64-encoded hash value into a byte array.
            byte[] hashWithSaltBytes = Convert.FromBase64String(hashValue);

            // Because we must still compute the hash on the actual plain text, first, we have to know how long is the hash itself. 
            // Do this based on the size of the hash, which depends on the applied algorithm
            int hashSizeInBits, hashSizeInBytes;
            // Convert.FromBase64String above throws FormatException for text that is not Base64,
            // so such input raises an exception instead of returning false. The null-to-empty step
            // mirrors ComputeHash so both methods pick the same branch.
            if (hashAlgorithm == null)
            {
                hashAlgorithm = "";
            }

            // These bit sizes must stay in step with the algorithms chosen in ComputeHash; a name
            // added to one switch but not the other would split the salt at the wrong place and
            // every check would fail.
            switch (hashAlgorithm.ToUpper())
            {
                // Size of SHA-1 hash.
                case "SHA1":
                    // Example: a SHA1 value that decodes to 26 bytes is split into a 20-byte
                    // digest and a 6-byte salt starting at index 20, which is passed back to
                    // ComputeHash.
                    hashSizeInBits = 160;
                    break;

                // Size of SHA-256 hash.
                case "SHA256":
                    hashSizeInBits = 256;
                    break;

                // Size of SHA-384 hash.
                case "SHA384":
                    hashSizeInBits = 384;
                    break;

                // Size of SHA-512 hash.
                case "SHA512":
                    hashSizeInBits = 512;
                    break;

                // Size of MD5 hash.
                default:
                    // 128 bits is 16 bytes. A decoded value exactly as long as the digest gives an
                    // empty salt array, and ComputeHash then hashes the text with nothing
                    // appended, since only a null salt triggers generation.
                    hashSizeInBits = 128;
                    break;
            }

            // Convert size of hash from bits to bytes.
            hashSizeInBytes = hashSizeInBits / 8;

            // Make sure that the specified hash value is long enough.
            if (hashWithSaltBytes.Length < hashSizeInBytes)
                return false;

            // Allocate array to hold original salt bytes retrieved from hash.
            byte[] saltBytes = new byte[hashWithSaltBytes.Length -
                                        hashSizeInBytes];

            // Copy salt from the end of the hash to the new array.
            for (int i = 0; i < saltBytes.Length; i++)
                saltBytes[i] = hashWithSaltBytes[hashSizeInBytes + i];

            // Compute a new hash string.
            string expectedHashString =
                        ComputeHash(plainText, hashAlgorithm, saltBytes);

            // If the computed hash matches the specified hash, the plain text value must be correct.
            return (hashValue == expectedHashString);
        }
    }
}
