/*
 * Feeds Telerik control strings from the app's ILocalization: each key Telerik asks for is tried
 * with every prefix in order, the first non-null translation wins, and the base
 * LocalizationManager lookup is used only when none resolves.
 */
using MiraLor.Localization;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.App.Core
{
    public class TelerikResourceLocalizationAdapter : LocalizationManager
    {
        private readonly ILocalization localization;

        private readonly string[] keyPrefixes =
        {
            "OSM_Calendar_ScheduleView_",
        };

        public TelerikResourceLocalizationAdapter(ILocalization localization)
        {
            this.localization = localization;
        }

        public override string GetStringOverride(string key)
        {
            string loc = FindKey(key);
            if (loc != null)
            {
                return loc;
            }

            return base.GetStringOverride(key);
        }

        private string FindKey(string key)
        {
            foreach (var prefix in keyPrefixes)
            {
                // For key "Today" this asks for "OSM_Calendar_ScheduleView_Today"; a null answer
                // means no translation, so the next prefix is tried.
                var res = localization.Localize(prefix + key);

                if (res != null)
                {
                    return res;
                }
            }

            return null;
        }
    }
}
