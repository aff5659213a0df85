using OfficeSuite.Organizer.Wpf.Commands;
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// The signature window's commands, one composite command each, which the window's views register their own
/// commands with. The window holds it as its "WindowCommands" resource.
/// </summary>
public class AccountSignatureWindowCommands : IAccountSignatureWindowCommands
{
    public CompositeCommand Print { get; } = new CompositeCommand();

    public CompositeCommand Undo { get; } = new CompositeCommand();

    public CompositeCommand Redo { get; } = new CompositeCommand();

    public CompositeCommand SaveSignature { get; } = new CompositeCommand();

    public CompositeCommand InsertPicture { get; } = new CompositeCommand();

    public CompositeCommand InsertEmoji { get; } = new CompositeCommand();
}
