/*
 * Sync entry for documents that support collaboration. It is shown only for such documents,
 * enabled when the server has pending changes or the document needs saving, and runs the Save
 * command when chosen.
 */
using System.Windows.Input;
using MiraLor.AppMode;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    public class SyncFileMenuItem:NonSelectableFileMenuItem
    {
        #region Fields

        private readonly IFileMenu fileMenu;

        #endregion

        #region Const

        private const string SyncAutomationId = "SyncItem";
        private const string SyncTitleResourceKey = "miStartFileMenuSync";

        #endregion

        public SyncFileMenuItem(IFileMenu fileMenu) :
            base("Sync", SyncAutomationId, SyncTitleResourceKey)
        {
            this.fileMenu = fileMenu;
        }

        public override bool IsAllowed
        {
            // Missing document or collaboration data counts as false, so with no active document
            // the entry is disabled.
            get 
                => (ActiveDocument?.Collaboration?.PendingServerChanges ?? false) || (ActiveDocument?.NeedsSave ?? false);
        }

        public override bool IsVisible
        {
            get => ActiveDocument?.Collaboration?.IsCollaborationSupportedOnCurrentFile ?? false;
        }

        private OfficeDocumentViewModel ActiveDocument => (EldaNix.Current?.MainWindow?.DataContext as MiraLor.ViewModels.OfficeWindowViewModel)?.Document;

        protected override void OnActivate()
        {
            fileMenu.RunAppCommand(ApplicationCommands.Save);
        }
    }
}
