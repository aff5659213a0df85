/*
 * Carries the information about a newly added activity to event handlers.
 */
using System;
using OfficeSuite.Organizer.Core.Messages;

namespace OfficeSuite.Organizer.Core
{
    public class ActivityAddedEventArgs : EventArgs
    {
        public ActivityInfo ActivityInfo { get; set; }
    }
}
