/*
 * Counts busy periods and sets the window's IsBusy flag only when the count leaves or returns to
 * zero, so nested or overlapping operations show one busy state. Increments and decrements must
 * pair up.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class BusyCursorMonitor : System.Windows.DependencyObject, IBusyMonitor, IBusySwitch
    {
        private int busyCounter;
        private object syncRoot = new object();

        public BusyCursorMonitor(IBusyWindow window)
        {
            Window = window;
        }

        public void IncrementBusyCounter()
        {
            lock (syncRoot)
            {
                if (busyCounter == 0)
                {
                    Window.IsBusy = true;
                }

                busyCounter++;
            }
        }

        public void DecrementBusyCounter()
        {
            lock (syncRoot)
            {
                busyCounter--;

                if (busyCounter == 0)
                {
                    Window.IsBusy = false;
                }
            }
        }

        private IBusyWindow Window { get; set; }

        /// <summary>
        /// Each read creates a BusyState, which increments at once; dispose it, for example in a
        /// using block, to end that busy period.
        /// </summary>
        public IDisposable SetBusyState => new BusyState(this);
    }
}
