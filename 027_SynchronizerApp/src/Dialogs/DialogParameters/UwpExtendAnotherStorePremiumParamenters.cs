/*
 * Dialog parameters carrying an origin store value and the origin store name, both plain strings
 * kept read-only after construction.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class UwpExtendAnotherStorePremiumParamenters : IDialogParameters
    {
        public UwpExtendAnotherStorePremiumParamenters(string originStore, string originStoreName)
        {
            OriginStore = originStore;
            OriginStoreName = originStoreName;
        }

        public string OriginStore { get; }

        public string OriginStoreName { get; }
    }
}
