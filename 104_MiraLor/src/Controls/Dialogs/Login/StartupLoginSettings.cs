/*
 * Records how often and when the startup login was displayed, keeping the count and timestamp in
 * shared settings. Reads call Read every time, and MarkAsDisplayed updates both values inside
 * ReadWriteAtomic.
 */
namespace MiraLor.Controls.Dialogs.Login;

using System;
using QuareFen.Account.Startup;
using MiraLor.Settings;
using OfficeSuite.Settings;

public class StartupLoginSettings : IStartupLoginJournal
{
    private readonly ISharedSettingsRepository sharedSettingsRepository;

    public StartupLoginSettings(ISharedSettingsRepository sharedSettingsRepository)
    {
        this.sharedSettingsRepository = sharedSettingsRepository;
    }

    /// <summary>
    /// DisplayCount and LastDisplayed each call Read separately, so the two values can come from
    /// different reads.
    /// </summary>
    public int DisplayCount => Settings.DisplayCount;

    public DateTime LastDisplayed => Settings.LastDisplayed;

    public IStartupLoginSettings Settings =>
        sharedSettingsRepository.Read<IStartupLoginSettings>();

    public void MarkAsDisplayed() =>
        sharedSettingsRepository.ReadWriteAtomic(MarkAsDisplayed);

    private static void MarkAsDisplayed(IStartupLoginSettings settings)
    {
        settings.DisplayCount++;
        settings.LastDisplayed = DateTime.UtcNow;
    }
}
