/*
 * Maps keys to upload session GUIDs, saving them and clearing expired ones.
 */
using System;

namespace Synchronizer.Core.Synchronization
{
    public interface IUploadSessionManager
    {
        Guid GetSessionGuid(string key);

        void SaveSession(string key, Guid sessionGuid);

        void CleanExpiredSessions();
    }
}
