using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// The application's global commands, one composite command each, which the shells' and windows' own
/// commands register with.
/// </summary>
public class GlobalCommands : IGlobalCommands
{
    public CompositeCommand Close { get; } = new CompositeCommand();

    public CompositeCommand EditEvents { get; } = new CompositeCommand();

    public CompositeCommand DeleteEvents { get; } = new CompositeCommand();

    public CompositeCommand ReplyToEvents { get; } = new CompositeCommand();

    public CompositeCommand ProposeNewTimeForEvents { get; } = new CompositeCommand();

    public CompositeCommand ForwardEvents { get; } = new CompositeCommand();

    public CompositeCommand NewEvent { get; } = new CompositeCommand();

    public CompositeCommand NewMeeting { get; } = new CompositeCommand();

    public CompositeCommand NewOnlineMeeting { get; } = new CompositeCommand();

    public CompositeCommand NewContact { get; } = new CompositeCommand();

    public CompositeCommand NewContactGroup { get; } = new CompositeCommand();

    public CompositeCommand ViewEventInCalendar { get; } = new CompositeCommand();

    public CompositeCommand ShowAddressBook { get; } = new CompositeCommand();

    public CompositeCommand Import { get; } = new CompositeCommand();
}
