/*
 * Reads the installer analytics id from the install-data registries and treats blank values as
 * absent. When the id is absent, GetOrCreate generates and tries to store a new GUID, while
 * TryRead reports failure.
 */
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Configuration.Installer
{
    public static class InstallDataClientId
    {
        public static string GetOrCreate(IInstallDataRegistries installDataRegistries, ILogger logger)
        {
            // A whitespace-only stored id counts as missing and gets replaced.
            if (!installDataRegistries.TryReadInstallerAnalyticsId(out string clientId)
                || string.IsNullOrWhiteSpace(clientId))
            {
                clientId = System.Guid.NewGuid().ToString();

                // A failed write is only logged and the new id is still returned, so the next call
                // may generate a different id.
                if (!installDataRegistries.WriteInstallerAnalyticsId(clientId))
                {
                    logger.LogError("GA4Analytics: Could not write auto-generated analytics id!");
                }
            }

            return clientId;
        }
        public static bool TryRead(IInstallDataRegistries installDataRegistries, out string clientId)
        {
            if (installDataRegistries.TryReadInstallerAnalyticsId(out clientId)
                && !string.IsNullOrWhiteSpace(clientId))
            {
                return true;
            }
            // Resets the out value so a whitespace-only id read from the registries is not handed
            // back.
            clientId = string.Empty;
            return false;
        }
    }
}
