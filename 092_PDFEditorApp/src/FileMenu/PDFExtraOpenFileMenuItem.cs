/*
 * An Open entry for the file menu that passes its arguments through to OpenFileMenuItem and
 * supplies its own icon key. It also supplies the dependencies its callers do not provide, taken
 * from the global service locator.
 */
using MiraLor;
using MiraLor.Cloud;
using MiraLor.BrivoVia;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.Home;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport;
using MiraLor.Utils.Analytics;
using QuareFen.Presentation.RecentFiles;
using CommonServiceLocator;
using Prism.Events;
using System;

namespace PDFEditorApp.FileMenu
{
    public class PDFExtraOpenFileMenuItem : OpenFileMenuItem
    {
        private const string OpenIconResourceKey = "FileMenuItemOpen";

        /// <summary>
        /// The locator lookups run each time an item is constructed, so the container must have
        /// these services registered before the Open entry is first built.
        /// </summary>
        public PDFExtraOpenFileMenuItem(IFileMenu fileMenu, IRecoveryFilesManager recoveryFilesManager, IOfficeSuiteUrlBuilder urlBuilder,
            RecentFilesViewModel recentFilesViewModel, ILocalFileOpener localFileOpener, string filter, ITelreZoIntegration telreZoIntegration)
            : base(fileMenu, recoveryFilesManager,
                urlBuilder, recentFilesViewModel, localFileOpener, filter, telreZoIntegration, ServiceLocator.Current.GetInstance<ITelreZoLocations>(),
                BrivoVia.Instance, ServiceLocator.Current.GetInstance<IFunctionalitySupport>(), ServiceLocator.Current.GetInstance<IEventAggregator>(),
                ServiceLocator.Current.GetInstance<INavigationAnalyticsTracker>(), OpenIconResourceKey) { }
    }
}
