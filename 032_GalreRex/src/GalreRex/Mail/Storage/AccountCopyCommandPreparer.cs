using System.Data.SQLite;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Data;

namespace GalreRex.Mail.Storage
{
    /// <summary>
    /// Reads from the "attached_account_part_content" schema and writes to the connection's main
    /// schema, since the target schema is empty.
    /// </summary>
    public class AccountCopyCommandPreparer : BaseCopyCommandPreparer
    {
        public AccountCopyCommandPreparer(IDbQueryExecutor db) 
            : base(db.Connection, db.CurrentTransaction, "attached_account_part_content", string.Empty)
        { }
    }
}
