/*
 * Mail viewer window commands: the shared HTML set plus reply, forward, read and flag toggles,
 * moves, delete, archive, save, and navigation to the previous or next message.
 */
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IMailViewerWindowCommands : IHtmlCommands
    {
        CompositeCommand Reply { get; }
        CompositeCommand ReplyAll { get; }
        CompositeCommand Forward { get; }
        CompositeCommand ToggleRead { get; }
        CompositeCommand ToggleFlag { get; }
        CompositeCommand MoveToJunk { get; }
        CompositeCommand MoveTo { get; }
        CompositeCommand Delete { get; }
        CompositeCommand Archive { get; }
        CompositeCommand PreviousMessage { get; }
        CompositeCommand NextMessage { get; }
        CompositeCommand SaveMessage { get; }
    }
}
