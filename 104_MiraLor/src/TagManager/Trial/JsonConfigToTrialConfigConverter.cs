using System;
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.TagManager.Trial
{
    /// <summary>
    /// Maps the deserialized trial JSON onto TrialConfiguration. Banderol days come from a
    /// bracketed string, and dialog timings are copied unchanged.
    /// </summary>
    public class JsonConfigToTrialConfigConverter
    {
        private readonly char[] arrayTrimSymbols = new []{ '[', ']' };

        public TrialConfiguration Convert(TrialJsonConfig config)
        {
            return new TrialConfiguration
            {
                IsTrialEnabled = config.IsTrialEnabled_TrueOrFalse,
                Period = config.TrialPeriod_InDays,

                TrialBanderol = ParseTrialBanderolConfiguration(config.TrialBanderolSeverities_High_Normal.ToString()),

                TrialDialog = new TrialDialogConfiguration
                {
                    StartTrialFirstDisplay = config.StartTrialFirstDisplay_MinutesAfterStartUp,
                    DaysLeftViewFirstDisplay = config.DaysLeftViewFirstDisplay_MinutesAfterTrialStart,
                    DaysLeftViewFrequency = config.DaysLeftViewFrequency_InMinutes,
                    DaysLeftViewMaxViews = config.DaysLeftViewMaxViews,
                    ExpiredViewFrequency = config.ExpiredViewFrequency_InMinutes,
                    ExpiredViewMaxViews = config.ExpiredViewMaxViews
                }
            };
        }

        private TrialBanderolConfiguration ParseTrialBanderolConfiguration(string banderolSeverities)
        {
            // Only the first two parsed numbers count, so "[3,7,9]" gives High 3 and Normal 7.
            // Fewer than two numbers throws below.
            List<int> parsedData = ParseSeverities(banderolSeverities).Take(2).ToList();
            TrialBanderolConfiguration trialBanderolConfiguration;
            if (parsedData.Count == 2)
            {
                trialBanderolConfiguration = new TrialBanderolConfiguration
                {
                    HighSeverityDays = parsedData[0],
                    NormalSeverityDays = parsedData[1]
                };
            }
            else
            {
                throw new ArgumentException("Unsupported trial banderol severities format.");
            }
            return trialBanderolConfiguration;
        }

        /// <summary>
        /// Strips outer whitespace and brackets, splits on commas and keeps only entries that parse
        /// as int. For example, "[3, x, 7]" yields 3 and 7.
        /// </summary>
        private IEnumerable<int> ParseSeverities(string severitiesString)
        {
            var parsedData = new List<int>();
            foreach (string severityString in severitiesString.Trim().Trim(arrayTrimSymbols).Split(',').Select(severity => severity.Trim()))
            {
                if (int.TryParse(severityString, out var tempResult))
                {
                    parsedData.Add(tempResult);
                }
            }

            return parsedData;
        }
    }
}
