using System;

namespace Firebase.Cloud.Messaging.Base
{
    /// <summary>
    /// How long to wait before the given attempt (counted from 1) to register or connect again.
    /// </summary>
    public interface IBackoffPolicy
    {
        TimeSpan RetryDelay(ulong attempt);
    }

    /// <summary>
    /// Waits 15 seconds before the first retry and twice as long before each next one, at most five
    /// minutes, each time shortened by up to half at random so that clients do not retry together.
    /// </summary>
    public class BackoffPolicy : IBackoffPolicy
    {
        private static readonly TimeSpan InitialDelay = TimeSpan.FromSeconds(15);
        private static readonly TimeSpan MaximumDelay = TimeSpan.FromMinutes(5);
        private readonly Random random = new Random();

        public TimeSpan RetryDelay(ulong attempt)
        {
            double delay = Math.Min(InitialDelay.TotalMilliseconds * Math.Pow(2, Math.Min(attempt, 32UL) - 1), MaximumDelay.TotalMilliseconds);
            double jitter;
            lock (random)
            {
                jitter = random.NextDouble() * 0.5;
            }

            return TimeSpan.FromMilliseconds(delay * (1 - jitter));
        }
    }
}
