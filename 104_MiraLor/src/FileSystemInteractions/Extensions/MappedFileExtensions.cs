/*
 * Converts a mapped file record into a BrivoVia FileId by copying its account and file key, the
 * same way cloud file ids are converted.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions.Extensions
{
    internal static class MappedFileExtensions
    {
        public static OfficeSuite.BrivoVia.Data.FileId ToFileId(this MiraLor.FileSystemInteractions.XmlSerialization.MappedFile mappedFile)
        {
            return new OfficeSuite.BrivoVia.Data.FileId
            {
                Account = mappedFile.Account,
                Key = mappedFile.FileKey
            };
        }
    }
}
