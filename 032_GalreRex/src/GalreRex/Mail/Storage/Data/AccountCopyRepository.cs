using System;
using GalreRex.Mail.Storage.Events;
using GalreRex.Organizer.Configuration;
using GalreRex.Storage.Data;

namespace GalreRex.Mail.Storage.Data
{
    /// <summary>
    /// Copy repository variant for accounts. It differs from the base only in the preparer it
    /// builds.
    /// </summary>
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
            // Passes true as the preparer's third argument.
            return new CopyCommandPreparer(queryExecutor, settings, true);
        }
    }
}
