using System;
using System.Collections.Immutable;

namespace OfficeSuite.TagManager.GarnoVia.Rules;

/// <summary>
/// The waits <see cref="TagManagerRulesSource"/> uses to read TagManager.json while the
/// downloader holds it, kept in one place.
/// </summary>
/// <param name="LockRetryCount">
/// The tries for the file's lock when a read starts.
/// </param>
/// <param name="RetryDelays">
/// The wait each failed load, and each failed start of the file watcher, retries after: after
/// the first failure the wait is the first delay, the second failure after that the second
/// delay, and so on while there are waits left.
/// </param>
/// <param name="Clock">The clock the waits are measured on.</param>
public sealed record TagManagerTimings(
    int LockRetryCount,
    ImmutableArray<TimeSpan> RetryDelays,
    TimeProvider Clock)
{
    public static TagManagerTimings Default { get; } = new(
        LockRetryCount: 50,
        RetryDelays: ImmutableArray.Create(TimeSpan.FromSeconds(30), TimeSpan.FromMinutes(5)),
        Clock: TimeProvider.System);
}
