using System;
using System.Windows.Input;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using Prism.Mvvm;

namespace MiraLor.ViewModels;

/// <summary>
/// The application's upgrade button: offered while the edition can be upgraded, labelled for a
/// trial while one is available, and opening the upgrader's premium offer.
/// </summary>
public class UpgradeButtonViewModel : BindableBase, IUpgradeButtonViewModel
{
    private readonly ITrialAvailability trialAvailability;
    private readonly IApplicationMode applicationMode;
    private bool isTrialAvailable;
    private bool isBusy;

    public UpgradeButtonViewModel(ITrialAvailability trialAvailability, IUpgrader upgrader, IApplicationMode applicationMode)
    {
        this.trialAvailability = trialAvailability;
        this.applicationMode = applicationMode;
        GoPremiumCommand = upgrader.GoPremiumCommand;
        isTrialAvailable = trialAvailability.IsTrialAvailable;

        trialAvailability.TrialAvailabilityChanged += (_, _) => IsTrialAvailable = trialAvailability.IsTrialAvailable;
        applicationMode.ModeChanged += (_, _) => RaisePropertyChanged(nameof(IsUpgradeAllowed));
    }

    public bool IsUpgradeAllowed => applicationMode.CanUpgrade;

    public bool IsTrialAvailable
    {
        get => isTrialAvailable;
        set => SetProperty(ref isTrialAvailable, value);
    }

    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    /// <summary>
    /// No setting chooses another colour for the button, so it keeps the default one.
    /// </summary>
    public bool IsUpgradeColorGreen { get; }

    public ICommand GoPremiumCommand { get; }
}
