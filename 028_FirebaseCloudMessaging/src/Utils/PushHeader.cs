using System;
using System.Linq;

namespace Firebase.Cloud.Messaging.Utils
{
    /// <summary>
    /// Reads name=value parameters of a push header such as crypto-key ("dh=...;p256ecdsa=...")
    /// or encryption ("salt=...").
    /// </summary>
    public static class PushHeader
    {
        /// <summary>
        /// The value of the first parameter with that name, without quotes; null when there is none.
        /// </summary>
        public static string Parameter(string header, string name)
        {
            if (header == null)
            {
                return null;
            }

            foreach (var part in header.Split(';', ','))
            {
                var separator = part.IndexOf('=');
                if (separator > 0 && string.Equals(part.Substring(0, separator).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return part.Substring(separator + 1).Trim().Trim('"');
                }
            }

            return null;
        }

        /// <summary>
        /// For logs: the parameter names and their value lengths, never the values.
        /// </summary>
        public static string Describe(string header)
        {
            if (header == null)
            {
                return "missing";
            }

            return "[" + string.Join(", ", header.Split(';', ',')
                .Select(part => part.Split(new[] { '=' }, 2))
                .Select(pair => pair.Length == 2 ? $"{pair[0].Trim()}: {pair[1].Trim().Length} chars" : $"{pair[0].Trim().Length} chars")) + "]";
        }
    }
}
