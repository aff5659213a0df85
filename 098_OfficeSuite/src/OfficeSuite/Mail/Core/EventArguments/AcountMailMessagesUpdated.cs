/*
 * Carries an account together with the modifications made to its mail message summaries, and
 * passes both unchanged to the generic account-items-updated base type.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.EventArguments
{
    public class AcountMailMessagesUpdated : AccountItemsUpdated<MailMessageSummary, MailMessageSummaryColumn>
    {
        public AcountMailMessagesUpdated(Account account, IItemModifications<MailMessageSummary, MailMessageSummaryColumn> modifications)
           : base(account, modifications)
        {
        }
    }
}
