/*
 * Composite commands that an appointment window binds to. It declares its own Print, Undo and Redo
 * rather than deriving from IHtmlCommands.
 */
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IAppointmentWindowCommands
{
    CompositeCommand Save { get; }
    CompositeCommand Discard { get; }
    CompositeCommand ToggleMeeting { get; }
    CompositeCommand Forward { get; }
    CompositeCommand InsertLink { get; }
    CompositeCommand Undo { get; }
    CompositeCommand Redo { get; }
    CompositeCommand Print { get; }
}
