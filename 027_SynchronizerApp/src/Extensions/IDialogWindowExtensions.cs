/*
 * Gets a dialog window's view model from its DataContext.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace SynchronizerApp.Extensions
{
    internal static class IDialogWindowExtensions
    {
        internal static IDialogAware GetDialogViewModel(this IDialogWindow dialogWindow)
        {
            // A DataContext that does not implement IDialogAware throws InvalidCastException.
            return (IDialogAware)dialogWindow.DataContext;
        }
    }
}
