/*
 * Maps file details from the service data types into synchronizer cloud nodes. It converts Unix
 * timestamps, cleans names and turns a Base64 MD5 into lowercase hex. It also rebuilds a relative
 * path by walking parent links.
 */
using System;
using System.IO;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;
using Synchronizer.Common;
using FileResult = OfficeSuite.BrivoVia.Data.FileResult;

namespace Synchronizer.Drive.Extensions
{
    public static class FileResultExtensions
    {
        public static CloudNode ToCloudNode(this FileDetails fileDetails)
        {
            var node = new CloudNode(fileDetails.Key, fileDetails.IsDirectory)
            {
                ContentType = fileDetails.ContentType,
                Created = fileDetails.Created.ConvertFromUnixTimestampSafe(),
                Modified = fileDetails.Modified.ConvertFromUnixTimestampSafe(),
                HeadRevision = fileDetails.HeadRevision,
                Name = NameCleaner.Clean(fileDetails.Name),
                Size = fileDetails.Size,
                Checksum = fileDetails.MD5.DecodeBase64ToHexString(),
                ParentKey = fileDetails.Parent.Key,
                WriteOperationTimestamp = fileDetails.WriteOpTimestamp
            };

            return node;
        }

        /// <summary>
        /// When the converter throws ArgumentOutOfRangeException, the result is DateTime.MinValue,
        /// so one bad timestamp does not abort a whole node conversion.
        /// </summary>
        public static DateTime ConvertFromUnixTimestampSafe(this long unixDateTime)
        {
            try
            {
                return UnixTimeConverter.FromUnixTimestamp(unixDateTime);
            }
            catch (ArgumentOutOfRangeException)
            {
                return DateTime.MinValue;
            }
        }

        public static string GetRelativePath(this FileDetails fileId)
        {
            FileId currentFileId = fileId;
            var retPath = NameCleaner.Clean(currentFileId.Name);

            // The walk stops at the first ancestor with no parent or a null name, and that
            // ancestor is left out. For example, b inside a, inside a nameless root, gives a and b
            // joined with the platform separator.
            while (currentFileId.Parent?.Name != null)
            {
                retPath = Path.Combine(NameCleaner.Clean(currentFileId.Parent.Name), retPath);
                currentFileId = currentFileId.Parent;
            }

            return retPath;
        }
    }
}
