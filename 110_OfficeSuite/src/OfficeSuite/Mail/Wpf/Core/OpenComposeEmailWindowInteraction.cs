/*
 * Exposes the two Prism interaction requests that the compose window action listens to, and raises
 * them. New-mail requests get an empty callback because nothing comes back. Follow-up requests
 * forward the caller's callback, which runs once the action has filled in Result.
 */
using System;
using Prism.Interactivity.InteractionRequest;

namespace OfficeSuite.Mail.Wpf.Core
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
			NewMailRequest.Raise(notification, (c) => { });
		}

		public void ShowComposeWindowFollowUpMail(ComposeFollowUpMailNotification notification, Action<ComposeFollowUpMailNotification> callBack)
		{
			FollowUpMailRequest.Raise(notification, callBack);
		}

	}
}
