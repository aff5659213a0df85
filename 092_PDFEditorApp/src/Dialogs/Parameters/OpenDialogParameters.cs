/*
 * Bundles what the open dialog needs into one IDialogParameters object: the requested ExtraAction,
 * the recent-files view model, the file menu, the URL builder, the recovery files manager and the
 * event aggregator. Values are stored as given, without null checks, and cannot be replaced later.
 */
using QuareFen.Framework.Wpf.DialogService;
using MiraLor;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.OfficeSuiteUrl;
using PDFEditorApp.ViewModels;
using Prism.Events;
using QuareFen.Presentation.RecentFiles;

namespace PDFEditorApp.Dialogs.Parameters
{
    public class OpenDialogParameters : IDialogParameters
    {
        public OpenDialogParameters(ExtraAction feature, RecentFilesViewModel recentFilesViewModel, IFileMenu fileMenu,
            IOfficeSuiteUrlBuilder urlBuilder, IRecoveryFilesManager recoveryFilesManager, IEventAggregator messenger)
        {
            Feature = feature;
            RecentFilesViewModel = recentFilesViewModel;
            FileMenu = fileMenu;
            UrlBuilder = urlBuilder;
            RecoveryFilesManager = recoveryFilesManager;
            Messenger = messenger;
        }

        public ExtraAction Feature { get; }
        public RecentFilesViewModel RecentFilesViewModel { get; }
        public IFileMenu FileMenu { get; }
        public IOfficeSuiteUrlBuilder UrlBuilder { get; }
        public IRecoveryFilesManager RecoveryFilesManager { get; }
        /// <summary>
        /// This is the caller's own aggregator instance, so events the dialog publishes reach the
        /// caller's subscribers.
        /// </summary>
        public IEventAggregator Messenger { get; }
    }
}
