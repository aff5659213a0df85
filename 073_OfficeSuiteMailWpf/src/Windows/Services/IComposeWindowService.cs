/*
 * Opens compose windows for new mails and for follow-ups, and restores a compose window, extending
 * the organizer compose window service. ComposeFollowUpMail takes the message being answered and
 * optional extra headers, and returns a bool.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Windows.Services;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Mail.Wpf.Windows.Services;

public interface IComposeWindowService : IOrganizerComposeWindowService
{
    void ComposeNewMail(MailMessageDataContext context, Account outgoingAccount, Window parentWindow = null);

    bool ComposeFollowUpMail(
        MailComposeType mailComposeType,
        AccountItem inReplyOfMessage,
        Account outgoingAccount,
        Window parentWindow,
        IReadOnlyDictionary<string, string> additionalHeaders = null);

    void RestoreCompose(Window parentWindow);
}
