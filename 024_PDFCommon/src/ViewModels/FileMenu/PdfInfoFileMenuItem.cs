/*
 * Info pane item for PDF documents that reuses InfoFileMenuItem, passing its arguments on in the
 * base constructor's order.
 */
using System.Threading.Tasks;

using MiraLor;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.Services;

using MiraLor.OfficeSuiteUrl;

using Prism.Events;

namespace PDFCommon.ViewModels.FileMenu
{
    public class PdfInfoFileMenuItem : InfoFileMenuItem
    {
        public PdfInfoFileMenuItem(IFileMenu fileMenu, MiraLor.BrivoVia.BrivoVia brivoVia,
                IOfficeSuiteUrlBuilder urlBuilder, IEventAggregator messenger, IRecoveryFilesManager recoveryFilesManager,
                ProfileImages profileImageCache)
            : base(fileMenu, brivoVia, recoveryFilesManager, urlBuilder, messenger, profileImageCache)
        {
        }

        /// <summary>
        /// Shared info comes from LoadDriveFileInfo with false as its second argument; the task is
        /// returned without being awaited here.
        /// </summary>
        protected override Task LoadSharedInfo(OfficeDocumentViewModel documentVm)
        {
            return InfoViewModel.LoadDriveFileInfo(documentVm, false);
        }
    }
}
