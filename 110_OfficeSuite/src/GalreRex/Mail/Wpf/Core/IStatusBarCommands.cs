/*
 * Status bar composite commands; only ShowActivity is declared.
 */
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IStatusBarCommands
    {
        CompositeCommand ShowActivity { get; }
    }
}
