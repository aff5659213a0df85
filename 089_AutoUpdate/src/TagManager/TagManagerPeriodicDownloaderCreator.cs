using System.IO;
using MiraLor;
using OfficeSuite.TagManager.GarnoVia.Fetch;
using OfficeSuite.TagManager.GarnoVia.Serialization;
using QuareFen.Windows.TagManager;

namespace AutoUpdate.TagManager
{
    /// <summary>
    /// Builds the updater's periodic download of the tag manager container into the suite's tag manager folder, where
    /// the programs read it (TagManager.json, beside it the lock file and the download's temporary files), from the
    /// TagManagerUrl setting, every SyncTagManagerInMinutes.
    /// </summary>
    public class TagManagerPeriodicDownloaderCreator
    {
        private readonly string containerId;
        private readonly ITagManagerSettingsStorage settingsStorage;

        public TagManagerPeriodicDownloaderCreator(string containerId, ITagManagerSettingsStorage settingsStorage)
        {
            this.containerId = containerId;
            this.settingsStorage = settingsStorage;
        }

        public TagManagerFilePeriodicDownloader Create()
        {
            var files = TagManagerFiles.Under(PathConstants.OfficeSuiteDataDirectory);
            string directory = Path.GetDirectoryName(files.JsonFileName);
            var config = new DownloaderConfiguration(
                AppConfiguration.TagManagerUrl,
                containerId,
                files.JsonFileName,
                Path.Combine(directory, "TagManager.tmp"),
                Path.Combine(directory, "TagManager.zip"),
                AppConfiguration.SyncTagManagerInMinutes,
                files.LockFile);
            var logger = new TagManagerLoggerAdapter(new MiraLor.Logging.Logger());

            return new TagManagerFilePeriodicDownloader(config, new TagManagerFileDownloader(config, logger), new TagManagerJsonLoaderWithFallback(), settingsStorage, logger);
        }
    }
}
