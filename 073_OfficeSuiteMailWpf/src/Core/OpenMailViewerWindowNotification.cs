/*
 * An interaction notification that carries the MailViewContext for a mail viewer window to show.
 */
using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Mail.Wpf.Core;

public class OpenMailViewerWindowNotification : Notification
{
    public MailViewContext MailViewContext { get; set; }
}
