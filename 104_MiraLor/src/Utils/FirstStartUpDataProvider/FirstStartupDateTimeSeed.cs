/*
 * Supplies the first-startup time as the current UTC time from the injected provider. The time is
 * read anew on every call rather than stored.
 */
using System;
using QuareFen;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;

namespace MiraLor.Utils.FirstStartUpDataProvider;

internal sealed class FirstStartupDateTimeSeed : IFirstStartupDateTimeSeed
{
    private readonly IDateTimeProvider dateTimeProvider;

    public FirstStartupDateTimeSeed(IDateTimeProvider dateTimeProvider)
    {
        // A null provider is rejected here rather than on the first GetUtc call.
        Guard.ThrowExceptionIfNull(dateTimeProvider, nameof(dateTimeProvider));
        this.dateTimeProvider = dateTimeProvider;
    }

    public DateTime GetUtc()
    {
        return dateTimeProvider.UtcNow;
    }
}
