using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// Encrypts a text with a password (AES, the key derived from the password with PBKDF2) into
    /// base64 text holding the salt, the IV and the cipher text, and decrypts it back.
    /// </summary>
    public static class Encryptor
    {
        private const int SaltSize = 16;
        private const int Iterations = 10000;

        public static string Encrypt(string text, string password)
        {
            using var aes = Aes.Create();
            var salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create()) random.GetBytes(salt);
            aes.Key = DeriveKey(password, salt);
            aes.GenerateIV();
            using var output = new MemoryStream();
            output.Write(salt, 0, salt.Length);
            output.Write(aes.IV, 0, aes.IV.Length);
            using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                crypto.Write(bytes, 0, bytes.Length);
            }

            return Convert.ToBase64String(output.ToArray());
        }

        public static string Decrypt(string encryptedText, string password)
        {
            var data = Convert.FromBase64String(encryptedText);
            using var aes = Aes.Create();
            var salt = new byte[SaltSize];
            var iv = new byte[aes.BlockSize / 8];
            Buffer.BlockCopy(data, 0, salt, 0, salt.Length);
            Buffer.BlockCopy(data, salt.Length, iv, 0, iv.Length);
            aes.Key = DeriveKey(password, salt);
            aes.IV = iv;
            using var input = new MemoryStream(data, salt.Length + iv.Length, data.Length - salt.Length - iv.Length);
            using var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read);
            using var reader = new StreamReader(crypto, Encoding.UTF8);
            return reader.ReadToEnd();
        }

        private static byte[] DeriveKey(string password, byte[] salt)
        {
            using var derive = new Rfc2898DeriveBytes(password, salt, Iterations);
            return derive.GetBytes(32);
        }
    }
}
