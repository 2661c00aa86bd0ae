using System;
using System.Security.Cryptography;
using System.Text;

namespace common
{
    public class EncryptTxt
    {
        /// <summary>
        /// text is Base64 of AES-256-CBC ciphertext with PKCS7 padding; the AES key is the SHA-256
        /// of the UTF-8 key string and the IV its MD5.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(keyBytes);
                byte[] plain = aes.DecryptCbc(Convert.FromBase64String(text), MD5.HashData(keyBytes));
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
