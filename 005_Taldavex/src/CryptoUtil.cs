using System;
using System.Security.Cryptography;
using System.Text;
using Taldavex.Functional;

namespace Taldavex
{
    /// <summary>
    /// AES (CBC) over strings. The AES key and IV are derived from the key string and the salt
    /// (PBKDF2), so the same key and salt are needed to read a text back. Cipher text is base64.
    /// </summary>
    public static class CryptoUtil
    {
        private const int Iterations = 1000;

        private static Aes CreateAes(string key, byte[] salt)
        {
            // 32 bytes of key followed by 16 bytes of IV.
            var derived = Rfc2898DeriveBytes.Pbkdf2(key, salt, Iterations, HashAlgorithmName.SHA256, 48);
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = derived.AsSpan(0, 32).ToArray();
            aes.IV = derived.AsSpan(32, 16).ToArray();
            return aes;
        }

        public static Exceptional<string> EncryptStringAES(string plainText, string key, byte[] salt)
        {
            try
            {
                using (var aes = CreateAes(key, salt))
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(plainText);
                    return Exceptional<string>.Value(Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length)));
                }
            }
            catch (Exception ex)
            {
                return Exceptional<string>.Exception(ex);
            }
        }

        public static Exceptional<string> DecryptStringAES(string cipherText, string key, byte[] salt)
        {
            try
            {
                using (var aes = CreateAes(key, salt))
                using (var decryptor = aes.CreateDecryptor())
                {
                    var cipher = Convert.FromBase64String(cipherText);
                    return Exceptional<string>.Value(Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length)));
                }
            }
            catch (Exception ex)
            {
                return Exceptional<string>.Exception(ex);
            }
        }
    }
}
