using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.Wpf.Models.Notifications.Mail;

/// <summary>
/// Asks the view to open a compose window filled with the given mail data, sent from the given account.
/// </summary>
public class ShowComposeEmailWindowNotification : Notification
{
    public EmailData EmailData { get; set; }

    public Account SourceAccount { get; set; }
}
