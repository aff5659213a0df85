/*
 * Main window of the PDF viewer. It hands its designer-built document view and status bar to the
 * base window, builds a single file menu on first use, and opens pages in that menu through the
 * dispatcher. It also attaches an outline side bar to each document's model and saves the
 * file-association prompt choice. The edit and create commands share one helper, which opens the
 * editor, offers it to premium users when it is not installed, or shows an introduction to other
 * users.
 */
using CommonServiceLocator;
using QuareFen.Windows;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Settings;
using MiraLor.TagManager.Providers;
using MiraLor.Utils;
using PDF;
using PDF.Controls;
using PDF.Controls.Events;
using PDFCommon;
using PDFViewerApp.Dialogs;
using PDFViewerApp.Views.FileMenu;
using Prism.Commands;
using DelegateCommand = Prism.Commands.DelegateCommand;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using OfficeSuite.Settings;
using Localization = OfficeSuite.Localization;
using System.Threading.Tasks;
using OfficeSuite.DependencyInjection;
namespace PDFViewerApp
{
    public partial class PDFViewerWindow : PDFMainWindow
    {
        private readonly IExportPdfFormatProvider exportPdfFormatProvider;
        /// <summary>
        /// Stays null until CreateFileMenu runs, so HideFileMenuWindow does nothing before that.
        /// </summary>
        private FileMenuView fileMenuWindow { get; set; }

        /// <summary>
        /// Throws if OutlineViewSideBar is still null, and yields null if its content is not an
        /// OutlineView, so use it only after the side bar is assigned.
        /// </summary>
        private Views.OutlineView OutlineView => ((ContentControl)OutlineViewSideBar).Content as Views.OutlineView;

        public ICommand CreatePdfCommand { get; }

        public PDFViewerWindow(IExportPdfFormatProvider exportPdfFormatProvider)
        {
            InitializeComponent();
            // A null provider fails here, which keeps the export-format overrides below from ever
            // hitting null.
            this.exportPdfFormatProvider = exportPdfFormatProvider ?? throw new ArgumentNullException(nameof(exportPdfFormatProvider));
            // Must follow InitializeComponent, because the named controls are only set there.
            DocumentView = this.PDFDocumentView;
            PDFStatusBar = this.PdfStatusBarControl;
            UpdateDocumentviewContextMenu();
            CreatePdfCommand = new DelegateCommand(OnCreatePDF);
        }

        /// <summary>The viewer's file menu (FileMenuView on its PdfViewerFileMenuItemsFactory), made once.</summary>
        public override void CreateFileMenu()
        {
            // Later calls reuse the first FileMenuView instead of building another.
            if (fileMenuWindow == null)
            {
                fileMenuWindow = new FileMenuView();
                // Assumes the view's DataContext is a FileMenuWindowViewModel, otherwise the cast
                // throws.
                SetFileMenuView(fileMenuWindow, (FileMenuWindowViewModel)fileMenuWindow.DataContext);
            }
        }

        public override void HideFileMenuWindow()
        {
            fileMenuWindow?.FileMenuDeactivated();
        }

        public override void ShowFileMenuWindow(string selectedMenu, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
            ((MSWindow)this).CreateFileMenu();

            // Selection is queued with BeginInvoke, so it runs after the current dispatcher work
            // and this method returns before the menu changes.
            if (fileMenuWindow != null)
                Dispatcher.BeginInvoke(new System.Action(() => { fileMenuWindow.SelectFileMenu(selectedMenu, disableBackCommand, parameters); }));
        }

        protected override void InitSideBarsOnDocumentChange()
        {
            base.InitSideBarsOnDocumentChange();
            // The side bar is loaded from application resources and OnPdfAction is subscribed only
            // once; later document changes only rebind the DataContext.
            if (OutlineViewSideBar == null)
            {
                OutlineViewSideBar = EldaNix.Current.Resources["PDFViewerOutlineSideBar"] as SideBarBase;
                OutlineView.ExecuteAction += OnPdfAction;
            }
            OutlineViewSideBar.DataContext = Model;
        }

