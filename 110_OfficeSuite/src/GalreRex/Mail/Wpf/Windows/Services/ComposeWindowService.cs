/*
 * Opens mail compose windows. Each public method first asks application.Temp to create a draft
 * message: blank, prefilled, or a reply or forward of an existing message. It wraps the new
 * message id in a MailCompositionContext. ShowWindow builds the window through a lazily resolved
 * factory and shows it. When the window is opened from a secondary window, it is shifted slightly
 * from that window, but kept near the main window.
 */
using System;
using System.Windows;
using GalreRex.Framework;
using GalreRex.Mail.Core;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Organizer.Storage.Entities;

namespace GalreRex.Mail.Wpf.Windows.Services
{
	public class ComposeWindowService : IComposeWindowService
	{
		private readonly Lazy<IComposeWindowFactory> composeWindowFactory;
		private readonly IApplication application;

		public ComposeWindowService(
			Lazy<IComposeWindowFactory> composeWindowFactory,
			IApplication application)
		{
			this.composeWindowFactory = composeWindowFactory;
			this.application = application;
		}

		public void ComposeNewMail(MailMessageDataContext context, Account sourceAccount, Window parentWindow = null)
		{
			// A null context yields an empty draft; otherwise the draft is prefilled from it.
			var messageId = context == null
				? application.Temp.CreateNewMessage()
				: application.Temp.CreatePrefilledMessage(context);

			var compositionContext = new MailCompositionContext
			{
				OutgoingAccount = sourceAccount,
				MailAccount = null,
				MailComposeType = MailComposeType.NewMail,
				MessageId = messageId,
				ShouldAskToSaveWithoutChanges = context != null
			};

			ShowWindow(compositionContext, parentWindow);
		}

		public bool ComposeFollowUpMail(
			MailComposeType mailComposeType,
			int messageId,
			IMailAccount mailAccount,
			Account sourceAccount,
			Window parentWindow)
		{
			var outboundMessageId = application.Temp.CreateReplyMessage(mailComposeType, messageId, mailAccount);
			// Only a positive id counts as a created draft; otherwise no window opens and the
			// method returns false.
			if (outboundMessageId > 0)
			{
				var context = new MailCompositionContext
				{
					OutgoingAccount = sourceAccount,
					MailAccount = mailAccount,
					MessageId = outboundMessageId,
					SourceMessageId = messageId,
					MailComposeType = mailComposeType
				};

				ShowWindow(context, parentWindow);
			}

			return outboundMessageId > 0;
		}

		private void ShowWindow(MailCompositionContext context, Window parentWindow)
		{
			// The factory is resolved on the first window request, not when the service is
			// constructed.
			var visualMailComposeWindow = composeWindowFactory.Value.CreateComposeWindow(context);
			visualMailComposeWindow.Show();

			// Windows opened from the main window keep the position the factory gives them.
			if (parentWindow != null && parentWindow != Application.Current.MainWindow)
			{
				visualMailComposeWindow.Left = parentWindow.Left + 20d;
				visualMailComposeWindow.Top = parentWindow.Top + 20d;
				// Example: with the main window at Left 0 and the parent at 290, the new window
				// would be at 310, which exceeds 300, so it moves to 50.
				if (visualMailComposeWindow.Left > Application.Current.MainWindow.Left + 300d)
				{
					visualMailComposeWindow.Left = 50d;
				}

				if (visualMailComposeWindow.Top > Application.Current.MainWindow.Top + 300d)
				{
					visualMailComposeWindow.Top = 50d;
				}
			}
		}
	}
}
