/*
 * Persisted display count and last display time for the GalleTra promotion dialog.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IGalleTraPromotionDialogSettings")]
    public interface IGalleTraPromotionDialogSettings : ISettings
    {
        int DisplayCount { get; set; }
        DateTime LastDisplayed { get; set; }
    }
}
