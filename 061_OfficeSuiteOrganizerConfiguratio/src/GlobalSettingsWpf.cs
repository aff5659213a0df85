/*
 * Supplies WPF locations for the directories GlobalSettings leaves abstract, from roaming and
 * local app data plus the temp path.
 */
using System;
using System.IO;

namespace OfficeSuite.Organizer.Configuration
{
    /// <summary>
    /// Provides WPF specific implementation of <see cref="GlobalSettings"/>
    /// </summary>
    public sealed class GlobalSettingsWpf : GlobalSettings
    {
        protected override string OfficeSuiteLocalAppDataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Quarefen\\OfficeSuite");
        /// <summary>
        /// RootCacheDirectory comes from the base class; appending with a forward slash gives mixed
        /// separators, which Windows accepts.
        /// </summary>
        public override string AttachmentsCacheDirectory => RootCacheDirectory + "/Attachments";
        protected override string OfficeSuiteLocalTempDirectory => Path.Combine(Path.GetTempPath(), "Quarefen\\OfficeSuite");
        public override string DataDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "OfficeSuite Mail\\Data");
    }
}
