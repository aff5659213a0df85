/*
 * Reads and deletes mail folders, and adds queries that join each folder to its unread count and
 * subfolder flag from two cache tables. The three metadata queries share one column list and the
 * same two inner joins, and differ only in the WHERE clause: all or listed folders, the children
 * of one folder, or the root. Deleting by query first loads the matching folders, then removes
 * them inside a transaction, and only after the commit passes the loaded folders to OnDelete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Events;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public partial class FolderRepository : BaseDbRepository<Folder>
    {
        #region fields

        /// <summary>
        /// Column list under the table alias f, built from property names so the column names match
        /// the Folder property names. Each metadata query puts it after SELECT and adds the two
        /// cached columns.
        /// </summary>
        private static readonly string folderColumns =
                 @"
                f." + nameof(Folder.Id) + @",
                f." + nameof(Folder.ParentFolderId) + @",
                f." + nameof(Folder.Name) + @",
                f." + nameof(Folder.UidValidity) + @",
                f." + nameof(Folder.Local) + @",
                f." + nameof(Folder.FolderAttributes) + @",
                f." + nameof(Folder.FolderFlags) + @",
                f." + nameof(Folder.HighestModSeq) + @",
                f." + nameof(Folder.RemoteName) + @",
                f." + nameof(Folder.IsNamespace) + @",
                f." + nameof(Folder.IsExpanded) + @",
                f." + nameof(Folder.LastSyncDateUtc);
        private readonly RepositoryOptions options;

        private readonly IObserver<FoldersEventArgs> foldersObserver;

        #endregion

        public FolderRepository (IDbQueryExecutor queryExecutor, RepositoryOptions options, IObserver<FoldersEventArgs> foldersObserver)
            : base(queryExecutor)
        {
            this.options = options;
            this.foldersObserver = foldersObserver;
        }

        public override void Delete(Folder entity)
        {
            throw new NotImplementedException();
        }

        public override Folder Get(int id)
        {
            Query<Folder> query = new Query<Folder>().Where(m => m.Id == id);
            return FirstOrDefault(query);
        }

        protected override Folder CreateInstance()
        {
            return new Folder();
        }

        /// <summary>
        /// The folders are read before the delete because afterwards the query would match nothing.
        /// OnDelete runs only after the transaction block ends, so it is not reached when the
        /// delete or the commit throws.
        /// </summary>
        public override void Delete(IQuery<Folder> query)
        {
            IEnumerable<Folder> folders = Enumerable.Empty<Folder>();
            using (DbContextTransaction transaction = queryExecutor.BeginTransaction())
            {
                folders = Get(query);

                base.Delete(query);

                transaction.Commit();
            }
            if (folders.Count() > 0)
            {
                this.OnDelete(folders);
            }
        }

        public IEnumerable<Folder> GetFoldersWithMetadata()
        {
            return GetFoldersWithMetadataInternal(null);
        }

        public IEnumerable<Folder> GetFoldersWithMetadata(IEnumerable<ulong> folderIds)
        {
            return GetFoldersWithMetadataInternal(folderIds);
        }

        /// <summary>
        /// A null list adds no WHERE clause, so every folder with rows in both caches is returned.
        /// Otherwise the ids are joined into an IN list, e.g. ids 3 and 7 give WHERE f.Id IN(3,7).
        /// Because both joins are inner joins, a folder lacking a row in either cache is left out.
        /// </summary>
        private IEnumerable<Folder> GetFoldersWithMetadataInternal(IEnumerable<ulong> folderIds)
        {
            string selectColumns =
                $@"SELECT 
                {folderColumns},
                uc.{nameof(Folder.UnreadCount)},
                sc.{nameof(Folder.HasSubfolders)} 
                FROM {nameof(Folder)} AS f
                JOIN {nameof(UnreadCountCache)} AS uc ON f.{nameof(Folder.Id)} = uc.{nameof(UnreadCountCache.Id)}
                JOIN {nameof(SubfoldersCache)} AS sc ON f.{nameof(Folder.Id)} = sc.{nameof(SubfoldersCache.Id)}";

            if (folderIds != null)
            {
                selectColumns += $" WHERE f.{nameof(Folder.Id)} IN(" + string.Join(",", folderIds) + ")";
            }

            return queryExecutor.ExecuteSqlQuery<Folder>(selectColumns);
        }

        /// <summary>
        /// Returns only the direct children of the given folder, not deeper descendants. The id is
        /// written straight into the SQL text.
        /// </summary>
        public IEnumerable<Folder> GetSubfoldersWithMetadata(ulong folderId)
        {

            string selectColumns =
                $@"SELECT 
                {folderColumns},
                uc.{nameof(Folder.UnreadCount)},
                sc.{nameof(Folder.HasSubfolders)} 
                FROM {nameof(Folder)} AS f
                JOIN {nameof(UnreadCountCache)} AS uc ON f.{nameof(Folder.Id)} = uc.{nameof(UnreadCountCache.Id)}
                JOIN {nameof(SubfoldersCache)} AS sc ON f.{nameof(Folder.Id)} = sc.{nameof(SubfoldersCache.Id)}
                WHERE f.{nameof(Folder.ParentFolderId)} = {folderId}";

            return queryExecutor.ExecuteSqlQuery<Folder>(selectColumns);
        }

        /// <summary>
        /// Takes the first folder with no parent, so with several parentless folders the database
        /// decides which one comes back. With none, FirstOrDefault yields null.
        /// </summary>
        public Folder GetRootFolderWithMetadata()
        {
            string selectColumns =
                $@"SELECT
                {folderColumns},
                uc.{nameof(Folder.UnreadCount)},
                sc.{nameof(Folder.HasSubfolders)} 
                FROM {nameof(Folder)} AS f
                JOIN {nameof(UnreadCountCache)} AS uc ON f.{nameof(Folder.Id)} = uc.{nameof(UnreadCountCache.Id)}
                JOIN {nameof(SubfoldersCache)} AS sc ON f.{nameof(Folder.Id)} = sc.{nameof(SubfoldersCache.Id)}
                WHERE f.{nameof(Folder.ParentFolderId)} IS NULL LIMIT 1";

            return queryExecutor.ExecuteSqlQuery<Folder>(selectColumns).FirstOrDefault();
        }

    }
}
