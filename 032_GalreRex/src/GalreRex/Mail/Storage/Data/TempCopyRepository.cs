/*
 * Copy repository that keeps all base copy behavior and only supplies a TempCopyCommandPreparer on
 * its own query executor, so copies read from mail_temp tables into unqualified tables.
 */
using System;
using System.Data.SQLite;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public class TempCopyRepository : BaseCopyRepository
    {
        public TempCopyRepository(IDbQueryExecutor queryExecutor, IObserver<MailMessagesEventArgs> mailMessagesObserver) : base (queryExecutor, mailMessagesObserver)
        {
        }
                
        protected override BaseCopyCommandPreparer CreateCopyCommandPreparer()
        {
            return new TempCopyCommandPreparer(queryExecutor);
        }        
    }
}
