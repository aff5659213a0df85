using System;

namespace SynchronizerApp.DialogServices
{
    public interface IDialogAware
    {
        event Action<IDialogResult> RequestClose;

        /// <summary>
        /// Lets the view model veto a close request.
        /// </summary>
        bool CanCloseDialog();

        void OnDialogClosed();

        void OnDialogOpened(IDialogParameters parameters);
    }
}
