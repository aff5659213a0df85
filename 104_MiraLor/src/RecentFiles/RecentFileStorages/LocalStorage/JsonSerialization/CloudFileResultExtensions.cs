using OfficeSuite.BrivoVia.Data;
using QuareFen.RecentFiles.JsonSerialization;

namespace MiraLor.RecentFiles.RecentFileStorages.LocalStorage.JsonSerialization
{
    /// <summary>
    /// Turns the service's recent and favourite entries into the form the local store keeps.
    /// </summary>
    public static class CloudFileResultExtensions
    {
        public static CloudRecentFile ToCloudRecentFile(this RecentFileResult recent)
        {
            return new CloudRecentFile { File = ToCloudFile(recent.Result), Date = recent.Date };
        }

        public static CloudFavoriteFile ToCloudFavoriteFile(this FavoriteFileResult favorite)
        {
            return new CloudFavoriteFile { File = ToCloudFile(favorite.Result) };
        }

        private static CloudFile ToCloudFile(FileResult result)
        {
            return new CloudFile
            {
                Account = result.Account,
                Key = result.Key,
                Name = result.Name,
                Parent = result.Parent,
                ContentType = result.ContentType,
                Created = result.Created,
                Modified = result.Modified,
                IsDirectory = result.IsDirectory,
                Size = result.Size,
                HeadRevision = result.HeadRevision,
                MD5 = result.MD5,
                WriteOpTimestamp = result.WriteOpTimestamp,
                PubliclyShared = result.PubliclyShared,
            };
        }
    }
}
