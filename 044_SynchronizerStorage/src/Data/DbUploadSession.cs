/*
 * Maps the upload_session table: one upload session id per node key, with the time of its last
 * upload, both required.
 */
using LinqToDB.Mapping;
using System;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "upload_session")]
    public class DbUploadSession
    {
        [Column(Name = "NodeKey"), PrimaryKey]
        public string NodeKey { get; set; }

        [Column(Name = "SessionId"), NotNull]
        public string SessionId { get; set; }

        [Column(Name = "LastUpload"), NotNull]
        public DateTime LastUpload { get; set; }
    }
}
