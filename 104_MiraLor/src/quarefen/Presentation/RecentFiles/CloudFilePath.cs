using System.Collections.Generic;
using System.Linq;
using MiraLor.Cloud;
using QuareFen.RecentFiles.JsonSerialization;
using Resources = QuareFen.Localization.Resources.InternationalStrings;

namespace QuareFen.Presentation.RecentFiles
{
    /// <summary>
    /// The path of a recent cloud file as the recent files list shows it, starting with the
    /// localized cloud name, for example "Cloud > Team > Report.docx".
    /// </summary>
    public static class CloudFilePath
    {
        private const string DirectorySeparator = " > ";

        /// <summary>
        /// The folders that hold the file, without the file itself.
        /// </summary>
        public static string GetDirectoryPath(CloudFile file, string directorySeparator)
        {
            var entries = new CloudPathBuilder().Build(file);
            return Join(entries.Take(entries.Count - 1).Select(entry => entry.Name), directorySeparator);
        }

        public static string GetCloudPath(CloudFile file)
        {
            return Join(new CloudPathBuilder().Build(file).Select(entry => entry.Name), DirectorySeparator);
        }

        private static string Join(IEnumerable<string> entries, string separator)
        {
            return string.Join(separator, new[] { Resources.CloudName }.Concat(entries));
        }
    }
}
