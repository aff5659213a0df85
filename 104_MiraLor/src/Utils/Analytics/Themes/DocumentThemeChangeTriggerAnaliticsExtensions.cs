/*
 * Turns each DocumentThemeChangeTrigger value into the lowercase snake_case string sent as an
 * analytics event parameter.
 */
using QuareFen.Wpf.Themes;

namespace MiraLor.Utils.Analytics.Themes
{
    internal static class DocumentThemeChangeTriggerAnaliticsExtensions
    {
        public static string ToEventParameterValue(this DocumentThemeChangeTrigger trigger)
        {
            // Any value not listed, such as an integer cast to the enum, falls to the discard arm
            // and yields "unknown" rather than throwing.
            return trigger switch
            {
                DocumentThemeChangeTrigger.App_Start             => "app_start",
                DocumentThemeChangeTrigger.Application_Theme_Change  => "application_theme_change",
                DocumentThemeChangeTrigger.Document_Theme_Change     => "document_theme_change",
                DocumentThemeChangeTrigger.Settings              => "settings",
                _ => "unknown"
            };
        }
    }
}
