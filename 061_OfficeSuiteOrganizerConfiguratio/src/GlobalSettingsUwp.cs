/*
 * Supplies UWP locations for the directories GlobalSettings leaves abstract, each a system folder
 * plus a fixed subpath.
 */
using System;
using System.IO;

namespace OfficeSuite.Organizer.Configuration
{
    /// <summary>
    /// Provides UWP specific implementation of <see cref="GlobalSettings"/>
    /// </summary>
    public sealed class GlobalSettingsUwp : GlobalSettings
    {
        /// <summary>
        /// Subfolder differs from the WPF variant's, keeping the two builds' local data and temp
        /// apart.
        /// </summary>
        protected override string OfficeSuiteLocalAppDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuarefenUwp\\OfficeSuite");
        protected override string OfficeSuiteLocalTempDirectory => Path.Combine(Path.GetTempPath(), "QuarefenUwp\\OfficeSuite");

        /// <summary>
        /// Uses the package's own cache folder instead of LocalApplicationData.
        /// </summary>
        public override string AttachmentsCacheDirectory => Windows.Storage.ApplicationData.Current.LocalCacheFolder.Path + "/Attachments";
        public override string DataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OfficeSuite Mail Uwp\\Data");
    }
}
