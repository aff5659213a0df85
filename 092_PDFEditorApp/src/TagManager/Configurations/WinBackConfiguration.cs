/*
 * Holds the win-back prompt settings. A threshold of zero days counts as unset and becomes 15
 * free-trial days or 14 days before expiration. Null view limits become 50 in total and 1 per day.
 * IsEnabled and DaysBetweenViews are kept exactly as passed, including zero.
 */
namespace PDFEditorApp.TagManager.Configurations
{
    public class WinBackConfiguration
    {
        public WinBackConfiguration(
            bool isEnabled,
            int freeTrialThresholdDays,
            int daysBeforeExpirationThreshold,
            int daysBetweenViews,
            int? maxViews,
            int? maxViewsPerDay)
        {
            IsEnabled = isEnabled;
            FreeTrialThresholdDays = freeTrialThresholdDays == 0 ? 15 : freeTrialThresholdDays;
            DaysBeforeExpirationThreshold = daysBeforeExpirationThreshold == 0 ? 14 : daysBeforeExpirationThreshold;
            DaysBetweenViews = daysBetweenViews;
            MaxViews = maxViews ?? 50;
            MaxViewsPerDay = maxViewsPerDay ?? 1;
        }

        public bool IsEnabled { get; }

        public int FreeTrialThresholdDays { get; }

        public int DaysBeforeExpirationThreshold { get; }

        public int DaysBetweenViews { get; }

        public int MaxViews { get; }

        public int MaxViewsPerDay { get; }
    }
}
