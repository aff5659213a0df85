using System;
using System.Threading.Tasks;
using MiraLor.FileOpening;
using QuareFen.BrivoVia;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Opens (downloading it) or recovers the file that a shared link names. The owner's name and
    /// the access are not on the command line: the signed-in owner of the link writes to it, and
    /// anyone else's access is the service's.
    /// </summary>
    public class OpenSharedLinkCommand : IStartupCommand
    {
        private readonly string account;
        private readonly string fileKey;
        private readonly string fileName;
        private readonly MSWindow window;
        private readonly IBrivoViaService brivoViaService;

        public OpenSharedLinkCommand(string account, string fileKey, string fileName, MSWindow window, IBrivoViaService brivoViaService)
        {
            this.account = account ?? throw new ArgumentNullException(nameof(account));
            this.fileKey = fileKey ?? throw new ArgumentNullException(nameof(fileKey));
            this.fileName = fileName;
            this.window = window;
            this.brivoViaService = brivoViaService;
        }

        public Task Execute()
        {
            bool isOwner = brivoViaService.User.IsSame(account);
            SharedFile sharedFile = new SharedFile(account, fileKey, fileName, null, isOwner ? "write" : null);
            return window.OpenOrRecoverSharedLink(sharedFile);
        }
    }
}
