using MiraLor.Cloud;
using MiraLor.DialogServices;
using MiraLor.FileOpening;
using QuareFen.BrivoVia;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Opens or recovers the drive file that the command line names, after signing in to its
    /// account where needed (the base command's rules).
    /// </summary>
    public class OpenOrRecoverCloudFileCommand : OpenOrRecoverCloudFileCommandBase
    {
        public OpenOrRecoverCloudFileCommand(DriveFile driveFile, MSWindow window, IDialogsService dialogsService, IBrivoViaService brivoViaService,
            ITelreZoIntegration telreZoIntegration)
            : base(driveFile, window, dialogsService, brivoViaService, telreZoIntegration)
        {
        }
    }
}
