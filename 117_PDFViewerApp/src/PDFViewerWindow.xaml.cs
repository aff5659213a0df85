/*
 * Serves as the PDF viewer's main window. The constructor hands the XAML document view and status
 * bar to the base window and then refreshes the context menu. The file-association check reads a
 * stored "suppress prompt" flag, runs the helper for the current Windows version, and saves the
 * flag back. The Edit PDF command logs analytics and then opens the editor if it is supported and
 * installed, or shows a dialog otherwise. The command is disabled while a task runs.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using MiraLor;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.PDF;
using OfficeConfiguration;
using OfficeConfiguration.Configs;
using OfficeSuite.Localization;
using OfficeSuite.TagManager;
using OfficeXamlCommon;
using PDF;
using PDF.Controls;
using PDF.Dialogs;
using PDFCommon;
using PDFViewerApp.Classes;
using PDFViewerApp.Dialogs.PDFEditorIntroduction;

namespace PDFViewerApp
{
    /// <summary>
    /// Interaction logic for PDFViewerWindow.xaml
    /// </summary>
    public partial class PDFViewerWindow : PDFMainWindow
    {
        public PDFViewerWindow() : base()
        {
            InitializeComponent();
            // These assignments must follow InitializeComponent, because the named XAML elements
            // are null until it creates them.
            base.DocumentView = PDFDocumentView;
            base.PDFStatusBar = PdfStatusBarControl;

            UpdateDocumentviewContextMenu();
        }

        protected override void OnVerifyFileAssociations()
        {
            // The "as bool?" cast turns a missing or non-boolean setting into false, so the prompt
            // is allowed.
            bool suppressPrompt = RenriNia.Settings.PDF.SuppressFileAssociationsPrompt as bool? == true;

            string extension = Path.GetExtension(ViewModel.Document.LocalFilePath);
            if (Windows10Detector.IsWindows10OrHigher())
            {
                FileAssociationsUtils.VerifyFileAssociationsWin10(extension, LocalizersRegistry.Localize("PdfViewerApplicationName"),
                           LocalizersRegistry.Localize("PDFViewerConfigureFileAssociationsWin10"), ref suppressPrompt);
            }
            else
            {
                FileAssociationsUtils.VerifyFileAssociations(extension, LocalizersRegistry.Localize("PdfApplicationName"),
                               LocalizersRegistry.Localize("PDFViewerConfigureFileAssociations"), ref suppressPrompt);
            }
            // The helper receives suppressPrompt by ref, and the value it leaves there is stored
            // whether or not it changed.
            RenriNia.ChangeSettings((dynamic settings) =>
            {
                settings.PDF.SuppressFileAssociationsPrompt = suppressPrompt;
                return true;
            });
        }

        private async void OnEditPDF(object sender, ExecutedRoutedEventArgs e)
        {
            IAnalytics analytics = new Analytics();
            // The click is logged before any branching, so even unsupported or not-installed cases
            // are counted.
            analytics.TrackPDFReaderEditPDFButtonClicked(
                BrivoVia.Instance.CurrentUser.IsLogged,
                BrivoVia.Instance.ApplicationMode.IsPremium);

            var pdfEditorManager = new PdfEditorManager();
            if (pdfEditorManager.IsPdfEditingSupported)
            {
                if (pdfEditorManager.IsInstalled)
                {
                    await pdfEditorManager.Open();

                    // The direct-open event is logged only after Open completes without throwing.
                    analytics.TrackPDFReaderDirectlyOpened(
                        BrivoVia.Instance.CurrentUser.IsLogged,
                        BrivoVia.Instance.ApplicationMode.IsPremium);
                }
                else
                {
                    pdfEditorManager.ShowDialogForPremiumUsers("Toolbar Button");
                }
            }
            else
            {
                pdfEditorManager.ShowDialogForNewUsers();
            }
        }

        private void CanExecuteEditPDF(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is disabled while HasRunningTask is true.
            e.CanExecute = !HasRunningTask;
        }
    }
}
