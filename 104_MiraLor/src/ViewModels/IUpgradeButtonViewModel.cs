/*
 * Exposes upgrade and trial flags, a settable busy flag, and a premium command.
 */
using System.Windows.Input;

namespace MiraLor.ViewModels;

public interface IUpgradeButtonViewModel
{
    bool IsUpgradeAllowed { get; }

    bool IsTrialAvailable { get; set; }

    bool IsBusy { get; set; }

    ICommand GoPremiumCommand { get; }
}
