/*
 * Read-only values handed to the dialog service when the tip-of-the-day wizard opens: the store
 * product to sell, the tip to show and whether a trial is offered. The wizard view model reads
 * them in OnDialogOpened.
 */
namespace MiraLor.WindowsStore.TipsOfTheDay;

using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using Windows.Services.Store;

public class MicrosoftStoreTipOfTheDayDlgParameters : IDialogParameters
{
    public MicrosoftStoreTipOfTheDayDlgParameters(StoreProduct storeProduct, TipOfTheDayViewModel tipOfTheDay, bool isTrialAvailable)
    {
        this.StoreProduct = storeProduct;
        this.TipOfTheDay = tipOfTheDay;
        this.IsTrialAvailable = isTrialAvailable;
    }

    public StoreProduct StoreProduct { get; }

    public TipOfTheDayViewModel TipOfTheDay { get; }

    public bool IsTrialAvailable { get; }
}
