/*
 * Tracks an upload for a node key, with a session id and a last upload time that can be set later.
 */
namespace Synchronizer.Common
{
    using System;

    public class UploadSession
    {
        public UploadSession(string nodeKey)
        {
            this.NodeKey = nodeKey;
        }

        public string NodeKey { get; }

        public Guid SessionId { get; set; }

        public DateTime LastUploadDate { get; set; }
    }
}
