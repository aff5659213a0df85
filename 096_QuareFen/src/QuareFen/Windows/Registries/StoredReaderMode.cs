using Microsoft.Win32;
using QuareFen.Constants;
using QuareFen.Core;
using System;

namespace QuareFen.Windows.Registries;

/// <summary>
/// Reads and writes the local "IsReader" preference stored for the current user.
/// </summary>
public sealed class StoredReaderMode
{
    private const string IsReaderValueName = "IsReader";
    private readonly string productKeyPath;

    public StoredReaderMode(ProductRegistryPair productRegistryPair)
    {
        ArgumentNullException.ThrowIfNull(productRegistryPair, nameof(productRegistryPair));
        productKeyPath = productRegistryPair.RegistryPath;
    }

    /// <summary>The stored local preference, or the install default when no value is recorded yet.</summary>
    public bool IsReader
        => RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, productKeyPath, IsReaderValueName, out int value)
            ? value != 0
            : InstallationImpliesReader;

    /// <summary>Whether the recorded installation product list indicates the reader install variant.</summary>
    public bool InstallationImpliesReader
        => RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, $"{productKeyPath}\\InstallationData", "products", out string products)
            && products.Contains("drarator");

    public void Save(bool isReader)
        => RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, productKeyPath, IsReaderValueName, isReader ? 1 : 0);
}
