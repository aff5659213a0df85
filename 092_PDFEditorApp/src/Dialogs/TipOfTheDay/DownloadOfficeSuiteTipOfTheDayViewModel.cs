/*
 * Tip that shows the office-suite promo dialog modally. Its view model is fetched from the service
 * locator on each call.
 */
using CommonServiceLocator;
using PDFEditorApp.Dialogs.OfficeSuitePromo;

namespace PDFEditorApp.Dialogs.TipOfTheDay;

internal class DownloadOfficeSuiteTipOfTheDayViewModel : CustomDialogTipOfTheDayViewModel
{
    internal override void ShowDialog()
    {
        new OfficeSuitePromoTipOfTheDayDialog
        {
            DataContext = ServiceLocator.Current.GetInstance<OfficeSuitePromoTipOfTheDayDialogViewModel>()
        }.ShowDialog();
    }
}
