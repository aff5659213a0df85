/*
 * Configures the shared PDF file-menu factory for the viewer and states which menu items it
 * offers. The user service is fixed to the BrivoVia singleton, and the factory creates its own
 * save-extension key and analytics objects instead of receiving them from the container.
 */
using System.Collections.Generic;
using MiraLor;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Services;
using MiraLor.Utils.Analytics;
using PDFCommon.ViewModels.FileMenu;
using Prism.Events;

namespace PDFViewerApp.FileMenu
{
    public class PdfViewerFileMenuItemsFactory : PdfFileMenuItemsFactory
    {
        public PdfViewerFileMenuItemsFactory(
            FileMenuAboutViewModel aboutViewModel,
            IOfficeSuiteUrlBuilder urlBuilder,
            IEventAggregator messenger,
            IRecoveryFilesManager recoveryFilesManager,
            ProfileImages profileImages) :
            base(
                aboutViewModel,
                urlBuilder,
                messenger,
                BrivoVia.Instance,
                recoveryFilesManager,
                new CommonSaveExtensionKey(),
                new MSGA4AnalyticsImpl(),
                profileImages)
        {
        }

        /// <summary>
        /// Returns the keys of the items this viewer shows; a new list is built on each call, so a
        /// caller that alters it affects no other call.
        /// </summary>
        public override List<string> Arrange()
        {
            return new List<string>
            {
                "Info",
                "Open",
                "Save",
                "SaveAs",
                "Compress",
                "Print",
                "Share",
                "Close",
                "Account",
                "Settings",
                "ContactSupport",
                "About"
            };
        }
    }
}
