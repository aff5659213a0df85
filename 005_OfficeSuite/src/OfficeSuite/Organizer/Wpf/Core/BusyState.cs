/*
 * Marks one busy period: the constructor increments the monitor's counter and Dispose decrements
 * it, so each instance should be disposed exactly once.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class BusyState : IDisposable
    {
        private readonly IBusyMonitor busyMonitor;

        public BusyState(IBusyMonitor busyMonitor)
        {
            this.busyMonitor = busyMonitor;

            busyMonitor.IncrementBusyCounter();
        }

        public void Dispose()
        {
            busyMonitor.DecrementBusyCounter();
        }
    }
}
