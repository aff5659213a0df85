/*
 * Gets the cloud file id from a FileKey only when it is a cloud or shared-link key; TryGetId
 * reports any other key with false and null, while GetId throws ArgumentException.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;
using System;
namespace MiraLor.FileSystemInteractions.Extensions
{
    internal static class FileKeyExtensions
    {
        public static CloudFileId GetId(this FileKey fileKey)
        {
            if (TryGetId(fileKey, out var fileId))
            {
                return fileId;
            }

            // A null key falls to the default case, so GetType here throws NullReferenceException
            // rather than ArgumentException.
            throw new ArgumentException($"Cannot get cloud file id from {fileKey.GetType()}");
        }

        public static bool TryGetId(this FileKey fileKey, out CloudFileId result)
        {
            switch (fileKey)
            {
                case CloudFileKey cKey:
                    result = cKey.FileId;
                    return true;
                case SharedLinkKey sharedKey:
                    result = sharedKey.FileId;
                    return true;
                default:
                    result = null;
                    return false;
            }
        }
    }
}
