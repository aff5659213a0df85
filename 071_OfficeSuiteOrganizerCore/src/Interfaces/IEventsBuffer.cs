using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Buffers events and lets consumers drain them in batches.
    /// </summary>
    public interface IEventsBuffer
    {
        /// <summary>
        /// Raised when buffered data is available to read.
        /// </summary>
        event EventHandler<object> BufferedDataAvailable;

        void AddData<T>(T data);

        //if buffer is not empty, has to raise BufferedDataAvailable event
        void AddToBuffer(object _event);

        /// <summary>
        /// Indicates whether the buffer holds any events.
        /// </summary>
        bool HasEvents { get; }

        /// <summary>
        /// Removes at most maxNumberOfEvents events from the queue and returns them.
        /// </summary>
        IReadOnlyList<object> GetEventsFromQueue(int maxNumberOfEvents);
    }
}
