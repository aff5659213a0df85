using System;
using System.Collections.Generic;
using System.Threading;
using Polly;

namespace QuareFen.FaultHandling
{
    /// <summary>
    /// Runs an action again after each of the delays while it throws, handed on to Polly; the last
    /// failure is thrown to the caller.
    /// </summary>
    public static class Policy
    {
        public static void Retry(Action<CancellationToken> action, IEnumerable<TimeSpan> delays, CancellationToken cancellationToken = default)
            => Polly.Policy.Handle<Exception>().WaitAndRetry(delays).Execute(action, cancellationToken);
    }
}
