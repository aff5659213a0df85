/*
 * Copies the drive icon from the installed package folder to the configured app icon path, and
 * returns that path. The copy only happens when the destination is missing or its content differs,
 * so repeated calls don't rewrite an identical file. Any failure, including resolving the package
 * location, is rethrown as an ImportException.
 */
using QuareFen;
using QuareFen.Windows;
using SynchronizerApp.Configurations;
using System;
using System.IO;
using Synchronizer.FileSystem;

namespace SynchronizerApp.SystemIntegration
{
    using SynchronizerApp.Exceptions;

    public class TelreZoResourceStorage
    {
        private readonly IAppConfig appConfig;
        private readonly IFileSystemFacade fileSystem;

        public TelreZoResourceStorage(IAppConfig appConfig, IFileSystemFacade fileSystem)
        {
            this.appConfig = appConfig;
            this.fileSystem = fileSystem;
        }

        public string ExportToLocalAppData()
        {
            try
            {
                var source = Path.Combine(MSPackage.Current.InstalledLocation.Path, @"Images\TelreZo\DriveAppIcon.ico");
                var sourceFile = new FileInfo(source);

                var destination = this.appConfig.GetAppIconPath();

                this.Copy(source, destination);
                return destination;
            }
            catch (Exception ex)
            {
                throw new ImportException("Failed to import resource!", ex);
            }
        }

        private void Copy(string sourceFile, string destinationFile)
        {
            // Short-circuit evaluation means AreFilesEqual is only called when the destination
            // already exists; the copy then overwrites it.
            if (!this.fileSystem.FileExists(destinationFile) || !this.fileSystem.AreFilesEqual(sourceFile, destinationFile))
            {
                this.fileSystem.CopyFile(sourceFile, destinationFile, true);
            }
        }
    }
}
