using System;
using System.Threading.Tasks;
using Synchronizer.Core.Exceptions;

namespace Synchronizer.Core.Pending
{
    /// <summary>
    /// Counts the attempts made through it; once the allowed number is used up, every further attempt
    /// throws AttempLimitExceededException without running.
    /// </summary>
    public class AttemptLimiter
    {
        private readonly long maxAttemptNumber;
        private long attempts;

        public AttemptLimiter(long maxAttemptNumber)
        {
            this.maxAttemptNumber = maxAttemptNumber;
        }

        public Task MadeAttempt(Func<Task> attempt)
        {
            if (this.attempts >= this.maxAttemptNumber)
            {
                throw new AttempLimitExceededException($"All {this.maxAttemptNumber} attempts are used up.");
            }

            this.attempts++;
            return attempt();
        }
    }
}
