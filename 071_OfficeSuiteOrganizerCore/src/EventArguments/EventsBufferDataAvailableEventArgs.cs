/*
 * Event data with an untyped payload, which receivers must cast themselves.
 */
using System;
namespace OfficeSuite.Organizer.Core.EventArguments;

public class EventsBufferDataAvailableEventArgs : EventArgs
{
    public object Data { get; set; }
}
