/*
 * Lets Telerik controls take their strings from the app's localization first. Each requested key
 * is tried under each prefix in order, and Telerik's built-in string is used only when no prefixed
 * key resolves.
 */
using MiraLor.Localization;
using Telerik.Windows.Controls;

namespace OfficeSuite.Organizer.App.Core
{
    public class TelerikResourceLocalizationAdapter : LocalizationManager
    {
        private readonly ILocalization localization;        
        /// <summary>
        /// Every key is tried under each prefix listed here, and earlier prefixes win when more
        /// than one resolves.
        /// </summary>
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
            var result = FindKey(key);
            if(result != null)
            {
                return result;
            }

            return base.GetStringOverride(key);
        }

        private string FindKey(string key)
        {
            foreach (var prefix in keyPrefixes)
            {
                var localizedValue = localization.Localize(prefix + key);
                // Only null counts as missing, so an empty string is accepted and returned.
                if(localizedValue != null)
                {
                    return localizedValue;
                }
            }

            return null;
        }
    }
}
