/*
 * Holds two interaction requests, one for a new mail and one for a follow-up mail, each taking a
 * compose-window notification and yielding a bool. Both are built once in the constructor; each
 * Show method raises its request asynchronously, and only the follow-up one passes the bool back.
 */
using OfficeSuite.Organizer.Wpf.Models.Notifications.Mail;
using QuareFen.Wpf.InteractionRequest;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Wpf.Actions.Interactions;

public class ShowComposeEmailWindowInteraction
{
    public ShowComposeEmailWindowInteraction()
    {
        this.NewMailRequest = new InteractionRequest<ShowComposeEmailWindowNotification, bool>();
        this.FollowUpMailRequest = new InteractionRequest<ShowComposeEmailWindowNotification, bool>();
    }

    public InteractionRequest<ShowComposeEmailWindowNotification, bool> NewMailRequest { get; }

    public InteractionRequest<ShowComposeEmailWindowNotification, bool> FollowUpMailRequest { get; }

    public Task ShowComposeWindowNewMail(ShowComposeEmailWindowNotification notification) => NewMailRequest.RaiseAsync(notification);

    public Task<bool> ShowComposeWindowFollowUpMail(ShowComposeEmailWindowNotification notification) => FollowUpMailRequest.RaiseAsync(notification);
}
