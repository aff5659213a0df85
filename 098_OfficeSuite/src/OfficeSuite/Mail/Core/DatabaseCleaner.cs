using System;
using System.IO;
using System.Text.RegularExpressions;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Organizer.Configuration;

namespace OfficeSuite.Mail.Core
{
    /// <summary>
    /// Cleans an account's store: part rows that no message holds any more, with their headers and
    /// bodies, and the temporary files that the suite leaves in the user's temporary directory (the
    /// encoded part contents and saved messages it names by a GUID).
    /// </summary>
    internal class DatabaseCleaner : IDatabaseCleaner
    {
        private static readonly Regex SuiteTempFileName = new Regex(
            @"^[0-9a-f]{8}-[0-9a-f]{4}-[0-9a-f]{4}-[0-9a-f]{4}-[0-9a-f]{12}(-header|-body|\.eml)$", RegexOptions.IgnoreCase);

        private readonly ILogger logger;
        private readonly IMailAccountDbContext mailAccountDbContext;
        private readonly IGlobalSettings settings;

        public DatabaseCleaner(ILogger logger, IMailAccountDbContext mailAccountDbContext, IGlobalSettings settings)
        {
            this.logger = logger;
            this.mailAccountDbContext = mailAccountDbContext;
            this.settings = settings;
        }

        public void CleanupMessageParts()
        {
            mailAccountDbContext.DeleteAllMessagePartsWithoutSummaryId(true);
        }

        public void CleanupTempFolder()
        {
            if (!Directory.Exists(settings.UserTempDir))
            {
                return;
            }

            foreach (var file in Directory.EnumerateFiles(settings.UserTempDir))
            {
                if (!SuiteTempFileName.IsMatch(Path.GetFileName(file)))
                {
                    continue;
                }

                try
                {
                    File.Delete(file);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // Still open elsewhere (a message being shown or dragged): left for the next cleanup.
                    logger.LogWarn($"{nameof(DatabaseCleaner)}: {file} not deleted: {ex.Message}");
                }
            }
        }
    }
}
