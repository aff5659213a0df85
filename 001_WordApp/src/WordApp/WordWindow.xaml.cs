using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using QuareFen.Logging;
using QuareFen.Windows;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Banderols;
using MiraLor.Banderols.UI.FillFormsBanderol;
using MiraLor.Commands;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.ResourceManagement;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.FilesConversion;
using WordApp.BaseWordView;
using WordApp.CopyPaste;
using WordApp.PageView;
using WordApp.Views.FileMenu;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using OfficeSuite.Wpf.Controls.Comments;
using CommonServiceLocator;
using QuareFen.Configuration.LocalStorageSettings;
using WordApp.Sidebars.Comments;
using QuareFen.Diagnostics;
using OfficeSuite.Organizer.Common;
using BrivoVia = MiraLor.BrivoVia;


namespace WordApp
{
    /// <summary>
    /// Interaction logic for main window.xaml
    /// </summary>
    public partial class WordWindow : MSWindow
    {
        private const int WmEnterSizeMove = 0x0231;
        private const int WmExitSizeMove = 0x0232;
        private static String _currentInputLanguageName;
        private static int _currentInputLanguageCode;
        private FileMenuView fileMenuWindow;
        private HwndSource hwndSource;

        public event Action<object> OnStartResizing;
        public event Action<object> OnFinishedResizing;

        static readonly string[] TemplateExtensions = { ".dotx", ".dot", ".dotm" };

        public WordWindow()
        {
#if (!TestDocumentsUpgrade)
            AppStartupInfo.RecordCheckpoint("InitializeComponent begin");
            InitializeComponent();
            AppStartupInfo.RecordCheckpoint("InitializeComponent end");

            SetupCommandBindings();
            AppStartupInfo.RecordCheckpoint("SetupCommandBindings");
            DataContextChanged += (sender, e) => UpdateSidebarsDataContext();

            DelegateAndRoutedCommandsManager.RegisterWindow(this);
            AppStartupInfo.RecordCheckpoint("DelegateAndRoutedCommandsManager.RegisterWindow");

            // set current input language. See also: https://stackoverflow.com/questions/398126/get-notifications-when-the-input-language-is-changed
            loadLanguage(InputLanguageManager.Current.CurrentInputLanguage);
            InputLanguageManager.Current.InputLanguageChanged += Current_InputLanguageChanged;
            AppStartupInfo.RecordCheckpoint("Init input language");

            // start monitor clipboard via WM_DRAWCLIPBOARD, ClipboardMonitor component uses native methods
            ClipboardMonitor.Start();
            AppStartupInfo.RecordCheckpoint("ClipboardMonitor.Start");

            ClipboardMonitor.OnClipboardChange += WindowsClipboard.OnClipboardChange;

            BrivoVia.BrivoVia.Instance.ApplicationMode.ModeChanged += ApplicationMode_ModeChanged;

#endif
        }

        public static int CurrentInputLanguageCode
        {
            get
            {
                return _currentInputLanguageCode;
            }
        }

        public override void HideFileMenuWindow()
        {
            fileMenuWindow?.FileMenuDeactivated();
        }

        /// <summary>The word processor's file menu: the common one, made once.</summary>
        public override void CreateFileMenu()
        {
            if (fileMenuWindow == null)
            {
                FileMenuWindowViewModel fileMenuViewModel = CreateFileMenuViewModel();
                fileMenuWindow = new FileMenuView(fileMenuViewModel);
                SetFileMenuView(fileMenuWindow, fileMenuViewModel);
            }
        }

        public override void ShowFileMenuWindow(string selectedMenu, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
            CreateFileMenu();
            if (fileMenuWindow != null)
            {
                Dispatcher.BeginInvoke(new Action(() => fileMenuWindow.SelectFileMenu(selectedMenu, disableBackCommand, parameters)));
            }
        }

        protected override string[] AppleiWorkFileExtensions => new string[] { ".pages", ".pages.zip" };

        protected override string[] DragDropFileOpenExtensions
        {
            get
            {
                if (ViewModel == null)
                    return new string[0];

                var extensions = ViewModel.FileAppOpenExtensions();
                for (int i = 0; i < extensions.Length; i++)
                {
                    extensions[i] = extensions[i].Replace("*", "");
                }
                return extensions;
            }
        }

        protected override bool HasRunningTask => base.HasRunningTask || DocumentViewModel?.CanExecuteCommandWithFlags(CommandTypeFlags.AnyCommand) == false;

