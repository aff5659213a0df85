/*
 * Copy commands that read tables from the attached_account_part_content schema and insert into
 * unqualified tables, within the executor's current transaction.
 */
using System.Data.SQLite;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage
{
    public class AccountCopyCommandPreparer : BaseCopyCommandPreparer
    {
        public AccountCopyCommandPreparer(IDbQueryExecutor db) 
            : base(db.Connection, db.CurrentTransaction, "attached_account_part_content", string.Empty)
        { }
    }
}
