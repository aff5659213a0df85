namespace QuareFen.RecentFiles.JsonSerialization
{
    /// <summary>
    /// Copies of the recent files store's cloud entries, so that a list can hand an entry on without sharing it.
    /// </summary>
    public static class CloudFileExtensions
    {
        /// <summary>A new entry with the file's id, parent chain and details.</summary>
        public static CloudFile Copy(CloudFile file)
        {
            return new CloudFile
            {
                Account = file.Account,
                Key = file.Key,
                Name = file.Name,
                Parent = file.Parent,
                ContentType = file.ContentType,
                Created = file.Created,
                Modified = file.Modified,
                IsDirectory = file.IsDirectory,
                Size = file.Size,
                HeadRevision = file.HeadRevision,
                MD5 = file.MD5,
                WriteOpTimestamp = file.WriteOpTimestamp,
                PubliclyShared = file.PubliclyShared,
                PublicAccess = file.PublicAccess,
                ShareInformation = file.ShareInformation,
            };
        }
    }
}
