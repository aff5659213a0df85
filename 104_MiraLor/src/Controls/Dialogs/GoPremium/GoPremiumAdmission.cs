using System;
using System.Threading.Tasks;
using MiraLor.Settings;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.GoPremium;

namespace MiraLor.Controls.Dialogs.GoPremium;

/// <summary>
/// Whether the upgrade offer after start may show, by its remote configuration and the shared record of its
/// displays (every program of the suite counts into the same record).
/// </summary>
public class GoPremiumAdmission
{
    private readonly GoPremiumConfiguration configuration;
    private readonly ISharedSettingsRepository sharedSettingsRepository;

    public GoPremiumAdmission(GoPremiumConfiguration configuration, ISharedSettingsRepository sharedSettingsRepository)
    {
        this.configuration = configuration ?? GoPremiumConfiguration.Default;
        this.sharedSettingsRepository = sharedSettingsRepository;
    }

    public DateTime LastTimeDisplayed => sharedSettingsRepository.Read<IGoPremiumDialogSettings>().LastTimeDisplay;

    /// <summary>
    /// Shown when the configuration turns it on, fewer than MaxViews displays were made (0: no limit) and
    /// FrequencyPeriodInMinutes have passed since the last one.
    /// </summary>
    public bool ShouldDisplay()
    {
        if (!configuration.DisplayDialog)
        {
            return false;
        }

        var settings = sharedSettingsRepository.Read<IGoPremiumDialogSettings>();
        bool maxViewsReached = configuration.MaxViews != 0 && settings.CountOfViews >= configuration.MaxViews;
        bool frequencyPassed = (DateTime.UtcNow - settings.LastTimeDisplay).TotalMinutes >= configuration.FrequencyPeriodInMinutes;
        return !maxViewsReached && frequencyPassed;
    }

    /// <summary>
    /// Counts a display, in one atomic read-write, so offers shown at once by two programs both count.
    /// </summary>
    public Task MarkAsDisplayed()
    {
        sharedSettingsRepository.ReadWriteAtomic((IGoPremiumDialogSettings settings) =>
        {
            settings.CountOfViews++;
            settings.LastTimeDisplay = DateTime.UtcNow;
        });
        return Task.CompletedTask;
    }
}
