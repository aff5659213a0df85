/*
 * Builds a RecoveryFileItem for one recovery entry, choosing the item type by the FileKey's
 * runtime type. The access date is formatted as text first, retrying with the invariant culture
 * and otherwise staying empty. Local, new, cloud and shared-link keys each get their matching item
 * with the application icon as thumbnail; cloud keys match only for the current account. An
 * unmatched key gives false with a null item, and an exception while building is logged and also
 * gives false.
 */
using System;
using System.Globalization;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.ResourceResolution;
using MiraLor.Cloud.DataStorage;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.Controls.RecoveryFiles
{
    internal class RecoveryFileItemFactory
    {
        private readonly ILogger logger;

        public RecoveryFileItemFactory(ILogger logger)
        {
            this.logger = logger;
        }

        internal bool TryCreate(FileKey fileKey, DateTime? lastAccessDate, string currentAccount,
            IRecoveryFilesManager recoveryFilesManager, ICloudDataManager cloudDataManager, out RecoveryFileItem fileItem)
        {
            // Stays empty when no date is given or both formatting attempts fail, so each item
            // receives a string.
            string lastAccessDateStr = string.Empty;
            if (lastAccessDate != null)
            {
                try
                {
                    lastAccessDateStr = lastAccessDate.Value.ToString();
                }
                catch (Exception ex)
                {
                    logger.LogError("Convert access date using default culture info failed!", ex);
                    // Runs only when formatting with the current culture threw.
                    try
                    {
                        lastAccessDateStr = lastAccessDate.Value.ToString(CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex2)
                    {
                        logger.LogError("Convert access date using culture invariant info failed!", ex2);
                    }
                }
            }

            try
            {
                switch (fileKey)
                {
                    case LocalFileKey localFileKey:
                        // The display name is the last path segment, so C:\Docs\a.docx shows as
                        // a.docx.
                        fileItem = new LocalRecoverFilesItem(System.IO.Path.GetFileName(localFileKey.FilePath),
                            localFileKey.FilePath,
                            lastAccessDateStr)
                        {
                            Thumbnail =
                                DpiAwareImageTools.LoadImageWithExtension(EldaNix.ApplicationIconName),
                        };
                        return true;
                    
                    case NewFileKey newFileKey:
                        fileItem = new NewRecoveryFileItem(System.IO.Path.GetFileName(newFileKey.FileName), lastAccessDateStr)
                        {
                            Thumbnail =
                                DpiAwareImageTools.LoadImageWithExtension(EldaNix.ApplicationIconName),
                        };
                        return true;
                    
                    // A cloud key from another account matches no case, leaves the switch and
                    // yields false without logging.
                    case CloudFileKey cloudFileKey when (cloudFileKey.Account == currentAccount):
                    {
                        var fileName = cloudDataManager.GetCloudFileName(cloudFileKey);
                        var filePath = cloudDataManager.GetCloudFilePath(cloudFileKey);
                        // Passes the key's own account, then the FileId's account and key, plus
                        // the resolved name and path.
                        var driveFile = new DriveFile(cloudFileKey.Account, cloudFileKey.FileId.Account,
                            cloudFileKey.FileId.FileKey, fileName, filePath);

                        fileItem = new CloudRecoveryFileItem(driveFile, lastAccessDateStr)
                        {
                            Thumbnail =
                                DpiAwareImageTools.LoadImageWithExtension(EldaNix.ApplicationIconName),
                        };
                        return true;
                    }
                    
                    case SharedLinkKey sharedLinkKey:
                        // Shared links have no account check and also get the current
                        // application's messenger and the recovery manager; if EldaNix.Current is
                        // not an OfficeDocumentApplication the cast throws and the catch below
                        // returns false.
                        fileItem = new SharedLinkRecoveryFileItem(sharedLinkKey, cloudDataManager.GetCloudFileName(sharedLinkKey),
                            cloudDataManager.GetCloudFilePath(sharedLinkKey), lastAccessDateStr,
                            ((OfficeDocumentApplication)EldaNix.Current).Messenger, recoveryFilesManager)
                        {
                            Thumbnail =
                                DpiAwareImageTools.LoadImageWithExtension(EldaNix.ApplicationIconName),
                        };
                        return true;
                }
            }
            catch (Exception e)
            {
                // Catching here keeps one failing entry from throwing out of TryCreate.
                logger.LogError("Failed to create recoveryItem!", e);
            }

            // Reached for unmatched keys and after a caught exception; the out parameter must be
            // assigned before returning.
            fileItem = null;
            return false;
        }
    }
}
