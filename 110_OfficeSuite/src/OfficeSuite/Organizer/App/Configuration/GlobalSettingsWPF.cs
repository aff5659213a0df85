/*
 * Supplies the directory paths that GlobalSettings uses for the WPF desktop build, under per-user
 * special folders and the temp path. The attachment cache is placed under the base class's
 * RootCacheDirectory.
 */
using OfficeSuite.Organizer.Configuration;
using System;
using System.IO;

namespace OfficeSuite.Organizer.App.Configuration
{
    public sealed class GlobalSettingsWpf : GlobalSettings
    {
        /// <summary>
        /// Local app-data plus a subfolder whose name differs from the UWP one, so the two builds
        /// do not share files.
        /// </summary>
        protected override string OfficeSuiteLocalAppDataDirectory => 
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Quarefen\OfficeSuite");

        /// <summary>
        /// RootCacheDirectory comes from GlobalSettings, so the attachment cache follows wherever
        /// the base class puts its root cache.
        /// </summary>
        public override string AttachmentsCacheDirectory =>
            RootCacheDirectory + @"/Attachments";

        protected override string OfficeSuiteLocalTempDirectory =>
            Path.Combine(Path.GetTempPath(), @"Quarefen\OfficeSuite");

        /// <summary>
        /// Roaming ApplicationData, not LocalApplicationData.
        /// </summary>
        public override string DataDirectory =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"OfficeSuite Mail\Data");

        public GlobalSettingsWpf()
        {
        }
    }
}
