/*
 * Contract for showing a mail viewer window from its notification, extending IIteraction for that
 * notification type.
 */
using OfficeSuite.Framework.Wpf.Prism.Dialogs;

namespace OfficeSuite.Mail.Wpf.Core
{
    public interface IOpenMailViewerWindowInteraction : IIteraction<OpenMailViewerWindowNotification>
    {
        void ShowMailViewerWindow(OpenMailViewerWindowNotification notification);
    }
}
