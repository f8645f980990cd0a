/*
 * Encrypts and decrypts short text with DES and carries the ciphertext as Base64. Each call builds
 * a fresh DESCryptoServiceProvider from the instance's key and IV strings, so both directions need
 * the same pair for a round trip to work. Encryption writes the text followed by a newline, and
 * decryption reads back a single line.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MelsaFen.Win.Helpers
{
    /// <summary>
    /// To encrypt and decrypt token for security reasons.
    /// </summary>
    public class AtomSecurity
    {
        private readonly string _decryptionKey;
        private readonly string _initialVector;

        /// <summary>
        /// Set instance's values for encryption and decryption.
        /// </summary>
        public AtomSecurity(string decryptionKey = null, string initialVector = null)
        {
            // Null arguments fall back to built-in 8-character strings. DES needs exactly 8 bytes
            // for both key and IV, so a value of any other length makes the Key or IV assignment
            // throw CryptographicException.
            _decryptionKey = decryptionKey ?? "KEYPLHDR";
            _initialVector = initialVector ?? "IVPLHDR0";
        }


        /// <summary>
        /// To decrypt the given Base64 text.
        /// </summary>
        public string GetDecryptedText(string encryptedText)
        {
            if (encryptedText == null) throw new ArgumentNullException("encryptedText can't be null.");

            DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
            dESCryptoServiceProvider.Key = ASCIIEncoding.ASCII.GetBytes(_decryptionKey);
            dESCryptoServiceProvider.IV = ASCIIEncoding.ASCII.GetBytes(_initialVector);

            // Invalid Base64 throws FormatException here. A mismatched key or IV usually surfaces
            // as a CryptographicException from padding removal during the read.
            byte[] cypherText = Convert.FromBase64String(encryptedText);
            var decryptedText = Decrypt(cypherText, dESCryptoServiceProvider);

            return decryptedText;
        }

        private static string Decrypt(byte[] cypherText, SymmetricAlgorithm key)
        {
            var memStr = new System.IO.MemoryStream(cypherText);
            var cryStr = new System.Security.Cryptography.CryptoStream(memStr, key.CreateDecryptor(), CryptoStreamMode.Read);
            var srData = new System.IO.StreamReader(cryStr);

            // Reading one line drops the newline Encrypt appended. Text that itself contained a
            // line break comes back cut at the first break.
            string palinText = srData.ReadLine();

            srData.Close();
            cryStr.Close();
            memStr.Close();

            return palinText;
        }

        private static byte[] Encrypt(string plainText, SymmetricAlgorithm key)
        {
            var memStr = new System.IO.MemoryStream();
            var cryStr = new System.Security.Cryptography.CryptoStream(memStr, key.CreateEncryptor(), CryptoStreamMode.Write);
            var swrData = new StreamWriter(cryStr);

            swrData.WriteLine(plainText);

            // Closing the writer flushes it into the CryptoStream, which then writes the final
            // padded block. The bytes are taken only after that, and MemoryStream.ToArray still
            // works once the stream is closed.
            swrData.Close();
            cryStr.Close();

            byte[] outPutBytes = memStr.ToArray();

            memStr.Close();

            return outPutBytes;
        }

        /// <summary>
        /// To encrypt the given text into Base64.
        /// </summary>
        public string GetEncryptedText(string decryptedText)
        {
            if (decryptedText == null) throw new ArgumentNullException("decryptedText can't be null.");

            DESCryptoServiceProvider dESCryptoServiceProvider = new DESCryptoServiceProvider();
            dESCryptoServiceProvider.Key = ASCIIEncoding.ASCII.GetBytes(_decryptionKey);
            dESCryptoServiceProvider.IV = ASCIIEncoding.ASCII.GetBytes(_initialVector);

            var cyperByte = Encrypt(decryptedText, dESCryptoServiceProvider);
            string cypherText = Convert.ToBase64String(cyperByte);

            return cypherText;
        }
    }
}
