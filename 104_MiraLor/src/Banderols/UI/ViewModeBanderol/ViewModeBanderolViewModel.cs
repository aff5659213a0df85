/*
 * Banderol for view-only mode. Its message includes the trial length when a trial is available,
 * and its EnableEditingCommand runs the upgrader's GoPremiumCommand with the view-mode banderol as
 * the source.
 */
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using QuareFen.Localization.Resources;
using Prism.Commands;
using System.Windows.Input;

namespace MiraLor.Banderols.UI.ViewModeBanderol;

public class ViewModeBanderolViewModel : BanderolViewModel
{
    private readonly IUpgrader upgrader;

    public ViewModeBanderolViewModel(bool isTrialAvailable, IUpgrader upgrader, int trialPeriod)
    {
        this.upgrader = upgrader;
        BanderolMessage = isTrialAvailable 
            ? string.Format(SharedStrings.ViewModeBanderolMessageWithTrial, trialPeriod) 
            : SharedStrings.ViewModeBanderolMessageWithoutTrial;
        InitCommands();
    }
    
    /// <summary>
    /// Always uses the no-trial message, so the trial period of 0 is never shown.
    /// </summary>
    public ViewModeBanderolViewModel(IUpgrader upgrader) : this(false, upgrader, 0) 
    {
    }

    public ICommand EnableEditingCommand { get; private set; }

    public string BanderolMessage { get; }

    private void InitCommands()
    {
        EnableEditingCommand = new DelegateCommand(EnableEditing);
    }

    private void EnableEditing()
    {
        upgrader.GoPremiumCommand.Execute(TriggeredBySource.viewmode_banderol);
    }
}
