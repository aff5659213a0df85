/*
 * Exposes the Prism composite command that is tied to the closing of the account settings window.
 */
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IAccountSettingsWindowCommands
    {
        CompositeCommand WindowClosing { get; }
    }
}
