/*
 * Collects the write-operation counts of cloud notifications and checks whether they form one
 * unbroken run between two given bounds.
 */
namespace Synchronizer.Core.Synchronization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class NotificationIndexes
    {
        private readonly List<long> indexes;

        public NotificationIndexes()
        {
            this.indexes = new List<long>();
        }

        public void Add(long index)
        {
            this.indexes.Add(index);
        }

        public void Clear()
        {
            this.indexes.Clear();
        }

        public bool Any()
        {
            return this.indexes.Any();
        }

        /// <summary>
        /// Sorts in place, then requires first equal to min, last equal to max, and each count one
        /// above the previous. {8,6,7} with 6..8 passes; a duplicate such as {6,6,7,8} fails.
        /// </summary>
        public bool AreInSerialInterval(long min, long max)
        {
            if (this.indexes.Count == 0)
            {
                return false;
            }

            this.indexes.Sort();
            var firstNotification = this.indexes.First();
            var lastNotification = this.indexes.Last();

            if (min != firstNotification || max != lastNotification)
            {
                return false;
            }
            
            for (var i = 0; i < this.indexes.Count - 1; i++)
            {
                if (this.indexes[i] + 1 != this.indexes[i + 1])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
