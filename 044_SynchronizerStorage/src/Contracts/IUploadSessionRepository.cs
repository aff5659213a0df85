/*
 * Declares persistence of UploadSession records keyed by node key: lookup, insert, update,
 * insert-or-replace, single delete, bulk delete of sessions last uploaded before a given time, and
 * clearing everything.
 */
using System;
using Synchronizer.Common;

namespace Synchronizer.Storage.Contracts
{
    public interface IUploadSessionRepository
    {
        UploadSession GetUploadSession(string nodeKey);

        /// <returns><c>true</c> if session found and deleted</returns>
        bool DeleteUploadSession(string nodeKey);

        /// <returns>Total number of sessions deleted</returns>
        int DeleteSessions(DateTime lastUploadBefore);

        void InsertUploadSession(UploadSession uploadSession);

        void UpdateUploadSession(UploadSession uploadSession);

        void InsertOrReplaceUploadSession(UploadSession uploadSession);

        void DeleteAll();
    }
}