        protected override void OnVerifyFileAssociations()
        {
            var settingsRepo = ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>();
            // The stored flag is passed by ref to the helper, and whatever value it leaves is
            // written back below.
            bool suppressPrompt = settingsRepo.Read<IFileAssociationSettings>().SuppressFileAssociationsPrompt;
            string extension = Path.GetExtension(ViewModel.Document.LocalFilePath);
            if (MiraLor.Utils.Windows10Detector.IsWindows10OrHigher())
            {
                // Packaged deployments register under a different type name than other installs.
                string type = DeploymentTypeDetector.DeploymentType.IsPackage() ? "Pdf" : "OfficeSuite PDF";
                FileAssociationsUtils.VerifyFileAssociationsWin10(extension, type, Localization.LocalizersRegistry.Localize("PdfViewerDefaultAppDialogTitle"), Localization.LocalizersRegistry.Localize("PDFViewerConfigureFileAssociationsWin10"), ref suppressPrompt);
            }
            else
            {
                FileAssociationsUtils.VerifyFileAssociations(extension, Localization.LocalizersRegistry.Localize("PdfViewerApplicationName"), Localization.LocalizersRegistry.Localize("PDFViewerConfigureFileAssociations"), ref suppressPrompt);
            }

            settingsRepo.Write<IFileAssociationSettings>(settings => { settings.SuppressFileAssociationsPrompt = suppressPrompt; });
        }

        protected override string GetExportToWordFormat() => exportPdfFormatProvider.GetExportToWordFormat();
        protected override string GetExportToExcelFormat() => exportPdfFormatProvider.GetExportToExcelFormat();

        /// <summary>
        /// As an async void handler, it returns control to WPF at the first await.
        /// </summary>
        private async void OnEditPDF(object sender, ExecutedRoutedEventArgs e)
        {
            var editorManager = new PDFViewerApp.Dialogs.PDFEditorIntroduction.PdfEditorManager();
            await HandleOpenPdfExtra(
                clickedByPremiumUsers: "Toolbar Button",
                clickedByNewUsers: "EditPdfButton",
                editorManager,
                () => editorManager.Open()
            );
        }

        private async void OnCreatePDF()
        {
            var editorManager = new PDFViewerApp.Dialogs.PDFEditorIntroduction.PdfEditorManager();
            await HandleOpenPdfExtra(
                clickedByPremiumUsers: "CreateWithPdfExtraButton",
                clickedByNewUsers: "CreateWithPdfExtraButton",
                editorManager,
                () => editorManager.OpenPDFExtraFileMenu("Create")
            );
        }

        /// <summary>
        /// The two label strings name the clicked button for each dialog path, and openOperation is
        /// handed on so the dialog can run it later.
        /// </summary>
        private async Task HandleOpenPdfExtra(
            string clickedByPremiumUsers,
            string clickedByNewUsers,
            PDFViewerApp.Dialogs.PDFEditorIntroduction.PdfEditorManager editorManager,
            Func<Task> openOperation)
        {
            // Three outcomes: editing supported and installed runs the open directly; supported
            // but not installed shows the premium dialog; unsupported shows the new-user dialog.
            if (editorManager.IsPdfEditingSupported)
            {
                if (editorManager.IsInstalled)
                {
                    await openOperation.Invoke();
                }
                else
                {
                    editorManager.ShowDialogForPremiumUsers(clickedByPremiumUsers, openOperation);
                }
            }
            else
            {
                editorManager.ShowDialogForNewUsers(clickedByNewUsers, openOperation);
            }
        }

        private void CanExecuteEditPDF(object sender, CanExecuteRoutedEventArgs e)
        {
            // Edit is disabled while the base window reports a running task.
            e.CanExecute = !this.HasRunningTask;
        }
    }
}
