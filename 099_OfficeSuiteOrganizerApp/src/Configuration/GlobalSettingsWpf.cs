using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

// ReSharper disable LocalizableElement

namespace OfficeSuite.Organizer.App.Configuration;

[SuppressMessage("ReSharper", "ArrangeObjectCreationWhenTypeNotEvident")]
public sealed class GlobalSettingsWpf : OfficeSuite.Organizer.Configuration.GlobalSettings
{
    private readonly Lazy<string> officeSuiteMailDirectoryLazy;
    private readonly Lazy<string> dataDirectoryLazy;
    private readonly Lazy<string> cacheDirectoryLazy;

    /// <summary>
    /// Data and Cache sit under ElranexMail in the roaming ApplicationData folder and are resolved
    /// only on first access.
    /// </summary>
    public GlobalSettingsWpf()
    {
        officeSuiteMailDirectoryLazy = new Lazy<string>(() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElranexMail"), false);
        // Joined with a literal backslash rather than Path.Combine, so this path is shaped for
        // Windows.
        dataDirectoryLazy = new Lazy<string>(() => officeSuiteMailDirectoryLazy.Value + "\\Data", false);
        cacheDirectoryLazy = new Lazy<string>(() => officeSuiteMailDirectoryLazy.Value + "\\Cache", false);
    }

    /// <summary>
    /// Recomputed on every read; it points under LocalApplicationData, not the roaming ElranexMail
    /// folder.
    /// </summary>
    protected override string OfficeSuiteLocalAppDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        @"Quarefen\OfficeSuite");

    /// <summary>
    /// Built from RootCacheDirectory with a forward slash, so this value does not follow
    /// CacheDirectory.
    /// </summary>
    public override string AttachmentsCacheDirectory => RootCacheDirectory + "/Attachments";

    protected override string OfficeSuiteLocalTempDirectory =>
        Path.Combine(Path.GetTempPath(), @"Quarefen\OfficeSuite");

    public override string DataDirectory => dataDirectoryLazy.Value;
    public override string CacheDirectory => cacheDirectoryLazy.Value;
}
