/*
 * Raises open and close requests for a dialog from any thread. Each call checks whether it is on
 * the application's dispatcher thread and, if not, queues the Raise there with InvokeAsync.
 * Opening and closing use two separate interaction requests, so a view can attach one trigger to
 * each.
 */
using Prism.Interactivity.InteractionRequest;
using System;
using System.Windows;

namespace GalreRex.Framework.Wpf.Prism.Dialogs
{
    public class ClosableDialogInteraction : IClosableDialogInteraction
    {
        private readonly InteractionRequest<DialogConfirmation> openRequest;
        private readonly InteractionRequest<DialogConfirmation> closeRequest;

        public ClosableDialogInteraction()
        {
            openRequest = new InteractionRequest<DialogConfirmation>();

            closeRequest = new InteractionRequest<DialogConfirmation>();
        }

        public InteractionRequest<DialogConfirmation> OpenRequest
        {
            get { return openRequest; }
        }

        public InteractionRequest<DialogConfirmation> CloseRequest
        {
            get { return closeRequest; }
        }

        public void ShowDialog(DialogConfirmation cancellation, System.Action<DialogConfirmation> callback)
        {
            // Off the UI thread the raise is queued and not waited for, so ShowDialog returns
            // before the dialog opens and the callback can only run after that.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    openRequest.Raise(cancellation, callback);
                });
            }
            else
            {
                openRequest.Raise(cancellation, callback);
            }
        }

        public void CloseDialog()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // No context is passed, because a close carries no data.
                    closeRequest.Raise(null);
                });
            }
            else
            {
                closeRequest.Raise(null);
            }
        }
    }
}
