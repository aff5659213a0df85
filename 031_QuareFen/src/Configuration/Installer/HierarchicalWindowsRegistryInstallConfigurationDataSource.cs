/*
 * Reads install configuration from two keys under the current user's registry hive and merges them
 * into one InstallConfigurationData object. The two stored paths, each ending in
 * "\InstallationData", are shared by all methods. TryRead takes permile, countryCode and
 * optional_modules from the product key and every other field from the module key. Every single
 * value goes through ReadRegistryValue, which logs a problem and falls back to a default instead
 * of failing. Exists checks only that both keys can be opened, not what values they hold.
 */
using System;
using System.Collections.Generic;
namespace QuareFen.Configuration.Installer;

using Data;
using Microsoft.Win32;
using QuareFen.Core.Contracts.Interfaces;
using System.Linq;

public class HierarchicalWindowsRegistryInstallConfigurationDataSource : IInstallConfigurationDataSource
{
    private readonly ILogger logger;
    private readonly string productRegistryKeyPath;
    private readonly string moduleRegistryKeyPath;

    public HierarchicalWindowsRegistryInstallConfigurationDataSource(ILogger logger,
                                                                     string productRegistryKeyPath,
                                                                     string moduleRegistryKeyPath)
    {
        this.logger = logger;
        // The suffix is appended once here, so a product path "A" is opened as
        // "A\InstallationData" by both TryRead and Exists.
        this.productRegistryKeyPath = productRegistryKeyPath + "\\InstallationData";
        this.moduleRegistryKeyPath = moduleRegistryKeyPath + "\\InstallationData";
    }

    /// <summary>
    /// Performs a reading of the installation configuration data which is contained in the registry
    /// </summary>
    /// <param name="installConfigurationData">Read installation config data</param>
    /// <returns>True, if operation succeeded</returns>
    public bool TryRead(out InstallConfigurationData installConfigurationData)
    {
        // Set first so that every false return, including the catch path, leaves the out value
        // null.
        installConfigurationData = null;

        try
        {
            string permile;
            string countryCode;
            IEnumerable<string> optionalModules;

            // The product key is disposed before the module key is opened; its three values are
            // copied into locals for the object built below.
            using (var productKey = Registry.CurrentUser.OpenSubKey(productRegistryKeyPath))
            {
                // A missing product key is not logged; the caller only sees false.
                if (productKey == null)
                    return false;
                permile = ReadRegistryValue<string>(productKey, "permile");
                countryCode = ReadRegistryValue<string>(productKey, "countryCode");
                optionalModules = ReadRegistryCommaSeparatedValues(productKey, "optional_modules");
            }

            using var moduleKey = Registry.CurrentUser.OpenSubKey(moduleRegistryKeyPath);
            // A missing module key also returns false, and the product values read above are
            // discarded.
            if (moduleKey == null)
                return false;

            // Missing or mistyped single values do not make the read fail; they become "" for
            // strings, 0 for ints and an empty sequence for the comma lists. The out value is
            // assigned only after the whole object is built.
            installConfigurationData = new InstallConfigurationData
                                       {
                                           Version = ReadRegistryValue<int>(moduleKey, "version"),
                                           Referrer = ReadRegistryValue<string>(moduleKey, "referrer"),
                                           ExchangeCode = ReadRegistryValue<string>(moduleKey, "xchange"),
                                           AccountId = ReadRegistryValue<string>(moduleKey, "aid"),
                                           ActivationKey = ReadRegistryValue<string>(moduleKey, "activationKey"),
                                           AnalyticsId = ReadRegistryValue<string>(moduleKey, "_ga"),
                                           Fbp = ReadRegistryValue<string>(moduleKey, "_fbp"),
                                           Fbc = ReadRegistryValue<string>(moduleKey, "_fbc"),
                                           Permile = permile,
                                           CountryCode = countryCode,
                                           MediaSource = ReadRegistryValue<string>(moduleKey, "media_source"),
                                           Medium = ReadRegistryValue<string>(moduleKey, "medium"),
                                           Campaign = ReadRegistryValue<string>(moduleKey, "campaign"),
                                           InstallerId = ReadRegistryValue<string>(moduleKey, "iid"),
                                           GA4DraraTorPrimary = ReadRegistryValue<string>(moduleKey, "ga4_drarator_primary"),
                                           GA4DraraTorSecondary = ReadRegistryValue<string>(moduleKey, "ga4_drarator_secondary"),
                                           GA4GalleTraPrimary = ReadRegistryValue<string>(moduleKey, "ga4_galletra_primary"),
                                           GA4GalleTraSecondary = ReadRegistryValue<string>(moduleKey, "ga4_galletra_secondary"),
                                           GA4TelreZoPrimary = ReadRegistryValue<string>(moduleKey, "ga4_telrezo_primary"),
                                           GA4TelreZoSecondary = ReadRegistryValue<string>(moduleKey, "ga4_telrezo_secondary"),
                                           GA4QuareFenPrimary = ReadRegistryValue<string>(moduleKey, "ga4_quarefen_primary"),
                                           GA4QuareFenSecondary = ReadRegistryValue<string>(moduleKey, "ga4_quarefen_secondary"),
                                           IsAutoGenerated = ReadRegistryValue<int>(moduleKey, "is_auto_generated"),
                                           Products = ReadRegistryCommaSeparatedValues(moduleKey, "products"),
                                           OptionalModules = optionalModules,
                                           DownloadWebSite = ReadRegistryValue<string>(moduleKey, "download_web_site"),
                                           DownloadPagePath = ReadRegistryValue<string>(moduleKey, "download_page_path"),
                                           InstallationSource = ReadRegistryValue<string>(moduleKey, "installation_source"),
                                           Partner = ReadRegistryValue<string>(moduleKey, "instProvider"),
                                           EulaVersion = ReadRegistryValue<int>(moduleKey, "EulaVersionAccepted"),
                                           UpdateChannel = ReadRegistryValue<int>(moduleKey, "UpdateChannel")
                                       };

            return true;
        }
        catch (Exception e)
        {
            // Any exception not absorbed by ReadRegistryValue, such as one thrown while opening a
            // key, ends here with a logged error and a null result.
            logger.LogError($"Failed to read installation configuration data from registry.", e);
            return false;
        }
    }

