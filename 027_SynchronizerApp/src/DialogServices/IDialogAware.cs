/*
 * Lets a dialog view model receive open parameters, veto closing and ask to close itself.
 */
using System;

namespace QuareFen.Framework.Wpf.DialogService
{
    public interface IDialogAware
    {
        event Action<IDialogResult> RequestClose;

        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }
}
