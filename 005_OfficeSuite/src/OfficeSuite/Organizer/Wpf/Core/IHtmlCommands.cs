/*
 * Print, Undo and Redo composite commands, inherited by the compose, mail viewer and main window
 * command interfaces.
 */
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IHtmlCommands
{
    CompositeCommand Print { get; }
    CompositeCommand Undo { get; }
    CompositeCommand Redo { get; }
}
