using System;
using Prism.Mvvm;

namespace QuareFen.Framework.Wpf.DialogService
{
    /// <summary>
    /// Base of the dialogs' view models: the dialog closes when the view model raises RequestClose.
    /// </summary>
    public abstract class DialogAware : BindableBase, IDialogAware
    {
        public event Action<IDialogResult> RequestClose;

        public string Title { get; protected set; }

        public virtual bool CanCloseDialog()
        {
            return true;
        }

        public virtual void OnDialogClosed()
        {
        }

        public virtual void OnDialogOpened(IDialogParameters parameters)
        {
        }

        protected virtual void RaiseRequestClose(IDialogResult dialogResult = null)
        {
            RequestClose?.Invoke(dialogResult);
        }
    }
}
