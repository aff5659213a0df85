/*
 * Supplies a first-startup time fixed at construction and returns it converted to UTC on each
 * call.
 */
using System;

namespace MiraLor.Utils.FirstStartUpDataProvider;

internal sealed class FirstStartupDateTimeConfigSeed : IFirstStartupDateTimeSeed
{
    private readonly DateTime firstStartupDateTime;

    public FirstStartupDateTimeConfigSeed(DateTime firstStartupDateTime)
    {
        this.firstStartupDateTime = firstStartupDateTime;
    }

    public DateTime GetUtc()
    {
        // A value already of Utc kind comes back unchanged; Local and Unspecified values are
        // converted from local time.
        return firstStartupDateTime.ToUniversalTime();
    }
}
