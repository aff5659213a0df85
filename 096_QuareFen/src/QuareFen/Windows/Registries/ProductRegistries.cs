/*
 * Reads and writes registry values for one product through RegistryStore, mostly under the
 * CurrentUser or LocalMachine product key built in the constructor. The constructor derives a root
 * key under Software, the product key beneath it, and a separate key for values such as install
 * time and the uninstall and survey flags. First-startup data is kept under a root chosen from the
 * current deployment type, not from the constructor's root. Day counts, the fallback start date
 * and the new-installation check are all derived from that value. A few static or fixed-path
 * members read keys of other programs and check both 64-bit and 32-bit registry views.
 */
using Microsoft.Win32;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using QuareFen.Platform;
using QuareFen.Telemetry;
using QuareFen.Utils;
using QuareFen.Windows.Constants;
using OfficeSuite.BrivoVia.Conversions;
using MiraLor;
using MiraLor.Utils;
using System;
using System.Globalization;

namespace QuareFen.Windows.Registries;

public class ProductRegistries : IActivationKeyProvider, IActivationKeyWriter, IQuarefenRegistries
{
    private const string NeverOverwritablesKeyName = "NeverOverwritables";
    /// <summary>
    /// The boolean readers lower the stored text before comparing it with this, so "True" and
    /// "TRUE" both count.
    /// </summary>
    private const string TrueConstant = "true";

    private const string OfficeSuiteRegistryPath = $@"Software\QuareFen\OfficeSuite";
    private const string TelreZoRegistryPath = $@"Software\QuareFen\TelreZo";
    private const string PdfExtraRegistryPath = $@"Software\Quarefen\PDFExtra";

    private const string InstallLocationRegistryName = "InstallLocation";
    private const string InstallDateTimeRegistryName = "InstallDateTime";
    private const string CurrentVersionInstallDateTimeRegistryName = "CurrentVersionInstallDateTime";
    private const string FirstStartDateRegistryName = "FirstStartupDate";
    private const string DisplaySubscriptionInfoOnUninstallRegistryName = "DisplaySubscriptionInfoOnUninstall";
    private const string NoUpdatesRegistryName = "NoUpdates";
    private const string VideoCardName = "VideoCardName";
    private const string VideoCardDriver = "VideoCardDriver";
    private const string SkipActivationLoginRegistryName = "SkipActivationLogin";

    private const string DisplaySubscriptionInfoValue = TrueConstant;
    private const string DisabledUpdatesValue = TrueConstant;
    private const string SkipActivationLoginValue = TrueConstant;
    private const string SurveyAfterInstallValue = TrueConstant;

    private const int SingleSignDBMigrationVersion = 1;

    private const string EnforceBetaChannelRegistryName = "EnforceBetaChannel";
    private const string BetaChannelAlreadyEnforcedRegistryName = "BetaChannelAlreadyEnforced";
    private const int EnforceBetaChannelTrueValue = 1;
    private const int BetaChannelAlreadyEnforcedTrueValue = 1;

    private const string SurveyAfterInstallShownRegistryName = "SurveyAfterInstallShown";
    private const string PinToTaskbarPromptDateRegistryName = "PinToTaskbarPromptDate";

    /// <summary>
    /// Fixed keys of other programs, read by the static location probes, which check both registry
    /// views.
    /// </summary>
    private const string LocalMachineSubKey = @"SOFTWARE\Box\Box";
    private const string CustomBoxLocationRegistryName = "CustomBoxLocation";
    private const string CurrentUserSubKey = @"SOFTWARE\Yandex\Yandex.Disk.2";
    private const string YandexDiskRootLocationRegistryName = "RootFolder";
    /// <summary>
    /// GetStartDateOrNow's format: four-digit year, two-digit month and two-digit day with no
    /// separators.
    /// </summary>
    private const string StartDateFormat = "yyyyMMdd";

    /// <summary>
    /// Value name of the flag used by ReadIsIIDProcessed and SetIsIIDProcessed; the flag counts as
    /// set only when it holds IIDProcessedValue.
    /// </summary>
    private const string IsIIDProcessedRegistryName = "PackageEnvironmentVersion";

    private const string ShouldUseInstallerLanguageRegistryName = "ShouldUseInstallerLanguage";
    private const string InstallerLanguageRegistryName = "InstallerLanguage";
    /// <summary>
    /// DWORD values: ShouldUseInstallerLanguage is true only for 1, and
    /// TryWriteDoNotUseInstallerLanguage stores 0.
    /// </summary>
    private const int IIDProcessedValue = 1;
    private const int UseInstallerLanguageValue = 1;
    private const int DoNotUseInstallerLanguageValue = 0;

