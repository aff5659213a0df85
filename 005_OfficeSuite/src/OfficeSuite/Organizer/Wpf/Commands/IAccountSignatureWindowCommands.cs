using System.Diagnostics.CodeAnalysis;
using OfficeSuite.Organizer.Wpf.Core;
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Commands;

/// <summary>
/// Only declares commands, so it is left out of code coverage.
/// </summary>
[ExcludeFromCodeCoverage]
public interface IAccountSignatureWindowCommands : IHtmlCommands
{
    CompositeCommand SaveSignature { get; }

    CompositeCommand InsertPicture { get; }

    CompositeCommand InsertEmoji { get; }
}
