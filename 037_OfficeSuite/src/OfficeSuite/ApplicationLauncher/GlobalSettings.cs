/*
 * Derives the launcher's log path from the suite data directory, giving
 * "<data>\ApplicationLauncher/Logs/Application Launcher.log"; Windows accepts both separators.
 */
using MiraLor;

namespace OfficeSuite.ApplicationLauncher
{
    public sealed class GlobalSettings
    {
        public string RootDirectory => $@"{OfficeSuiteLocalAppDataDirectory}\ApplicationLauncher";

        public string RootLogsDirectory => $@"{RootDirectory}/Logs";

        public string MainLogFile => "Application Launcher.log";

        public string MainLogFilePath => $"{RootLogsDirectory}/{MainLogFile}";

        private string OfficeSuiteLocalAppDataDirectory => $@"{PathConstants.OfficeSuiteDataDirectory}";
    }
}
