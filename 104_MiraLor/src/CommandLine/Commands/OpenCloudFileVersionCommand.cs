using System;
using System.IO;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor.Cloud.DataStorage;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.XmlSerialization;
using OfficeSuite.BrivoVia.Data;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Downloads one version of a drive file to a new local copy and opens it read-only. Only the
    /// signed-in owner of the account that the command line names may; a failure is logged and
    /// the window is closed.
    /// </summary>
    public class OpenCloudFileVersionCommand : IStartupCommand
    {
        private readonly DriveFileVersion fileVersion;
        private readonly MSWindow window;
        private readonly ILogger logger;
        private readonly IBrivoViaService brivoViaService;

        public OpenCloudFileVersionCommand(DriveFileVersion fileVersion, MSWindow window, ILogger logger, IBrivoViaService brivoViaService)
        {
            this.fileVersion = fileVersion;
            this.window = window;
            this.logger = logger;
            this.brivoViaService = brivoViaService;
        }

        public async Task Execute()
        {
            try
            {
                if (!brivoViaService.User.IsSame(fileVersion.Account))
                {
                    throw new InvalidOperationException("The file version belongs to an account that is not signed in.");
                }

                ICloudDataManager cloudDataManager = ServiceLocator.Current.GetInstance<ICloudDataManager>();
                string localFilePath = cloudDataManager.GenerateFileName(Path.GetExtension(fileVersion.FileName));
                OfficeDocumentViewModel document = window.ViewModel.Document;
                FileId fileId = new FileId { Account = fileVersion.FileAccount, Key = fileVersion.FileKey };
                await document.DownloadFileAndGetRevision(fileId, localFilePath, fileVersion.Version, false, null);

                FileEntry fileEntry = new FileEntry(fileVersion.Account, fileVersion.FileAccount, fileVersion.FileKey, fileVersion.Version, fileVersion.FileName, string.Empty);
                await document.OpenDriveFileVersion(fileEntry, localFilePath);
            }
            catch (Exception exception)
            {
                logger.LogError(exception);
                window.Close();
            }
        }
    }
}
