// Polyfill: the elapsed-time helper of Stopwatch in newer .NET, which .NET Framework 4.8 lacks.
using System.Diagnostics;

namespace System
{
    internal static class StopwatchPolyfills
    {
        extension(Stopwatch)
        {
            public static TimeSpan GetElapsedTime(long startingTimestamp) =>
                GetElapsedTime(startingTimestamp, Stopwatch.GetTimestamp());

            public static TimeSpan GetElapsedTime(long startingTimestamp, long endingTimestamp) =>
                TimeSpan.FromTicks((long)((endingTimestamp - startingTimestamp) * ((double)TimeSpan.TicksPerSecond / Stopwatch.Frequency)));
        }
    }
}
