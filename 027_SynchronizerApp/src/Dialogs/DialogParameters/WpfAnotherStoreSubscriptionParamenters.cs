/*
 * Dialog parameters for an origin store; unlike the UWP variant, the constructor's originStore
 * argument is exposed as OriginStoreId.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class WpfAnotherStoreSubscriptionParamenters : IDialogParameters
    {
        public WpfAnotherStoreSubscriptionParamenters(string originStore, string originStoreName)
        {
            OriginStoreId = originStore;
            OriginStoreName = originStoreName;
        }

        public string OriginStoreId { get; }

        public string OriginStoreName { get; }
    }
}
