/*
 * MailKit folder extended with a settable initial-sync flag and pending operations.
 */
using MailKit;
using MimeKit;

namespace OfficeSuite.Mail.Core
{
    internal interface IRemoteFolder : IMailFolder
    {
        bool InitialSynchronizationCompleted { get; set; }
        Imap.FolderPendingOperations Operations { get; set; }
    }
}
