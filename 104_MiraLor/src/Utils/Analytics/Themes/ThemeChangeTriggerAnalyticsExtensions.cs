/*
 * Turns each ThemeChangeTrigger value into the lowercase snake_case string sent as an analytics
 * event parameter.
 */
using QuareFen.Wpf.Themes;

namespace MiraLor.Utils.Analytics.Themes
{
    internal static class ThemeChangeTriggerAnalyticsExtensions
    {
        public static string ToEventParameterValue(this ThemeChangeTrigger trigger)
        {
            // Unlisted values, including integers cast to the enum, reach the discard arm and map
            // to "unknown", so the method never throws.
            return trigger switch
            {
                ThemeChangeTrigger.App_Start                => "app_start",
                ThemeChangeTrigger.ThemeChange              => "theme_change",
                ThemeChangeTrigger.ApplicationSettings      => "application_settings",
                ThemeChangeTrigger.SystemSettings => "system_settings",
                _                                           => "unknown"
            };
        }
    }
}
