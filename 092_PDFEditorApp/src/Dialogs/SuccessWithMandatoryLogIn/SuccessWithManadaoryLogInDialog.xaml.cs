/*
 * Shows payment success as a one-step wizard. The view model records a purchase-complete analytics
 * event as it is constructed, then builds its single Success step from the shared payment-success
 * view model.
 */
using System;
using PDF;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using MiraLor.Utils.Analytics;
using System.Windows;

namespace PDFEditorApp.Dialogs.SuccessWithMandatoryLogIn;

public partial class SuccessWithManadaoryLogInDialog : IDialogWindow
{
    public SuccessWithManadaoryLogInDialog()
    {
        InitializeComponent();
    }
}

internal class SuccessWithMandatoryLogInViewModel : WizardViewModel
{
    private readonly string label;
    private readonly IDialogsService dialogService;

    public SuccessWithMandatoryLogInViewModel(
        string label,
        IDialogsService dialogService,
        IGA4Analytics ga4Analytics)
    {
        this.label = label;
        this.dialogService = dialogService;

        // Tracked in the constructor, so each new view model reports the purchase once, before any
        // step exists.
        ga4Analytics.TrackPurchaseOrderComplete(label);

        InitializeFirstStep("Success");
    }

    protected override IWizardStep CreateStepViewModel(string stepId)
    {
        if (stepId != "Success")
        {
            // Any step id other than Success throws.
            throw new ArgumentException(@"Not supported Step");
        }
        var vm = new MiraLor.Controls.Dialogs.Payment.Success.PaymentSuccessViewModelUpdate2023(this, null, dialogService, label);
        // Building the step also marks onboarding as started in the settings.
        PDFCommon.Utils.SettingsHelper.OnboardingStarted = true;

        return vm;
    }       
}