    /// <summary>
    /// Set once in the constructor; most instance members work under productRegistryPath, while the
    /// activation key sits directly under quarefenRegistryPath.
    /// </summary>
    private readonly string productRegistryPath;
    private readonly string quarefenRegistryPath;
    /// <summary>
    /// Protected, so derived types can reach the same location.
    /// </summary>
    protected readonly string neverOverwritablesKeyPath;

    private readonly string product;

    public ProductRegistries(string quarefenRegistryName, string productRegistryName)
    {
        product = productRegistryName;

        // For root name R and product P this gives Software-root\R, and the product key
        // Software-root\R\P.
        quarefenRegistryPath = $@"{WindowsRegistryConstants.Software}\{quarefenRegistryName}";
        productRegistryPath = $@"{quarefenRegistryPath}\{product}";

        // Package deployments keep these values on the product key itself; other deployments use
        // its sub-key, e.g. ...\R\P\NeverOverwritables.
        neverOverwritablesKeyPath = DeploymentTypeDetector.DeploymentType.IsPackage()
            ? productRegistryPath
            : $@"{productRegistryPath}\{NeverOverwritablesKeyName}";
    }

    public bool TryReadOfficeSuiteInstallLocation(out string installPath)
    {
        // This method and the next two read from fixed LocalMachine keys that don't depend on the
        // constructor's paths, using the store's default view.
        if (!RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, OfficeSuiteRegistryPath, InstallLocationRegistryName, out installPath))
            return false;

