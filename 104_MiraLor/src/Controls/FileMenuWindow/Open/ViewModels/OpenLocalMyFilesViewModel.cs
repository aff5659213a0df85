/*
 * Local file browser for the Open screen. It narrows listed files by the extension filter it is
 * given and hands a selected file to the opener, which opens or recovers it.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.DialogServices;
using MiraLor.OfficeSuiteUrl;

namespace MiraLor.Controls.FileMenuWindow.Open.ViewModels;

public class OpenLocalMyFilesViewModel : LocalBrowserViewModel, IRefreshable
{
    private readonly ILocalFileOpener localFileOpener;
    private readonly ILogger logger;

    public OpenLocalMyFilesViewModel(
        string root,
        string fileFilter,
        IOfficeSuiteUrlBuilder urlBuilder,
        CommonDialogService dialogService,
        ILocalFileOpener localFileOpener,
        IBrivoViaService brivoViaService,
        ITelreZoIntegration telreZoIntegration,
        ITelreZoLocations telreZoLocations,
        ILogger logger)
        : base(root, urlBuilder, dialogService, brivoViaService, telreZoIntegration, telreZoLocations)
    {
        // The filter string is parsed once; its extension predicate becomes the browser's Filter.
        var openFilesFilter = new OpenFilesFilter(fileFilter);
        Filter = openFilesFilter.FilterByExtension;
        this.localFileOpener = localFileOpener;
        this.logger = logger;
    }

    protected override void SelectFileInfo(LocalFileInfoViewModel selectedFileInfo)
    {
        // Selection returns at once. The open-or-recover task is not awaited and is passed to
        // Forget together with the logger.
        localFileOpener.OpenOrRecoverLocalFile(selectedFileInfo.Path).Forget(logger);
    }
}
