/*
 * Runs an async operation and retries it after growing, randomized delays whenever a
 * caller-supplied predicate accepts the exception. Both ExecuteWithRetryAsync overloads use the
 * same loop: an exception the predicate rejects is rethrown at once, and once maxRetryCount
 * retries have run, the next accepted failure is wrapped in RetryLimitExceededException. Delays
 * come from RetryDelay, roughly doubling per attempt and capped at maxDelay.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Synchronizer.Core.Exceptions;

namespace Synchronizer.Core
{
    public class RetryExponentialBackoffStrategy
    {
        /// <summary>
        /// Upper bound of the random multiplier, so each delay is scaled by a factor between 1.0
        /// and 1.1.
        /// </summary>
        private const double DefaultRandomFactor = 1.1;

        private const double DefaultExponentialBase = 2;

        private const int DefaultMaxRetryCount = 3;

        private static readonly TimeSpan DefaultCoefficient = TimeSpan.FromSeconds(1);
        
        private static readonly TimeSpan DefaultMaxDelay = TimeSpan.FromSeconds(5);

        private readonly TimeSpan maxDelay;

        private readonly Random random;

        private readonly int maxRetryCount;

        public RetryExponentialBackoffStrategy()
            : this(DefaultMaxDelay, DefaultMaxRetryCount)
        {
        }

        /// <summary>
        /// Zero is allowed for either argument: maxRetryCount 0 means a single attempt, and
        /// maxDelay zero makes every retry immediate.
        /// </summary>
        public RetryExponentialBackoffStrategy(TimeSpan maxDelay, int maxRetryCount)
        {
            if (maxDelay.TotalMilliseconds < 0)
            {
                throw new ArgumentOutOfRangeException($"{nameof(maxDelay)} should be nonnegative");
            }

            if (maxRetryCount < 0)
            {
                throw new ArgumentOutOfRangeException($"{nameof(maxRetryCount)} should be nonnegative");
            }

            this.maxDelay = maxDelay;
            this.maxRetryCount = maxRetryCount;
            this.random = new Random();
        }

        public async Task<TResult> ExecuteWithRetryAsync<TResult>(Func<Task<TResult>> operation, Func<Exception, bool> shouldRetry, CancellationToken cancellationToken)
        {
            int retryAttempt = 0;
            while (true)
            {
                try
                {
                    return await operation();
                }
                catch (Exception e)
                {
                    if (shouldRetry(e))
                    {
                        // With the default count of 3 the operation runs at most four times,
                        // because the check comes before the increment and so the fourth failure
                        // throws.
                        if (retryAttempt == this.maxRetryCount)
                        {
                            throw new RetryLimitExceededException("Retry limit exceeded", e);
                        }

                        retryAttempt++;
                        // With default settings, attempt 1 waits 1000 to 1100 ms and attempt 2
                        // waits 3000 to 3300 ms; attempt 3 would be 7000 to 7700 ms but is capped
                        // at 5000 ms.
                        var delay = this.RetryDelay(retryAttempt);
                        // Cancelling the token during a wait ends the loop with
                        // TaskCanceledException instead of another attempt; the operation itself
                        // is never given the token.
                        await Task.Delay(delay, cancellationToken);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        public async Task ExecuteWithRetryAsync(Func<int, Task> operation, Func<Exception, bool> shouldRetry, CancellationToken cancellationToken)
        {
            int retryAttempt = 0;
            while (true)
            {
                try
                {
                    // This overload passes the attempt number to the operation, 0 on the first
                    // call, so the operation can tell retries apart.
                    await operation(retryAttempt);
                    return;
                }
                catch (Exception e)
                {
                    if (shouldRetry(e))
                    {
                        if (retryAttempt == this.maxRetryCount)
                        {
                            throw new RetryLimitExceededException($"Retry limit exceeded! Max retry count: '{this.maxRetryCount}'", e);
                        }

                        retryAttempt++;
                        var delay = this.RetryDelay(retryAttempt);
                        await Task.Delay(delay, cancellationToken);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }

        // https://github.com/Azure/azure-storage-net/blob/master/Lib/ClassLibraryCommon/Core/Util/ExponentialRetry.cs
        public TimeSpan RetryDelay(int retryAttempt)
        {
            // use a randomization factor to spread out the exponential retry attempts of multiple clients.
            // sometimes, a client may exhibit bursty behavior resulting in many timed-out TCP connections.
            // without a randomization factor, the clients may all back-off and then retry at the same time.
            var deltaBackoff = (Math.Pow(DefaultExponentialBase, retryAttempt) - 1) * (1 + this.random.NextDouble() * (DefaultRandomFactor - 1.0));

            // return the smaller of the backoff interval calculated and the maximum backoff duration
            return TimeSpan.FromMilliseconds(Math.Min(DefaultCoefficient.TotalMilliseconds * deltaBackoff, this.maxDelay.TotalMilliseconds));
        }
    }
}
