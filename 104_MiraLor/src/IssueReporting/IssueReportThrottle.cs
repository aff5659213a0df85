/*
 * Rations issue reports to one send per hour. It keeps the last send time in shared settings so
 * the limit outlasts this object. Callers ask AllowsSending before a send and call RecordSent
 * after it. Each decision is logged.
 */
using System;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.IssueReporting;
using OfficeSuite.Settings;

namespace MiraLor.IssueReporting;

/// <summary>
/// Allows one issue report per hour, remembering the time of the last send in the
/// shared settings.
/// </summary>
public sealed class IssueReportThrottle : IIssueReportThrottle
{
    private static readonly TimeSpan Window = TimeSpan.FromHours(1);

    private readonly ISharedSettingsRepository settings;
    private readonly TimeProvider clock;
    private readonly ILogger logger;

    public IssueReportThrottle(ISharedSettingsRepository settings, TimeProvider clock, ILogger logger)
    {
        this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
        this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public bool AllowsSending
    {
        get
        {
            var lastSentUtc = default(DateTime);
            // Only reads inside the atomic callback; the captured value is compared outside it.
            settings.ReadWriteAtomic(throttle => lastSentUtc = throttle.LastSentUtc);

            var elapsed = clock.GetUtcNow().UtcDateTime - lastSentUtc;
            // With a last send at 10:00, a check at 10:30 is refused and one at 11:00 is allowed.
            // A negative gap, such as a stored time ahead of the clock, is also allowed.
            var allowed = elapsed < TimeSpan.Zero || elapsed >= Window;

            logger.LogInfo($"Issue report throttle: last sent {lastSentUtc:O}, {elapsed} ago: sending is {(allowed ? "allowed" : "refused")}.");
            return allowed;
        }
    }

    public void RecordSent()
    {
        var nowUtc = clock.GetUtcNow().UtcDateTime;
        // Later checks measure the hour from this moment.
        settings.ReadWriteAtomic(throttle => throttle.LastSentUtc = nowUtc);

        logger.LogInfo($"Issue report throttle: recorded a send at {nowUtc:O}.");
    }
}
