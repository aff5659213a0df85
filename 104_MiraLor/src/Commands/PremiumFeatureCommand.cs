using System;
using System.Windows.Input;
using MiraLor.LockedFeatures;

namespace MiraLor.Commands;

/// <summary>
/// Runs a command only when the feature it belongs to is open to the user: when the user's plan
/// locks the feature, the locked-feature dialog is shown instead, and the command runs only if the
/// user goes on from it.
/// </summary>
public class PremiumFeatureCommand : ICommand
{
    private readonly ICommand command;
    private readonly string featureId;

    public PremiumFeatureCommand(ICommand command, string featureId)
    {
        this.command = command;
        this.featureId = featureId;
    }

    public event EventHandler CanExecuteChanged
    {
        add { command.CanExecuteChanged += value; }
        remove { command.CanExecuteChanged -= value; }
    }

    public bool CanExecute(object parameter)
    {
        return command.CanExecute(parameter);
    }

    public void Execute(object parameter)
    {
        LockedFeatureDialogResult result = EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(featureId);
        if (!result.IsDisplayed || result.Continue)
            command.Execute(parameter);
    }
}
