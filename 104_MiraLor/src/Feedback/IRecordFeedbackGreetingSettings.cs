/*
 * Persisted record-feedback setting that holds the last local date a greeting was given, stored
 * under the repository name RecordFeedback.
 */
using System;
using QuareFen.Configuration;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Feedback
{
    [GenerateSettingsRepositoryExtensionMethods("RecordFeedback")]
    public interface IRecordFeedbackGreetingSettings : ISettings
    {
        DateTime LastGreetedLocalDate { get; set; }
    }
}
