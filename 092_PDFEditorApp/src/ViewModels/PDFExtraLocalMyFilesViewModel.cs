/*
 * Local folder browser that starts at the given root, shows only files matching the extension
 * filter, and passes the path of a picked file to a supplied callback instead of opening the file
 * itself.
 */
namespace PDFEditorApp.ViewModels
{
    using System;
    using MiraLor.Controls.FileMenuWindow;
    using MiraLor.Controls.FileMenuWindow.Common.ViewModels;
    using MiraLor.Controls.FileMenuWindow.Open.ViewModels;
    using MiraLor.DialogServices;
    using MiraLor.BrivoVia;
    using QuareFen.BrivoVia;
    using MiraLor.OfficeSuiteUrl;
    using MiraLor.Cloud;

    public class PDFExtraLocalMyFilesViewModel : LocalBrowserViewModel, IRefreshable
    {
        private readonly Action<string> localFileAction;

        public PDFExtraLocalMyFilesViewModel(
            string root,
            string filesFilter,
            IOfficeSuiteUrlBuilder urlBuilder,
            CommonDialogService dialogService,
            Action<string> localFileAction,
            IBrivoViaService brivoVia,
            ITelreZoIntegration telreZoIntegration,
            ITelreZoLocations telreZoLocations)
            : base(root, urlBuilder, dialogService, brivoVia, telreZoIntegration, telreZoLocations)
        {
            // Filter becomes the FilterByExtension method of an OpenFilesFilter built from
            // filesFilter.
            var filter = new OpenFilesFilter(filesFilter);
            Filter = filter.FilterByExtension;

            this.localFileAction = localFileAction;
        }

        protected override void SelectFileInfo(LocalFileInfoViewModel selectedFileInfo)
        {
            // Only the path leaves this view model; what happens to the file is up to the
            // callback.
            localFileAction.Invoke(selectedFileInfo.Path);
        }
    }
}
