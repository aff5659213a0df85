/*
 * Copy commands that read from the mail_temp schema and insert into unqualified tables, using the
 * executor's connection and current transaction.
 */
using System.Data.SQLite;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage
{
    public class TempCopyCommandPreparer : BaseCopyCommandPreparer
    {
        public TempCopyCommandPreparer(IDbQueryExecutor db) : base(db.Connection, db.CurrentTransaction, "mail_temp", string.Empty)
        {
        }
    }
}
