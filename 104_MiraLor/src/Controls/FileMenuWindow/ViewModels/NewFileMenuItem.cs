/*
 * Backs the file menu's New page around a required new-file view model. Each activation loads the
 * templates if they are not loaded yet and then records the page view.
 */
using System;
using MiraLor.AppMode;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class NewFileMenuItem:FileMenuItem
    {
        private readonly MiraLor.Utils.Analytics.INavigationAnalyticsTracker navigationAnalyticsTracker;

        #region Const

        private const string NewFileAutomationId = "NewItem";
        private const string NewFileTitleResourceKey = "miStartFileMenuNew";
        private const string NewIconResourceKey = "FileMenuNew";
    
        #endregion
    
        /// <summary>
        /// Callers can supply their own icon key. A null view model throws ArgumentNullException at
        /// construction, so FileMenuNewFileVM is never null afterwards.
        /// </summary>
        public NewFileMenuItem(FileMenuNewFileViewModel fileMenuNewFileViewModel, MiraLor.Utils.Analytics.INavigationAnalyticsTracker navigationAnalyticsTracker, string newIconResourceKey = NewIconResourceKey) :
            base("New", NewFileAutomationId, NewFileTitleResourceKey, newIconResourceKey)
        {
            FileMenuNewFileVM = fileMenuNewFileViewModel ?? throw new ArgumentNullException(nameof(fileMenuNewFileViewModel));
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;
        }
        
        public FileMenuNewFileViewModel FileMenuNewFileVM { get; }
        
        /// <summary>
        /// This is async void. The page view is recorded only after the template load completes, so
        /// an exception from that load means no page view is recorded.
        /// </summary>
        protected override async void OnActivate()
        {
            base.OnActivate();

            if (!FileMenuNewFileVM.TemplatesLoaded)
            {
                await FileMenuNewFileVM.InitializeTemplatesAsync();
            }
            
            navigationAnalyticsTracker.SetPageViewTab("FileMenu", "New", "New");
        }
        
        
    }
}
