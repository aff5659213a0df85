using System;
using System.Collections.Generic;

namespace QuareFen.FaultHandling
{
    /// <summary>
    /// Delays between retries, handed on to Polly.Contrib.WaitAndRetry.
    /// </summary>
    public static class Backoff
    {
        public static IEnumerable<TimeSpan> AwsDecorrelatedJitterBackoff(TimeSpan minDelay, TimeSpan maxDelay, int retryCount)
            => Polly.Contrib.WaitAndRetry.Backoff.AwsDecorrelatedJitterBackoff(minDelay, maxDelay, retryCount);
    }
}
