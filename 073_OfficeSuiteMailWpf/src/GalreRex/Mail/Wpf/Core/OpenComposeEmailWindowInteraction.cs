/*
 * Exposes two Prism interaction requests, one for new mail and one for follow-up mail, that a view
 * can bind to in order to open compose windows; the Show methods raise them.
 */
using Prism.Interactivity.InteractionRequest;
using System;

namespace GalreRex.Mail.Wpf.Core
{
    public class OpenComposeEmailWindowInteraction : IOpenComposeEmailWindowInteraction
    {
        public OpenComposeEmailWindowInteraction()
        {
            NewMailRequest = new InteractionRequest<ComposeNewMailNotification>();
            FollowUpMailRequest = new InteractionRequest<ComposeFollowUpMailNotification>();
        }

        public InteractionRequest<ComposeNewMailNotification> NewMailRequest { get; }

        public InteractionRequest<ComposeFollowUpMailNotification> FollowUpMailRequest { get; }
        
        public void ShowComposeWindowNewMail(ComposeNewMailNotification notification)
        {
            // New mail is raised with an empty callback, so the caller learns nothing when the
            // interaction ends; follow-up mail passes the caller's callback through.
            NewMailRequest.Raise(notification, c => { });
        }

        public void ShowComposeWindowFollowUpMail(ComposeFollowUpMailNotification notification, Action<ComposeFollowUpMailNotification> callBack)
        {
            FollowUpMailRequest.Raise(notification, callBack);
        }
    }
}