        protected string[] CheckDefaultsExtensions
        {
            get
            {
                if (ViewModel == null)
                    return new string[0];

                var extensions = ViewModel.FileAppOpenExtensions();
                var ret = new List<string>(extensions.Length);
                for (int i = 0; i < extensions.Length; i++)
                {
                    if (!extensions[i].Equals("*.txt") && !extensions[i].Equals("*.pdf"))
                        ret.Add(extensions[i].Replace("*", ""));
                }
                return ret.ToArray();
            }
        }


        protected override bool CanSaveExecute()
        {
            return base.CanSaveExecute() && !BrivoVia.BrivoVia.Instance.ApplicationMode.IsViewMode;
        }

        protected override bool CanSaveAsExecute()
        {
            return base.CanSaveAsExecute() && !BrivoVia.BrivoVia.Instance.ApplicationMode.IsUserViewMode;
        }


        protected override string[] GetUserTemplateFileExtensions()
        {
            return TemplateExtensions;
        }

        protected override PDFExportFormat? GetConvertFromPDFFormat()
        {
            return PDFExportFormat.DOCX;
        }

        protected override void OnInitialized(EventArgs e)
        {
            SourceInitialized += WordWindow_SourceInitialized;

            base.OnInitialized(e);
        }

        private void WordWindow_SourceInitialized(object sender, EventArgs e)
        {
            SourceInitialized -= WordWindow_SourceInitialized;
            hwndSource = (HwndSource)PresentationSource.FromVisual(this);
            hwndSource.AddHook(HwndResizingHook);
        }

        private void Current_InputLanguageChanged(object sender, InputLanguageEventArgs e)
        {
            loadLanguage(e.NewLanguage);
        }

        private void loadLanguage(CultureInfo info)
        {
            _currentInputLanguageName = info.DisplayName;

            quarefen.wordbe.BoolIntPair result = quarefen.wordbe.WordBEDotNet.isoPairToLangCode(info.Name);
            if (result.first)
                _currentInputLanguageCode = result.second;
            else
                _currentInputLanguageCode = 0;
        }

        protected override InputBindingCollection GetModuleInputBindings
        {
            get { return Application.Current.Resources["WordInputBindings"] as InputBindingCollection; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        protected override void OnVerifyFileAssociations()
        {
            var settingsRepository = ServiceLocator.Current.GetInstance<OfficeSuite.Settings.IApplicationSettingsRepository>();
            var suppressPrompt = settingsRepository.Read<IFileAssociationSettings>().SuppressFileAssociationsPrompt;
            var extension = Path.GetExtension(ViewModel.Document?.LocalFilePath);
            if (Windows10Detector.IsWindows10OrHigher())
            {
                var appName = DeploymentTypeDetector.DeploymentType.IsPackage() ? "OfficeSuiteDocuments" : "OfficeSuite Documents";
                FileAssociationsUtils.VerifyFileAssociationsWin10(extension, appName, LocalizersRegistry.Localize("DocumentsDefaultAppDialogTitle"),
                                                                  LocalizersRegistry.Localize("WordConfigureFileAssociationsWin10"), ref suppressPrompt);
            }
            else
            {
                FileAssociationsUtils.VerifyFileAssociations(extension, LocalizersRegistry.Localize("DocumentsApplicationName"),
                                                            LocalizersRegistry.Localize("WordConfigureFileAssociations"), ref suppressPrompt);
            }
            settingsRepository.Write<IFileAssociationSettings>(settings => settings.SuppressFileAssociationsPrompt = suppressPrompt);
        }

        protected override void OnClosed(EventArgs e)
        {
            WindowsClipboard.Stop();
            ClipboardMonitor.OnClipboardChange -= WindowsClipboard.OnClipboardChange;
            BrivoVia.BrivoVia.Instance.ApplicationMode.ModeChanged -= ApplicationMode_ModeChanged;

            ClipboardMonitor.Stop();
            base.OnClosed(e);
            Application.Current.Shutdown();
        }

        protected override void LogCanCloseDisabledReason()
        {
            DocumentViewModel?.LogCanCloseDisabledReason();
        }

        protected override bool CanClose()
        {
            return DocumentViewModel == null || DocumentViewModel.CanClose();
        }

        protected override async Task SaveDocumentBeforeClose()
        {
            // while editing comment
            if (DocumentViewModel?.PagesViewModel?.ThreadedCommentsVM?.IsEditingComment == true && ShowResumeDiscardDialog() == GaldeTixResult.Yes)
            {
                var comments = DependencyObjectExtensions.FindChildByType<ThreadedCommentsControl>(this);
                if (comments != null)
                {
                    ShowFileMenu(false, "Open", false, null);
                    await Dispatcher.BeginInvoke(new Action(comments.FocusAndHighlightCurrentlyEditedComment), System.Windows.Threading.DispatcherPriority.Background);
                    throw new OperationCanceledException("User decided to resume editing comment instead of closing the app.");
                }
            }

            if (DocumentViewModel != null)
            {
                await DocumentViewModel.StopLocalAutoSaveSynchronizer();
            }

            await base.SaveDocumentBeforeClose();
        }

        private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
        {
            if (e.OldMode.IsPremium != e.NewMode.IsPremium && !e.NewMode.IsPremium)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (Application.Current.Resources["ChangeThemeSideBar"] is SideBarBase sideBar)
                    {
                        HideSideBar(sideBar);
                    }
                });
            }
        }

