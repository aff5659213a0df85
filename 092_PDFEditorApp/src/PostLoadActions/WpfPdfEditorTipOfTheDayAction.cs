/*
 * WPF tip-of-the-day action for the PDF editor that lets a custom tip view model show its own
 * dialog instead of the base dialog.
 */
using MSApp = MiraLor;

namespace PDFEditorApp.PostLoadActions
{
    /// <summary>
    /// All scheduling and tip selection come from WpfTipOfTheDayAction. Only the final display step
    /// is overridden.
    /// </summary>
    public class WpfPdfEditorTipOfTheDayAction : MSApp.PostLoadActions.WpfTipOfTheDayAction
    {
        public WpfPdfEditorTipOfTheDayAction(MSApp.TagManager.Providers.InApps.IInApps inAppsProvider,
            MSApp.WebServices.ICheckoutService checkoutService, MSApp.AppMode.ApplicationMode appMode,
            MSApp.Controls.Dialogs.Trial.TrialAvailability.ITrialAvailability trialAvailability,
            MSApp.DialogServices.IDialogsService dialogsService,
            MSApp.Controls.Dialogs.TipOfTheDay.TipOfTheDayDialogSettings tipOfTheDayDialogSettings)
            : base(inAppsProvider, checkoutService, appMode, trialAvailability, dialogsService, tipOfTheDayDialogSettings)
        {
        }

        /// <summary>
        /// A CustomDialogTipOfTheDayViewModel opens its own dialog, and trialPeriod is ignored in
        /// that case. Any other view model goes to the base display along with trialPeriod.
        /// </summary>
        protected override void ShowTipOfTheDayDialog(MSApp.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel tipOfTheDay, int trialPeriod)
        {
            if (tipOfTheDay is PDFEditorApp.Dialogs.TipOfTheDay.CustomDialogTipOfTheDayViewModel customDialogTipOfTheDayViewModel)
            {
                customDialogTipOfTheDayViewModel.ShowDialog();
                return;
            }

            base.ShowTipOfTheDayDialog(tipOfTheDay, trialPeriod);
        }
    }
}
