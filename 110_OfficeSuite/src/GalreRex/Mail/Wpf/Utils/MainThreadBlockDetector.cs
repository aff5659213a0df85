/*
 * Sets up two 10 ms timers that share a stopwatch. A DispatcherTimer at Send priority on the
 * application dispatcher restarts it, so it advances only while the UI thread is not servicing
 * that timer. A thread-pool Timer reads its elapsed milliseconds under the same lock. Start must
 * run after Application.Current exists.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using GalreRex.Framework;
using OfficeSuite.Framework;

namespace GalreRex.Mail.Wpf.Utils
{
    public class MainThreadBlockDetector
    {
        /// <summary>
        /// The static field keeps a reference to the thread-pool timer after Start returns.
        /// </summary>
        private static Timer timer;
        private readonly ILogger logger;

        public MainThreadBlockDetector(ILogger logger)
        {
            this.logger = logger;
        }

        public void Start(int maxFreezeTimeInMilliseconds = 100)
        {
            var stopWatch = new System.Diagnostics.Stopwatch();
            
            var dispatcherTimer = new DispatcherTimer(
                TimeSpan.FromMilliseconds(10),
                DispatcherPriority.Send,
                (sender, args) =>
                {
                    // The lock keeps the restart and the read from the other thread from
                    // interleaving on the shared stopwatch.
                    lock (stopWatch)
                    {
                        stopWatch.Restart();
                    }
                }, Application.Current.Dispatcher);

            // This callback runs on a thread-pool thread, starting immediately and then every 10
            // ms.
            timer = new Timer(state =>
                {
                    lock (stopWatch)
                    {
                        var elapsedMilliseconds = stopWatch.ElapsedMilliseconds;
                    }
                },
                null,
                TimeSpan.FromMilliseconds(0),
                TimeSpan.FromMilliseconds(10));
        }
    }
}
