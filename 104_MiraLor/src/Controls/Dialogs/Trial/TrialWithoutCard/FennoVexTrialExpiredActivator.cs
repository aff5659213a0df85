/*
 * Shows the no-card trial expired dialog for an account and records that it was shown. Activate
 * builds analytics flow data tagged with the trial-end notification source, opens the dialog
 * through the dialog service, then loads the account's stored dialog record or creates a new one,
 * increments its display count, stamps the current UTC time and saves the record back.
 */
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Settings;
using MiraLor.Utils.Analytics;
using System;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public class FennoVexTrialExpiredActivator(IDialogsService dialogsService, TrialExpiredDialogSettingsService settingsService) : ITrialExpiredActivator
{
    private readonly IDialogsService dialogsService = dialogsService;
    private readonly TrialExpiredDialogSettingsService settingsService = settingsService;

    public void Activate(string accountId)
    {
        var userFlowData = new GA4UserFlowData("No CC trial end", TriggeredBySource.no_cc_trial_end_notification);

        var dialogParameters = new TrialWithoutCardReminderDialogParameters(userFlowData, TriggeredBySource.no_cc_trial_end_notification);
        dialogsService.ShowTrialWithoutCardExpiredDialog(dialogParameters);

        if (!settingsService.TryGetDialogDataForUser(accountId, out TrialExpiredDialogData expiredDialogData))
        {
            expiredDialogData = new();
        }

        expiredDialogData.DisplayCount++;
        expiredDialogData.LastDisplay = DateTime.UtcNow;
        settingsService.TrySaveDialogData(accountId, expiredDialogData);
    }
}
