/*
 * Backs the file menu's Save As page, offered only while the SaveAs command can run on the main
 * window. Its view model comes from a factory on first read and is cached. The constructor queues
 * that first read at application-idle priority, so the view model is usually built before the page
 * opens. Each activation resets the page to its default option and records the page view.
 */
using System;
using System.Windows.Input;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class SaveAsFileMenuItem:FileMenuItem
    {
        #region Const

        private const string SaveAsTitleResourceKey = "miStartFileMenuSaveAs";
        private const string SaveAsAutomationId = "SaveAsItem";

        #endregion


        private readonly Func<FileMenuSaveAsViewModel> saveAsFactory;
        private readonly MiraLor.Utils.Analytics.INavigationAnalyticsTracker navigationAnalyticsTracker;
        private FileMenuSaveAsViewModel fileMenuSaveAsViewModel;

        public SaveAsFileMenuItem( Func<FileMenuSaveAsViewModel> saveAsFactory, MiraLor.Utils.Analytics.INavigationAnalyticsTracker navigationAnalyticsTracker):
            base("SaveAs", SaveAsAutomationId, SaveAsTitleResourceKey)
        {
            this.saveAsFactory = saveAsFactory;
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;

            // Pre-initialize FileMenuSaveAsViewModel after constructor to avoid timing issues
            System.Windows.Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                // Reading the property calls the factory once and caches the result.
                _ = FileMenuSaveAsViewModel;
            }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
        }

        public override bool IsAllowed
        {
            get { return ApplicationCommands.SaveAs.CanExecute(null, EldaNix.Current.MainWindow); }
        }

        public FileMenuSaveAsViewModel FileMenuSaveAsViewModel
        {
            get
            {
                if (fileMenuSaveAsViewModel == null)
                {
                    fileMenuSaveAsViewModel = saveAsFactory();
                }
                return fileMenuSaveAsViewModel;
            }
        }

        /// <summary>
        /// The override has an empty body, so the base behaviour for user interaction does not run
        /// for this page.
        /// </summary>
        public override void OnUserInteraction()
        {
        }
        protected override void OnActivate()
        {
            FileMenuSaveAsViewModel.SelectDefaultOption();
            navigationAnalyticsTracker.SetPageViewTab("FileMenu", "SaveAs", "SaveAs");
        }
        
    }
}
