using System;

namespace QuareFen.Data
{
    /// <summary>
    /// An analytics client id taken from the web site's cookie carries the cookie's version prefix
    /// ("GA1.1.1234567890.1700000000"); the client id itself is the last two numbers
    /// ("1234567890.1700000000").
    /// </summary>
    public class GA4VersionRemover
    {
        /// <summary>
        /// False, with the id handed back as it is, when it has no version prefix.
        /// </summary>
        public bool TryRemoveVersionPrefix(string clientId, out string clientIdWithoutVersion)
        {
            clientIdWithoutVersion = clientId;
            string[] parts = clientId?.Split('.');
            if (parts == null || parts.Length <= 2 || !parts[0].StartsWith("GA", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            clientIdWithoutVersion = string.Join(".", parts, parts.Length - 2, 2);
            return true;
        }
    }
}
