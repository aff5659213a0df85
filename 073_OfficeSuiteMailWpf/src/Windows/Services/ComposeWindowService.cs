/*
 * Opens mail composition windows for new mails, for follow-up mails and for compositions restored
 * from saved metadata. Each path asks the application's mail composition to create or locate the
 * message to edit, wraps it in a MailCompositionContext and hands that to ShowWindow. ShowWindow
 * builds the window through the lazily created factory, shows and activates it, and cascades it
 * from a parent that is not the main window. The new and follow-up paths are timed with a
 * PerformanceMonitor.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.Windows.Services
{
    public class ComposeWindowService : IComposeWindowService, IOrganizerComposeWindowService
    {
        /// <summary>
        /// Because the factory is Lazy, it is resolved when the first window is shown rather than
        /// when the service is built.
        /// </summary>
        private readonly Lazy<IComposeWindowFactory> composeWindowFactory;
        private readonly IMailApplication application;
        private readonly OfficeSuite.Framework.ILogger logger;

        public ComposeWindowService(
            Lazy<IComposeWindowFactory> composeWindowFactory,
            IMailApplication application,
            OfficeSuite.Framework.ILogger logger)
        {
            this.composeWindowFactory = composeWindowFactory;
            this.application = application;
            this.logger = logger;
        }

        public void ComposeNewMail(
            OfficeSuite.Organizer.Core.EmailData emailData,
            Account outgoingAccount,
            Window parentWindow = null)
        {
            // emailData is turned into a data context first; the overload below then chooses
            // between a blank and a prefilled message.
            var mailMessageDataContext = this.application.MailComposition.CreateMailMessageDataContext(emailData);
            this.ComposeNewMail(mailMessageDataContext, outgoingAccount, parentWindow);
        }

        public void ComposeNewMail(
            MailMessageDataContext context,
            Account outgoingAccount,
            Window parentWindow = null)
        {
            using (new PerformanceMonitor(this.logger, $"{nameof(ComposeWindowService)}.ComposeNewMail"))
            {
                // Without a context a blank message is created. With one, the message is
                // prefilled, and the window asks to save even when nothing was changed.
                AccountItem newMessage = context == null
                            ? this.application.MailComposition.CreateNewMessage(outgoingAccount)
                            : this.application.MailComposition.CreatePrefilledMessage(outgoingAccount, context);

                this.ShowWindow(new MailCompositionContext
                {
                    MailComposeType = MailComposeType.New,
                    OutgoingAccount = outgoingAccount,
                    NewMessage = newMessage,
                    InReplyOfMessage = null,
                    ShouldAskToSaveWithoutChanges = context != null,
                    Rfc822Messages = context?.Rfc822Messages ?? Enumerable.Empty<AccountItem>(),
                }, parentWindow);
            }
        }

        public bool ComposeFollowUpMail(
            MailComposeType mailComposeType,
            AccountItem inReplyOfMessage,
            Account outgoingAccount,
            Window parentWindow,
            IReadOnlyDictionary<string, string> additionalHeaders = null)
        {
            using (new PerformanceMonitor(this.logger, $"{nameof(ComposeWindowService)}.ComposeFollowUpMail"))
            {
                // When this returns null, no window opens and the method returns false.
                AccountItem newMessage = this.application.MailComposition
                    .CreateReplyMessage(outgoingAccount, mailComposeType, inReplyOfMessage, additionalHeaders);

                if (newMessage != null)
                {
                    this.ShowWindow(new MailCompositionContext
                    {
                        OutgoingAccount = outgoingAccount,
                        NewMessage = newMessage,
                        InReplyOfMessage = inReplyOfMessage,
                        MailComposeType = mailComposeType,
                    }, parentWindow);
                }

                // A created message whose id is zero or less still gets a window, but the method
                // reports false.
                return newMessage != null && newMessage.Id > 0;
            }
        }

        public void RestoreCompose(Window parentWindow)
        {
            // Each saved composition is restored on its own; an exception for one is logged and
            // the loop moves on to the next.
            var metadatas = this.application.MailComposition.GetMailCompositionMetadatas();
            
            foreach (var metadata in metadatas)
            {
                try
                {
                    var messageAccount = this.application.GetAccount<IMailAccount>(metadata.NewMessageAccountId);
                    AccountItem inReplyMessage = null;
                    // The replied-to message is rebuilt only when both its id and its account id
                    // are positive and that account is still found; otherwise the window opens
                    // with no reply target.
                    if (metadata.InReplyOfMessageId > 0 && metadata.InReplyOfMessageAccountId > 0)
                    {
                        var inReplyMessageAccount = this.application.GetAccount<IMailAccount>(metadata.InReplyOfMessageAccountId);
                        if (inReplyMessageAccount != null)
                        {
                            inReplyMessage = new AccountItem(inReplyMessageAccount.Account, metadata.InReplyOfMessageId);
                        }
                    }

                    // A composition whose outgoing account is not found is skipped without
                    // logging. If the message account lookup returned null, reading its Account
                    // below throws, and the catch logs it.
                    var outgoingMailAccount = this.application.GetAccount<IMailAccount>(metadata.OutgoingAccountId);
                    if (outgoingMailAccount != null)
                    {
                        this.ShowWindow(new MailCompositionContext
                        {
                            OutgoingAccount = outgoingMailAccount.Account,
                            NewMessage = new AccountItem(messageAccount.Account, metadata.NewMessageId),
                            InReplyOfMessage = inReplyMessage,
                            MailComposeType = metadata.MailComposeType,
                            CompositionMetadata = metadata,
                        }, parentWindow);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex);
                }
            }
        }

        private void ShowWindow(MailCompositionContext context, Window parentWindow)
        {
            var window = this.composeWindowFactory.Value.CreateComposeWindow(context);
            window.Show();
            window.Activate();
            
            // A window opened from another window is placed 20 units right of and below it. One
            // opened from the main window, or with no parent, keeps the position the factory gave
            // it.
            if (parentWindow != null && parentWindow != Application.Current.MainWindow)
            {
                window.Left = parentWindow.Left + 20;
                window.Top = parentWindow.Top + 20;

                // For example, with the main window at Left 100 and the parent at Left 400, Left
                // becomes 420, which exceeds 400, so it resets to 50. Top follows the same rule.
                if (window.Left > Application.Current.MainWindow.Left + 300)
                {
                    window.Left = 50;
                }

                if (window.Top > Application.Current.MainWindow.Top + 300)
                {
                    window.Top = 50;
                }
            }
        }
    }
}