        internal WordDocumentEditorCommands WordDocumentEditorCommands
        {
            get { return (ViewModel.Document as WordDocumentViewModel)?.ActiveEditingViewModel?.DocumentEditorCommands; }
        }

        internal WordDocumentViewModel DocumentViewModel
        {
            get { return ViewModel.Document as WordDocumentViewModel; }
        }

        private void ChangeThemeSideBar_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (Application.Current.Resources["ChangeThemeSideBar"] is SideBarBase sideBar)
            {
                (EldaNix.Current.MainWindow as OfficeWindowBase).ShowSideBar(sideBar);
            }
        }

        private IntPtr HwndResizingHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WmEnterSizeMove:
                    StartResizing();
                    break;
                case WmExitSizeMove:
                    FinishResizing();
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }

        private void StartResizing()
        {
            OnStartResizing?.Invoke(this);
        }

        private void FinishResizing()
        {
            OnFinishedResizing?.Invoke(this);
        }

        protected override bool ShouldConvertPdf()
        {
            return true;
        }

        /// <summary>
        /// This method is created for TC: Clicking on Paste should return the focus to the document.
        /// </summary>
        public void KeepFocusForMainTextCursor()
        {
            Focus();
            GotKeyboardFocus -= WordWindow_GotKeyboardFocus;
            if (DocumentViewModel?.hasDocument == true)
                GotKeyboardFocus += WordWindow_GotKeyboardFocus;
        }

        void WordWindow_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (DocumentViewModel?.MainTextViewModel?.InPrintPreviewMode == false)
            {
                BaseWordView.WordBaseView baseView = DocumentViewModel?.ActiveViewModel?.ActiveView as BaseWordView.WordBaseView;
                if (baseView != null)
                {
                    GotKeyboardFocus -= WordWindow_GotKeyboardFocus;
                    Dispatcher.BeginInvoke(new Action(() => baseView.FocusCursor()), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            if (AppConfiguration.AutomationMode == QuareFen.Wpf.Enums.AutomationMode.OnDemand)
            {
                return base.OnCreateAutomationPeer();
            }

            return new WordWindowAutomationPeer(this);
        }

        internal void UpdateSidebarsDataContext()
        {
            if (Application.Current.Resources["CommentsSideBar"] is SideBarBase sideBar)
            {
                sideBar.DataContext = ViewModel;
                sideBar.Closing += CommentsSideBar_Closing;
            }
        }

        private void CommentsSideBar_Closing(object sender, CancelEventArgs e)
        {
            if (DocumentViewModel?.PagesViewModel?.ThreadedCommentsVM?.IsEditingComment == true)
            {
                GaldeTixResult result = ShowResumeDiscardDialog();

                ThreadedCommentsControl commentsControl = EldaNix.SideBarWindow.FindChildByType<ThreadedCommentsControl>();
                if (commentsControl != null)
                {
                    if (result == GaldeTixResult.Yes)
                    {
                        commentsControl.FocusAndHighlightCurrentlyEditedComment();
                        e.Cancel = true;
                        return;
                    }
                    else
                    {
                        commentsControl.DiscardCurrentlyEditedComment();
                    }
                }
            }
        }

        internal static GaldeTixResult ShowResumeDiscardDialog()
        {
            return GaldeTix.Show(LocalizersRegistry.Localize("ThreadedComments_ResumeDiscardMessage"),
                                     EldaNix.ApplicationName,
                                     GaldeTixButton.YesNo,
                                     GaldeTixImage.Warning,
                                     "dialogResumeDiscard");
        }

        internal bool TryRemoveDocumentRestrictionWithDialog(string messageStringId)
        {
            if (!DocumentViewModel.HasRestriction)
                return false;

            PasswordBetaDialog passwordBetaDialog = new PasswordBetaDialog(false)
            {
                Title = LocalizersRegistry.Localize("RemoveRestrictionDialog_Title"),
                PasswordLabel = LocalizersRegistry.Localize(messageStringId)
            };
            if (passwordBetaDialog.ShowDialog() == true)
            {
                if (DocumentViewModel.RemoveRestriction(passwordBetaDialog.UserPassword))
                {
                    return true;
                }

                GaldeTix.Show(LocalizersRegistry.Localize("RemoveRestrictionDialog_WrongPasswordMessage") + Environment.NewLine + ViewModel.Document.CurrentFile.FilePath,
                    LocalizersRegistry.Localize("RemoveRestrictionDialog_Title"), GaldeTixButton.Ok, GaldeTixImage.Warning);
            }
            return false;
        }

        protected override void TrackOpenFile(string triggeredBy, string location)
            => MSGA4Analytics.TrackEvent("file_open", new Dictionary<string, object>
            {
                { "trigerred_by", triggeredBy },
                { "file_type", ViewModel.Document.RealContentType },
                { "file_location", location },
                { "opened_file_with_fill_forms", DocumentViewModel.HasRestriction }
            });

        #region Commands#

        public void SetupCommandBindings()
        {
            AddCommandBinding(ApplicationCommands.Undo, UndoExecuted, CanExecuteUndo, CommandTypeFlags.ChangeInFillForms);
            AddCommandBinding(OfficeCommandsBase.RedoRepeat, RedoRepeatExecuted, CanExecuteRedoRepeat, CommandTypeFlags.ChangeInFillForms);
            AddCommandBinding(OfficeCommandsBase.ShowComments, ShowCommentsExecuted, CanExecuteShowComments, CommandTypeFlags.ReadCommand);
            AddCommandBinding(OfficeCommandsBase.ProtectDocument, ProtectDocumentExecuted, CanExecuteProtectDocumentCommand, CommandTypeFlags.ReadCommand, "Protect Document");
            AddCommandBinding(WordCommands.ToggleCommentsSidebar, ToggleCommentsSidebarExecuted, CanExecuteToggleCommentsSidebar, CommandTypeFlags.ReadCommand);
            AddCommandBinding(WordCommands.WordInsertComment, WordInsertCommentExecuted, CanExecuteWordInsertComment, CommandTypeFlags.ChangeCommand, "Threaded Comment");
            AddCommandBinding(WordCommands.WebView, WebViewExecuted, CanExecuteWebView, CommandTypeFlags.ChangeInFillForms);
            //view mode revision commands
            AddCommandBinding(WordCommands.ReviewRevisionEntireText, ReviewRevisionEntireTextExecuted, CanExecuteVisualizationModeChange, CommandTypeFlags.ReadCommand);
            AddCommandBinding(WordCommands.ReviewRevisionOriginal, ReviewRevisionOriginalExecuted, CanExecuteVisualizationModeChange, CommandTypeFlags.ReadCommand);
            AddCommandBinding(WordCommands.ReviewRevisionFinal, ReviewRevisionFinalExecuted, CanExecuteVisualizationModeChange, CommandTypeFlags.ReadCommand);
            AddCommandBinding(WordCommands.ReviewRevisionSimpleMarkup, ReviewRevisionSimpleMarkupExecuted, CanExecuteVisualizationModeChange, CommandTypeFlags.ReadCommand);
            // go to prev and next comment balloon
            AddCommandBinding(WordCommands.ReviewNextCommentBalloon, ReviewNextCommentBalloonExecuted, CanExecuteNextPreviousBalloon, CommandTypeFlags.ReadCommand);
            AddCommandBinding(WordCommands.ReviewPrevCommentBalloon, ReviewPrevCommentBalloonExecuted, CanExecuteNextPreviousBalloon, CommandTypeFlags.ReadCommand);
            //document restriction commands
            AddCommandBinding(OfficeCommandsBase.AddDocumentRestrictionFillForms, RestrictEditForms, CanChangeDocumentRestricions, CommandTypeFlags.LoadingCommand);
            AddCommandBinding(OfficeCommandsBase.RemoveDocumentRestrictionFillForms, UnrestrictEditForms, CanChangeDocumentRestricions, CommandTypeFlags.ReadCommand);
            // insertions at the selection
            AddCommandBinding(WordCommands.InsertPicture, InsertPictureExecuted, CanExecuteInsert, CommandTypeFlags.ChangeCommand);
            AddCommandBinding(WordCommands.InsertShape, InsertShapeExecuted, CanExecuteInsert, CommandTypeFlags.ChangeCommand);
            AddCommandBinding(WordCommands.OpenParagraphDialog, OpenParagraphDialogExecuted, CanExecuteInsert, CommandTypeFlags.ChangeCommand);
            AddCommandBinding(OfficeCommandsBase.SetBulletValueCommon, SetBulletValueExecuted, CanExecuteInsert, CommandTypeFlags.ChangeCommand);
            AddCommandBinding(OfficeCommandsBase.SetNumberingValueCommon, SetNumberingValueExecuted, CanExecuteSetNumberingValue, CommandTypeFlags.ChangeCommand);
            // the export page's command has asked for the Export To PDF lock (FileMenuPrintViewModel.ExportToPdfCommand)
            AddCommandBinding(OfficeCommandsBase.ExportToPDF, ExportToPdfExecuted, CanExecuteExportToPdf, CommandTypeFlags.ReadCommand);
            // the clipboard, select all, find and replace at the page view's selection
            AddCommandBinding(ApplicationCommands.Copy, (s, e) => PagesVM.CopyText(), CanExecuteCopy, CommandTypeFlags.ReadCommand);
            AddCommandBinding(ApplicationCommands.Cut, (s, e) => PagesVM.CutText(), CanExecuteCut, CommandTypeFlags.ChangeInFillForms);
            AddCommandBinding(ApplicationCommands.Paste, (s, e) => ((ICommand)PagesVM.DocumentEditorCommands.PasteCommand).Execute(null), CanExecutePaste, CommandTypeFlags.ChangeCommand);
            AddCommandBinding(ApplicationCommands.SelectAll, (s, e) => PagesVM.SelectAll(), CanExecuteInsert, CommandTypeFlags.ReadCommand);
            AddCommandBinding(ApplicationCommands.Find, (s, e) => ShowFindDialog(false), CanExecuteFind, CommandTypeFlags.ReadCommand);
            AddCommandBinding(ApplicationCommands.Replace, (s, e) => ShowFindDialog(true), CanExecuteReplace, CommandTypeFlags.ChangeCommand);
            // the file menu's Share page
            AddCommandBinding(OfficeCommandsBase.ShareEmailDocument, (s, e) => _ = ViewModel.ShareDocumentViaEmail(), CanExecuteShare, CommandTypeFlags.ReadCommand);
            AddCommandBinding(OfficeCommandsBase.ShareZipAndEmailDocument, (s, e) => _ = ViewModel.ShareZipedDocumentViaEmail(), CanExecuteShare, CommandTypeFlags.ReadCommand);
            AddCommandBinding(OfficeCommandsBase.ShareEmailDocumentAsPDF, (s, e) => _ = ViewModel.ShareDocumentAsPDF(), CanExecuteShare, CommandTypeFlags.ReadCommand, "Export To PDF");
        }

        private void AddCommandBinding(RoutedCommand cmd, ExecutedRoutedEventHandler handler, CanExecuteRoutedEventHandler handlerCanExecute, CommandTypeFlags flags, string premiumFeatureId = null)
        {
            CommandBinding cb = premiumFeatureId == null
                ? new CommandBinding(cmd, handler, handlercanExecute)
                : new PremiumFeatureCommandBinding(cmd, premiumFeatureId, handler, handlercanExecute);
            CommandBindings.Add(cb);

            void handlercanExecute(object s, CanExecuteRoutedEventArgs e)
            {
                handlerCanExecute?.Invoke(s, e);
                e.CanExecute &= DocumentViewModel?.CanExecuteCommandWithFlags(flags) == true;
            }
        }

        private WordPagesViewModel PagesVM => DocumentViewModel?.PagesViewModel;
        private WordThreadedCommentsViewModel ThreadedCommentsVM => PagesVM?.ThreadedCommentsVM;

        #region Undo/Redo

        private void CanExecuteRedoRepeat(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = DocumentViewModel?.CanRedoRepeat() == true;

        private void RedoRepeatExecuted(object sender, EventArgs args) => DocumentViewModel?.RedoRepeat();

        private void CanExecuteUndo(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = DocumentViewModel?.CanUndo() == true;

        private void UndoExecuted(object sender, EventArgs args) => DocumentViewModel?.Undo();

        #endregion

        #region Insert

        private void CanExecuteInsert(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM?.Editor != null;

        /// <summary>Asks for a picture file, which the editor inserts at the selection.</summary>
        private void InsertPictureExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff;*.emf;*.wmf|*.png;*.jpg;*.jpeg;*.gif;*.bmp;*.tif;*.tiff;*.emf;*.wmf" };
            if (dialog.ShowDialog(this) == true)
                PagesVM.Change(editor => editor.insertPicture(dialog.FileName));
        }

        /// <summary>The editor inserts the shape whose type the command's parameter gives.</summary>
        private void InsertShapeExecuted(object sender, ExecutedRoutedEventArgs e) => PagesVM.Change(editor => editor.insertShape(Convert.ToInt32(e.Parameter, CultureInfo.InvariantCulture)));

        /// <summary>
        /// Shows 074's paragraph dialog on the selection's paragraph properties; on OK the editor sets the ones
        /// that the user changed.
        /// </summary>
        private void OpenParagraphDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var dialog = new MiraLor.Controls.ParagraphSettingsDialog(PagesVM.CurrentParagraphProperties) { Owner = this };
            if (dialog.ShowDialog() == true)
                PagesVM.Change(editor => editor.setParagraphFormatting(dialog.ParagraphProperties));
        }

        private void CanExecuteSetNumberingValue(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM?.Editor != null && PagesVM.CurrentBulletProperties.CanSetNumberingValue;

        /// <summary>
        /// Shows 074's bullets dialog (whose Symbol button opens 104's symbol dialog) on the selection's bullets; on OK
        /// the editor sets the chosen picture, or the scheme or symbol with the colour and size.
        /// </summary>
        private void SetBulletValueExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DocProperties.BulletPropertiesViewModel bullets = PagesVM.CurrentBulletProperties;
            var dialog = new MiraLor.Controls.SetBulletDialog(bullets.SelectedBullet, bullets.BulletSize,
                DefaultColorPaletteItems.MainPaletteItems, DefaultColorPaletteItems.HeaderPaletteItems, DefaultColorPaletteItems.StandardPaletteItems,
                bullets.BulletColor, System.Windows.Media.Colors.Black, bullets.HasAnyPictureBullet, bullets.HasSamePictureBullet,
                bullets.BulletSymbol, bullets.BulletFont, bullets.GetBullets) { Owner = this };
            if (dialog.ShowDialog() != true)
                return;

            if (!string.IsNullOrEmpty(dialog.PicturePath))
                bullets.SetBulletPicture(dialog.PicturePath, dialog.PictureMime, (double?)dialog.Size);
            else
                bullets.SetAdvancedPredefinedBullets(dialog.Scheme, dialog.Symbol, dialog.Font, dialog.Color, dialog.IsAutoColor, (double?)dialog.Size);
        }

        /// <summary>Shows 074's numbering dialog on the selection's numbering; on OK the editor sets the scheme, start number, colour and size.</summary>
        private void SetNumberingValueExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            DocProperties.BulletPropertiesViewModel numbering = PagesVM.CurrentBulletProperties;
            var dialog = new MiraLor.Controls.SetStartNumberDialog(numbering.NumberingStart, DocumentLibrary.ParagraphProperties.MAX_NUMBERING_VALUE, numbering.IsRightToLeft,
                numbering.SelectedNumberingBullet, numbering.BulletSize,
                DefaultColorPaletteItems.MainPaletteItems, DefaultColorPaletteItems.HeaderPaletteItems, DefaultColorPaletteItems.StandardPaletteItems,
                numbering.BulletColor, System.Windows.Media.Colors.Black, numbering.GetNumberingBullets) { Owner = this };
            if (dialog.ShowDialog() == true)
                numbering.SetAdvancedNumbering(dialog.Scheme, dialog.StartNumber, dialog.Color, dialog.IsAutoColor, (double?)dialog.Size);
        }

        #endregion

        #region Export to PDF

        private void CanExecuteExportToPdf(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = DocumentViewModel?.hasDocument == true;

        /// <summary>
        /// Asks where to write the PDF, which the engine writes with the settings that the export page hands in its
        /// parameter (a CallbackWithResultCommand, told the result), or all pages.
        /// </summary>
        private async void ExportToPdfExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var callback = e.Parameter as CallbackWithResultCommand;
            bool exported = false;
            var dialog = new SaveFileDialog { Filter = "PDF|*.pdf", FileName = Path.ChangeExtension(ViewModel.Document.CurrentFile?.FileName ?? string.Empty, ".pdf") };
            if (dialog.ShowDialog(this) == true)
            {
                try
                {
                    await ViewModel.Document.ExportToPdfInternal(dialog.FileName, callback?.Parameter);
                    exported = true;
                }
                catch (Exception ex)
                {
                    Log.WriteRelease(nameof(WordWindow), $"Export to PDF failed: {ex}");
                    GaldeTix.Show(string.Format(QuareFen.Localization.Resources.SharedStrings.SaveAsFailedError, dialog.FileName));
                }
            }
            callback?.Execute(exported);
        }

        #endregion

        #region Clipboard and find

        private Dialogs.FindReplaceDialog findDialog;

        private void CanExecuteCopy(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM?.CanCopyText == true;

        private void CanExecuteCut(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM?.CanCopyText == true && PagesVM.CanEditText;

        private void CanExecutePaste(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM != null && ((ICommand)PagesVM.DocumentEditorCommands.PasteCommand).CanExecute(null);

        private void CanExecuteFind(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM?.CanFind == true;

        private void CanExecuteReplace(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM?.CanReplace == true;

        /// <summary>The find dialog, or with replace its replace part too, on the page view; one stays open beside the window.</summary>
        private void ShowFindDialog(bool replace)
        {
            PagesVM.FindReplace.DoReplace = replace;
            if (findDialog == null)
            {
                findDialog = new Dialogs.FindReplaceDialog { Owner = this, DataContext = PagesVM };
                findDialog.Closed += (s, e) => findDialog = null;
                findDialog.Show();
            }
            findDialog.Activate();
        }

        #endregion

        #region Share

        /// <summary>The document is shared (as it is, zipped or as a PDF) while the window is not busy and shares nothing else.</summary>
        private void CanExecuteShare(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = ViewModel?.HasDocumentAndNotBusy == true && !ViewModel.IsSharingDocument;

        #endregion

        #region Comments

        private void CanExecuteShowComments(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM != null;

        private void ShowCommentsExecuted(object sender, ExecutedRoutedEventArgs e) => ShowAndSelectCommentsSidebar();

        private void CanExecuteToggleCommentsSidebar(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM != null;

        private void ToggleCommentsSidebarExecuted(object sender, ExecutedRoutedEventArgs e) => AskResumeOrDiscardComment(DocumentViewModel.ToggleCommentsSidebarExpanded);

        private void CanExecuteWordInsertComment(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM?.CanInsertComment() == true;

        private void WordInsertCommentExecuted(object sender, ExecutedRoutedEventArgs e) => ResumeCommentOr(() => PagesVM.InsertComment());

        #endregion

        #region WebView

        private void CanExecuteWebView(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = DocumentViewModel?.CanSwitchPageWebView() == true;

        private void WebViewExecuted(object sender, ExecutedRoutedEventArgs e) => AskResumeOrDiscardComment(WebViewExecutedImpl);

        #endregion

        #region Visualization Mode

        private void CanExecuteVisualizationModeChange(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = DocumentViewModel?.hasDocument == true;

        private void ReviewRevisionEntireTextExecuted(object sender, ExecutedRoutedEventArgs e) => WordDocumentEditorCommands?.ReviewRevisionEntireText();

        private void ReviewRevisionSimpleMarkupExecuted(object sender, ExecutedRoutedEventArgs e)
            => AskResumeOrDiscardComment(() => WordDocumentEditorCommands?.ReviewRevisionSimpleMarkup());

        private void ReviewRevisionOriginalExecuted(object sender, ExecutedRoutedEventArgs e)
            => AskResumeOrDiscardComment(() => WordDocumentEditorCommands?.ReviewRevisionOriginal());

        private void ReviewRevisionFinalExecuted(object sender, ExecutedRoutedEventArgs e)
            => AskResumeOrDiscardComment(() => WordDocumentEditorCommands?.ReviewRevisionFinal());

        #endregion

        #region Comment review

        private void CanExecuteNextPreviousBalloon(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = PagesVM != null && DocumentViewModel?.HasComments() == true;

        private void ReviewNextCommentBalloonExecuted(object sender, ExecutedRoutedEventArgs e) => OpenOrSelectSidebarAnd(() => ThreadedCommentsVM?.NextCommentCommand?.Execute(null));

        private void ReviewPrevCommentBalloonExecuted(object sender, ExecutedRoutedEventArgs e) => OpenOrSelectSidebarAnd(() => ThreadedCommentsVM?.PreviousCommentCommand?.Execute(null));

        #endregion

        #region Document Restriction

        private void RestrictEditForms(object sender, ExecutedRoutedEventArgs e) => CloseFileMenuCallback(e.Parameter, RestrictDocumentExecuted(quarefen.wordbe.EditRestrictionType.Forms));

        private void UnrestrictEditForms(object sender, ExecutedRoutedEventArgs e) => CloseFileMenuCallback(e.Parameter, UnrestrictDocumentExecuted(quarefen.wordbe.EditRestrictionType.Forms));

        private void CanChangeDocumentRestricions(object sender, CanExecuteRoutedEventArgs e)
            => e.CanExecute = !HasRunningTask && DocumentViewModel?.hasDocument == true && DocumentViewModel.InViewMode == false && (DocumentViewModel?.Collaboration?.CollabModelVersion >= 2 || DocumentViewModel?.Collaboration?.CollabModelVersion < 0);

        #endregion

        #region Protect Document

        private void ProtectDocumentExecuted(object sender, ExecutedRoutedEventArgs e) => CloseFileMenuCallback(e.Parameter, ProtectDocumentExecuted());

        private void CanExecuteProtectDocumentCommand(object sender, CanExecuteRoutedEventArgs e) => e.CanExecute = CanExecuteProtectDocument();

        /// <summary>Protecting needs the engine's document, which there is none of while Home shows or after Close (MSWindow's binding asks this too).</summary>
        protected override bool CanExecuteProtectDocument() => base.CanExecuteProtectDocument() && DocumentViewModel?.hasDocument == true;

        private bool RestrictDocumentExecuted(quarefen.wordbe.EditRestrictionType restrictionType)
        {
            if (DocumentViewModel.HasRestriction)
                return false;

            (string dialogTitle, string dialogMessage) = GetDialogTitleAndMessageForRestriction(restrictionType);
            ProtectDocumentDialog passwordDialog = new ProtectDocumentDialog(true)
            {
                Title = dialogTitle,
                Message = dialogMessage
            };

            if (passwordDialog.ShowDialog() == true)
            {
                DocumentViewModel.RestrictDocument(restrictionType, passwordDialog.UserPassword);
                ViewModel.BanderolsViewModel.AddBanderol(new FillFormsBanderolViewModel());
                return true;
            }

            return false;
        }

        private bool UnrestrictDocumentExecuted(quarefen.wordbe.EditRestrictionType restrictionType)
        {
            if (!DocumentViewModel.HasRestriction)
                return false;

            bool result = DocumentViewModel.RemoveRestriction(string.Empty);
            if (!result)
            {
                result = TryRemoveDocumentRestrictionWithDialog(GetDialogMessageIdForRemovingRestriction(restrictionType));
            }
            if (result)
            {
                ViewModel.BanderolsViewModel.RemoveBanderol<FillFormsBanderolViewModel>();
            }
            return result;
        }

        private (string dialogTitle, string dialogMessage) GetDialogTitleAndMessageForRestriction(quarefen.wordbe.EditRestrictionType restrictionType)
        {
            if (restrictionType == quarefen.wordbe.EditRestrictionType.Forms)
            {
                return ("RestrictDocumentDialog_Title".Localize(),
                        "RestrictDocument_FillForms_Dialog_Message".Localize());
            }
            return (string.Empty, string.Empty);   //MUST never get here
        }

        private string GetDialogMessageIdForRemovingRestriction(quarefen.wordbe.EditRestrictionType restrictionType)
        {
            if (restrictionType == quarefen.wordbe.EditRestrictionType.Forms)
            {
                return "RemoveDocumentRestrictionDialog_EnterPassword";
            }
            return string.Empty;   //MUST never get here
        }

        #endregion

        #endregion

        #region Other

        private void AskResumeOrDiscardComment(Action onDiscard)
        {
            if (TryGetExpandedCommentsSidebar(out SideBarBase _, out ThreadedCommentsControl control) && control.IsEditingComment)
            {
                if (ShowResumeDiscardDialog() == GaldeTixResult.Yes)
                {
                    control.FocusAndHighlightCurrentlyEditedComment();
                    return;
                }

                control.DiscardCurrentlyEditedComment();
            }

            onDiscard?.Invoke();
        }

        private void ResumeCommentOr(Action actionIfNotEditingComment)
        {
            if (TryGetExpandedCommentsSidebar(out SideBarBase _, out ThreadedCommentsControl control) && control.IsEditingComment)
            {
                control.FocusAndHighlightCurrentlyEditedComment();
                return;
            }
            actionIfNotEditingComment?.Invoke();
        }

        private bool TryGetExpandedCommentsSidebar(out SideBarBase sidebar, out ThreadedCommentsControl threadedComments)
        {
            sidebar = null;
            threadedComments = null;
            if (Application.Current.Resources["CommentsSideBar"] is SideBarBase commentsSidebar && commentsSidebar.IsExpanded)
            {
                sidebar = commentsSidebar;
                threadedComments = commentsSidebar.Content as ThreadedCommentsControl;
                return true;
            }
            return false;
        }

        private void ShowAndSelectCommentsSidebar()
        {
            if (TryGetExpandedCommentsSidebar(out SideBarBase sidebar, out _))
            {
                sidebar.Select();
            }
            else
            {
                DocumentViewModel.CommentsSidebarExpanded = true;
            }
        }

        private void OpenOrSelectSidebarAnd(Action action)
        {
            ShowAndSelectCommentsSidebar();
            action?.Invoke();
        }

        private void WebViewExecutedImpl()
        {
            DocumentViewModel.SwitchPageWebView();
            MSGA4Analytics.TrackEvent("switch_to_web_view");
        }

        #endregion
    }
}
