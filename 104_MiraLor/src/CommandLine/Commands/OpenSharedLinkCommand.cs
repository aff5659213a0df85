using System;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor.FileOpening;
using QuareFen.BrivoVia;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Opens (downloading it) or recovers the file that a shared link names. The owner's name and
    /// the access are not on the command line: the signed-in owner of the link opens it as the file
    /// of their own drive, and anyone else as a shared file with the service's access.
    /// </summary>
    public class OpenSharedLinkCommand : IStartupCommand
    {
        private readonly string account;
        private readonly string fileKey;
        private readonly string fileName;
        protected readonly MSWindow _window;
        private readonly IBrivoViaService brivoViaService;

        public OpenSharedLinkCommand(string account, string fileKey, string fileName, MSWindow window, IBrivoViaService brivoViaService)
        {
            this.account = account ?? throw new ArgumentNullException(nameof(account));
            this.fileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
            this.fileName = fileName;
            this._window = window;
            this.brivoViaService = brivoViaService;
        }

        public OpenSharedLinkCommand(string account, string fileKey, string fileName, MSWindow window)
            : this(account, fileKey, fileName, window, ServiceLocator.Current.GetInstance<IBrivoViaService>())
        {
        }

        public Task Execute()
        {
            if (brivoViaService.User.IsSame(account))
            {
                return OpenOrRecoverCloudFile(new DriveFile(account, account, fileKey, fileName, null));
            }

            return OpenOrRecoverSharedFile(new SharedFile(account, fileKey, fileName, null, null));
        }

        protected virtual Task OpenOrRecoverCloudFile(DriveFile driveFile) => _window.OpenOrRecoverCloudFile(driveFile);

        protected virtual Task OpenOrRecoverSharedFile(SharedFile sharedFile) => _window.OpenOrRecoverSharedLink(sharedFile);
    }
}
