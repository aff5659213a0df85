/*
 * Supplies the local app-data, temp, attachment-cache and data directory paths that GlobalSettings
 * uses when running under UWP. Most are built from per-user special folders with UWP-specific
 * subfolder names, and the attachment cache sits in the package cache folder.
 */
using OfficeSuite.Organizer.Configuration;
using System;
using System.IO;
using Windows.Storage;

namespace OfficeSuite.Organizer.App.Configuration
{
    public sealed class GlobalSettingsUwp : GlobalSettings
    {
        /// <summary>
        /// Local app-data folder plus a UWP-specific subfolder, which keeps UWP data apart from the
        /// WPF build.
        /// </summary>
        protected override string OfficeSuiteLocalAppDataDirectory => 
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"QuarefenUwp\OfficeSuite");

        /// <summary>
        /// Uses the package's LocalCacheFolder from ApplicationData.Current, which is only
        /// available when running with package identity.
        /// </summary>
        public override string AttachmentsCacheDirectory => 
            ApplicationData.Current.LocalCacheFolder.Path + @"/Attachments";

        protected override string OfficeSuiteLocalTempDirectory =>
            Path.Combine(Path.GetTempPath(), @"QuarefenUwp\OfficeSuite");

        /// <summary>
        /// Roaming ApplicationData, not LocalApplicationData.
        /// </summary>
        public override string DataDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"OfficeSuite Mail Uwp\Data");

        public GlobalSettingsUwp()
        {
        }
    }
}
