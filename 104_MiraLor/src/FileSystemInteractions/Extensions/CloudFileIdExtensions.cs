/*
 * Converts an XML-serialized cloud file id into a BrivoVia FileId by copying its account and file
 * key into a new object.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions.Extensions
{
    internal static class CloudFileIdExtensions
    {
        public static OfficeSuite.BrivoVia.Data.FileId ToFileId(this MiraLor.FileSystemInteractions.XmlSerialization.CloudFileId id)
        {
            return new OfficeSuite.BrivoVia.Data.FileId
            {
                Account = id.Account,
                Key = id.FileKey
            };
        }
    }
}
