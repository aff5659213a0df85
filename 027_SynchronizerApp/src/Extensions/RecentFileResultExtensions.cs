/*
 * Maps a RecentFileResult into a DbCloudRecentFile record by copying fields from its nested
 * Result, converting the Unix timestamp to a date, cleaning the parent folder name and translating
 * the type string into a RecentStatus.
 */
using OfficeSuite.BrivoVia.Conversions;
using OfficeSuite.BrivoVia.Data;
using Synchronizer.Drive;
using Synchronizer.Storage.Data;
using Synchronizer.Storage.Enumerations;
using System;

namespace SynchronizerApp.Extensions;

public static class RecentFileResultExtensions
{
    public static DbCloudRecentFile ToDbRecentFile(this RecentFileResult recentFileResult)
    {
        // ShareInformation and Owner may be null: IsShared then falls back to false, while
        // SharedLink and OwnerName stay null.
        DbCloudRecentFile dbRecentFile = new()
        {
            Account = recentFileResult.Result.Account,
            Key = recentFileResult.Result.Key,
            Name = recentFileResult.Result.Name,
            PubliclyShared = recentFileResult.Result.PubliclyShared,
            Date = UnixTimeConverter.FromUnixTimestamp(recentFileResult.Date),
            SharedLink = recentFileResult.Result.ShareInformation?.PublicShareLink,
            IsShared = recentFileResult.Result.ShareInformation?.IsShared ?? false,
            OwnerName = recentFileResult.Owner?.Name,
            Category = recentFileResult.Category
        };

        // A missing parent or parent name gives an empty string rather than null; otherwise the
        // name goes through NameCleaner.Clean first.
        if (recentFileResult.Result.Parent != null && recentFileResult.Result.Parent.Name != null)
        {
            dbRecentFile.ParentDirName = NameCleaner.Clean(recentFileResult.Result.Parent.Name);
        }
        else
        {
            dbRecentFile.ParentDirName = string.Empty;
        }

        // Only "created", "modified" and "opened" set Status, and "opened" maps to Edited; any
        // other value, null included, leaves Status at its default.
        switch (recentFileResult.Type)
        {
            case "created":
                dbRecentFile.Status = RecentStatus.Created;
                break;
            case "modified":
                dbRecentFile.Status = RecentStatus.Modified;
                break;
            case "opened":
                dbRecentFile.Status = RecentStatus.Edited;
                break;
        }

        return dbRecentFile;
    }
}
