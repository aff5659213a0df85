/*
 * Provides the file menu's home page, which exposes the recent-files and features view models for
 * binding. Activation records a page view, starts loading recent files and begins listening for
 * clipboard changes. It republishes those changes through the event aggregator. Deactivation stops
 * the listening.
 */
using MiraLor;
using MiraLor.Controls.FileMenuWindow.ViewModels;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using PDFEditorApp.PubSubEvents;
using PDFEditorApp.ViewModels;
using Prism.Events;
using QuareFen.Presentation.RecentFiles;

namespace PDFEditorApp.FileMenu
{
    public class HomeFileMenuItem : FileMenuItem
    {
        private const string HomeAutomationId = "menuFileHome";
        private const string HomeTitleResourceKey = "miStartFileMenuHome";
        private const string HomeIconResourceKey = "FileMenuItemHome";

        private readonly IEventAggregator messenger;

        public HomeFileMenuItem(RecentFilesViewModel recentFilesViewModel,
            FeaturesListViewModel featuresListViewModel,
            IEventAggregator messenger)
            : base("Home", HomeAutomationId, HomeTitleResourceKey, HomeIconResourceKey)
        {
            RecentFilesViewModel = recentFilesViewModel;
            FeaturesListViewModel = featuresListViewModel;
            this.messenger = messenger;
        }

        public RecentFilesViewModel RecentFilesViewModel { get; }

        public FeaturesListViewModel FeaturesListViewModel { get; }

        protected override void OnActivate()
        {
            MSGA4Analytics.ReplacePageView("FileMenu/Home");
            // Paired with the removal in OnDeactivate, so the handler fires only while this page
            // is active and is not attached twice when the page is activated again.
            ClipboardMonitor.OnClipboardChange += ClipboardContentChanged;
            // The load is not awaited, so activation finishes while the list is still loading.
            _ = RecentFilesViewModel.LoadAsync();
            base.OnActivate();
        }

        protected override void OnDeactivate()
        {
            ClipboardMonitor.OnClipboardChange -= ClipboardContentChanged;
            base.OnDeactivate();
        }

        private void ClipboardContentChanged()
        {
            messenger.GetEvent<ClipboardContentChangedEvent>().Publish();
        }
    }
}
