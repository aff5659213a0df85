using System.IO;

namespace OfficeSuite.Storage.Data
{
    /// <summary>
    /// Adds direct blob streams on top of the usual repository operations.
    /// </summary>
    public abstract class StreamingBlobRepository<TEntity> : BaseDbRepository<TEntity>
    {
        public StreamingBlobRepository(IDbQueryExecutor queryExecutor) : base(queryExecutor)
        {
        }

        /// <summary>
        /// -Use this method with caution!!!
        /// -Default method to return a BLOB is to get the whole row with the appropriate select query.
        /// -GetReadOnlyStream - returns a read only stream of the sqlite blob. Stream will read bytes from blob.
        /// -Custom classes can also inherit SQLiteBlobStream.
        /// -You cannot set Length of the stream as it is not allowed to change sqlite blob size.
        /// -If an attempt to write or longer data than blob size is done, blob will not be changed.
        /// -If that is the case please find another way to Get blob and save it.
        /// NOTE: When using Update query for the blob always set it lower or equal to the original blob length. Changing blob size in sqlite3 requires deleting and creating anew.
        /// Blog replaced through this methodology use efficient sqlite functions and internal page swapping mechanism
        /// </summary>
        /// <param name="id">Entity id</param>
        /// <param name="blobColumnName"></param>
        /// <returns>A read only stream that allows sequential read access to blob from position 0</returns>
        public Stream GetReadOnlyStream(long id, string blobColumnName)
        {
            var blob = GetBlob(id, IdColumnName, blobColumnName, true);
            // The stream owns the blob handle and closes it when disposed, so callers must dispose
            // the stream.
            return new SQLiteBlobReadonlyStream(blob);
        }

        /// <summary>
        /// -Use this method with caution!
        /// -Default method to return a BLOB is to get the whole row with the appropriate select query.
        /// -GetWriteableStream - Gets a blob for read and write access
        /// -Custom classes can also inherit SQLiteBlobStream.
        /// -You cannot set Length of the stream as it is not allowed to change sqlite blob size.
        /// -If an attempt to write or longer data than blob size is done, blob will not be changed.
        /// -If that is the case please find another way to Get blob and save it.
        /// NOTE: When using Update query for the blob always set it lower or equal to the original blob length. Changing blob size in sqlite3 requires deleting and creating anew.
        /// Blog replaced through this methodology use efficient sqlite functions and internal page swapping mechanism
        /// </summary>
        /// <param name="id">Entity id</param>
        /// <param name="blobColumnName"></param>
        /// <returns>A writeable stream that allows read and write access to blob from position 0</returns>
        public Stream GetWriteableStream(long id, string blobColumnName)
        {
            var blob = GetBlob(id, IdColumnName, blobColumnName, false);
            // The stream can only overwrite existing bytes. Its length is fixed to the blob size
            // when opened.
            return new SQLiteBlobWriteableStream(blob);
        }

        /// <summary>
        /// Override when the table's key column has another name.
        /// </summary>
        protected virtual string IdColumnName => "Id";
    }
}
