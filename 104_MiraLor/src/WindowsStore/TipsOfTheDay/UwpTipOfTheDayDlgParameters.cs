/*
 * Bundles a store product, a tip-of-the-day view model and a trial flag into one immutable object
 * that is handed to the dialog service as dialog parameters.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using Windows.Services.Store;

namespace MiraLor.WindowsStore.TipsOfTheDay
{
    public class UwpTipOfTheDayDlgParameters : IDialogParameters
    {
        public UwpTipOfTheDayDlgParameters(StoreProduct storeProduct, TipOfTheDayViewModel tipOfTheDay, bool isTrialAvailable)
        {
            StoreProduct = storeProduct;
            TipOfTheDay = tipOfTheDay;
            IsTrialAvailable = isTrialAvailable;
        }

        public StoreProduct StoreProduct { get; }

        public TipOfTheDayViewModel TipOfTheDay { get; }

        /// <summary>
        /// Set only through the constructor, like the other properties.
        /// </summary>
        public bool IsTrialAvailable { get; }
    }
}
