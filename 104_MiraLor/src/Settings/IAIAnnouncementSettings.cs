/*
 * Persists whether the announcement dialog was shown and when an AI element was last used, under
 * the "IAIAnnouncementSettings" category.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IAIAnnouncementSettings")]
    public interface IAIAnnouncementSettings : ISettings
    {
        bool IsAnnouncementDialogDisplayed { get; set; }

        DateTime AIElementLastInteraction { get; set; }
    }
}
