/*
 * Parameter type with no data; only its type distinguishes it from other dialog parameters.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Dialogs.DialogParameters
{
    public class NotConfiguredPreferencesDialogParameters : IDialogParameters
    {
        public NotConfiguredPreferencesDialogParameters()
        {
        }
    }
}
