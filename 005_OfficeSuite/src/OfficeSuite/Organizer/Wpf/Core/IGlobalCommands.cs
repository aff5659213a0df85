/*
 * Application-wide composite commands for closing, acting on calendar events, creating events,
 * meetings and contacts, opening the address book and importing.
 */
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IGlobalCommands
{
    CompositeCommand Close { get; }

    CompositeCommand EditEvents { get; }

    CompositeCommand DeleteEvents { get; }

    CompositeCommand ReplyToEvents { get; }

    CompositeCommand ProposeNewTimeForEvents { get; }

    CompositeCommand ForwardEvents { get; }

    /// <summary>
    /// NewEvent, NewMeeting and NewOnlineMeeting are three separate composite commands, and each
    /// needs its own registered child commands.
    /// </summary>
    CompositeCommand NewEvent { get; }

    CompositeCommand NewMeeting { get; }

    CompositeCommand NewOnlineMeeting { get; }

    CompositeCommand NewContact { get; }

    CompositeCommand NewContactGroup { get; }

    CompositeCommand ViewEventInCalendar { get; }

    CompositeCommand ShowAddressBook { get; }

    CompositeCommand Import { get; }
}
