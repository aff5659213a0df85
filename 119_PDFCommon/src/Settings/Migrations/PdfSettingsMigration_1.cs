/*
 * Copies user preferences from a loosely typed DynamicSettings object into typed settings stored
 * through an ISettingsRepository. Execute runs only when DynamicSettings is present, and passes
 * each migration step to RunSafelyAndLogOnFail as its own call. Most steps follow the same
 * pattern: read a typed settings object, overwrite one property from DynamicSettings.PDF, then
 * write the object back. Nullable source values are replaced with per-setting defaults. The two
 * list settings are stored as JSON strings rather than as collections.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;

using QuareFen.Configuration.LocalStorageSettings;

using OfficeSuite.Settings;

using MiraLor.Controls.FileMenuWindow.Banners;
using MiraLor.Models;
using MiraLor.Serialization;
using MiraLor.Settings.Migrations;

using PDF;

#nullable restore

namespace PDFCommon.Settings.Migrations
{
    /// <summary>
    /// Gets DynamicSettings from DynamicSettingsMigration and applies one fixed set of PDF, banner
    /// and scanner values.
    /// </summary>
    internal class PdfSettingsMigration_1 : DynamicSettingsMigration
    {
        public PdfSettingsMigration_1()
        {
        }

        public override void Execute(ISettingsRepository settingsRepository)
        {
            // With no source settings nothing is read or written, so the repository keeps its
            // current values.
            if (DynamicSettings != null)
            {
                RunSafelyAndLogOnFail(() => MigrateBannerSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigrateFileAssociationsSettingSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigrateUseLogicalPageNumbersSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigrateVerifySignaturesOnDocumentOpenSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigratePerformRevocationChecksSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigrateIsThumbnailsViewExpandedSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigrateIsCommentsViewExpandedSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigrateSignaturesValidationTimeSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigrateBookmarksUriHistoryListSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigrateTimeStampServersSettings(settingsRepository));
                RunSafelyAndLogOnFail(() => MigrateLastUsedScannerSettings(settingsRepository));
            }
        }

        /// <summary>
        /// Unlike the other steps, this one writes only when a closed time exists, so a missing
        /// banner leaves the stored value as it is.
        /// </summary>
        private void MigrateBannerSettings(ISettingsRepository settingsRepository)
        {
            // The null-conditional yields null when PdfExtraBanner itself is absent, so the cast
            // to DateTime below only runs on a real value.
            if (DynamicSettings.PdfExtraBanner?.BannerClosedDateTime != null)
            {
                settingsRepository.Write((IBannerSettings settings) =>
                {
                    settings.BannerClosedDateTime = (DateTime)DynamicSettings.PdfExtraBanner.BannerClosedDateTime;
                });
            }
        }

        private void MigrateFileAssociationsSettingSettings(ISettingsRepository settingsRepository)
        {
            IFileAssociationSettings settings = settingsRepository.Read<IFileAssociationSettings>();

            // A null or false source gives false and only an explicit true gives true, so this
            // prompt stays enabled unless it was turned off.
            settings.SuppressFileAssociationsPrompt = ((bool?)DynamicSettings.PDF.SuppressFileAssociationsPrompt) == true;

            settingsRepository.Write(settings);
        }

        private void MigrateUseLogicalPageNumbersSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();
            // Unlike the file association flag, a missing value here defaults to true, so null
            // becomes true and an explicit false is kept. The next three steps use the same rule.
            settings.UseLogicalPageNumbers = ((bool?)DynamicSettings.PDF.IsUseLogicalPageNumbers) ?? true;
            settingsRepository.Write(settings);
        }

        private void MigrateVerifySignaturesOnDocumentOpenSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();
            settings.VerifySignaturesOnDocumentOpen = ((bool?)DynamicSettings.PDF.VerifySignaturesOnDocumentOpen) ?? true;
            settingsRepository.Write(settings);
        }

        private void MigratePerformRevocationChecksSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();
            settings.PerformRevocationChecks = ((bool?)DynamicSettings.PDF.PerformRevocationChecks) ?? true;
            settingsRepository.Write(settings);
        }

        private void MigrateIsThumbnailsViewExpandedSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();
            settings.IsThumbnailsViewExpanded = ((bool?)DynamicSettings.PDF.IsThumbnailsViewExpanded) ?? true;
            settingsRepository.Write(settings);
        }

        private void MigrateIsCommentsViewExpandedSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();
            settings.IsCommentsViewExpanded = ((bool?)DynamicSettings.PDF.IsCommentsViewExpanded) ?? true;
            settingsRepository.Write(settings);
        }

        private void MigrateSignaturesValidationTimeSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();
            // A missing value is replaced by a default-constructed SignatureValidationTime rather
            // than left null.
            settings.SignaturesValidationTime = ((SignatureValidationTime?)DynamicSettings.PDF.SignaturesValidationTime) ?? new SignatureValidationTime();
            settingsRepository.Write(settings);
        }

        private void MigrateBookmarksUriHistoryListSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();

            // The cast expects the stored value to be a List of strings; a null source stays null
            // and is handled on the next line.
            IEnumerable<string> its = (List<string>)DynamicSettings.PDF.Bookmarks.URIHistoryList;
            // A null list is serialized as an empty sequence, so the stored setting is always a
            // JSON string and never null.
            settings.BookmarksUriHistoryList = QuareFen.Serialization.ObjectSerializer.SerializeToJson(its ?? Enumerable.Empty<string>());

            settingsRepository.Write(settings);
        }

        private void MigrateTimeStampServersSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();

            IEnumerable<TimeStampServer> tsservers = (List<TimeStampServer>)DynamicSettings.PDF.TimeStampServers;
            // Uses the source-generated IEnumerableTimeStampServer type info for serialization,
            // and, as with bookmarks, substitutes an empty sequence when the source list is null.
            settings.TimeStampServers = QuareFen.Serialization.ObjectSerializer.SerializeToJson(tsservers ?? Enumerable.Empty<TimeStampServer>(), JsonSourceGenerationContext.Default.IEnumerableTimeStampServer);

            settingsRepository.Write(settings);
        }

        private void MigrateLastUsedScannerSettings(ISettingsRepository settingsRepository)
        {
            IApplicationSettings settings = settingsRepository.Read<IApplicationSettings>();
            // No default is applied here, so a missing scanner name is written through as null.
            settings.LastUsedScanner = (string)DynamicSettings.WIA.LastUsedScanner;
            settingsRepository.Write(settings);
        }
    }
}
