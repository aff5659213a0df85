/*
 * A Save action entry rather than a page. Choosing it records the page view and runs the
 * application's Save command through the file menu. It is enabled only while Save can run on the
 * main window and is hidden when the active document supports collaboration, which is exactly when
 * SyncFileMenuItem is visible.
 */
using System.Windows.Input;
using MiraLor.AppMode;
using MiraLor.Utils.Analytics;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class SaveFileMenuItem:NonSelectableFileMenuItem
    {
        #region Fields

        private readonly IFileMenu fileMenu;
        private readonly INavigationAnalyticsTracker navigationAnalyticsTracker;

        #endregion

        #region Const

        private const string SaveTitleResourceKey = "miStartFileMenuSave";
        private const string SaveAutomationId = "SaveItem";

        #endregion

        public SaveFileMenuItem(IFileMenu fileMenu, INavigationAnalyticsTracker navigationAnalyticsTracker) :
            base("Save", SaveAutomationId, SaveTitleResourceKey)
        {
            this.fileMenu = fileMenu;
            this.navigationAnalyticsTracker = navigationAnalyticsTracker;
        }


        public override bool IsAllowed
        {
            get { return ApplicationCommands.Save.CanExecute(null, EldaNix.Current.MainWindow); }
        }

        public override bool IsVisible
        {
            // A missing window, view model, document or collaboration object falls back to false,
            // so in those cases Save stays visible.
            get => !(ActiveDocument?.Collaboration?.IsCollaborationSupportedOnCurrentFile ?? false);
        }

        private OfficeDocumentViewModel ActiveDocument => (EldaNix.Current?.MainWindow?.DataContext as MiraLor.ViewModels.OfficeWindowViewModel)?.Document;

        protected override void OnActivate()
        {
            navigationAnalyticsTracker.SetPageViewTab("FileMenu", "Save", "Save");
            fileMenu.RunAppCommand(ApplicationCommands.Save);
        }
    }
}
