using System;
using Synchronizer.Common;
using Synchronizer.Storage.Data;

namespace Synchronizer.Storage.Converters
{
    /// <summary>
    /// Maps upload sessions to their rows and back; the session id is stored as text.
    /// </summary>
    public class DbUploadSessionConverter
    {
        public UploadSession ToUploadSession(DbUploadSession dbUploadSession)
        {
            return new UploadSession(dbUploadSession.NodeKey)
            {
                SessionId = Guid.Parse(dbUploadSession.SessionId),
                LastUploadDate = dbUploadSession.LastUpload
            };
        }

        public DbUploadSession FromUploadSession(UploadSession uploadSession)
        {
            return new DbUploadSession
            {
                NodeKey = uploadSession.NodeKey,
                SessionId = uploadSession.SessionId.ToString(),
                LastUpload = uploadSession.LastUploadDate
            };
        }
    }
}
