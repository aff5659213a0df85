using System;
using System.IO;

namespace OfficeSuite.Calendar.Meetings.Teams.Discovery
{
    /// <summary>
    /// Consist of discovery related constants
    /// </summary>
    internal class FileLocationConstants
    {
        /// <summary>
        /// All members are static; the public constructor adds nothing.
        /// </summary>
        public FileLocationConstants()
        {
        }

        /// <summary>
        /// Teams 1.0 root folder
        /// </summary>
        public static string T1RootLocation = Environment.ExpandEnvironmentVariables(@"%APPDATA%\Microsoft\Teams");

        /// <summary>
        /// Teams 1.0 msix root file location
        /// </summary>
        public static string T1MSIXRootLocation = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\Packages" + @"\Microsoft.Teams_8wekyb3d8bbwe\LocalCache\Roaming\Microsoft\Teams");

        /// <summary>
        /// Teams shared config root folder
        /// </summary>
        public static string EmblemRootLocation = Environment.ExpandEnvironmentVariables(@"%LOCALAPPDATA%\Publishers\8wekyb3d8bbwe" + @"\TeamsSharedConfig");

        /// <summary>
        /// 1.0 settings file
        /// </summary>
        public static string T1SettingsFilePath = Path.Combine(T1RootLocation, "settings.json");

        /// <summary>
        /// 1.0 desktop config file
        /// </summary>
        public static string T1DesktopConfigFilePath = Path.Combine(T1RootLocation, "desktop-config.json");

        /// <summary>
        /// 1.0 settings file
        /// </summary>
        public static string T1MSIXSettingsFilePath = Path.Combine(T1MSIXRootLocation, "settings.json");

        /// <summary>
        /// 1.0 Desktop config file location
        /// </summary>
        public static string T1MSIXDesktopConfigFilePath = Path.Combine(T1MSIXRootLocation, "desktop-config.json");

        /// <summary>
        /// Path for TMA Settings file.
        /// </summary>
        public static string TMASettingsFilePath = Path.Combine(EmblemRootLocation, "tma_settings.json");

        /// <summary>
        /// Path for app switcher settings file
        /// </summary>
        public static string TMAAppSwitcherSettingsFilePath = Path.Combine(EmblemRootLocation, "app_switcher_settings.json");

        /// <summary>
        /// Cache folder used to store Teams meeting add-in
        /// </summary>
        public static string MeetingAddinCacheFolder = "MeetingAddin";

        /// <summary>
        /// Cache folder used for meet now
        /// </summary>
        public static string MeetNowCacheFolder = "MeetNow";

        /// <summary>
        /// Key name used to store the flag denoting that 
        /// user has been shown the remove online meeting addin first dialog or not
        /// </summary>
        public static string REMOVE_ONLINE_MEETING_FIRST_RUN_INFO_SHOWN = "removeOnlineMeetingFirstRunInfoShown";
        /// <summary>
        /// Stored key text; renaming it would lose values already saved under the old key.
        /// </summary>
        public static string ADD_ONLINE_MEETING_FIRST_RUN_INFO_SHOWN = "AddOnlineMeetingFirstRunShown";
        
        /// <summary>
        /// Cache folder used to store Teams meeting add-in
        /// </summary>
        public static string CacheFolder = @"meeting-addin\Cache\{0}";

        /// <summary>
        /// Cache folder used for persisting delegated information on the file system
        /// </summary>
        public static string DelegationCacheFolder = @"Delegation";
    }
}
