using System;

namespace MiraLor.Utils.Analytics
{
    public static class TimeSpanAnalyticsExtensions
    {
        /// <summary>
        /// A dialog timing as the analytics dimensions carry it: the whole seconds, rounded half away from zero, in
        /// the text Analytics gives its other timings ("~ 3 second(s)" for 2.5 s).
        /// </summary>
        public static string ToAnalyticsInterval(this TimeSpan interval) =>
            $"~ {(int)Math.Round(interval.TotalSeconds, MidpointRounding.AwayFromZero)} second(s)";
    }
}