    /// <summary>
    /// Returns the raw registry value only when its runtime type is exactly T. For example, a value
    /// stored as a 64-bit number read as int is a type mismatch: it is logged and 0 is returned.
    /// </summary>
    private T? ReadRegistryValue<T>(RegistryKey key, string valueName)
    {
        try
        {
            var value = key.GetValue(valueName);

            // A string value matches only string and a boxed int matches only int, so no
            // conversion is attempted between types.
            if (value is T typedValue)
            {
                return typedValue;
            }
            else if (value != null)
            {
                var actualType = value.GetType();
                logger.LogError($"Type mismatch for registry value '{valueName}': expected {typeof(T)}, but found {actualType}.");
            }
            else
            {
                logger.LogError($"Registry value '{valueName}' is null, expected type {typeof(T)}.");
            }
        }
        catch (Exception ex)
        {
            logger.LogError($"Exception occurred while reading registry value '{valueName}': {ex.Message}", ex);
        }

        // Strings fall back to "" instead of null, so a missing string value can be told apart
        // from a present one only through the log.
        if (typeof(T) == typeof(string))
        {
            return (T)(object)string.Empty;
        }

        return default;
    }

    /// <summary>
    /// Never returns null. "a,,b" gives "a" and "b", an empty or missing value gives an empty
    /// sequence, and spaces are not trimmed, so "a, b" gives "a" and " b".
    /// </summary>
    private IEnumerable<string> ReadRegistryCommaSeparatedValues(RegistryKey key, string valueName)
    {
        var readRegistry = ReadRegistryValue<string>(key, valueName);

        if (!string.IsNullOrEmpty(readRegistry))
            return readRegistry.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        return Enumerable.Empty<string>();

    }

    /// <summary>
    /// True only when both keys open; it does not check that any values exist under them.
    /// </summary>
    public bool Exists()
    {
        try
        {
            using var productKey = Registry.CurrentUser.OpenSubKey(productRegistryKeyPath);
            using var moduleKey = Registry.CurrentUser.OpenSubKey(moduleRegistryKeyPath);
            // Both keys are disposed by their using declarations when the method returns, whatever
            // the result.
            return productKey != null && moduleKey != null;
        }
        catch (Exception e)
        {
            // A failure while opening either key is logged and reported as false, the same result
            // as a missing key.
            logger.LogError($"Failed to read installation configuration data from registry.", e);
            return false;
        }
    }
}
