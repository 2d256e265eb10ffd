/*
 * Encrypts and decrypts strings with AES in CBC mode, using a 256-bit key derived from a
 * passphrase and an initialization vector that is fixed in the constructor. Encrypt turns UTF-8
 * text into ciphertext bytes, and Decrypt reverses this. Because key and IV depend only on the
 * passphrase, data can be read back only by an instance built with the same passphrase.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BackOfficeSDK
{
    public class Encryptor
    {
        /// <summary>
        /// This is the key length in bits. Divided by 8 it gives the 32 bytes requested from the
        /// key derivation, which selects AES-256.
        /// </summary>
        private const int KEY_SIZE = 256;

        private readonly byte[] _keyBytes;
        private readonly byte[] _initVectorBytes;

        public Encryptor(string passPhrase)
        {
            // The UTF-8 bytes of this string must add up to 16, the AES block size, or creating
            // the transform fails.
            _initVectorBytes = Encoding.UTF8.GetBytes("IV_PLACEHOLDER16");

            // PasswordDeriveBytes without a salt, using SHA1 and 100 iterations, is deterministic:
            // the same passphrase always gives the same key, which is what lets a later instance
            // decrypt earlier output.
            PasswordDeriveBytes pwdBytes = new PasswordDeriveBytes(passPhrase, null, "SHA1", 100);
            _keyBytes = pwdBytes.GetBytes(KEY_SIZE / 8);
        }

        public byte[] Encrypt(string plainText)
        {
            byte[] output;

            using (AesManaged container = new AesManaged())
            {
                container.Mode = CipherMode.CBC;

                byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);

                using (ICryptoTransform encryptor = container.CreateEncryptor(_keyBytes, _initVectorBytes))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                            // FlushFinalBlock writes the last block with its padding, PKCS7 by
                            // default; without it that block would be missing. Example: 20 input
                            // bytes become 32 bytes of ciphertext and 32 input bytes become 48,
                            // since padding always adds 1 to 16 bytes.
                            cryptoStream.FlushFinalBlock();
                            // The output is copied only after the final block is flushed, while
                            // the streams are still open.
                            output = memoryStream.ToArray();
                        }
                    }
                }

                container.Clear();
            }

            return output;
        }

        public string Decrypt(byte[] encryptedBytes)
        {
            byte[] plainTextBytes;
            int decryptedByteCount;

            using (AesManaged container = new AesManaged())
            {
                container.Mode = CipherMode.CBC;

                using (ICryptoTransform decryptor = container.CreateDecryptor(_keyBytes, _initVectorBytes))
                {
                    using (MemoryStream memoryStream = new MemoryStream(encryptedBytes))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            // Padding makes the ciphertext at least as long as the plaintext, so a
                            // buffer the size of the ciphertext always fits the result.
                            plainTextBytes = new byte[encryptedBytes.Length];
                            decryptedByteCount = 0;
                            int readByteCount;
                            // Read may return fewer bytes than asked, so the loop runs until it
                            // returns 0. decryptedByteCount then holds the true plaintext length
                            // with the padding removed, for example 20 for a 32-byte input made
                            // from 20 bytes.
                            while ((readByteCount = cryptoStream.Read(plainTextBytes, decryptedByteCount, plainTextBytes.Length - decryptedByteCount)) > 0)
                            {
                                decryptedByteCount += readByteCount;
                            }
                        }
                    }
                }

                container.Clear();
            }

            // Only the first decryptedByteCount bytes are decoded, which drops the unused tail of
            // the buffer.
            return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount);
        }
    }
}
