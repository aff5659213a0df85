/*
 * Opens a file at a full path with the application the shell associates with its type, after
 * checking that the file exists. A missing file, or any exception from the check or the launch, is
 * turned into a localized error notification instead of being thrown, and exceptions are also
 * logged.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Localization;
using Synchronizer.FileSystem;
using SynchronizerApp.DialogServices;
using System;
using System.Diagnostics;
using MiraLor.Utils.Analytics;

namespace SynchronizerApp.ViewModels
{
    public class FileOpener
    {
        private readonly IFileSystemFacade fileSystem;
        private readonly IDialogService dialogService;
        private readonly IAnalytics analytics;
        private readonly ILogger logger;

        public FileOpener(IFileSystemFacade fileSystem, IDialogService dialogService, IAnalytics analytics, ILogger logger)
        {
            this.fileSystem = fileSystem;
            this.dialogService = dialogService;
            this.analytics = analytics;
            this.logger = logger;
        }

        public void Open(string fullPath)
        {
            try
            {
                // The existence check comes first so a missing file gets its own message instead
                // of the generic failure text built from an exception.
                if (fileSystem.FileExists(fullPath) == false)
                {
                    var missingFileMessage = LocalizersRegistry.Localize("OSS_FileMissingMessage");
                    var titleMessage = LocalizersRegistry.Localize("OSS_MessageBoxTitle");
                    dialogService.ShowErrorNotification(missingFileMessage, titleMessage);
                    return;
                }

                // Disposing the Process only releases this object; the launched application keeps
                // running.
                using (Process process = new Process())
                {
                    process.StartInfo = new ProcessStartInfo(fullPath);
                    // With shell execution the OS picks the handler for the file type instead of
                    // running the path as an executable.
                    process.StartInfo.UseShellExecute = true;
                    process.Start();
                }
            }
            catch (Exception e)
            {
                // The localized format string receives the exception message as its first
                // argument.
                var failedMessage = string.Format(LocalizersRegistry.Localize("OSS_OpenFileFailedMessage"), e.Message);
                var titleMessage = LocalizersRegistry.Localize("OSS_MessageBoxTitle");

                dialogService.ShowErrorNotification(failedMessage, titleMessage);
                logger.LogError("File open failed!", e);
            }
        }
    }
}
