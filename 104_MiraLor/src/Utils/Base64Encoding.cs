/*
 * Converts between text and Base64 via UTF-8 bytes, so any string round-trips; for example "hi"
 * encodes to "aGk=".
 */
namespace MiraLor.Utils
{
    using System;
    using System.Text;

    internal static class Base64Encoding
    {
        internal static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        internal static string Base64Decode(string base64EncodedData)
        {
            // Input that is not valid Base64 throws a FormatException here.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
