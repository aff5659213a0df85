/*
 * Provides Prism interaction requests for new and follow-up compose windows, plus direct show
 * methods; the follow-up variant also takes a callback that receives the notification.
 */
using Prism.Interactivity.InteractionRequest;
using System;

namespace GalreRex.Mail.Wpf.Core
{
    public interface IOpenComposeEmailWindowInteraction
    {
        InteractionRequest<ComposeNewMailNotification> NewMailRequest { get; }
        InteractionRequest<ComposeFollowUpMailNotification> FollowUpMailRequest { get; }
        void ShowComposeWindowNewMail(ComposeNewMailNotification notification);
        void ShowComposeWindowFollowUpMail(ComposeFollowUpMailNotification notification, Action<ComposeFollowUpMailNotification> callBack);
    }
}
