using System;
using System.Threading.Tasks;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// Splits a count of items into runs of at most batchSize and calls the action once a run,
    /// with the run's start index and size.
    /// </summary>
    public class Batch
    {
        private readonly int batchSize;
        private readonly int count;

        public Batch(int batchSize, int count)
        {
            this.batchSize = batchSize;
            this.count = count;
        }

        public void ExecuteBatch(Action<int, int> action)
        {
            for (int startIndex = 0; startIndex < count; startIndex += batchSize)
            {
                action(startIndex, Math.Min(batchSize, count - startIndex));
            }
        }

        /// <summary>
        /// As ExecuteBatch, awaiting each run before the next starts.
        /// </summary>
        public async Task ExecuteBatchAsync(Func<int, int, Task> action)
        {
            for (int startIndex = 0; startIndex < count; startIndex += batchSize)
            {
                await action(startIndex, Math.Min(batchSize, count - startIndex));
            }
        }
    }
}
