using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.Controls.FileMenuWindow.Open.ViewModels.FilesEntryViewModels;
using MiraLor.DialogServices;
using MiraLor.FileOpening;
using MiraLor.OfficeSuiteUrl;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels;

/// <summary>
/// The drive's "my files" list for the Open screen: only entries that pass the open filter are
/// shown, and choosing a file opens it, or recovers it, with any failure logged.
/// </summary>
public class OpenCloudMyFilesViewModel : CloudBrowserViewModel, IRefreshable
{
    protected readonly OpenFilesFilter openFilesFilter;

    private readonly ILocalFileOpener localFileOpener;
    private readonly ILogger logger;

    public OpenCloudMyFilesViewModel(
        string fileFilter,
        IOfficeSuiteUrlBuilder uriBuilder,
        IDialogsService dialogService,
        IBrivoViaService brivoViaService,
        IRecoveryFilesManager recoveryFilesManager,
        ILocalFileOpener localFileOpener,
        ITelreZoIntegration telreZoIntegration,
        ITelreZoLocations telreZoLocations,
        ILogger logger)
        : base(null, uriBuilder, dialogService, brivoViaService, recoveryFilesManager, telreZoIntegration, telreZoLocations)
    {
        openFilesFilter = new OpenFilesFilter(fileFilter);
        Filter = openFilesFilter.FilterByExtension;
        this.localFileOpener = localFileOpener;
        this.logger = logger;
    }

    /// <summary>
    /// Reloads only when the load command currently allows it.
    /// </summary>
    public void Refresh()
    {
        if (LoadFileInfosCommand.CanExecute(null))
        {
            LoadFileInfosCommand.Execute(null);
        }
    }

    protected override void SelectFileInfo(CloudFileInfoViewModel selectedFileInfo)
    {
        var driveFile = new DriveFile(brivoViaService.User.Account, selectedFileInfo.FileId.Account, selectedFileInfo.FileId.Key,
            selectedFileInfo.Name, GetCloudPath());
        localFileOpener.OpenOrRecoverCloudFile(driveFile).Forget(logger);
    }
}
