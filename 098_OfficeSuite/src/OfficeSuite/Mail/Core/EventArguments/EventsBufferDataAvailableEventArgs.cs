/*
 * Event data that carries the buffered items delivered by IEventsBuffer's BufferedDataAvailable
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Core.EventArguments
{
  public class EventsBufferDataAvailableEventArgs : EventArgs
  {
    public IEnumerable<object> Data { get; set; }
  }
}
