/*
 * Lets callers raise a Prism interaction request carrying a mail viewer window notification,
 * either directly or through a bindable command; views subscribed to the request's Raised event
 * receive it.
 */
using Prism.Interactivity.InteractionRequest;
using Prism.Commands;
using OfficeSuite.Framework.Wpf.Prism.Dialogs;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class OpenMailViewerWindowInteraction : IOpenMailViewerWindowInteraction
    {
        public OpenMailViewerWindowInteraction()
        {
            Request = new InteractionRequest<OpenMailViewerWindowNotification>();
            // Executing the command passes its parameter straight to ShowMailViewerWindow, so both
            // paths raise the same request.
            ShowDialogCommand = new DelegateCommand<OpenMailViewerWindowNotification>(ShowMailViewerWindow);
        }

        public InteractionRequest<OpenMailViewerWindowNotification> Request { get; private set; }
        public DelegateCommand<OpenMailViewerWindowNotification> ShowDialogCommand { get; private set; }

        public void ShowMailViewerWindow(OpenMailViewerWindowNotification notification)
        {
            Request.Raise(notification);
        }
    }
}
