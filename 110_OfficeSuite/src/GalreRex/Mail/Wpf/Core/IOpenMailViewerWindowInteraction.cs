/*
 * An interaction for opening the mail viewer window, with a direct show method that takes its
 * notification.
 */
using GalreRex.Framework.Wpf.Prism.Dialogs;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IOpenMailViewerWindowInteraction : IIteraction<OpenMailViewerWindowNotification>
    {
        void ShowMailViewerWindow(OpenMailViewerWindowNotification notification);
    }
}
