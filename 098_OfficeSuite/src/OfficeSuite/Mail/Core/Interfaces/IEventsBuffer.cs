/*
 * Contract for a buffer that accepts data of any type and raises BufferedDataAvailable with the
 * collected items.
 */
using System;
using OfficeSuite.Mail.Core.EventArguments;

namespace OfficeSuite.Mail.Core.Interfaces
{
  public interface IEventsBuffer
  {
    event EventHandler<EventsBufferDataAvailableEventArgs> BufferedDataAvailable;

    void AddData<T>(T data);
  }
}
