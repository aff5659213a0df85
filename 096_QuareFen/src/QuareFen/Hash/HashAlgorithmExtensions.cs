using System;
using System.Security.Cryptography;
using System.Text;

namespace QuareFen.Hash
{
    public static class HashAlgorithmExtensions
    {
        /// <summary>
        /// The hash of the text's UTF-8 bytes, written as a UUID (lowercase hex in 8-4-4-4-12 groups);
        /// MD5 fills the 16 bytes exactly.
        /// </summary>
        public static string ComputeAsUUID(this HashAlgorithm algorithm, string text)
        {
            byte[] hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(text));
            var hex = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                hex.Append(b.ToString("x2"));
            }

            string s = hex.ToString();
            return $"{s.Substring(0, 8)}-{s.Substring(8, 4)}-{s.Substring(12, 4)}-{s.Substring(16, 4)}-{s.Substring(20)}";
        }
    }
}
