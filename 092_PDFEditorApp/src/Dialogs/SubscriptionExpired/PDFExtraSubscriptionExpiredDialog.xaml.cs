/*
 * Code-behind and view model for the expired-subscription screen. The view model reuses the shared
 * premium-features comparison logic of WpfFeaturesViewModel and fixes its screen name and
 * analytics flow data. It adds one command, which ends the current step and opens the
 * activate-with-key dialog.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.GoPremium.Features;
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager.Providers;
using MiraLor.Utils.Analytics;
using PDFEditorApp.Dialogs.MultiplePlans;
using PDFEditorApp.Dialogs.MultiplePlans.Plans;
using PDFEditorApp.TagManager.Configurations;
using Prism.Commands;
using System;

namespace PDFEditorApp.Dialogs.SubscriptionExpired;

public partial class PDFExtraSubscriptionExpiredDialog
{
    public PDFExtraSubscriptionExpiredDialog()
    {
        this.InitializeComponent();
    }
}

internal class PdfExtraWpfSubscriptionExpiredViewModel : WpfFeaturesViewModel
{
    /// <summary>
    /// Every plan, upgrade, analytics and configuration dependency goes straight to the base. The
    /// only values this class adds are the GoPremiumExpired screen name and flow data labelled
    /// Comparison table with an AutoExpired source.
    /// </summary>
    public PdfExtraWpfSubscriptionExpiredViewModel(
        IStepTransition stepTransition,
        IGeneralPremiumFeatures generalPremiumFeatures,
        PdfExtraPlanInfo ultimate,
        PdfExtraPlanInfo premium,
        PdfExtraPlanInfo oneOff,
        IPdfExtraUpgrader upgrader,
        ITrialAvailability trialAvailability,
        IGA4Analytics ga4Analytics,
        ILogger logger,
        string? discountCode,
        IMultiYearPlansConfigProvider multiYearPlansConfigProvider,
        ITagManagerBoolProvider tagManagerBoolProvider)
        : base(
            stepTransition,
            generalPremiumFeatures,
            ultimate,
            premium,
            oneOff,
            upgrader,
            trialAvailability,
            ga4Analytics,
            logger,
            "GoPremiumExpired",
            new GA4UserFlowData("Comparison table", TriggeredBySource.AutoExpired),
            discountCode,
            multiYearPlansConfigProvider,
            tagManagerBoolProvider)
    {
        ActivateCommand = new DelegateCommand(GoToActivate);
    }
    
    public System.Windows.Input.ICommand ActivateCommand { get; }

    private void GoToActivate()
    {
        // Finish runs before the new dialog appears. The activation dialog receives the same
        // GoPremiumExpired name the base was given.
        stepTransition.Finish();
        // A fresh CommonDialogService is created on each call instead of being passed in.
        var provider = new CommonDialogService();
        provider.ShowActivateWithKeyDialog(new ActivateKeyDialogParameters("GoPremiumExpired"));
    }
}
