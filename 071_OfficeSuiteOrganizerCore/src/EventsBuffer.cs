/*
 * Queues event objects for batched retrieval and, separately, passes data straight to
 * BufferedDataAvailable subscribers. Queue<T> is not thread-safe, so concurrent callers need their
 * own locking.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Core.Interfaces;
using System;
using System.Threading;

namespace OfficeSuite.Organizer.Core
{
    public class EventsBuffer : IEventsBuffer
    {
        private Queue<object> buffer = new Queue<object>();
        public event EventHandler<object> BufferedDataAvailable;

        public void AddData<T>(T data) 
        {
            // Volatile.Read takes one snapshot of the delegate, so an unsubscribe between the null
            // check and Invoke cannot throw. This data is not queued.
            Volatile.Read(ref BufferedDataAvailable)?.Invoke(this, data);
        }

        public void AddToBuffer(object _event)
        {
            buffer.Enqueue(_event);
        }

        public bool HasEvents => buffer.Count > 0;

        public IReadOnlyList<object> GetEventsFromQueue(int maxNumberOfEvents)
        {
            IReadOnlyList<object> eventsCopy;
            // Zero or a negative count drains the whole queue. Otherwise at most that many items
            // are dequeued: asking for 200 with 450 queued returns 200 and leaves 250.
            if (maxNumberOfEvents <= 0)
            {
                eventsCopy = buffer.ToArray();
                buffer.Clear();
            }
            else
            {
                int numberOfEvents = 0;
                List<object> chunk = new List<object>(maxNumberOfEvents);
                while (buffer.Count > 0 && numberOfEvents++ < maxNumberOfEvents)
                {
                    chunk.Add(buffer.Dequeue());
                }

                eventsCopy = chunk;
            }

            return eventsCopy ?? Array.Empty<object>();
        }
    }
}
