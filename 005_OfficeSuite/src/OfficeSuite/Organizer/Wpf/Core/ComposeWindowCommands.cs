using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// The compose window's commands, one composite command each, which the window's views register
/// their own commands with. The window holds it as its "WindowCommands" resource.
/// </summary>
public class ComposeWindowCommands : IComposeWindowCommands
{
    public CompositeCommand Print { get; } = new CompositeCommand();

    public CompositeCommand Undo { get; } = new CompositeCommand();

    public CompositeCommand Redo { get; } = new CompositeCommand();

    public CompositeCommand Save { get; } = new CompositeCommand();

    public CompositeCommand Send { get; } = new CompositeCommand();

    public CompositeCommand InsertEmoji { get; } = new CompositeCommand();

    public CompositeCommand InsertAttachment { get; } = new CompositeCommand();

    public CompositeCommand InsertPicture { get; } = new CompositeCommand();

    public CompositeCommand InsertOnlinePicture { get; } = new CompositeCommand();

    public CompositeCommand InsertTable { get; } = new CompositeCommand();

    public CompositeCommand InsertLink { get; } = new CompositeCommand();

    public CompositeCommand EditLink { get; } = new CompositeCommand();

    public CompositeCommand OpenLink { get; } = new CompositeCommand();

    public CompositeCommand Unlink { get; } = new CompositeCommand();
}
