using System.Data.SQLite;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Storage.Data;

namespace GalreRex.Mail.Storage
{
    /// <summary>
    /// Copies rows from the "mail_temp" schema into the connection's main schema.
    /// </summary>
    public class TempCopyCommandPreparer : BaseCopyCommandPreparer
    {
        public TempCopyCommandPreparer(IDbQueryExecutor db) : base(db.Connection, db.CurrentTransaction, "mail_temp", string.Empty)
        {
        }
    }
}
