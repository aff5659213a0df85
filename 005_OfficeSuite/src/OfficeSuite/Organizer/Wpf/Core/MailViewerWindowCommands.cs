using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// The mail viewer window's commands, one composite command each, which the window's views register
/// their own commands with. The window holds it as its "WindowCommands" resource.
/// </summary>
public class MailViewerWindowCommands : IMailViewerWindowCommands
{
    public CompositeCommand Print { get; } = new CompositeCommand();

    public CompositeCommand Undo { get; } = new CompositeCommand();

    public CompositeCommand Redo { get; } = new CompositeCommand();

    public CompositeCommand Reply { get; } = new CompositeCommand();

    public CompositeCommand ReplyAll { get; } = new CompositeCommand();

    public CompositeCommand Forward { get; } = new CompositeCommand();

    public CompositeCommand ToggleRead { get; } = new CompositeCommand();

    public CompositeCommand MarkAsRead { get; } = new CompositeCommand();

    public CompositeCommand MarkAsUnread { get; } = new CompositeCommand();

    public CompositeCommand ToggleFlag { get; } = new CompositeCommand();

    public CompositeCommand MoveToJunk { get; } = new CompositeCommand();

    public CompositeCommand MoveTo { get; } = new CompositeCommand();

    public CompositeCommand Delete { get; } = new CompositeCommand();

    public CompositeCommand Archive { get; } = new CompositeCommand();

    public CompositeCommand PreviousMessage { get; } = new CompositeCommand();

    public CompositeCommand NextMessage { get; } = new CompositeCommand();

    public CompositeCommand SaveMessage { get; } = new CompositeCommand();

    public CompositeCommand CopyMessage { get; } = new CompositeCommand();
}
