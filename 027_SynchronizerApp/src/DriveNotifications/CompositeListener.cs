/*
 * Combines two push-notification listeners and measures how well they agree, while forwarding only
 * PubNub notifications to its own subscribers. Each notification's write-operation count acts as a
 * key: if the other channel already holds that key, it is removed as matched; otherwise the key is
 * stored with its arrival time. All dictionary work runs on the main dispatcher, so the two
 * handlers and the timer callback never touch the dictionaries at the same time. A one-shot timer,
 * started in the constructor, wakes after 12 hours or after 10 minutes, reports unmatched PubNub
 * keys once they have gone stale, and reschedules itself.
 */
using QuareFen.Core.Contracts.Interfaces;

using MiraLor.Utils.Analytics;

using Synchronizer.Drive.Notification;
using Synchronizer.Drive.Notification.EventArguments;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Timer = System.Timers.Timer;

namespace SynchronizerApp.DriveNotifications
{
    public class CompositeListener : MSCNotificationListener
    {
        /// <summary>
        /// Analyzer period used once no unmatched key is younger than ten minutes; after stale data
        /// is cleared, the timer waits this long.
        /// </summary>
        private const long pubNubOnlyInterval = 12 * 60 * 60 * 1000; // 12 hours
        private const long defaultInterval = 10 * 60 * 1000;         // 10 minutes
        private const int resortThreshold = 10 * 60 * 1000;       // 10 minutes
        /// <summary>
        /// Cap on one dictionary's size; going past it drops the oldest batchToRemove entries, so
        /// 1,001 entries become 901.
        /// </summary>
        private const int maxLimit = 1_000;
        private const int batchToRemove = 100;

        private readonly IDispatcher mainDispatcher;
        private readonly PubNubListener pubNubListener;
        private readonly FirebaseListener firebaseListener;
        private readonly IAnalytics analytics;

        /// <summary>
        /// Keys seen on one channel but not yet on the other, each with its UTC arrival time; these
        /// are touched only inside main-dispatcher callbacks.
        /// </summary>
        private Dictionary<long, DateTime> pubNubMessages;
        private Dictionary<long, DateTime> firebaseMessages;
        private readonly Timer periodicAnalyzer;

        public CompositeListener(IDispatcher mainDispatcher, PubNubListener pubNubListener, FirebaseListener firebaseListener, IAnalytics analytics, ILogger logger)
            : base(logger)
        {
            firebaseMessages = new Dictionary<long, DateTime>();
            pubNubMessages = new Dictionary<long, DateTime>();

            this.mainDispatcher = mainDispatcher;

            this.pubNubListener = pubNubListener;
            this.pubNubListener.NotificationReceived += PubNubListenerNotificationReceived;
            this.pubNubListener.ConnectedChanged += PubNubListenerConnectedChanged;

            this.firebaseListener = firebaseListener;
            this.firebaseListener.NotificationReceived += FirebaseListenerNotificationReceived;

            this.analytics = analytics;


            // AutoReset is off, so the timer fires once per Start; Analyze restarts it, which lets
            // each run choose the next interval.
            periodicAnalyzer = new Timer();
            periodicAnalyzer.Elapsed += Analyze;
            periodicAnalyzer.AutoReset = false;
            periodicAnalyzer.Interval = pubNubOnlyInterval;
            periodicAnalyzer.Start();

        }

        /// <summary>
        /// Starts both underlying listeners; the analyzer timer is independent of this and has run
        /// since construction.
        /// </summary>
        public override void Start()
        {
            pubNubListener.Start();
            firebaseListener.Start();
        }

        public override void Stop()
        {
            pubNubListener.Stop();
            firebaseListener.Stop();
        }


        private bool disposed;


        /// <summary>
        /// The disposed flag turns repeated calls into no-ops; the timer is stopped before it is
        /// disposed, and the base dispose runs exactly once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    pubNubListener.Dispose();
                    firebaseListener.Dispose();
                    periodicAnalyzer.Stop();
                    periodicAnalyzer.Dispose();
                }

                disposed = true;
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Strictly greater: an entry exactly minAge old does not count. With minAge 600000 ms, an
        /// entry 10 minutes and 1 ms old counts as older.
        /// </summary>
        private bool IsOlderThan(DateTime timestamps, DateTime now, double minAge)
        {
            return now - timestamps > TimeSpan.FromMilliseconds(minAge);
        }

