/*
 * Minimum and maximum bounds as editable strings, each with a not-auto flag and a command that
 * resets it.
 */
using System.Windows.Input;

namespace MiraLor.Controls
{
    public interface IBoundsProperties
    {
        bool SupportsBounds { get; }

        string MinimumBound { get; set; }

        bool IsMinimumBoundNotAuto { get; }

        ICommand ResetMinimumBoundCommand { get; }

        string MaximumBound { get; set; }

        bool IsMaximumBoundNotAuto { get; }

        ICommand ResetMaximumBoundCommand { get; }
    }
}
