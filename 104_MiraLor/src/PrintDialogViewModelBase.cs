/*
 * Hosts a print view model inside a dialog: each time the dialog opens, it takes a view model from
 * the factory, listens for its print start, and initializes it unless it is already loading.
 * Starting a print asks the dialog to close, and closing unhooks that handler and deactivates the
 * view model.
 */
using System;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor
{
    public class PrintDialogViewModelBase : DialogAware
    {
        private readonly Func<FileMenuPrintViewModel> printViewModelFactory;
        private FileMenuPrintViewModel fileMenuPrintVM;
        public PrintDialogViewModelBase(Func<FileMenuPrintViewModel> printViewModelFactory)
        {
            this.printViewModelFactory = printViewModelFactory;
        }
        public FileMenuPrintViewModel FileMenuPrintVM
        {
            get => fileMenuPrintVM;
            private set => SetProperty(ref fileMenuPrintVM, value);
        }

        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            base.OnDialogOpened(parameters);

            FileMenuPrintVM = printViewModelFactory();
            FileMenuPrintVM.PrintStarted += OnPrintStarted;

            if (!FileMenuPrintVM.IsLoading)
            {
                await FileMenuPrintVM.Init();
            }
        }

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();
            // The view model is null if the dialog closes without having been opened, since it is
            // only assigned in OnDialogOpened.
            if (FileMenuPrintVM != null)
            {
                FileMenuPrintVM.PrintStarted -= OnPrintStarted;
                FileMenuPrintVM.OnDeactivated();
            }
        }

        private void OnPrintStarted(object sender, EventArgs e)
        {
            RaiseRequestClose(new EmptyDialogResult());
        }
    }
}
