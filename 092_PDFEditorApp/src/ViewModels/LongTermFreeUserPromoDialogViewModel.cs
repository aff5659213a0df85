/*
 * Backs the promo dialog for long-term free users. On open, the promo state from the dialog
 * parameters sets the discount amount, the design parameters and the localized text lines. On
 * close, the showing is recorded in shared settings. The upgrade command first closes this dialog,
 * then asks the dialog service for the multiple-plans dialog, passing this dialog's name and the
 * "ltf_offer" flow data. OnDialogOpened casts its parameters to the promo type, so any other
 * parameter type throws there.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using PDFEditorApp.Dialogs;
using PDFEditor.Apps.Common.Settings;
using PDFEditor.Apps.Common.Utils;
using PDFEditorApp.Dialogs.Parameters;
using Prism.Commands;
using System;

namespace PDFEditorApp.ViewModels;

internal class LongTermFreeUserPromoDialogViewModel : DialogAware
{
    private readonly ISharedSettingsRepository sharedSettingsRepository;

    public LongTermFreeUserPromoDialogViewModel(ISharedSettingsRepository sharedSettingsRepository, MiraLor.DialogServices.IDialogsService dialogService)
    {
        this.sharedSettingsRepository = sharedSettingsRepository;
        UpgradeCommand = new DelegateCommand(() =>
        {
            RaiseRequestClose(null);

            dialogService.ShowWpfMultiplePlansDialog(nameof(LongTermFreeUserPromoDialog), new GA4UserFlowData("ltf_offer", TriggeredBySource.LtFOfferDialog));
        });
    }

    public System.Windows.Input.ICommand UpgradeCommand { get; }
    public string DiscountText { get; private set; }
    public string SecondDiscountText { get; private set; }
    public LongTermFreeUserPromoDesignParameters DesignParameters { get; private set; }

    public override void OnDialogOpened(IDialogParameters dialogParameters)
    {
        var state = ((LongTermFreeUserPromoDialogParameters)dialogParameters).LongTermFreeUserPromoState;
        // Only the first stage (old) gets 30; every other state gets 50.
        var discountAmount = state == LongTermFreeUserPromoState.old ? 30 : 50;

        DesignParameters = new LongTermFreeUserPromoDesignParameters(state, true);

        // The localized label is lower-cased first, then string.Format puts the discount amount
        // (30 or 50) into it.
        DiscountText = string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("OfficeSuitePersonalPromoDiscountLabel").ToLower(), discountAmount);

        // Null hides the second line for every state but the last stage (oldest).
        SecondDiscountText = state == LongTermFreeUserPromoState.oldest ? OfficeSuite.Localization.LocalizersRegistry.Localize("ForAllPlansText") : null;
    }

    public override void OnDialogClosed()
    {
        SaveLongTermFreeUserPromoSettings();
    }

    private void SaveLongTermFreeUserPromoSettings()
    {
        var timeNow = DateTime.UtcNow;

        // The comparisons against the stored LastDisplayed and all the counter writes run inside
        // one ReadWriteAtomic callback, so they work on the same settings snapshot.
        sharedSettingsRepository.ReadWriteAtomic(settings =>
        {
            // Calendar date and month are compared against UTC now.
            var sameDay = settings.LastDisplayed.Date == timeNow.Date;

            var sameMonth = settings.LastDisplayed.Month == timeNow.Month && settings.LastDisplayed.Year == timeNow.Year;

            // LastDisplayed is overwritten only after sameDay and sameMonth were computed from the
            // old value; moving this line up would make both always true.
            settings.LastDisplayed = timeNow;

            // Example: a second showing on the same day raises ViewsToday and leaves both day
            // counters alone. A showing on an earlier day of the same month resets ViewsToday to 1
            // and adds one to DaysShownCurrentMonth and TotalDaysShown. A showing in a new month
            // sets DaysShownCurrentMonth to 1.
            settings.ViewsToday = sameDay ? settings.ViewsToday + 1 : 1;

            settings.DaysShownCurrentMonth = sameDay
                ? settings.DaysShownCurrentMonth
                : sameMonth ? settings.DaysShownCurrentMonth + 1 : 1;

            settings.TotalDaysShown = sameDay ? settings.TotalDaysShown : settings.TotalDaysShown + 1;
        });
    }
}
