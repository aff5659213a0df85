/*
 * Opens a compose window for a mail account, given a MimeKit MimeMessage.
 */
using MimeKit;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Organizer.App
{
    public interface IComposeWindowLauncher
    {
        void LaunchComposeWindow(IMailAccount mailAccount, MimeMessage mimeMessage);
    }
}