        return true;
    }

    public bool TryReadPdfExtraInstallLocation(out string installPath)
    {
        if (!RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, PdfExtraRegistryPath, InstallLocationRegistryName, out installPath))
            return false;

        return true;
    }

    public bool TryReadTelreZoInstallLocation(out string installPath)
    {
        if (!RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, TelreZoRegistryPath, InstallLocationRegistryName, out installPath))
            return false;

        return true;
    }

    public bool TryGetInstallDateTime(out DateTime installDateTime)
    {
        // Reads from neverOverwritablesKeyPath and parses with the current culture; a missing or
        // unparsable value gives DateTime.MinValue and false.
        if (RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, neverOverwritablesKeyPath, InstallDateTimeRegistryName, out string installDateTimeString)
            && DateTime.TryParse(installDateTimeString, out installDateTime))
        {
            return true;
        }

        installDateTime = DateTime.MinValue;
        return false;
    }

    public bool TryReadStartupDate(out DateTime firstStartupDate)
    {
        string firstStartupProductRegistryName = GetFirstStartupProductRegistryName();
        // The root comes from the deployment type, not from the constructor, so each deployment
        // keeps its own first-startup value; this local hides the field of the same name.
        string productRegistryPath = $@"{WindowsRegistryConstants.Software}\{firstStartupProductRegistryName}\{product}";

        firstStartupDate = DateTime.MinValue;
        bool isRead = RegistryStore.TryReadRegistry(RegistryHive.CurrentUser,
            productRegistryPath,
            FirstStartDateRegistryName,
            out string value);

        // The value is a Unix timestamp stored as text; long.TryParse also fails on null, so a
        // missing value falls through.
        if (long.TryParse(value, out long unixTimestamp))
        {
            firstStartupDate = UnixTimeConverter.FromUnixTimestamp(unixTimestamp);
            return true;
        }

        // Only a value that exists but isn't a number is sent to telemetry; a missing value
        // returns false without a report.
        if (isRead && value is not null)
        {
            MsTelemetry.SendMessage($"FirstStartupDate registry value could not be parsed: '{value}'",
                SeverityLevel.Warning);
        }

        return false;
    }

    /// <summary>
    /// Probes for an existing FirstStartupDate under both the side-loading and the regular
    /// registry root of the given product.
    /// </summary>
    public static bool HasRecordedFirstStartupInAnyDeployment(string productRegistryName)
    {
        // The side-loading root is checked first, and || skips the regular root once a value is
        // found.
        return HasRecordedFirstStartup(MsRegistryKeyNameProvider.QuareFenSideLoading, productRegistryName)
            || HasRecordedFirstStartup(MsRegistryKeyNameProvider.QuareFen, productRegistryName);
    }

    private static bool HasRecordedFirstStartup(string quarefenRegistryName, string productRegistryName)
    {
        string productRegistryPath = $@"{WindowsRegistryConstants.Software}\{quarefenRegistryName}\{productRegistryName}";
        // Reading as object means any stored value counts, even one that TryReadStartupDate cannot
        // parse.
        return RegistryStore.TryReadRegistry<object>(RegistryHive.CurrentUser,
            productRegistryPath,
            FirstStartDateRegistryName,
            out _);
    }

    public bool TryGetDaysCountSinceFirstStartup(out int days)
    {
        if (TryReadStartupDate(out DateTime startupDate))
        {
            days = CalculateDays(startupDate);
            return true;
        }
        days = 0;
        return false;
    }

    private static int CalculateDays(DateTime startupDate)
    {
        // TimeSpan.Days drops any partial day, so 36 hours gives 1; a startup date later than now
        // gives a negative count.
        return (DateTime.UtcNow - startupDate).Days;
    }

    /// <summary>
    /// Returns the elapsed day count, or 0 when no startup date is recorded.
    /// </summary>
    public int GetDaysSinceFirstStartupOrZero()
    {
        // With no recorded date the fallback is UtcNow itself, so the difference truncates to 0.
        return CalculateDays(GetStartDateOrNowCore());
    }

    public bool TryWriteStartupDate(DateTime firstStartupDate)
    {
        string firstStartupProductRegistryName = GetFirstStartupProductRegistryName();
        string productRegistryPath = $@"{WindowsRegistryConstants.Software}\{firstStartupProductRegistryName}\{product}";

        // The existing value is read first so that a numeric value is never replaced; the first
        // write wins.
        RegistryStore.TryReadRegistry(RegistryHive.CurrentUser,
            productRegistryPath,
            FirstStartDateRegistryName,
            out string value);

        // Writes only when the value is missing or not numeric, and returns true once the write is
        // issued, without checking its result; false means a value was already there.
        if (long.TryParse(value, out _) == false)
        {
            long unixTimestamp = UnixTimeConverter.ToUnixTimestamp(firstStartupDate);
            RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser,
                productRegistryPath,
                FirstStartDateRegistryName,
                unixTimestamp);

            return true;
        }

        return false;
    }

    public bool TryReadPinToTaskbarPromptDate(ApplicationID applicationId, out DateTime promptDateUtc)
    {
        string pinPromptDateValueName = GetPinToTaskbarPromptDateRegistryName(applicationId);
        // Parsing uses the invariant culture and RoundtripKind to match the "o" format the writer
        // uses, so a UTC value comes back with Kind Utc.
        if (RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, productRegistryPath, pinPromptDateValueName,
                out string value)
            && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind,
                out promptDateUtc))
        {
            return true;
        }

        promptDateUtc = DateTime.MinValue;
        return false;
    }

    public bool TryWritePinToTaskbarPromptDate(ApplicationID applicationId, DateTime promptDateUtc)
    {
        string pinPromptDateValueName = GetPinToTaskbarPromptDateRegistryName(applicationId);
        return RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, productRegistryPath, pinPromptDateValueName,
            promptDateUtc.ToString("o", CultureInfo.InvariantCulture));
    }

    private static string GetPinToTaskbarPromptDateRegistryName(ApplicationID applicationId)
    {
        // An ApplicationID whose text is X gives PinToTaskbarPromptDate_X, so each application has
        // its own value on the product key.
        return $"{PinToTaskbarPromptDateRegistryName}_{applicationId}";
    }

    public bool IsPDFExtraInstalled()
    {
        // The product counts as installed when either the 64-bit or the 32-bit view holds an
        // install location; false only when both reads fail.
        if (!RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, PdfExtraRegistryPath, InstallLocationRegistryName, out string _, RegistryView.Registry64)
            && !RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, PdfExtraRegistryPath, InstallLocationRegistryName, out string _, RegistryView.Registry32))
        {
            return false;
        }

        return true;
    }

    public bool IsTelreZoInstalled()
    {
        // Only the store's default registry view is checked here, unlike the two sibling checks.
        if (!RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, TelreZoRegistryPath, InstallLocationRegistryName, out string _))
        {
            return false;
        }

        return true;
    }

    public bool IsOfficeSuiteInstalled()
    {
        if (!RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, OfficeSuiteRegistryPath, InstallLocationRegistryName, out string _, RegistryView.Registry64)
            && !RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, OfficeSuiteRegistryPath, InstallLocationRegistryName, out string _, RegistryView.Registry32))
        {
            return false;
        }

        return true;
    }

    public bool TryGetActivationKey(out string activationKey)
    {
        // The key is a value named after the product directly under the root key, not inside the
        // product key; empty or whitespace text counts as absent.
        if (RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, quarefenRegistryPath, product, out activationKey) && !string.IsNullOrWhiteSpace(activationKey))
        {
            return true;
        }

        return false;
    }

    public void WriteActivationKey(string activationKey)
    {
        RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, quarefenRegistryPath, product, activationKey);
    }

    public static bool TryGetCustomBoxLocation(out string customBoxLocation)
    {
        bool result = true;
        // If the 64-bit read fails, the 32-bit read runs and its out value replaces the first; the
        // result is false only when both fail.
        if (!RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, LocalMachineSubKey, CustomBoxLocationRegistryName, out customBoxLocation, RegistryView.Registry64)
            && !RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, LocalMachineSubKey, CustomBoxLocationRegistryName, out customBoxLocation, RegistryView.Registry32))
        {
            result = false;
        }

        return result;
    }

    public bool IsNewInstallation()
    {
        // With no readable first-startup date the product has not started yet, so it is treated as
        // new.
        if (!TryReadStartupDate(out DateTime firstStartupDate))
        {
            return true;
        }

        DateTime installDate;
        // Package deployments take the install date from the package, already in UTC; other
        // deployments read the LocalMachine value and convert it from local time.
        if (DeploymentTypeDetector.DeploymentType.IsPackage())
        {
            installDate = MSPackage.Current.InstalledDate.UtcDateTime;
        }
        else
        {
            if (TryGetCurrentVersionInstallDateTime(out DateTime installDateTimeLocal))
            {
                installDate = installDateTimeLocal.ToUniversalTime();
            }
            else
            {
                // With no install time to compare against, the installation is not treated as new.
                return false;
            }
        }

        // If the current version was installed an hour before the first start, this is true; if
        // the first start came before that install, it is false.
        return firstStartupDate >= installDate;
    }

    public bool TryGetCurrentVersionInstallDateTime(out DateTime installDateTime)
    {
        // Read from LocalMachine under the product key and parsed with the current culture;
        // IsNewInstallation treats the result as local time.
        if (RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, productRegistryPath, CurrentVersionInstallDateTimeRegistryName, out string installDateTimeString)
            && DateTime.TryParse(installDateTimeString, out installDateTime))
        {
            return true;
        }

        installDateTime = DateTime.MinValue;
        return false;
    }

    public static bool TryReadYandexDiskRootLocation(out string yandexDiskRootLocation)
    {
        bool result = true;
        if (!RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, CurrentUserSubKey, YandexDiskRootLocationRegistryName, out yandexDiskRootLocation, RegistryView.Registry64)
            && !RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, CurrentUserSubKey, YandexDiskRootLocationRegistryName, out yandexDiskRootLocation, RegistryView.Registry32))
        {
            result = false;
        }

        return result;
    }

    public bool TryWriteDisplaySubscriptionInfoOnUninstall(bool displaySubscriptionInfoOnUninstall)
    {
        return RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, neverOverwritablesKeyPath, DisplaySubscriptionInfoOnUninstallRegistryName, displaySubscriptionInfoOnUninstall);
    }

    public bool TryWriteSurveyAfterInstallShown(bool surveyShown)
    {
        return RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, neverOverwritablesKeyPath, SurveyAfterInstallShownRegistryName, surveyShown);
    }

    public bool TryReadDisplaySubscriptionInfoOnUninstall(out bool displaySubscriptionInfoOnUninstall)
    {
        bool result = RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, neverOverwritablesKeyPath, DisplaySubscriptionInfoOnUninstallRegistryName, out string displaySubscriptionInfoOnUninstallString);
        // The return value reports only whether the read succeeded, so a stored "false" returns
        // true with the out flag false.
        displaySubscriptionInfoOnUninstall = result && displaySubscriptionInfoOnUninstallString.ToLower() == TrueConstant;

        return result;
    }

    public bool TryReadNoUpdates(out bool noUpdates)
    {
        bool result = RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, productRegistryPath, NoUpdatesRegistryName, out string noUpdatesString);
        // Same pattern, but read from LocalMachine under the product key; the next method works
        // the same way.
        noUpdates = result && noUpdatesString.ToLower() == TrueConstant;

        return result;
    }

    public bool TryReadSkipActivationLogin(out bool skipActivationLogin)
    {
        bool result = RegistryStore.TryReadRegistry(RegistryHive.LocalMachine, productRegistryPath, SkipActivationLoginRegistryName, out string skipActivationLoginString);
        skipActivationLogin = result && skipActivationLoginString.ToLower() == TrueConstant;

        return result;
    }

    public string GetStartDateOrNow()
    {
        return GetStartDateOrNowCore().ToString(StartDateFormat);
    }

    /// <summary>
    /// Returns the recorded first-startup date as <see cref="DateTime"/>, falling back to
    /// <see cref="DateTime.UtcNow"/> when no value is recorded yet.
    /// </summary>
    private DateTime GetStartDateOrNowCore()
    {
        // The fallback is UtcNow, so before the first start is recorded, callers get today's date
        // and a day count of 0.
        if (!TryReadStartupDate(out DateTime firstStartupDate))
            firstStartupDate = DateTime.UtcNow;
        return firstStartupDate;
    }

    public bool TryReadVCInfo(out VideoCardInfo vcInfo)
    {
        bool result = RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, productRegistryPath, VideoCardName, out string vcName);
        // &= does not short-circuit, so both values are always read; the info object is built only
        // when both reads succeed, and is null otherwise.
        result &= RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, productRegistryPath, VideoCardDriver, out string vcDriver);

        vcInfo = result
            ? new()
            {
                Name = vcName,
                DriverVersion = vcDriver
            }
            : null;

        return result;
    }

    public void WriteVCInfo(VideoCardInfo vcInfo)
    {
        // Each write runs on its own and its result is ignored, so one value of the pair can be
        // updated while the other is not.
        RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, productRegistryPath, VideoCardName, vcInfo.Name);
        RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, productRegistryPath, VideoCardDriver, vcInfo.DriverVersion);
    }

    public bool ReadIsIIDProcessed()
    {
        // A missing value, or any number other than IIDProcessedValue, reads as not processed.
        if (!RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, productRegistryPath, IsIIDProcessedRegistryName, out int value))
        {
            return false;
        }
        return value == IIDProcessedValue;
    }

    public void SetIsIIDProcessed()
    {
        RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, productRegistryPath, IsIIDProcessedRegistryName, IIDProcessedValue);
    }

    public bool GetEnforceBetaChannel()
    {
        // True only while the already-enforced marker is unset and the request flag is 1; once
        // StopBetaChannelEnforcement writes the marker, this returns false even though the request
        // flag stays.
        if (!IsBetaChannelAlreadyEnforced() &&
            RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, productRegistryPath, EnforceBetaChannelRegistryName, out int value)
            && value == EnforceBetaChannelTrueValue)
        {
            return true;
        }

        return false;
    }

    public bool IsBetaChannelAlreadyEnforced()
    {
        return RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, productRegistryPath, BetaChannelAlreadyEnforcedRegistryName, out int value)
            && value == BetaChannelAlreadyEnforcedTrueValue;
    }

    public void StopBetaChannelEnforcement()
    {
        RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, productRegistryPath, BetaChannelAlreadyEnforcedRegistryName, BetaChannelAlreadyEnforcedTrueValue);
    }

    public bool ShouldUseInstallerLanguage()
    {
        // Only 1 means use the installer language; a missing value, 0 or any other number gives
        // false.
        if (RegistryStore.TryReadRegistry(RegistryHive.CurrentUser
            , productRegistryPath
            , ShouldUseInstallerLanguageRegistryName
            , out int value))
        {
            return value == UseInstallerLanguageValue;
        }

        return false;
    }

    public bool TryWriteDoNotUseInstallerLanguage()
    {
        // Storing 0 makes later ShouldUseInstallerLanguage calls return false.
        return RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser
            , productRegistryPath
            , ShouldUseInstallerLanguageRegistryName
            , DoNotUseInstallerLanguageValue);
    }

    public bool TryReadInstallerLanguage(out string installerLanguage)
    {
        return RegistryStore.TryReadRegistry(RegistryHive.CurrentUser
            , productRegistryPath, InstallerLanguageRegistryName, out installerLanguage);
    }

    public bool TryWriteInstallerLanguage(string installerLanguage)
    {
        return RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser
            , productRegistryPath
            , InstallerLanguageRegistryName
            , installerLanguage);
    }

    private string GetFirstStartupProductRegistryName()
    {
        // Side-loading deployments use their own root; every other deployment type uses the
        // regular root, whatever root the constructor was given.
        return DeploymentTypeDetector.DeploymentType.IsSideLoading()
            ? MsRegistryKeyNameProvider.QuareFenSideLoading
            : MsRegistryKeyNameProvider.QuareFen;
    }
}
