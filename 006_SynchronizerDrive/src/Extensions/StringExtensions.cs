/*
 * Decodes a Base64 string into bytes and renders each byte as two lowercase hex digits, returning
 * null for null input. For example, "AQ8=" decodes to 0x01 0x0F, which gives "010f".
 */
using System;
using System.Text;

namespace Synchronizer.Drive.Extensions
{
    public static class StringExtensions
    {
        public static string DecodeBase64ToHexString(this string encodedBase64String)
        {
            if (encodedBase64String == null)
            {
                return null;
            }

            // Malformed Base64 makes Convert throw FormatException.
            return Convert.FromBase64String(encodedBase64String).ToHexString();
        }

        private static string ToHexString(this byte[] data)
        {
            var stringBuilder = new StringBuilder();

            foreach (byte singleByte in data)
            {
                stringBuilder.Append(singleByte.ToString("x2"));
            }

            return stringBuilder.ToString();
        }
    }
}
