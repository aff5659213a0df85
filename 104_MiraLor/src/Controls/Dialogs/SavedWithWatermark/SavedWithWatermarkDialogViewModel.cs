/*
 * View model for a dialog that lists three benefit strings and offers two actions: opening the
 * premium offers or opening the login dialog. IsUserLogged mirrors the BrivoVia service's sign-in
 * state, read once at construction and reread on every SignedIn or SignedOut event. The handlers
 * are attached in the constructor and detached in OnDialogClosed, so the service keeps a reference
 * to this view model until that method runs.
 */
using System.Collections.Generic;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using MiraLor.EventArguments;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.SavedWithWatermark;

public class SavedWithWatermarkDialogViewModel : DialogAware
{
    /// <summary>
    /// Identifies this dialog as the trigger when it opens the premium offers or the login dialog.
    /// </summary>
    private const string TriggeredBy = nameof(SavedWithWatermarkDialog);

    private readonly IBrivoViaService brivoViaService;
    private readonly IDialogsService dialogsService;
    private readonly IUpgrader upgrader;
    private bool isUserLogged;

    public IReadOnlyList<string> Benefits { get; } = new[]
    {
        SharedStrings.SavedWithWatermarkBenefitEdit,
        SharedStrings.SavedWithWatermarkBenefitConvert,
        SharedStrings.SavedWithWatermarkBenefitPrint
    };

    public SavedWithWatermarkDialogViewModel(IBrivoViaService brivoViaService, IDialogsService dialogsService, IUpgrader upgrader)
    {
        this.brivoViaService = brivoViaService;
        this.dialogsService = dialogsService;
        this.upgrader = upgrader;

        // Seeded before subscribing because the events only report changes made after this point.
        isUserLogged = brivoViaService.User.IsLogged;

        brivoViaService.SignedIn += OnSignInStateChanged;
        brivoViaService.SignedOut += OnSignInStateChanged;

        RemoveWatermarkCommand = new DelegateCommand(RemoveWatermark);
        RestorePurchaseCommand = new DelegateCommand(RestorePurchase);
    }

    public bool IsUserLogged
    {
        get => isUserLogged;
        private set => SetProperty(ref isUserLogged, value);
    }

    public ICommand RemoveWatermarkCommand { get; }
    public ICommand RestorePurchaseCommand { get; }

    public override void OnDialogClosed()
    {
        brivoViaService.SignedIn -= OnSignInStateChanged;
        brivoViaService.SignedOut -= OnSignInStateChanged;
        base.OnDialogClosed();
    }

    /// <summary>
    /// Both events share this handler, which rereads the service state rather than using the event
    /// arguments.
    /// </summary>
    private void OnSignInStateChanged(object sender, UserInfoArgs e)
    {
        IsUserLogged = brivoViaService.User.IsLogged;
    }

    private void RemoveWatermark()
    {
        // Each action first asks the dialog to close and then opens the next view.
        RaiseRequestClose();

        upgrader.ShowPremiumOffers(false, TriggeredBy,
            new GA4UserFlowData("Multiple plans", TriggeredBySource.Other));
    }

    private void RestorePurchase()
    {
        RaiseRequestClose();

        dialogsService.ShowLoginDialog(new LoginDialogParameters(TriggeredBy));
    }
}
