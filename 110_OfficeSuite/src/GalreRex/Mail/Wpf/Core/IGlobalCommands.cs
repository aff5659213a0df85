/*
 * Application-wide Prism composite commands for search, mail synchronization and closing.
 */
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IGlobalCommands
    {
        CompositeCommand Search { get; }
        CompositeCommand SyncMail { get; }
        CompositeCommand Close { get; }
    }
}
