/*
 * Holds the length of each simulated slow step, shared by the simulated collector and delivery.
 */
using System;

namespace MiraLor.IssueReporting;

internal static class SimulatedDelay
{
    public static readonly TimeSpan Phase = TimeSpan.FromSeconds(4);
}
