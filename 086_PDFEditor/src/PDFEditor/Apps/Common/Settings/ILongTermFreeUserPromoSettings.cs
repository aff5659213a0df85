using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace PDFEditor.Apps.Common.Settings
{
    /// <summary>
    /// The long-term free user promo's display counters: the day it was last shown, its views that day, the days it
    /// was shown in that month and in all.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("ILongTermFreeUserPromoSettings")]
    public interface ILongTermFreeUserPromoSettings : ISettings
    {
        DateTime LastDisplayed { get; set; }

        int ViewsToday { get; set; }

        int DaysShownCurrentMonth { get; set; }

        int TotalDaysShown { get; set; }
    }
}
