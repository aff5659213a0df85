/*
 * Persists upload sessions in the sync database's upload_session table, converting between
 * UploadSession and DbUploadSession in both directions. Reads and deletes open their own context
 * per call, while the insert, update and replace methods hand the converted row to BaseRepository,
 * which reaches the table through the GetTable override.
 */
using LinqToDB;
using QuareFen.Storage.SQLite;
using Synchronizer.Common;
using Synchronizer.Storage.Converters;
using Synchronizer.Storage.Data;
using System;
using System.Linq;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace Synchronizer.Storage.Repository
{
    public class UploadSessionRepository : BaseRepository<DbUploadSession>, Contracts.IUploadSessionRepository
    {
        private readonly DbUploadSessionConverter dbUploadSessionConverter;
        private readonly ILogger logger;

        public UploadSessionRepository(IDbContextFactory<SyncDbContext> dbContextFactory,
            DbUploadSessionConverter dbUploadSessionConverter, ILogger logger) : base(dbContextFactory)
        {
            this.dbUploadSessionConverter = dbUploadSessionConverter;
            this.logger = logger;
        }

        public UploadSession GetUploadSession(string nodeKey)
        {
            using (SyncDbContext context = CreateContext())
            {
                // NodeKey is the primary key, so at most one row matches; no match returns null
                // rather than throwing.
                DbUploadSession dbUploadSession = context.UploadSession.FirstOrDefault(x => x.NodeKey == nodeKey);

                if (dbUploadSession == null)
                {
                    return null;
                }

                return dbUploadSessionConverter.ToUploadSession(dbUploadSession);
            }
        }

        public bool DeleteUploadSession(string nodeKey)
        {
            using (SyncDbContext context = CreateContext())
            {
                // Looking the row up first lets a missing key return false without issuing a
                // delete.
                DbUploadSession dbUploadSession = context.UploadSession.FirstOrDefault(x => x.NodeKey == nodeKey);

                if (dbUploadSession != null)
                {
                    // Deleting by entity matches on the primary key; a positive count means a row
                    // was removed.
                    return context.Delete(dbUploadSession) > 0;
                }
            }

            return false;
        }

        public int DeleteSessions(DateTime lastUploadBefore)
        {
            using (SyncDbContext context = CreateContext())
            {
                // Runs as one set-based DELETE in the database, removing every session whose last
                // upload is strictly earlier than the cutoff; a session exactly at the cutoff
                // stays.
                int affectedRows = context
                    .UploadSession
                    .Where(x => x.LastUpload < lastUploadBefore)
                    .Delete();

                return affectedRows;
            }
        }

        public void InsertUploadSession(UploadSession uploadSession)
        {
            DbUploadSession dbUploadSession = dbUploadSessionConverter.FromUploadSession(uploadSession);

            Insert(dbUploadSession);
        }

        public void UpdateUploadSession(UploadSession uploadSession)
        {
            DbUploadSession dbUploadSession = dbUploadSessionConverter.FromUploadSession(uploadSession);

            Update(dbUploadSession);
        }

        public void InsertOrReplaceUploadSession(UploadSession uploadSession)
        {
            DbUploadSession dbUploadSession = dbUploadSessionConverter.FromUploadSession(uploadSession);

            InsertOrReplace(dbUploadSession);
        }

        /// <summary>
        /// Tells the base class which table of the context holds DbUploadSession rows.
        /// </summary>
        protected override ITable<DbUploadSession> GetTable(SyncDbContext context) => context.UploadSession;
    }
}
