/*
 * Encrypts and decrypts byte arrays, Base64 strings, files and streams with Rijndael in its
 * default CBC mode with PKCS7 padding. Every password overload derives a 32-byte key and then a
 * 16-byte IV from PasswordDeriveBytes with one fixed salt. Output from any password-based Encrypt
 * can therefore be read by the matching Decrypt overload given the same password. The string
 * overloads add UTF-16 encoding and Base64 around the byte path.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QUADATO.Harness.Common.Cryptography
{
    /// <summary>
    /// Implements a simple encrypter for strings and byte[].
    /// </summary>
    public class Encrypter
    {
        #region Public methods - encrypting

        /// <summary>
        /// The key must be a valid Rijndael size (16, 24 or 32 bytes) and the IV must be one
        /// 16-byte block; other lengths throw when assigned.
        /// </summary>
        public static byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv)
        {
            MemoryStream ms = new MemoryStream();

            Rijndael alg = Rijndael.Create();
            alg.Key = key;
            alg.IV = iv;
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Closing the CryptoStream writes the final padded block into ms. ToArray still works
            // on the closed MemoryStream; calling it before Close would miss the last block.
            cs.Close();

            return ms.ToArray();
        }

        public static string Encrypt(string clearText, string password)
        {
            // Encoding.Unicode is UTF-16, so Decrypt(string, string) must decode with the same
            // encoding.
            byte[] clearData = Encoding.Unicode.GetBytes(clearText);
            byte[] salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt);
            // The key is drawn before the IV; successive GetBytes calls return successive bytes,
            // so every overload must keep this order to derive matching values.
            byte[] encryptedData = Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
            return Convert.ToBase64String(encryptedData);
        }

        public static byte[] Encrypt(byte[] clearData, string password)
        {
            byte[] salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt);
            return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        /// <summary>
        /// Encrypt using password.
        /// </summary>
        /// <param name="fileIn">Path for file to be encrypted.</param>
        /// <param name="fileOut">Path for file for encrypted data.</param>
        /// <param name="password">Password.</param>
        public static void Encrypt(string fileIn, string fileOut, string password)
        {
            using (var source = File.OpenRead(fileIn))
            using (var file = File.Open(fileOut, FileMode.Create, FileAccess.Write))
            {
                // Passing true makes the stream overload close the CryptoStream, which also closes
                // the output stream, and close the input stream before the using blocks dispose
                // them.
                Encrypt(source, file, password, true);
            }
        }

        /// <summary>
        /// Encrypt using password.
        /// </summary>
        /// <param name="fsIn">File stream for file to be encrypted.</param>
        /// <param name="fsOut">File stream for file for encrypted data.</param>
        /// <param name="password">Password.</param>
        public static void Encrypt(Stream fsIn, Stream fsOut, string password, bool closeStreams)
        {
            byte[] salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt);

            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);

            CryptoStream cs = new CryptoStream(fsOut, alg.CreateEncryptor(), CryptoStreamMode.Write);

            // Reads 4096-byte chunks until Read returns 0; the final pass writes a zero-length
            // chunk, which adds nothing.
            int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];

            int bytesRead;
            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);

            // Both branches write the padded final block. Close also closes fsOut, and the code
            // then closes fsIn; FlushFinalBlock leaves both streams open for the caller.
            if (closeStreams)
            {
                cs.Close();
                fsIn.Close();
            }
            else
                cs.FlushFinalBlock();
        }

        #endregion

        #region Public methods - decrypting

        public static byte[] Decrypt(byte[] cipherData, byte[] key, byte[] iv)
        {
            MemoryStream ms = new MemoryStream();

            Rijndael alg = Rijndael.Create();
            alg.Key = key;
            alg.IV = iv;

            CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);

            cs.Write(cipherData, 0, cipherData.Length);
            // Padding is checked when the final block is flushed here, so a wrong key or damaged
            // data usually throws CryptographicException at this point.
            cs.Close();

            return ms.ToArray();
        }

        public static string Decrypt(string cipherText, string password)
        {
            // Input must be Base64 as produced by Encrypt(string, string); anything else makes
            // FromBase64String throw FormatException.
            byte[] cipherData = Convert.FromBase64String(cipherText);
            byte[] salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt);
            byte[] decryptedData = Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
            return Encoding.Unicode.GetString(decryptedData);
        }

        public static byte[] Decrypt(byte[] cipherData, string password)
        {
            byte[] salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt);
            return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
        }

        /// <summary>
        /// Decrypt using password.
        /// </summary>
        /// <param name="fileIn">Path for file to be decrypted.</param>
        /// <param name="fileOut">Path for file for decrypted data.</param>
        /// <param name="password">Password.</param>
        public static void Decrypt(string fileIn, string fileOut, string password)
        {
            using (var source = File.OpenRead(fileIn))
            using (var file = File.Open(fileOut, FileMode.Create, FileAccess.Write))
            {
                Decrypt(source, file, password, true);
            }
        }

        /// <summary>
        /// Decrypt using password.
        /// </summary>
        /// <param name="fsIn">File stream for file to be decrypted.</param>
        /// <param name="fsOut">File stream for file for decrypted data.</param>
        /// <param name="password">Password.</param>
        public static void Decrypt(Stream fsIn, Stream fsOut, string password, bool closeStreams)
        {
            byte[] salt = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
            PasswordDeriveBytes pdb = new PasswordDeriveBytes(password, salt);

            Rijndael alg = Rijndael.Create();
            alg.Key = pdb.GetBytes(32);
            alg.IV = pdb.GetBytes(16);

            CryptoStream cs = new CryptoStream(fsOut, alg.CreateDecryptor(), CryptoStreamMode.Write);

            int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];

            int bytesRead;
            do
            {
                bytesRead = fsIn.Read(buffer, 0, bufferLen);
                cs.Write(buffer, 0, bytesRead);
            } while (bytesRead != 0);

            if (closeStreams)
            {
                cs.Close();
                fsIn.Close();
            }
            else
                cs.FlushFinalBlock();
        }

        #endregion
    }
}
