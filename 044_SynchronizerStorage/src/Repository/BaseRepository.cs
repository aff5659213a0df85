using LinqToDB;
using QuareFen.Storage.SQLite;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Repository
{
    /// <summary>
    /// Writes of one table of the sync database, each call on its own context.
    /// </summary>
    public abstract class BaseRepository<T>
    {
        private readonly IDbContextFactory<SyncDbContext> dbContextFactory;

        protected BaseRepository(IDbContextFactory<SyncDbContext> dbContextFactory)
        {
            this.dbContextFactory = dbContextFactory;
        }

        public void Insert(T entity)
        {
            using SyncDbContext context = CreateContext();
            _ = context.Insert(entity);
        }

        public void Update(T entity)
        {
            using SyncDbContext context = CreateContext();
            _ = context.Update(entity);
        }

        public void InsertOrReplace(T entity)
        {
            using SyncDbContext context = CreateContext();
            _ = context.InsertOrReplace(entity);
        }

        public void DeleteAll()
        {
            using SyncDbContext context = CreateContext();
            _ = GetTable(context).Delete();
        }

        protected SyncDbContext CreateContext() => dbContextFactory.Create();

        protected abstract ITable<T> GetTable(SyncDbContext context);
    }
}
