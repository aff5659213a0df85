/*
 * Wraps a cloud file as a recent-file list entry. The constructor derives a drive path and a
 * DriveFile from the cloud file, and the properties report access and sharing state read from the
 * wrapped CloudFile.
 */
using MiraLor.Cloud;
using MiraLor.FileOpening;
using MiraLor.RecentFiles.RecentFileStorages.CloudStorage;
using MiraLor.RecentFiles.RecentFileStorages.LocalStorage.JsonSerialization;
using System;
using QuareFen.Presentation.RecentFiles;
using QuareFen.RecentFiles.JsonSerialization;

namespace MiraLor.RecentFiles.ViewModels
{
    public class RecentCloudFileViewModel : RecentFileViewModel
    {
        public RecentCloudFileViewModel(string account, bool isRecent, bool isFavourite, DateTime lastAcessDate, string shareOwnerName,
            CloudFile cloudFile) : base(cloudFile.Name, isFavourite, lastAcessDate)
        {
            if (cloudFile is null)
            {
                throw new ArgumentNullException(nameof(cloudFile));
            }

            var filePath = DriveFilePath.GetCloudPath(cloudFile);
            // The DriveFile receives both the supplied account and the cloud file's own account,
            // and its path comes from the line above.
            DriveFile = new DriveFile(account, cloudFile.Account, cloudFile.Key, cloudFile.Name, filePath, null, false);
            IsRecent = isRecent;
            ShareOwnerName = shareOwnerName;
            CloudFile = cloudFile;
        }

        public CloudFile CloudFile { get; }

        public string FullPath => DriveFile.FilePath;

        public DriveFile DriveFile { get; private set; }

        public bool IsRecent { get; }
        public string ShareOwnerName { get; }

        public string Access => CloudFile.PublicAccess;

        /// <summary>
        /// A null ShareInformation counts as not shared, so in that case only the public flag
        /// decides.
        /// </summary>
        public bool IsShared => CloudFile.PubliclyShared || (CloudFile.ShareInformation?.IsShared ?? false);

        /// <summary>
        /// This compares DriveFile.Account with FileId.Account, and a file that is not shared is
        /// never reported as shared by another user, whatever the accounts are.
        /// </summary>
        public bool IsSharedByOtherUser => IsShared && DriveFile.Account != DriveFile.FileId.Account;

        // clone CloudFile
        public CloudFile GetCloudFile() => CloudFileExtensions.Copy(CloudFile);
    }
}
