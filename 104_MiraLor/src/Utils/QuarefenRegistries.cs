namespace MiraLor.Utils;

using QuareFen.Windows;
using QuareFen.Windows.Registries;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Utils.Products;
using QuareFen.Core.Contracts;
using MiraLor.Constants;
using System.Windows;
using Microsoft.Win32;

public class QuarefenRegistries : ProductRegistries, IQuarefenRegistries
{
    /// <summary>
    /// The first name is the shared product-family registry name, the second the name of the
    /// product running now.
    /// </summary>
    public QuarefenRegistries() : base(ProductsNames.QuarefenRegistryName, new ProductIdentifier().Identify().RegistryName)
    {
    }

    /// <summary>
    /// The installer's analytics id: the install data's "_ga" value, which the installer writes under
    /// this product's write-once key (the one that the install-data registries read), without its
    /// version prefix.
    /// </summary>
    public bool TryReadInstallerAnalyticsId(out string installerAnalyticsId)
    {
        if (!RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, neverOverwritablesKeyPath, "_ga", out installerAnalyticsId))
        {
            return false;
        }

        if (new QuareFen.Data.GA4VersionRemover().TryRemoveVersionPrefix(installerAnalyticsId, out string withoutVersion))
        {
            installerAnalyticsId = withoutVersion;
        }

        return true;
    }
}
