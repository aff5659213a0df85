using System;
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Organizer.Core
{
    /// <summary>
    /// Present events of background services on their registered main thread.
    /// </summary>
    internal class MainThreadEventsScheduler
    {
        readonly IDispatcher uiDispatcher;
        readonly IEventsBuffer eventsBuffer;

        /// <summary>
        /// True while a chunk run is queued on the dispatcher, so at most one is ever pending. It
        /// is read and written only under the buffer lock.
        /// </summary>
        bool eventBufferExecutionScheduled;

        /// <summary>
        /// Set when an event is added on the UI thread, so that a following ExecuteBufferedEvents
        /// on that thread drains synchronously.
        /// </summary>
        bool shouldExecuteBufferedEventsOnTheMainThread;
        public event EventHandler<IReadOnlyList<object>> EventsAvailable;

        public MainThreadEventsScheduler(IDispatcher dispatcher, IEventsBuffer eventsBuffer)
        {
            uiDispatcher = dispatcher;
            this.eventsBuffer = eventsBuffer;
        }

        /// <summary>
        /// Add to the buffer for execution on the main thread. The event will be raised action on the dispatcher thread.
        /// </summary>
        /// <param name="_event">The event to put in the buffer.</param>
        public void AddToEventsBuffer(object _event)
        {
            if (uiDispatcher.CheckAccess())
            {
                shouldExecuteBufferedEventsOnTheMainThread = true;
            }

            // A null event is not queued, but the UI-thread flag above has already been set.
            if (_event != null)
            {
                lock (eventsBuffer)
                {
                    eventsBuffer.AddToBuffer(_event);
                }
            }
        }

        /// <summary>
        /// Ensures that buffered events are executed async on the dispatcher thread 
        /// or syncronous if we are already on the thread.
        /// </summary>
        public void ExecuteBufferedEvents()
        {
            // On the UI thread, everything is drained now, but only if something was added from
            // this thread since the last run. Otherwise this call does nothing and already
            // scheduled chunks deliver later.
            if (uiDispatcher.CheckAccess())
            {
                if (shouldExecuteBufferedEventsOnTheMainThread)
                    RaiseAllBufferedEvents();
            }
            else
            {
                // From other threads, one chunk run is queued unless one is already pending.
                lock (eventsBuffer)
                {
                    if (!eventBufferExecutionScheduled)
                        ScheduleRaiseChunkOfBufferedEventsOnDispatcherThread();
                }
            }
        }

        void RaiseChunkOfBufferedEvents()
        {
            // Chunks of 200 keep each idle callback short. The remainder is rescheduled after each
            // chunk is delivered.
            RaiseBufferedEvents(200);
        }

        void RaiseAllBufferedEvents()
        {
            RaiseBufferedEvents();
        }

        void RaiseBufferedEvents(int chunkSize = -1)
        {
            ///Ensure that following call will asynchronous if on dispatcher thread
            shouldExecuteBufferedEventsOnTheMainThread = false;

            IReadOnlyList<object> eventsToExecute;
            lock (eventsBuffer)
            {
                eventBufferExecutionScheduled = false;
                eventsToExecute              = eventsBuffer.GetEventsFromQueue(chunkSize);
            }

            if (eventsToExecute.Count > 0)
            {
                // Handlers run outside the lock, so other threads can keep adding events while
                // they run.
                EventsAvailable?.Invoke(this, eventsToExecute);

                lock (eventsBuffer)
                {
                    //case: new events arrived, so we would schedule next chunk
                    //just prior check before scheduling for efficiency
                    if (eventsBuffer.HasEvents && !eventBufferExecutionScheduled)
                        ScheduleRaiseChunkOfBufferedEventsOnDispatcherThread();
                }
            }
        }

        void ScheduleRaiseChunkOfBufferedEventsOnDispatcherThread()
        {
            eventBufferExecutionScheduled = true;
            // ApplicationIdle lets higher-priority dispatcher work run first.
            uiDispatcher?.InvokeAsync(RaiseChunkOfBufferedEvents, DispatcherPriority.ApplicationIdle);
        }
    }
}
