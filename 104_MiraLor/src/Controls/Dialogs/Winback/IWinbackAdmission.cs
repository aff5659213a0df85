/*
 * Changeable source that reports whether winback is enabled and whether it is active.
 */
using MiraLor.TagManager.Providers;

namespace MiraLor.Controls.Dialogs.Winback
{
    public interface IWinbackAdmission : IChangeable
    {
        bool IsWinbackEnabled { get; }

        bool IsInWinback { get; }
    }
}
