/*
 * Opens a file shared with the user. It closes the file menu, fetches the file's details, derives
 * the cloud path, and asks the main window to open a DriveFile owned by fileId.Account but
 * accessed as the current user.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Cloud;
using MiraLor.FileOpening;
using OfficeSuite.BrivoVia;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.Controls.FileMenuWindow.Home;

internal sealed class SharedFileOpener : ISharedFileOpener
{
    private readonly IBrivoViaService brivoViaService;
    private readonly IFileMenu fileMenu;
    private readonly ILogger logger;

    public SharedFileOpener(IBrivoViaService brivoViaService, IFileMenu fileMenu, ILogger logger)
    {
        this.brivoViaService = brivoViaService;
        this.fileMenu = fileMenu;
        this.logger = logger;
    }

    public async Task OpenSharedFileAsync(FileId fileId, CancellationToken cancellationToken)
    {
        fileMenu.Close();
        var fileDetails = await brivoViaService.Api.FileDetails(fileId.Account, fileId.Key, cancellationToken);
        var cloudPath = DriveFilePath.GetCloudPath(fileDetails);
        // The open task goes to Forget rather than being awaited, so the method returns before the
        // file opens; errors from FileDetails and cancellation still reach the caller.
        var driveFile = new DriveFile(brivoViaService.User.Account, fileId.Account, fileId.Key, fileDetails.Name, cloudPath);
        ((MSWindow)EldaNix.Current.MainWindow).OpenOrRecoverCloudFile(driveFile, null).Forget(logger);
    }
}
