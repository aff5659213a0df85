/*
 * Composite commands that a mail viewer window binds to: replying and forwarding, read and flag
 * state, moving and deleting, stepping between messages, and saving or copying the message. Print,
 * Undo and Redo are inherited from IHtmlCommands.
 */
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IMailViewerWindowCommands : IHtmlCommands
{
    CompositeCommand Reply { get; }
    CompositeCommand ReplyAll { get; }
    CompositeCommand Forward { get; }

    CompositeCommand ToggleRead { get; }
    CompositeCommand MarkAsRead { get; }
    CompositeCommand MarkAsUnread { get; }
    CompositeCommand ToggleFlag { get; }

    CompositeCommand MoveToJunk { get; }
    CompositeCommand MoveTo { get; }
    CompositeCommand Delete { get; }
    CompositeCommand Archive { get; }

    CompositeCommand PreviousMessage { get; }
    CompositeCommand NextMessage { get; }

    CompositeCommand SaveMessage { get; }
    CompositeCommand CopyMessage { get; }
}
