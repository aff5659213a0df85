/*
 * Builds readable cloud location strings. Each string starts with the localized cloud name, and
 * the remaining entries are joined with " > ". Entries come from CloudPathBuilder for FileResult
 * and FileId inputs, or straight from the caller. The CloudFile overloads hand off to
 * QuareFen.Presentation.RecentFiles.CloudFilePath.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.BrivoVia.Data;
using MiraLor.RecentFiles.RecentFileStorages.CloudStorage;
using MiraLor.Utils;
using System.Text;
using Resources = QuareFen.Localization.Resources.InternationalStrings;

namespace MiraLor.Cloud
{
    public class DriveFilePath
    {
        /// <summary>
        /// Placed between every pair of path parts, so the parts [root, "TeamB", "FolderB"] become
        /// "root &gt; TeamB &gt; FolderB".
        /// </summary>
        private const string DirectorySeparator = " > ";

        /// <summary>
        /// Uses the Name of each entry CloudPathBuilder.Build returns for the result, in order, and
        /// puts the localized cloud name in front.
        /// </summary>
        internal static string GetCloudPath(FileResult fileResult)
        {
            var cloudPathBuilder = new CloudPathBuilder();
            var entries = cloudPathBuilder.Build(fileResult);

            var paths = new List<string>
            {
                Resources.CloudName,
            };

            paths.AddRange(entries.Select(entry => entry.Name));

            return Format(paths, DirectorySeparator);
        }

        //This is used to get the full Cloud path (for example Cloud > TeamB > FolderbB) instead of using only the location
        internal string GetCloudPath(IEnumerable<string> pathEntries)
        {
            var paths = new List<string>();
            paths.Add(Resources.CloudName);
            paths.AddRange(pathEntries);
            return Format(paths, DirectorySeparator);
        }

        /// <summary>
        /// Builds a StringBuilder directly rather than calling Format. The root name is always
        /// first, and each id that SkipLast yields adds the separator and then its name as
        /// CloudPathBuilder.GetWellFormattedDirectoryName formats it. If nothing is yielded, the
        /// result is only the root name.
        /// </summary>
        internal string GetDirectoryPath(OfficeSuite.BrivoVia.Data.FileId fileId)
        {
            var ids = CloudPathBuilder.GetAsPath(fileId);

            var path = new StringBuilder();
            path.Append(Resources.CloudName);

            foreach (var id in ids.SkipLast())
            {
                path.Append(DirectorySeparator);
                path.Append(CloudPathBuilder.GetWellFormattedDirectoryName(id.Name));
            }

            return path.ToString();
        }

        /// <summary>
        /// The default separator is the same " &gt; " used here, and callers may pass another one.
        /// </summary>
        internal static string GetDirectoryPath(QuareFen.RecentFiles.JsonSerialization.CloudFile file, string directorySeparator = DirectorySeparator)
        {
            return QuareFen.Presentation.RecentFiles.CloudFilePath.GetDirectoryPath(file, directorySeparator);
        }

        internal static string GetCloudPath(QuareFen.RecentFiles.JsonSerialization.CloudFile file)
        {
            return QuareFen.Presentation.RecentFiles.CloudFilePath.GetCloudPath(file);
        }

        /// <summary>
        /// Shared by both GetCloudPath overloads that build their own lists. A null entry inside
        /// the sequence becomes an empty string in string.Join, so only a null sequence throws.
        /// </summary>
        private static string Format(IEnumerable<string> pathEntries, string separator)
        {
            if (pathEntries == null)
            {
                throw new ArgumentNullException("pathEntries");
            }

            return string.Join(separator, pathEntries);
        }
    }
}
