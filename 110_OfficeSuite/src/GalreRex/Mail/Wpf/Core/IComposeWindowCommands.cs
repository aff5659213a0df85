/*
 * Compose window commands: the shared HTML commands plus Save and Send.
 */
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IComposeWindowCommands : IHtmlCommands
    {
        CompositeCommand Save { get; }
        CompositeCommand Send { get; }
    }
}
