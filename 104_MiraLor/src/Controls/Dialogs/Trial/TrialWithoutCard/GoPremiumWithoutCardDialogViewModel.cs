/*
 * View model for the go-premium dialog. On opening it takes flow data and the trigger from the
 * parameters, fills in the hint and flow labels, and reports that the hint was shown; its command
 * reports the click with the time since creation, closes this dialog and opens the multiple plans
 * dialog.
 */
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using QuareFen.Framework.Wpf.DialogService;
using Prism.Commands;
using System.Windows.Input;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
public class GoPremiumWithoutCardDialogViewModel : GoPremiumWithoutCardDialogBaseViewModel
{
    private readonly IDialogsService dialogService;
    private readonly AppMode.IApplicationMode applicationMode;
    private readonly IGA4Analytics analytics;
    private GA4UserFlowData userFlowData;
    private string userTrigger;

    public GoPremiumWithoutCardDialogViewModel(
        ITrialDialogData trialDialogData,
        IDialogsService dialogsService,
        AppMode.IApplicationMode applicationMode,
        IGA4Analytics analytics) : base(trialDialogData)
    {
        GoPremiumCommand = new DelegateCommand(GoPremium);
        dialogService = dialogsService;
        this.applicationMode = applicationMode;
        this.analytics = analytics;
    }

    public ICommand GoPremiumCommand { get; }

    /// <summary>
    /// If the parameters are not UserFlowDataParameters, both fields keep their earlier values,
    /// null on a first open, and the shown event is still tracked with that flow data.
    /// </summary>
    public override void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters is UserFlowDataParameters userParameters)
        {
            userFlowData = userParameters.UserFlowData;
            AddUserFlowDataIfMissing();
            userTrigger = userParameters.UserTrigger;
        }

        analytics.TrackPremiumHintShown(userFlowData);
    }

    private void GoPremium()
    {
        var timeSinceOpened = TimeOfCreationUtc.SinceUtcNow();
        analytics.TrackPremiumHintClicked(userFlowData, timeSinceOpened);

        // This dialog is asked to close with a null result before the plans dialog is requested.
        RaiseRequestClose(null);
        dialogService.ShowWpfMultiplePlansDialog(userTrigger, userFlowData);
    }

    private void AddUserFlowDataIfMissing()
    {
        userFlowData.TryAddHintType("Comparison table per module");

        // The flow label follows the current mode: a running no-card trial gives the during
        // variant, anything else the after variant.
        if (applicationMode.IsTrialWithoutCard)
        {
            userFlowData.TryAddFlow("upgrade_during_trial_no_cc");
        }
        else
        {
            userFlowData.TryAddFlow("upgrade_after_trial_no_cc");
        }
    }
}
