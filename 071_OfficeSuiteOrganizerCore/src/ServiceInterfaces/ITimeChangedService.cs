/*
 * Exposes three argument-free events for subscribers: one for minute changes, one for hour changes
 * and one for date changes.
 */
using System;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface ITimeChangedService
    {
        event EventHandler<EventArgs> MinuteChanged;
        event EventHandler<EventArgs> HourChanged;
        event EventHandler<EventArgs> DateChanged;
    }
}
