using System;

namespace Firebase.Cloud.Messaging.Utils
{
    /// <summary>
    /// Base64 with the URL-safe alphabet ('-' and '_') and no padding, as push headers and the
    /// subscription form carry keys.
    /// </summary>
    public static class UrlSafeBase64Convertor
    {
        public static string ToBase64(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Takes either alphabet, with or without padding.
        /// </summary>
        public static byte[] FromBase64(string text)
        {
            var base64 = text.Trim().TrimEnd('=').Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
        }
    }
}
