using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;

namespace OfficeSuite.Organizer.Exchange.Mail.Handlers
{
    internal partial class SyncFolderClientToServerCommandHandler
    {
        /// <summary>
        /// The server holds the flags now: they become the messages' own flags in the store, and their pending set is dropped.
        /// </summary>
        private void UpdateMessagesWithSetFlagsAndSave(List<ulong> messageIds, MailMessageFlags flags)
        {
            foreach (MailMessageSummary message in mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, messageIds))
            {
                message.UpdateWithSetFlags(flags);
                mailAccountDbContext.MailMessageSummaries.Update(message);
            }
        }

        /// <summary>
        /// The server cleared the flags: they leave the messages' own flags in the store, and their pending clear is dropped.
        /// </summary>
        private void UpdateMessagesWithClearFlagsAndSave(List<ulong> messageIds, MailMessageFlags flags)
        {
            foreach (MailMessageSummary message in mailAccountDbContext.MailMessageSummaries.FindWhereIn(MailMessageSummaryColumn.Id, messageIds))
            {
                message.UpdateWithClearFlags(flags);
                mailAccountDbContext.MailMessageSummaries.Update(message);
            }
        }
    }
}
