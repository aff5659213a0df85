/*
 * Opens the mail viewer through a Prism interaction request. Executing ShowDialogCommand with a
 * notification raises Request, and whatever listens to the request shows the viewer for the
 * notification's MailViewContext.
 */
using GalreRex.Framework.Wpf.Prism.Dialogs;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;

namespace GalreRex.Mail.Wpf.Core
{
    public class OpenMailViewerWindowInteraction : IOpenMailViewerWindowInteraction, IIteraction<OpenMailViewerWindowNotification>
    {
        public OpenMailViewerWindowInteraction()
        {
            Request = new InteractionRequest<OpenMailViewerWindowNotification>();
            ShowDialogCommand = new DelegateCommand<OpenMailViewerWindowNotification>(ShowMailViewerWindow);
        }

        /// <summary>
        /// Raise is called without a callback, so the caller gets nothing back when the interaction
        /// closes.
        /// </summary>
        public void ShowMailViewerWindow(OpenMailViewerWindowNotification notification)
        {
            Request.Raise(notification);
        }

        public InteractionRequest<OpenMailViewerWindowNotification> Request { get; private set; }

        public DelegateCommand<OpenMailViewerWindowNotification> ShowDialogCommand { get; private set; }
    }

    public class OpenMailViewerWindowNotification : Notification
    {
        public MailViewContext MailViewContext { get; set; }
    }
}
