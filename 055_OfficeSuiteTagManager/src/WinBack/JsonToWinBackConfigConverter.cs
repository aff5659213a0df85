/*
 * Converts the win back JSON model into a WinBackConfiguration: severity names are parsed into
 * enum keys, and display rules are rebuilt with their period text turned into a DisplayRulePeriod.
 * A bad severity name fails the whole conversion, while a bad period only drops the rule it
 * belongs to.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.TagManager.WinBack
{
    public class JsonToWinBackConfigConverter
    {
        /// <summary>
        /// Severity names such as "high" become WinBackSeverity keys, ignoring case, with their
        /// values unchanged; display rules are converted.
        /// </summary>
        public WinBackConfiguration Convert(WinBackJsonConfiguration config)
        {
            // A name that matches no enum member throws ArgumentException, and two keys that
            // differ only in case, such as "High" and "high", map to one key and make ToDictionary
            // throw.
            var winBackConfiguration = new WinBackConfiguration(
                config.Severities.ToDictionary(s => (WinBackSeverity)Enum.Parse(typeof(WinBackSeverity), s.Key, true), s => s.Value),
                ConvertDisplayRules(config.DisplayRules));

            return winBackConfiguration;
        }

        private IEnumerable<DisplayRuleConfig> ConvertDisplayRules(IEnumerable<DisplayRuleJsonConfig> displayRuleJsonConfigs)
        {
            var displayRuleConfigs = new List<DisplayRuleConfig>();
            foreach (var displayRuleJsonConfig in displayRuleJsonConfigs)
            {
                // Rules keep their input order, and a failed period parse skips the rule silently.
                if (this.TryParsePeriod(displayRuleJsonConfig.Period, out var period))
                {
                    var displayRuleConfig = new DisplayRuleConfig(
                        period,
                        displayRuleJsonConfig.MaxViews,
                        displayRuleJsonConfig.MaxViewsPerDay,
                        displayRuleJsonConfig.Frequency);

                    displayRuleConfigs.Add(displayRuleConfig);
                }
            }

            return displayRuleConfigs;
        }

        private bool TryParsePeriod(string periodAsString, out DisplayRulePeriod period)
        {
            try
            {
                // "3-10" gives period (3, 10); "5" throws on the missing second item and "3-x"
                // throws while parsing, and both are caught and return false.
                var parsedPeriod = periodAsString.Split('-').Select(int.Parse).ToArray();
                period = new DisplayRulePeriod(parsedPeriod[0], parsedPeriod[1]);

                return true;
            }
            catch (Exception)
            {
                period = null;
                return false;
            }
        }
    }
}
