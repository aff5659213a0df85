/*
 * Turns server file results into CloudFileInfoViewModel items for the file lists. It converts Unix
 * timestamps to local time and strips trailing slashes from folder names. For shared files, it
 * also carries the sharing date and the owner's name or email.
 */
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;
using System;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    public class CloudFileInfoViewModelFactory
    {
        public CloudFileInfoViewModel CreateFrom(FileResult value)
        {
            var modified = GetDateModified(value.Modified);
            DateTime? sharedOn = null;
            string? sharedBy = null;

            if (value is SharedFileResult sharedFile)
            {
                // Shared files with no sharing date keep sharedOn as null, so the view can tell
                // the two cases apart.
                sharedOn = sharedFile.SharedWithMeDate.HasValue ? GetDateModified(sharedFile.SharedWithMeDate.Value) : null;
                // Prefers the owner's display name, then the email; the result is null when Owner
                // is null or both values are null.
                sharedBy = sharedFile.Owner?.Name ?? sharedFile.Owner?.Email;
            }

            var name = GetWellFormattedFileInfoName(value);

            return new CloudFileInfoViewModel(new MiraLor.Cloud.FileId(value.Account, value.Key), name, modified, sharedOn, sharedBy, value.IsDirectory);
        }

        /// <summary>
        /// Timestamps the converter rejects as out of range fall back to the current local time, so
        /// one bad entry does not stop the list from loading.
        /// </summary>
        private DateTime GetDateModified(long modified)
        {
            DateTime dateTime;
            try
            {
                dateTime = UnixTimeConverter.FromUnixTimestamp(modified).ToLocalTime();
            }
            catch (ArgumentOutOfRangeException)
            {
                dateTime = DateTime.Now;
            }

            return dateTime;
        }

        private string GetWellFormattedFileInfoName(FileResult fileInfo)
        {
            // Folder keys end in '/', for example "Reports/" becomes "Reports"; TrimEnd removes
            // every trailing slash, not only the last one.
            return fileInfo.IsDirectory ? fileInfo.Name.TrimEnd('/') : fileInfo.Name;
        }
    }
}
