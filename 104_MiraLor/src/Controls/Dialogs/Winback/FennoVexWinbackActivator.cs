/*
 * Opens win-back dialogs when admission rules allow. The extend-license path needs winback to be
 * enabled and a latest expiring subscription; it turns the days left into a severity and shows the
 * extend-license dialog with analytics flow data and trial availability. The promo path only
 * checks whether the user is in winback and then shows the promo dialog. Both return silently when
 * their condition fails.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia.Data;
using MiraLor.AppMode;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.WinBack;
using System;
using MiraLor.Banderols.UI.ExtendLicenseBanderol;
using MiraLor.Controls.Dialogs.Trial;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;

namespace MiraLor.Controls.Dialogs.Winback
{
    internal class FennoVexWinbackActivator : IWinbackActivator
    {
        private readonly IDialogsService dialogsService;
        private readonly IApplicationMode applicationMode;
        private readonly ITrialAvailability trialAvailability;
        private readonly IWinbackAdmission winbackAdmission;
        private readonly IDateTimeProvider dateTimeProvider;

        public FennoVexWinbackActivator(
            IDialogsService dialogsService,
            IApplicationMode applicationMode,
            ITrialAvailability trialAvailability,
            IWinbackAdmission winbackAdmission, 
            IDateTimeProvider dateTimeProvider)
        {
            this.dialogsService = dialogsService;
            this.applicationMode = applicationMode;
            this.trialAvailability = trialAvailability;
            this.winbackAdmission = winbackAdmission;
            this.dateTimeProvider = dateTimeProvider;
        }

        public void ActivateExtendLicense()
        {
            // Short-circuit order matters: the subscription lookup runs only when winback is
            // enabled.
            if (!winbackAdmission.IsWinbackEnabled 
                || !applicationMode.TryGetLatestExpiringSubscription(out var expiringSubscription))
            {
                return;
            }
                
            var calculator = new DateTimeCalculator(dateTimeProvider);
            // Fractional days are truncated toward zero by the cast, e.g. 2.9 days gives 2 and
            // -0.5 gives 0.
            int days = (int)calculator.TotalDaysUntil(expiringSubscription.ExpirationTime);
            var severity = new SeverityIdentifier().Identify(days);
            var parameters = new ExtendLicenseDialogParameters(
                days, 
                severity, 
                new GA4UserFlowData(
                    "winback dialog",
                    TriggeredBySource.WinbackDialog),
                trialAvailability.IsTrialAvailable);
                
            dialogsService.ShowExtendLicenseDialog(parameters);
        }
        public void ActivateWinbackPromo()
        {
            // Uses IsInWinback, a different flag from the IsWinbackEnabled check in the
            // extend-license path.
            if (!winbackAdmission.IsInWinback)
            {
                return;
            }

            // The flow data labels the event as the winback promo dialog with the winback dialog
            // as trigger source.
            var userFlowData = new UserFlowDataParameters(
                new GA4UserFlowData("winback promo dialog", TriggeredBySource.WinbackDialog),
                String.Empty);
            dialogsService.ShowWinbackPromoDialog(userFlowData);
        }
    }
}
