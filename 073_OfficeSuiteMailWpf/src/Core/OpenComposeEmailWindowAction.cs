/*
 * A XAML trigger action that answers an interaction request with a bool. It checks the
 * notification type in the request context and opens a compose window through
 * ComposeWindowService, parented to the window that hosts the associated element. Three
 * notification kinds are handled, and any other context throws. The callback gets true only when a
 * follow-up compose reports success; both new-mail paths report false. Both services are set as
 * properties and must be assigned before the trigger fires.
 */
using System;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Mail;
using OfficeSuite.Organizer.Wpf.Windows.Services;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class OpenComposeEmailWindowAction : TriggerAction<FrameworkElement>
    {
        public IComposeWindowService ComposeWindowService { get; set; }

        public IMailMessageAdditionalHeadersProvider AdditionalHeadersProvider { get; set; }

        protected override void Invoke(object parameter)
        {
            var composeSuccessful = false;

            var args = parameter as InteractionRequestedEventArgs<bool>;

            if (args.Context is ComposeNewMailNotification newMailNotification)
            {
                if (newMailNotification != null)
                {
                    Window parentWindow = Window.GetWindow(AssociatedObject);
                    ComposeWindowService.ComposeNewMail(newMailNotification.MailMessageDataContext, newMailNotification.SourceAccount, parentWindow);
                }
            }
            else if (args.Context is ComposeFollowUpMailNotification followUpMailNotification)
            {
                if (followUpMailNotification != null)
                {
                    // Extra headers are fetched only when a new message is composed from an
                    // existing one; otherwise null is passed on.
                    System.Collections.Generic.IReadOnlyDictionary<string, string> additionalHeaders = null;

                    if (followUpMailNotification.MailComposeType == MailComposeType.ComposeNewMessageFromExisting)
                        additionalHeaders = AdditionalHeadersProvider
                            .GetAdditionalHeaders(followUpMailNotification.Account, followUpMailNotification.MessageId);

                    var accountItem = new AccountItem(followUpMailNotification.Account, (int)followUpMailNotification.MessageId);
                    Window parentWindow = Window.GetWindow(AssociatedObject);
                    composeSuccessful = ComposeWindowService.ComposeFollowUpMail(
                        followUpMailNotification.MailComposeType,
                        accountItem,
                        followUpMailNotification.SourceAccount,
                        parentWindow,
                        additionalHeaders);
                }
            }
            else if (args.Context is ShowComposeEmailWindowNotification showCompose)
            {
                Window parentWindow = Window.GetWindow(AssociatedObject);
                ComposeWindowService.ComposeNewMail(showCompose.EmailData, showCompose.SourceAccount, parentWindow);
            }
            else
            {
                // Throwing here skips the callback below, so the requester gets no answer for an
                // unknown context.
                throw new InvalidOperationException();
            }

            // This answers the request with the follow-up result, or false for the new-mail paths.
            args.Callback(composeSuccessful);
        }
    }
}
