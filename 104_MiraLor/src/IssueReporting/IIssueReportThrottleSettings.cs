using System;
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.IssueReporting;

/// <summary>
/// Persisted state for the issue-report cooldown.
/// </summary>
[GenerateSettingsRepositoryExtensionMethods("IssueReport")]
public interface IIssueReportThrottleSettings : ISettings
{
    /// <summary>
    /// UTC timestamp of the most recent successful send.
    /// </summary>
    DateTime LastSentUtc { get; set; }
}
