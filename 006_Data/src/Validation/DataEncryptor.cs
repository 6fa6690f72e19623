/*
 * Symmetric string encryption: EncryptString turns UTF-8 text into Base64 ciphertext and
 * DecryptString reverses it. Both derive the same 256-bit key from one fixed password and use one
 * fixed IV in CBC mode, so text decrypts only with these same constants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Data.Validation
{
    public static class DataEncryptor
    {
        /// <summary>
        /// Encoded as UTF-8 this must be exactly 16 bytes, RijndaelManaged's default 128-bit block,
        /// or creating the transform fails.
        /// </summary>
        private const string initVector = "IV_PLACEHOLDER16";
        /// <summary>
        /// In bits; 256 / 8 = 32 key bytes are requested from the derivation.
        /// </summary>
        private const int keysize = 256;

        /// <summary>
        /// Encrypts a string
        /// </summary>
        /// <param name="plainText">Text to be encrypted</param>
        /// <returns>An encrypted string</returns>
        public static string EncryptString(string plainText)
        {

            var initialVectorBytes = System.Text.Encoding.UTF8.GetBytes(initVector);
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            // With a null salt the same password yields the same key on every call, which
            // decryption relies on.
            var password = new PasswordDeriveBytes("PASSWORD_PLACEHOLDER", null);
            byte[] keyBytes = password.GetBytes(keysize / 8);
            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC };
            var encryptor = symmetricKey.CreateEncryptor(keyBytes, initialVectorBytes);
            var memoryStream = new MemoryStream();
            var cryptoStream = new CryptoStream(memoryStream,
                encryptor, CryptoStreamMode.Write);
            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
            // Pads and writes the final block; without it ToArray would lack the last bytes.
            cryptoStream.FlushFinalBlock();
            byte[] cipherTextBytes = memoryStream.ToArray();
            memoryStream.Close();
            cryptoStream.Close();
            return Convert.ToBase64String(cipherTextBytes);
        }


        /// <summary>
        /// Decrypts a string
        /// </summary>
        /// <param name="cipherText">Text to be decrypted</param>
        /// <returns>A decrypted string</returns>
        public static string DecryptString(string cipherText)
        {

            var initialVectorBytes = System.Text.Encoding.UTF8.GetBytes(initVector);
            // Throws FormatException when the input is not valid Base64.
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);
            var password = new PasswordDeriveBytes("PASSWORD_PLACEHOLDER", null);
            byte[] keyBytes = password.GetBytes(keysize / 8);
            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC };
            var decryptor = symmetricKey.CreateDecryptor(keyBytes, initialVectorBytes);
            var memoryStream = new MemoryStream(cipherTextBytes);
            var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read);
            var plainTextBytes = new List<byte>();
            var b = new byte[1024];
            int count = 0;
            // Read returns 0 only at the end of the plaintext; each chunk of up to 1024 bytes is
            // copied into the list.
            while ((count = cryptoStream.Read(b, 0, b.Length)) > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    plainTextBytes.Add(b[i]);
                }
            }
            memoryStream.Close();
            cryptoStream.Close();
            return System.Text.Encoding.UTF8.GetString(plainTextBytes.ToArray());
        }
    }
}
