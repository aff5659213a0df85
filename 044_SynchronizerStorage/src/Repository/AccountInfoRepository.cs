using System.Linq;
using LinqToDB;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Contracts;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository
{
    /// <summary>
    /// The account info in the one row of account_info.
    /// </summary>
    public class AccountInfoRepository : IAccountInfoRepository
    {
        private readonly IDbContextFactory<SyncDbContext> dbContextFactory;

        public AccountInfoRepository(IDbContextFactory<SyncDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        /// <summary>
        /// Null when none was written.
        /// </summary>
        public AccountInfo Read()
        {
            using SyncDbContext context = dbContextFactory.Create();
            DbAccountInfo row = context.AccountInfo.FirstOrDefault();
            return row == null ? null : new AccountInfo { Account = row.Account, Path = row.Path, IndexNode = (ulong)row.IndexNode };
        }

        public bool Write(AccountInfo info)
        {
            using SyncDbContext context = dbContextFactory.Create();
            return context.InsertOrReplace(new DbAccountInfo { Account = info.Account, Path = info.Path, IndexNode = (long)info.IndexNode }) > 0;
        }
    }
}
