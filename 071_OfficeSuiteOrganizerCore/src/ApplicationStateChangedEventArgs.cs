/*
 * Carries the new application state to handlers of a state-change event.
 */
using System;
using OfficeSuite.Organizer.Core.Enums;

namespace OfficeSuite.Organizer.Core
{
    public class ApplicationStateChangedEventArgs : EventArgs
    {
        public ApplicationState State { get; set; }
    }
}
