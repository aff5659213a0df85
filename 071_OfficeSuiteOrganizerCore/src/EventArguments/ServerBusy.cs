/*
 * Records when a server-busy condition occurred, in UTC, and how long to back off.
 */
using System;
namespace OfficeSuite.Organizer.Core.EventArguments;

public class ServerBusy(DateTime timeOccurredUtc, TimeSpan backoffTime)
{
    public DateTime TimeOccurredUtc { get; } = timeOccurredUtc;

    public TimeSpan BackoffTime { get; } = backoffTime;
}
