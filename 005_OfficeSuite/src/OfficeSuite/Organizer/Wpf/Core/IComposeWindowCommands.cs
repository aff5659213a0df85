/*
 * Composite commands that a compose window binds to, covering save, send, inserts and link
 * editing. Print, Undo and Redo come from IHtmlCommands, so an implementer must supply those too.
 */
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface IComposeWindowCommands : IHtmlCommands
{
    CompositeCommand Save { get; }
    CompositeCommand Send { get; }
    CompositeCommand InsertEmoji { get; }
    CompositeCommand InsertAttachment { get; }
    CompositeCommand InsertPicture { get; }
    CompositeCommand InsertOnlinePicture { get; }
    CompositeCommand InsertTable { get; }
    CompositeCommand InsertLink { get; }
    CompositeCommand EditLink { get; }
    CompositeCommand OpenLink { get; }
    CompositeCommand Unlink { get; }
}
