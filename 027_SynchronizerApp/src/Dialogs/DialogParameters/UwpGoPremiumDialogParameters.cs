/*
 * Carries a Windows Store product, a language string and an origin string into an upgrade dialog;
 * nothing is validated on construction.
 */
using QuareFen.Framework.Wpf.DialogService;

using Windows.Services.Store;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class UwpGoPremiumDialogParameters : IDialogParameters
    {
        public UwpGoPremiumDialogParameters(StoreProduct product, string language, string clickedBy)
        {
            Product = product;
            Language = language;
            ClickedBy = clickedBy;
        }

        public StoreProduct Product { get; }

        public string Language { get; }

        public string ClickedBy { get; }
    }
}
