/*
 * The Print, Undo and Redo commands shared by the compose, viewer and main window command sets.
 */
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IHtmlCommands
    {
        CompositeCommand Print { get; }
        CompositeCommand Undo { get; }
        CompositeCommand Redo { get; }
    }
}
