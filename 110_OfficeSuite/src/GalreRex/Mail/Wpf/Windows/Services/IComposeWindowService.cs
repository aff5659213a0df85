/*
 * Declares opening compose windows, either for new mail from a message context or for a follow-up
 * to a message id.
 */
namespace GalreRex.Mail.Wpf.Windows.Services
{
    using System.Windows;
    using GalreRex.Mail.Core;
    using GalreRex.Mail.Core.Enums;
    using GalreRex.Organizer.Storage.Entities;

    public interface IComposeWindowService
    {
        void ComposeNewMail(MailMessageDataContext context, Account sourceAccount, Window parentWindow = null);

        /// <summary>
        /// Unlike ComposeNewMail, this needs an explicit parent window and returns a bool.
        /// </summary>
        bool ComposeFollowUpMail(MailComposeType mailComposeType, int messageId, IMailAccount mailAccount, Account sourceAccount, Window parentWindow);
    }
}