        /// <summary>
        /// Elapsed fires on a timer thread, so the work is queued to the main dispatcher, which
        /// owns the dictionaries.
        /// </summary>
        private void Analyze(object sender, ElapsedEventArgs e)
        {
            mainDispatcher.InvokeAsync(() => {
                DateTime now = DateTime.UtcNow;

                // All() is true for an empty dictionary, so with no pending keys on either side
                // this counts as expired and the long interval is chosen.
                bool bothSessionsExpired = firebaseMessages.All(kvp => IsOlderThan(kvp.Value, now, defaultInterval)) && pubNubMessages.All(kvp => IsOlderThan(kvp.Value, now, defaultInterval));

                if (bothSessionsExpired)
                {
                    // Only leftover PubNub keys, which Firebase never matched within ten minutes,
                    // trigger the analytics event; leftover Firebase keys are cleared without a
                    // report.
                    if (pubNubMessages.Count > 0)
                    {
                        analytics.TrackDriveMorePubNub();
                    }
                    periodicAnalyzer.Interval = pubNubOnlyInterval;
                    ClearData();
                }
                else
                {
                    // Recent unmatched keys exist, so they are kept and the check repeats in ten
                    // minutes.
                    periodicAnalyzer.Interval = defaultInterval;
                }
                // The restart is needed on every path because AutoReset is off; without it the
                // analyzer would stop after one run.
                periodicAnalyzer.Start();
            });
        }

        private void ClearData()
        {
            firebaseMessages.Clear();
            pubNubMessages.Clear();
        }

        /// <summary>
        /// Connection state mirrors the PubNub listener alone; Firebase connectivity never changes
        /// IsConnected.
        /// </summary>
        private void PubNubListenerConnectedChanged(object sender, Synchronizer.Common.EventArguments.ConnectedChangedEventArgs e)
        {
            IsConnected = e.IsConnected;
        }

        private void FirebaseListenerNotificationReceived(object sender, PushInfoEventArg e)
        {
            // The time is taken before dispatching, so a delay in the dispatcher queue does not
            // make the entry look younger.
            DateTime timestamp = DateTime.UtcNow;
            mainDispatcher.InvokeAsync(() =>
            {
                // Firebase notifications only feed the comparison: each one cancels a waiting
                // PubNub key or is recorded, and none is forwarded.
                ShrinkОrEnlarge(pubNubMessages, firebaseMessages, e.WriteOperationsCount, timestamp);

                if (firebaseMessages.Count > maxLimit)
                {
                    RemoveOldest(firebaseMessages);
                }
            });
        }

        private void PubNubListenerNotificationReceived(object sender, PushInfoEventArg e)
        {
            DateTime timestamp = DateTime.UtcNow;
            mainDispatcher.InvokeAsync(() =>
            {
                ShrinkОrEnlarge(firebaseMessages, pubNubMessages, e.WriteOperationsCount, timestamp);

                if (pubNubMessages.Count > maxLimit)
                {
                    RemoveOldest(pubNubMessages);
                }
            });

            // Raised right away on the listener's thread, not through the dispatcher, so it does
            // not wait for the queued bookkeeping.
            OnNotificationReceived(e);
        }

        /// <summary>
        /// Sorts by arrival time and removes up to 100 of the oldest entries; ToList takes the
        /// selection first, because removing from a dictionary while enumerating it throws.
        /// </summary>
        private void RemoveOldest(Dictionary<long, DateTime> messages)
        {
            foreach (var kvp in messages.OrderBy(kvp => kvp.Value).Take(batchToRemove).ToList())
            {
                messages.Remove(kvp.Key);
            }
        }

        /// <summary>
        /// A key found in toShrink counts as a match and is removed; otherwise it is added to
        /// toEnlarge, or overwritten there, so a repeated unmatched key keeps only its latest
        /// arrival time.
        /// </summary>
        private void ShrinkОrEnlarge(Dictionary<long, DateTime> toShrink, Dictionary<long, DateTime> toEnlarge, long key, DateTime timestamp)
        {
            if (toShrink.ContainsKey(key))
            {
                toShrink.Remove(key);
            }
            else
            {
                toEnlarge[key] = timestamp;
            }
        }
    }
}
