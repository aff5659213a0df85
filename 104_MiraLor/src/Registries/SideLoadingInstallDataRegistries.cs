/*
 * Keeps side-loaded install data under an InstallationData subkey of the product pair's registry
 * path and migrates values left directly under productRegistryPath. EULA and update-channel reads
 * try the InstallationData location first, then fall back to the older key and copy any value
 * found forward through the matching write method. All reads and writes go through
 * InstallDataPerProductSubKeyPath, which equals InstallDataSubKeyPath here but can be redirected
 * by subclasses.
 */
using Microsoft.Win32;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.Analytics;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.Registries
{
    public class SideLoadingInstallDataRegistries : InstallDataRegistries
    {
        private readonly ProductRegistryPair productRegistryPair;
        protected readonly IInstallConfigurationManager installConfigurationManager;

        private string installDataSubKeyPath;
        
        protected override string InstallDataSubKeyPath
        {
            get
            {
                // The path is built once and cached, and on first use configuration data is
                // created if the manager reports none exists.
                if (string.IsNullOrEmpty(installDataSubKeyPath))
                {
                    if (!installConfigurationManager.Exists())
                    {
                        installConfigurationManager.CreateConfigurationData();
                    }

                    installDataSubKeyPath = $@"{productRegistryPair.RegistryPath}\InstallationData";
                }

                return installDataSubKeyPath;
            }
        }

        protected override string InstallDataPerProductSubKeyPath
        {
            get
            {
                return InstallDataSubKeyPath;
            }
        }

        public SideLoadingInstallDataRegistries(
            ProductRegistryPair productRegistryPair,
            IInstallConfigurationManager installConfigurationManager,
            DefaultAnalyticsConfiguration defaultAnalyticsConfiguration,
            ILogger logger)
            : base(
                  "QuarefenSideLoading",
                  productRegistryPair.ProductName,
                  defaultAnalyticsConfiguration,
                  logger)
        {
            this.productRegistryPair = productRegistryPair;
            this.installConfigurationManager = installConfigurationManager;
        }

        public override bool TryWriteEulaVersion(int eulaVersion)
        {
            return RegistryStore
                .TryWriteRegistry(
                    GetEulaRegistryHive(),
                    InstallDataPerProductSubKeyPath,
                    "EulaVersionAccepted",
                    eulaVersion);
        }
        
        public override bool TryReadEulaVersion(out int eulaVarsion)
        {
            eulaVarsion = -1;

            var hive = GetEulaRegistryHive();

            var installDataEdulaEntryExists = RegistryStore
                .TryReadRegistry(
                    hive,
                    InstallDataPerProductSubKeyPath,
                    "EulaVersionAccepted",
                    out eulaVarsion);

            // A stored 0 is treated like a missing entry, so migration is tried; for example, 0
            // here with "3" under the old key parses to 3, writes 3 forward and returns true with
            // 3.
            if (!installDataEdulaEntryExists || eulaVarsion == 0)
            {
                //** try to migrate old EULA entry from the product registry path
                var vProductPerProductRegitry = RegistryStore.TryReadRegistry(
                    hive,
                    productRegistryPath,
                    "EulaVersionAccepted",
                    out string sEulaVersion);

                // Migration succeeds only if the old value exists, parses as an int and is
                // written; otherwise the first read's result and value stand, so a stored 0 is
                // still returned as true.
                if (vProductPerProductRegitry && int.TryParse(sEulaVersion, out int migratedEulaVersion) && TryWriteEulaVersion(migratedEulaVersion))
                {
                    eulaVarsion = migratedEulaVersion;
                    installDataEdulaEntryExists = true;
                }
            }

            return installDataEdulaEntryExists;
        }

        public override UpdateChannel GetUpdateChannel()
        {
            var exists = TryGetUpdateChannel(InstallDataPerProductSubKeyPath, out int readValue);

            if (!exists)
            {
                // A value found only at the old location is copied to the per-product path, so
                // later calls find it on the first read.
                exists = TryGetUpdateChannel(productRegistryPath, out readValue);

                if (exists)
                {
                    TryWriteUpdateChannel((UpdateChannel)readValue);
                }
            }

            if (!exists)
            {
                // Stable is the default when neither location holds a channel.
                return UpdateChannel.Stable;
            }

            return (UpdateChannel)readValue;
        }

        public override bool TryWriteUpdateChannel(UpdateChannel updateChannel)
        {
            // The channel is always written under CurrentUser, unlike the EULA value, whose hive
            // comes from GetEulaRegistryHive.
            return RegistryStore
                    .TryWriteRegistry(
                        RegistryHive.CurrentUser,
                        InstallDataPerProductSubKeyPath,
                        "UpdateChannel",
                        (int)updateChannel);
        }
    }
}
