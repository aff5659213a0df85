/*
 * Event data that carries a calendar operation's new state to observers.
 */
using OfficeSuite.Calendar.Core.Enums;
using System;

namespace OfficeSuite.Calendar.Core.EventArguments
{
    public class CalendarOperationStateChangedEventArgs : EventArgs
    {
        public CalendarOperationState State { get; set; }
    }
}
