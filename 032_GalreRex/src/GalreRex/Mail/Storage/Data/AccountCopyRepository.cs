/*
 * Specialises the base copy repository by supplying its copy command preparer, built from the
 * inherited query executor and settings with a true flag. Every other behaviour comes from
 * BaseCopyRepository.
 */
using System;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public class AccountCopyRepository : BaseCopyRepository
    {
        public AccountCopyRepository(
            IDbQueryExecutor queryExecutor,
            IGlobalSettings settings,
            IObserver<MailMessagesEventArgs> mailMessagesObserver) : 
            base(queryExecutor, settings, mailMessagesObserver)
        {
        }

        protected override CopyCommandPreparer CreateCopyCommandPreparer()
        {
            return new CopyCommandPreparer(queryExecutor, settings, true);
        }
    }
}
