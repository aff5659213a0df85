using System.Data.SQLite;
using System.Data.Common;

namespace QuareFen.LocalStorage.SQLite
{
    /// <summary>
    /// Wraps a SQLiteTransaction but routes commit, rollback and disposal through the owning
    /// SQLiteDataConnection, so the connection decides what actually reaches the database.
    /// </summary>
    internal sealed class SQLiteDataTransaction : Transaction
    {
        private readonly SQLiteTransaction sqliteTransaction;
        private readonly SQLiteDataConnection dataConnection;
        private readonly bool isNested;
        private readonly AccessType accessType;

        public SQLiteDataTransaction(
            SQLiteTransaction sqliteTransaction,
            SQLiteDataConnection dataConnection,
            bool isNested,
            AccessType accessType)
        {
            this.sqliteTransaction = sqliteTransaction;
            this.dataConnection = dataConnection;
            this.isNested = isNested;
            this.accessType = accessType;
        }

        /// <summary>
        /// Exposes the underlying SQLiteTransaction so commands created for this transaction can be
        /// bound to it.
        /// </summary>
        internal override DbTransaction DbTransaction
        {
            get { return sqliteTransaction; }
        }

        public override void Commit()
        {
            // Passes isNested so the connection can tell a nested commit from an outermost one.
            dataConnection.CommitTransaction(isNested);
            TransactionState = TransactionStateEnum.Committed;
        }

        public override void Rollback()
        {
            // Rollback passes whether the transaction is read-only, not whether it is nested.
            dataConnection.RollbackTransaction(accessType == AccessType.ReadOnly);
            TransactionState = TransactionStateEnum.Rollbacked;
        }

        protected override void Dispose(bool disposing)
        {
            // The base class is disposed before the connection is told to release this
            // transaction.
            base.Dispose(disposing);
            dataConnection.DisposeTransaction(isNested);
        }
    }
}
