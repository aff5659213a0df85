using System;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.Logging;
using OfficeSuite.Settings;
using QuareFen.LocalStorage;

namespace MiraLor.Settings
{
    /// <summary>
    /// Keeps, for each document, the position it was left at, so that it opens there again. The
    /// positions are stored in the application settings under the document's path or drive id; a
    /// new document that has not been saved has none.
    /// </summary>
    public class RecentDocumentPositionsService
    {
        private const string RecentDocumentPositionsCategory = "RecentDocumentPositions";

        private readonly Logger logger;
        private readonly IApplicationSettingsRepository settingsRepository;

        public RecentDocumentPositionsService(Logger logger, IApplicationSettingsRepository settingsRepository)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.settingsRepository = settingsRepository ?? throw new ArgumentNullException(nameof(settingsRepository));
        }

        public void SaveDocumentPosition(FileKey fileKey, string position)
        {
            string name = GetName(fileKey);
            if (name != null)
            {
                settingsRepository.StoreValue(new Key(name, RecentDocumentPositionsCategory), position);
            }
        }

        public bool TryGetDocumentPosition(FileKey fileKey, out string position)
        {
            position = null;
            string name = GetName(fileKey);
            if (name == null)
            {
                return false;
            }

            try
            {
                return settingsRepository.TryLoadValue(new Key(name, RecentDocumentPositionsCategory), out position) && position != null;
            }
            catch (Exception ex)
            {
                logger.LogError("Reading the recent document position failed", ex);
                position = null;
                return false;
            }
        }

        private static string GetName(FileKey fileKey) => fileKey switch
        {
            LocalFileKey local => local.FilePath.ToUpperInvariant(),
            CloudFileKey cloud => cloud.FileId.Account + "/" + cloud.FileId.FileKey,
            SharedLinkKey sharedLink => sharedLink.FileId.Account + "/" + sharedLink.FileId.FileKey,
            _ => null,
        };
    }
}
