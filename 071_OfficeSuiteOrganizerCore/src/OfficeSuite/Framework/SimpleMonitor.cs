using System;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// Marks a block of work as running, so a re-entrant call can see it and step aside:
    /// using (monitor.Enter()) { ... } while other paths check Busy.
    /// </summary>
    public class SimpleMonitor : IDisposable
    {
        private int busyCount;

        public bool Busy => busyCount > 0;

        public IDisposable Enter()
        {
            busyCount++;
            return this;
        }

        public void Dispose()
        {
            busyCount--;
        }
    }
}
