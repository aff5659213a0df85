/*
 * Persisted rate-us and happy-flow inputs: migration version, outcome cooldown expiry, permanent
 * opt-out, opened and saved document counters, launches, last display, last rated and current
 * survey versions, and the accounts that completed a review.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IRateUsSettings")]
    public interface IRateUsSettings : ISettings
    {
        // Happy flow inputs.
        int HappyFlowMigrationVersion { get; set; }

        DateTime HappyFlowOutcomeCooldownExpiryUtc { get; set; }

        bool HappyFlowPermanentOptOut { get; set; }

        int HappyFlowOpenedDocuments { get; set; }
        int HappyFlowSavedDocuments { get; set; }

        int ProductLaunches { get; set; }
        DateTime LastDisplay { get; set; }

        int LastRatedSurveyVersion { get; set; }
        int CurrentSurveyVersion { get; set; }

        /// <summary>
        /// Semicolon-separated list of <c>"{accountId}|{version}"</c> entries.
        /// </summary>
        string HappyFlowCompletedReviewAccountIds { get; set; }
    }
}
