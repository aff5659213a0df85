/*
 * Contract for opening compose windows for new or follow-up mail, exposing a Prism interaction
 * request for each kind; the follow-up call also takes a callback that receives its notification.
 */
using Prism.Interactivity.InteractionRequest;
using System;

namespace OfficeSuite.Mail.Wpf.Core
{
    public interface IOpenComposeEmailWindowInteraction
    {
        InteractionRequest<ComposeNewMailNotification> NewMailRequest { get; }

        InteractionRequest<ComposeFollowUpMailNotification> FollowUpMailRequest { get; }

        void ShowComposeWindowNewMail(ComposeNewMailNotification notification);

        void ShowComposeWindowFollowUpMail(ComposeFollowUpMailNotification notification, Action<ComposeFollowUpMailNotification> callBack);
    }
}
