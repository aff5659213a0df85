using System;
using System.IO;

// ReSharper disable LocalizableElement

namespace OfficeSuite.Organizer.App.Configuration;

public sealed class GlobalSettingsUwp : OfficeSuite.Organizer.Configuration.GlobalSettings
{
    private readonly Lazy<string> appDataDirectoryLazy;
    private readonly Lazy<string> elranexMailDirectoryLazy;
    private readonly Lazy<string> dataDirectoryLazy;
    private readonly Lazy<string> cacheDirectoryLazy;
    private readonly Lazy<string> attachmentsCacheDirectoryLazy;

    /// <summary>
    /// The folder chain is built once per instance: ElranexMail under the app data folder, then Data,
    /// Cache and Cache/Attachments beneath it.
    /// </summary>
    public GlobalSettingsUwp()
    {
        appDataDirectoryLazy = new Lazy<string>(() => MiraLor.PathConstants.ApplicationDataDirectory, false);
        // Every path below depends on this value, so each one is resolved on first read and then
        // reused.
        elranexMailDirectoryLazy = new Lazy<string>(() => Path.Combine(appDataDirectoryLazy.Value, "ElranexMail"), false);
        dataDirectoryLazy = new Lazy<string>(() => Path.Combine(elranexMailDirectoryLazy.Value, "Data"), false);
        cacheDirectoryLazy = new Lazy<string>(() => Path.Combine(elranexMailDirectoryLazy.Value, "Cache"), false);
        attachmentsCacheDirectoryLazy = new Lazy<string>(() => Path.Combine(cacheDirectoryLazy.Value, "Attachments"), false);
    }

    protected override string OfficeSuiteLocalAppDataDirectory => elranexMailDirectoryLazy.Value;

    public override string AttachmentsCacheDirectory => attachmentsCacheDirectoryLazy.Value;
    /// <summary>
    /// The temp folder and the local app data folder resolve to the same ElranexMail directory here.
    /// </summary>
    protected override string OfficeSuiteLocalTempDirectory => elranexMailDirectoryLazy.Value;
    public override string DataDirectory => dataDirectoryLazy.Value;
    public override string CacheDirectory => cacheDirectoryLazy.Value;
}
