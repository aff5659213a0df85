/*
 * Maps a BrivoVia FileResult to a CloudNode. It copies the key, the directory flag, size, revision
 * and write timestamp, and converts the created and modified Unix timestamps to dates. It also
 * trims trailing slashes from the name and turns the base64 MD5 into a hex checksum.
 * DriveDiscovery uses it for every item of a listed page.
 */
using OfficeSuite.BrivoVia.Data;
using Synchronizer.Common;
using Synchronizer.Drive.Extensions;

namespace Synchronizer.Drive
{
    public class FileResultConverter : IFileResultConverter
    {
        public CloudNode ToNode(FileResult fileResult)
        {
            // Converts an BrivoVia file result to a CloudNode. Fileresult.Parent must be non-null
            // because its Key is read directly.
            var result = new CloudNode(fileResult.Key, fileResult.IsDirectory)
            {
                ContentType = fileResult.ContentType,
                Created = fileResult.Created.ConvertFromUnixTimestampSafe(),
                Modified = fileResult.Modified.ConvertFromUnixTimestampSafe(),
                Name = NameCleaner.Clean(fileResult.Name),
                HeadRevision = fileResult.HeadRevision,
                Size = fileResult.Size,
                Checksum = fileResult.MD5.DecodeBase64ToHexString(),
                ParentKey = fileResult.Parent.Key,
                WriteOperationTimestamp = fileResult.WriteOpTimestamp
            };

            return result;
        }
    }
}
