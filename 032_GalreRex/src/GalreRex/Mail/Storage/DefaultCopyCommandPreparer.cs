/*
 * Copy commands whose source and target tables are both unqualified, so rows are duplicated within
 * the same schema under the executor's transaction.
 */
using System.Data.SQLite;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage
{
    public class DefaultCopyCommandPreparer : BaseCopyCommandPreparer
    {
        public DefaultCopyCommandPreparer(IDbQueryExecutor db) 
            :base(db.Connection, db.CurrentTransaction, string.Empty, string.Empty)
        { }
    }
}
