using MiraLor;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.OfficeSuiteUrl;
using System;

namespace PDFEditorApp.FileMenu
{
    /// <summary>
    /// The base Open item with this app's icon resource key; everything else is passed through
    /// unchanged.
    /// </summary>
    public class PDFExtraOpenFileMenuItem : OpenFileMenuItem
    {
        private const string OpenIconResourceKey = "FileMenuItemOpen";

        /// <summary>
        /// The arguments are forwarded in the base constructor's order, with the icon key added
        /// last.
        /// </summary>
        public PDFExtraOpenFileMenuItem(IFileMenu fileMenu, IRecoveryFilesManager recoveryFilesManager, IOfficeSuiteUrlBuilder urlBuilder,
            RecentFilesViewModel recentFilesViewModel, Action<string> openFileFromDirectory, string filter, ITelreZoIntegration telreZoIntegration)
            : base(fileMenu, recoveryFilesManager,
                urlBuilder, recentFilesViewModel, openFileFromDirectory, filter, telreZoIntegration, OpenIconResourceKey) { }
    }
}
