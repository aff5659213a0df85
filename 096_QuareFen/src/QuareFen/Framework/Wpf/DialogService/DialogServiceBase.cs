using System;
using System.Linq;
using System.Windows;

namespace QuareFen.Framework.Wpf.DialogService
{
    /// <summary>
    /// Shows a view for its view model: the view model gets the dialog's parameters when it opens and
    /// closes the view by raising RequestClose; the caller's callback then gets the result it closed with.
    /// </summary>
    public abstract class DialogServiceBase
    {
        /// <summary>
        /// Shows the view modal over <paramref name="owner"/>, or over the active window when none is given.
        /// </summary>
        protected bool? ShowDialog(IDialogWindow dialogWindow, object viewModel, IDialogParameters parameters = null,
            Action<IDialogResult> closedCallback = null, Window owner = null)
        {
            dialogWindow.Owner = owner ?? GetActiveWindow() ?? GetMainWindow();
            Attach(dialogWindow, viewModel, parameters, closedCallback);
            return dialogWindow.ShowDialog();
        }

        /// <summary>
        /// Shows the view without waiting for it; it is owned by <paramref name="owner"/> when one is given.
        /// </summary>
        protected void ShowWindow(IDialogWindow window, object viewModel, IDialogParameters parameters,
            Action<IDialogResult> closedCallback, Window owner = null)
        {
            window.Owner = owner;
            Attach(window, viewModel, parameters, closedCallback);
            window.Show();
        }

        protected Window GetActiveWindow()
        {
            return Application.Current?.Windows.OfType<Window>().FirstOrDefault(window => window.IsActive);
        }

        /// <summary>
        /// The main window once it is shown; a window that was never shown cannot own a dialog.
        /// </summary>
        protected Window GetMainWindow()
        {
            return Application.Current?.MainWindow is { IsVisible: true } mainWindow ? mainWindow : null;
        }

        private static void Attach(IDialogWindow window, object viewModel, IDialogParameters parameters,
            Action<IDialogResult> closedCallback)
        {
            window.DataContext = viewModel;
            DialogHandOver handOver = Open(viewModel, parameters, closedCallback, window.Close);
            window.Closing += (sender, e) => e.Cancel = e.Cancel || !handOver.CanClose();
            window.Closed += (sender, e) => handOver.Closed();
        }

        /// <summary>
        /// Hands <paramref name="parameters"/> to the view model and links its close request to
        /// <paramref name="closeView"/>; the returned hand-over is told when the view has closed.
        /// </summary>
        protected static DialogHandOver Open(object viewModel, IDialogParameters parameters,
            Action<IDialogResult> closedCallback, Action closeView)
        {
            if (viewModel is not IDialogAware dialogAware)
            {
                throw new ArgumentException("A dialog's view model must implement IDialogAware.", nameof(viewModel));
            }

            var handOver = new DialogHandOver(dialogAware, closedCallback, closeView);
            dialogAware.OnDialogOpened(parameters);
            return handOver;
        }

        /// <summary>
        /// One open dialog: keeps the result that its view model asked to close with until the view has closed.
        /// </summary>
        protected sealed class DialogHandOver
        {
            private readonly IDialogAware viewModel;
            private readonly Action<IDialogResult> closedCallback;
            private readonly Action closeView;
            private IDialogResult result;
            private bool closed;

            internal DialogHandOver(IDialogAware viewModel, Action<IDialogResult> closedCallback, Action closeView)
            {
                this.viewModel = viewModel;
                this.closedCallback = closedCallback;
                this.closeView = closeView;
                viewModel.RequestClose += OnRequestClose;
            }

            public bool CanClose()
            {
                return viewModel.CanCloseDialog();
            }

            public void Closed()
            {
                if (closed)
                {
                    return;
                }

                closed = true;
                viewModel.RequestClose -= OnRequestClose;
                viewModel.OnDialogClosed();
                closedCallback?.Invoke(result);
            }

            private void OnRequestClose(IDialogResult dialogResult)
            {
                result = dialogResult;
                closeView();
            }
        }
    }
}
