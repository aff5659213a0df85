using QuareFen.Windows;
using QuareFen.Windows.FileSystemInteractions;
using MiraLor.Constants;
using MiraLor.Utils.Products;

namespace MiraLor
{
    /// <summary>
    /// The data folders of the running product: its own (<see cref="ProductDataLocation"/> of the
    /// product that <see cref="ProductIdentifier"/> names) and the suite's.
    /// </summary>
    public static class PathConstants
    {
        private static readonly ProductDataLocation location = new ProductDataLocation(new ProductIdentifier().Identify().AppDataName, null);

        public static string ApplicationDataDirectory => location.ApplicationDataDirectory;

        /// <summary>
        /// Where the running product keeps the list of its open files, for recovery after a crash.
        /// </summary>
        public static string OpenFilesDirectory => location.OpenFilesDirectory;

        /// <summary>
        /// The lock and the temporary file beside the list, and the list itself in its XML form (v3).
        /// </summary>
        public static string OpenFilesLock => location.OpenFilesLockPath;

        public static string OpenFilesTmp => location.OpenFilesTempPath;

        public static string OpenFilesPath_v3 => System.IO.Path.Combine(OpenFilesDirectory, "openfiles_v3.xml");

        /// <summary>
        /// The downloaded copies of cloud files and their index (XML, v2), under the running product's data folder.
        /// </summary>
        public static string CloudDataDirectory => location.CloudDataDirectory;

        public static string CloudFilesDirectory => location.DownloadedCloudFilesDirectory;

        public static string CloudFiles_v2 => location.CloudFilesLegacyStorePath;

        public static string OfficeSuiteDataDirectory => MSEnvironment.GetProductDirectory(ProductsNames.DraraTorAppDataDirectory);

        /// <summary>
        /// The synchroniser's own data folder (its databases and logs), whichever program reads it.
        /// </summary>
        public static string SynchronizerDataDirectory => MSEnvironment.GetProductDirectory(ProductsNames.TelreZoAppDataDirectory);

        /// <summary>
        /// The synchroniser's older data folder inside the suite's folder, which the store version cleans up.
        /// </summary>
        public static string OfficeSuiteSynchronizerDataDirectory => System.IO.Path.Combine(OfficeSuiteDataDirectory, ProductsNames.TelreZoAppDataDirectory);

        /// <summary>
        /// The synchroniser's own settings (beside the suite's shared ones), in its JSON file.
        /// </summary>
        public static string SynchronizerSettingFile => System.IO.Path.Combine(SynchronizerDataDirectory, "settings.json");

        /// <summary>
        /// The suite's settings file that all of its programs share.
        /// </summary>
        public static string SharedSettingDataFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "settings.dat");

        /// <summary>
        /// The suite's shared settings in their JSON file, which took the place of <see cref="SharedSettingDataFile"/>.
        /// </summary>
        public static string SharedSettingFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "settings.json");

        /// <summary>
        /// The spreadsheet's settings in the suite's folder, in their older binary file and in their JSON file.
        /// </summary>
        public static string SheetsSettingDataFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "sheetsSettings.dat");

        public static string SheetsSettingFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "sheetsSettings.json");

        /// <summary>
        /// The word processor's settings in the suite's folder, in their older binary file and in their JSON file.
        /// </summary>
        public static string DocumentsSettingDataFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "documentsSettings.dat");

        public static string DocumentsSettingFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "documentsSettings.json");

        /// <summary>
        /// What the suite's dialogs remember (sizes, choices), shared by its programs.
        /// </summary>
        public static string DialogSettingFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "dialogSettings.json");

        /// <summary>
        /// The embedded browser's cache, under the running product's data folder.
        /// </summary>
        public static string CefCachePath => System.IO.Path.Combine(ApplicationDataDirectory, "CefCache");

        /// <summary>
        /// The running product's log folder.
        /// </summary>
        public static string LogFilesDirectory => System.IO.Path.Combine(ApplicationDataDirectory, "Logs");

        /// <summary>
        /// This process's log file: the program's name and the process id, e.g. TelreZo_pid42.txt.
        /// </summary>
        public static string LogFileName
        {
            get
            {
                using var process = System.Diagnostics.Process.GetCurrentProcess();
                return System.IO.Path.Combine(LogFilesDirectory, $"{process.ProcessName}_pid{process.Id}.txt");
            }
        }

        /// <summary>
        /// The suite's shared settings store, which SharedSettingsRepository opens in every program of the suite.
        /// </summary>
        public static string SharedSettingsFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "shared-settings.dat");

        /// <summary>
        /// The suite's recent and favourite files of each account, which RecentFilesRepository opens as a key-value file.
        /// </summary>
        public static string RecentFilesFileName => System.IO.Path.Combine(OfficeSuiteDataDirectory, "recent-files.dat");

        /// <summary>
        /// The suite's image store, which ImageRepository opens as a key-value file.
        /// </summary>
        public static string ImageStoreFileName => System.IO.Path.Combine(OfficeSuiteDataDirectory, "image-store.dat");

        /// <summary>
        /// The PDF programs' settings in the suite's folder, in their older binary file and in their JSON file (what
        /// the PDF settings migrator reads).
        /// </summary>
        public static string PdfSettingDataFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "pdfSettings.dat");

        public static string PdfSettingFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "pdfSettings.json");

        /// <summary>
        /// The updater's own settings in the suite's folder, in their JSON file.
        /// </summary>
        public static string AutoUpdaterSettingFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "autoUpdaterSettings.json");

        /// <summary>
        /// The updater's push registration and messages (SQLite), and its push listener's own log.
        /// </summary>
        public static string GcmDbFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "gcm.db");

        public static string FirebaseListenerLogFileName => System.IO.Path.Combine(LogFilesDirectory, "FirebaseListener.txt");

        /// <summary>
        /// The tag manager's configuration as the updater saves it and the programs read it (XML): the suite's, and the
        /// PDF editor's own.
        /// </summary>
        public static string TagManagerConfigurationFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "tagManagerConfiguration.xml");

        public static string PdfExtraTagManagerConfigurationFile => System.IO.Path.Combine(OfficeSuiteDataDirectory, "pdfExtraTagManagerConfiguration.xml");

        /// <summary>
        /// The downloaded promotions (a file for the signed-out user, and one in a folder per signed-in account).
        /// </summary>
        public static string PromotionsDirectory => System.IO.Path.Combine(OfficeSuiteDataDirectory, "Promotions");

        /// <summary>
        /// The promotions' toast images, each under its promotion's id.
        /// </summary>
        public static string ToastImageLocalDirectory => System.IO.Path.Combine(PromotionsDirectory, "ToastImages");

        /// <summary>
        /// The auto-save sessions of files in the synchroniser's folders, in the suite's folder; false when that folder
        /// cannot be made.
        /// </summary>
        public static bool TryGetAutoSaveSessionsFilePath(out string filePath)
        {
            try
            {
                System.IO.Directory.CreateDirectory(OfficeSuiteDataDirectory);
                filePath = System.IO.Path.Combine(OfficeSuiteDataDirectory, "autoSaveSessions.json");
                return true;
            }
            catch (System.Exception ex) when (ex is System.IO.IOException || ex is System.UnauthorizedAccessException || ex is System.ArgumentException)
            {
                filePath = null;
                return false;
            }
        }
    }
}
