/*
 * Collects items pushed from any thread into one list per item type and, 50 ms after the first
 * item of a quiet period, hands them all at once to BufferedDataAvailable subscribers on a timer
 * thread. AddData stores the item under dataLock and arms a one-shot timer when none is pending.
 * The tick disarms the timer, swaps out the accumulated lists and raises the event with a snapshot
 * of the handler. Subscriptions use a separate lock, so the data lock is never held while handlers
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.EventArguments;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core
{
    internal class EventsBuffer : IEventsBuffer
    {
        private readonly object eventLock = new object();
        private readonly object dataLock = new object();

        private readonly System.Threading.Timer eventTimer;

        private readonly ILogger logger;
        private readonly int bufferPeriod; // ms
        private AtomicBoolean isTimerRunning = new AtomicBoolean(false);

        /// <summary>
        /// Each key is an item type and each value a List of that type, held as object so lists of
        /// different element types share one dictionary.
        /// </summary>
        private readonly Dictionary<Type, object> accumulatedData = new Dictionary<Type, object>();

        /// <summary>
        /// Starts as a no-op handler, so the field is not null before the first subscription.
        /// </summary>
        private EventHandler<EventsBufferDataAvailableEventArgs> dataAvailable = (a, c) => { };
        public event EventHandler<EventsBufferDataAvailableEventArgs> BufferedDataAvailable
        {
            add
            {
                lock (eventLock)
                {
                    this.dataAvailable += value;
                }
            }
            remove
            {
                lock (eventLock)
                {
                    this.dataAvailable -= value;
                }
            }
        }

        public EventsBuffer(ILogger logger)
        {
            // Created disarmed; it fires only after StartTimer calls Change with a finite due
            // time.
            this.eventTimer = new System.Threading.Timer(this.OnEventTimerTick, null, Timeout.Infinite, Timeout.Infinite);
            this.logger = logger;
            this.bufferPeriod = 50;
        }

        private void StartTimer()
        {
            this.isTimerRunning.SetValue(true);
            // Period Infinite makes each arming a single tick, fired once after bufferPeriod.
            this.eventTimer.Change(bufferPeriod, Timeout.Infinite);
        }
        
        public void AddData<T>(T data)
        {
            lock(dataLock)
            {
                if(accumulatedData.ContainsKey(typeof(T)))
                {
                    if(accumulatedData[typeof(T)] is List<T> list)
                    {
                        list.Add(data);
                    }
                }
                else
                {
                    var list = new List<T>();
                    list.Add(data);

                    accumulatedData.Add(typeof(T), list);
                }
            }

            // Only the first add of a window arms the timer, so a steady stream of adds does not
            // keep pushing the tick back; adds at 0, 30 and 45 ms are all delivered by the tick at
            // about 50 ms.
            if(!isTimerRunning.Value)
            {
                StartTimer();
            }
        }

        private void OnEventTimerTick(object state)
        {
            // Cleared before the data is taken, and after the timer is stopped, so that an add
            // that arms the timer in between is not cancelled. An add arriving while handlers run
            // then opens a new window instead of waiting for the next one.
            eventTimer.Change(Timeout.Infinite, Timeout.Infinite);
            this.isTimerRunning.SetValue(false);

            EventHandler<EventsBufferDataAvailableEventArgs> ev = null;
            IEnumerable<object> accData = null;

            lock(dataLock)
            {
                // The array holds one list per type, not one entry per item; Clear then makes
                // later adds start fresh lists instead of touching the ones being handed out.
                accData = accumulatedData.Values.ToArray();

                accumulatedData.Clear();
            }

            lock(eventLock)
            {
                ev = this.dataAvailable;
            }

            // Count here is the number of distinct item types gathered in this window.
            if (accData != null && accData.Count() > 0 && ev != null)
            {
                ev(this, new EventsBufferDataAvailableEventArgs() { Data = accData });
            }
        }
    }
}
