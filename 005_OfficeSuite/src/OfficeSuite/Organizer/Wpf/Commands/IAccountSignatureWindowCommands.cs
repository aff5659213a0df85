/*
 * Adds signature saving and picture and emoji insertion to the HTML command set, as composite
 * commands.
 */
using OfficeSuite.Organizer.Wpf.Core;
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Commands;

public interface IAccountSignatureWindowCommands : IHtmlCommands
{
    CompositeCommand SaveSignature { get; }

    CompositeCommand InsertPicture { get; }

    CompositeCommand InsertEmoji { get; }
}
