using System;
using System.Data.SQLite;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Storage.Events;
using GalreRex.Storage.Data;

namespace GalreRex.Mail.Storage.Data
{
    /// <summary>
    /// Copy repository whose copies read from the "mail_temp" schema.
    /// </summary>
    public class TempCopyRepository : BaseCopyRepository
    {
        public TempCopyRepository(IDbQueryExecutor queryExecutor, IObserver<MailMessagesEventArgs> mailMessagesObserver) : base (queryExecutor, mailMessagesObserver)
        {
        }
                
        /// <summary>
        /// A new preparer is built from the executor's current connection and transaction on each
        /// call.
        /// </summary>
        protected override BaseCopyCommandPreparer CreateCopyCommandPreparer()
        {
            return new TempCopyCommandPreparer(queryExecutor);
        }        
    }
}
