namespace QuareFen.Configuration.Installer;

using Constants;
using Data;

/// <summary>
/// Builds install data for a module that is installed alongside the DraraTor product.
/// Product-wide entries come from the DraraTor key and module entries come from the module's own
/// key.
/// </summary>
public class DraraTorInstallConfigurationManager : DefaultInstallConfigurationManager
{
    private readonly ProductRegistryPair draraTorPair;
    private readonly ProductRegistryPair modulePair;

    public DraraTorInstallConfigurationManager(Core.Contracts.Interfaces.ILogger logger,
                                                   IInstallConfigurationDataSourceFactory installConfigurationDataSourceFactory,
                                                   IInstallConfigurationNonTransientDataStoreFactory installConfigurationNonTransientDataStoreFactory,
                                                   IFileInstallConfigurationDataStore globalInstallConfigurationDataStore,
                                                   IAppInstallerInstallConfigurationDataSource appInstallerConfigurationDataSource,
                                                   ProductRegistryPair moduleRegistryPair) : base(logger,
                                                                                                  installConfigurationDataSourceFactory,
                                                                                                  installConfigurationNonTransientDataStoreFactory,
                                                                                                  globalInstallConfigurationDataStore,
                                                                                                  appInstallerConfigurationDataSource,
                                                                                                  moduleRegistryPair)
    {
        modulePair = moduleRegistryPair;
        // The product side is always the fixed DraraTor pair, whatever module pair is injected.
        draraTorPair = WindowsRegistryConstants.DraraTorPair;
    }

    public override InstallConfigurationData CreateConfigurationData()
    {
        // This result is discarded, so the call is made only for whatever it does inside the base
        // class.
        CreateConfigurationDataForProduct(draraTorPair.ProductName, draraTorPair.RegistryPath);

        InstallConfigurationData returnData = CreateConfigurationDataForProduct(modulePair.ProductName, modulePair.RegistryPath);

        // The hierarchical read replaces returnData only when it succeeds. If it fails, the result of
        // the previous line is kept.
        if (installConfigurationDataSourceFactory.CreateHierarchical(draraTorPair.RegistryPath, modulePair.RegistryPath).TryRead(out InstallConfigurationData hierarchicalData))
        {
            returnData = hierarchicalData;
        }

        return returnData;
    }

    public override bool Exists()
    {
        // Both the product and the module registry locations must exist for the configuration to
        // count as present.
        return Exists(draraTorPair.RegistryPath) && Exists(modulePair.RegistryPath);
    }
}
