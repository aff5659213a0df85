/*
 * Converts a DriveFile to a FileId by copying the Account and Key of its own FileId.
 */
using MiraLor.FileOpening;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.FileSystemInteractions.Extensions
{
    public static class DriveFileExtensions
    {
        public static FileId ToFileId(this DriveFile driveFile)
        {
            return new FileId()
            {
                Account = driveFile.FileId.Account,
                Key = driveFile.FileId.Key
            };
        }
    }
}
