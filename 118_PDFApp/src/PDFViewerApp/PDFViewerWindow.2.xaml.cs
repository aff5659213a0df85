/*
 * Adapts the shared PDF main window to the viewer app. The constructor passes its own document
 * view and status bar to the base class and keeps an export-format provider, which later answers
 * the Word and Excel format queries. The overrides show and hide the file menu, build the outline
 * side bar once and rebind it on each document change, and check file associations against a saved
 * setting. The edit-PDF command goes through an editor manager.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Quarefen.Fonts;
using CommonServiceLocator;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.TagManager.Providers;
using MiraLor.Utils;
using PDF.Controls;
using PDF.Controls.Events;
using PDFCommon;
using OfficeSuite.Settings;
using OfficeSuite.Localization;
using PDFViewerApp.Dialogs.PDFEditorIntroduction;
using PDFViewerApp.Views;
using PDFViewerApp.Views.FileMenu;
using PDF;
using PDF.Hyperlinks;
using PDF.Dialogs;
using Prism.Commands;
using PDF.Search;
using MiraLor.ContextMenus;
using PDFCommon.Helpers;
using PDFCommon.Dialogs;
using PDFViewerApp.Controls;
using PDFViewerApp.Dialogs;
using QuareFen.License;
using PDFViewerApp.Dialogs.Compress;
using PDF.Analytics;

namespace PDFViewerApp
{
    public partial class PDFViewerWindow : PDFMainWindow
    {
        // injected
        private readonly IExportPdfFormatProvider exportPdfFormatProvider;

        /// <summary>
        /// Can be null. ShowFileMenuWindow calls CreateFileMenu first and skips menu selection if
        /// this is still null.
        /// </summary>
        private FileMenuView fileMenuWindow { get; set; }

        /// <summary>
        /// Null when the side bar is unset or holds other content, so the dereference in
        /// InitSideBarsOnDocumentChange relies on the resource containing an OutlineView.
        /// </summary>
        private OutlineView OutlineView => OutlineViewSideBar.Content as OutlineView;

        public PDFViewerWindow(IExportPdfFormatProvider exportPdfFormatProvider)
        {
            // Must run before the next assignments, because it creates the PDFDocumentView and
            // PdfStatusBarControl elements they read.
            InitializeComponent();

            // A null provider fails here rather than later, inside the export-format overrides.
            this.exportPdfFormatProvider = exportPdfFormatProvider ?? throw new ArgumentNullException(nameof(exportPdfFormatProvider));

            DocumentView = this.PDFDocumentView;
            PDFStatusBar = PdfStatusBarControl;
            UpdateDocumentviewContextMenu();
        }

        public override void HideFileMenuWindow()
        {
            // Does nothing if the file menu was never created.
            fileMenuWindow?.FileMenuDeactivated();
        }

        public override void ShowFileMenuWindow(string selectedMenu, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
            CreateFileMenu();

            if (fileMenuWindow != null)
            {
                // The selection is queued on the window's dispatcher rather than run inline, so it
                // happens after this call returns; the lambda captures all three arguments.
                Dispatcher.BeginInvoke 
                (
                    new Action
                    (
                        () => fileMenuWindow.SelectFileMenu(selectedMenu, disableBackCommand, parameters)                        
                    )
                );
            }
        }

        protected override void InitSideBarsOnDocumentChange()
        {
            base.InitSideBarsOnDocumentChange();

            // The side bar is fetched from application resources only once, so OnPdfAction is
            // subscribed once; later document changes only rebind the DataContext.
            if (OutlineViewSideBar == null)
            {
                OutlineViewSideBar = Application.Current.Resources["PDFViewerOutlineSideBar"] as SideBarBase;
                OutlineView.ExecuteAction += this.OnPdfAction;
            }

            OutlineViewSideBar.DataContext = this.Model;
        }

        protected override void OnVerifyFileAssociations()
        {
            IApplicationSettingsRepository settingsRepo = ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>();

            bool suppressPrompt = settingsRepo.Read<IFileAssociationSettings>().SuppressFileAssociationsPrompt;

            // Passed by ref, so the verify call can change it; whatever value it leaves is saved
            // back at the end of the method.
            string fileExt = Path.GetExtension(ViewModel.Document.LocalFilePath);
            // Windows 10 and later take a separate verify routine with its own message key.
            if (Windows10Detector.IsWindows10OrHigher())
            {
                FileAssociationsUtils.VerifyFileAssociationsWin10(
                    fileExt,
                    LocalizersRegistry.Localize("PdfViewerApplicationName"),
                    LocalizersRegistry.Localize("PDFViewerConfigureFileAssociationsWin10"),
                    ref suppressPrompt);
            }
            else
            {
                FileAssociationsUtils.VerifyFileAssociations(
                    fileExt,
                    LocalizersRegistry.Localize("PdfViewerApplicationName"),
                    LocalizersRegistry.Localize("PDFViewerConfigureFileAssociations"),
                    ref suppressPrompt);
            }

            settingsRepo.Write<IFileAssociationSettings>(
            settings =>
            {
                settings.SuppressFileAssociationsPrompt = suppressPrompt;
            });
        }

        protected override string GetExportToWordFormat()
        {
            return exportPdfFormatProvider.GetExportToWordFormat();
        }

        protected override string GetExportToExcelFormat()
        {
            return exportPdfFormatProvider.GetExportToExcelFormat();
        }

        private async void OnEditPDF(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = new PdfEditorManager();

            // Three outcomes: editing unsupported shows the new-user dialog, supported but not
            // installed shows the premium dialog, and installed opens the editor.
            if (manager.IsPdfEditingSupported)
            {
                if(manager.IsInstalled)
                {
                    await manager.Open();
                }
                else
                {
                    manager.ShowDialogForPremiumUsers("Toolbar Button");
                }
            }
            else
            {
                manager.ShowDialogForNewUsers();
            }
        }

        private void CanExecuteEditPDF(object sender, CanExecuteRoutedEventArgs e)
        {
            // The edit command stays disabled while a task is running.
            e.CanExecute = !HasRunningTask;
        }
    }
}
