/*
 * Creates a message loader for composing mail, from an optional source message id and an account.
 */
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.Core
{
    public interface IMailCompositionMessageLoaderFactory
    {
        IMailMessageLoader Create(int? sourceMessageId, Account sourceAccount);
    }
}
