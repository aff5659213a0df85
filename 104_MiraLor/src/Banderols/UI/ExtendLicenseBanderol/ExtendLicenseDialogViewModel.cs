/*
 * Dialog view model that offers to extend an expiring license. The dialog parameters given to
 * OnDialogOpened supply days left, severity, analytics flow data and trial availability. From
 * these it builds the message and sends a premium-shown event. The extend command closes the
 * dialog, records a click event with the time since construction, and hands the upgrader a context
 * built from the app's internal name and the channel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.IssueReporting;
using QuareFen.Localization.Resources;
using MiraLor.AppMode;
using MiraLor.Dialogs.ViewModels;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.TagManager.WinBack;
using Prism.Commands;
using QuareFen.Core.Contracts;

namespace MiraLor.Banderols.UI.ExtendLicenseBanderol;

    public class ExtendLicenseDialogViewModel : AutoCloseOnPremiumViewModel
    {
        private const string ScreenName = "Winback";

        private readonly IUpgrader upgrader;
        private readonly IGA4Analytics ga4Analytics;
        private readonly EldaNixIdentity applicationIdentity;
        private readonly IDimensionChannelNameProvider dimensionChannel;

        private int daysLeft;
        private GA4UserFlowData userFlowData;
        private bool isTrialAvailable;

        private DateTime timeOfCreationUtc;

        public ExtendLicenseDialogViewModel(IUpgrader upgrader,
            IGA4Analytics ga4Analytics,
            IDimensionChannelNameProvider dimensionChannel,
            IApplicationMode applicationMode,
            EldaNixIdentity applicationIdentity) : base(applicationMode)
        {
            this.upgrader = upgrader;
            this.ga4Analytics = ga4Analytics;
            this.applicationIdentity = applicationIdentity;
            this.dimensionChannel = dimensionChannel;
            // Taken at construction rather than on open, so the elapsed time in the click event
            // runs from creation to the click.
            this.timeOfCreationUtc = DateTime.UtcNow;

            ExtendLicenseCommand = new DelegateCommand(ExtendLicense);
            CloseCommand = new DelegateCommand(() => RaiseRequestClose());
            PremiumBenefits = new[] { SharedStrings.WinBackDialogPremiumBenefit1, SharedStrings.PrintAndExportToPdfsFeature, SharedStrings.InsertPicturesShapesTablesFeature };
        }

        public ICommand ExtendLicenseCommand { get; }
        public ICommand CloseCommand { get; }

        public string TimeLeftMessage { get; private set; }
        public IEnumerable<string> PremiumBenefits { get; private set; }
        public WinBackSeverity Severity { get; private set; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            // Parameters of any other type leave the fields at their defaults, so TimeLeftMessage
            // stays null and no shown event is sent.
            if (parameters is ExtendLicenseDialogParameters extendLicenseParameters)
            {
                daysLeft = extendLicenseParameters.DaysUntilExpiration;
                Severity = extendLicenseParameters.Severity;
                userFlowData = extendLicenseParameters.UserFlowData;
                // Adds this screen's name to the flow data before any event is tracked with it.
                userFlowData.TryAddScreenName(ScreenName);
                isTrialAvailable = extendLicenseParameters.IsTrialAvailable;

                // This must follow the Severity assignment above, because GetTimeLeftMessage
                // branches on the Severity property, not on a parameter.
                TimeLeftMessage = GetTimeLeftMessage(daysLeft);

                ga4Analytics.TrackPremiumShownStep1(userFlowData, ScreenName, isTrialAvailable);
            }
        }

    private void ExtendLicense()
    {
        // The dialog is asked to close before the analytics and upgrade calls run.
        RaiseRequestClose();
        ga4Analytics.TrackPremiumClicked(userFlowData, ScreenName, isTrialAvailable, timeOfCreationUtc.SinceUtcNow());

        var upgradeFlow = dimensionChannel.Get();
        // For example, an internal name Editor and a channel value Store give
        // Editor.WinBack.Store.
        string upgradeContext = $"{applicationIdentity.InternalName}.WinBack.{upgradeFlow}";
        upgrader.Extend(upgradeContext, userFlowData);
    }

    private string GetTimeLeftMessage(int daysUntilExpiration)
    {
        // High severity uses a fixed message without a day count. Normal and Low pass the day
        // count as the single format argument.
        if (Severity == WinBackSeverity.High)
        {
            return SharedStrings.ExtendLicenseBanderolMessage;
        }

        return string.Format(SharedStrings.WinBackDialogMessage, daysUntilExpiration);
    }
}
