using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace PDFEditor.Apps.Common.Settings
{
    /// <summary>
    /// When the long-term free user promo notification was last shown.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("ILongTermFreeUserPromoNotificationSettings")]
    public interface ILongTermFreeUserPromoNotificationSettings : ISettings
    {
        DateTime LastDisplayed { get; set; }
    }
}
