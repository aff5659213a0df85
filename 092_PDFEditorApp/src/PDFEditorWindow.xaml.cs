/*
 * Code-behind for the PDF editor's main window, derived from PDFMainWindow, that connects routed
 * commands to the document view, its view model, side bars and dialogs. The constructor binds the
 * XAML DocumentView and status bar, subscribes to file-menu show/hide, window closing and
 * application-mode changes, and the Closing handler later removes the first two of those
 * subscriptions. Most insert commands follow one sequence: close the active editor, switch the
 * interaction mode, record mRollbackStateId, install a touch handler, then set
 * Model.IsInsertingAnnotation and Model.SelectedAnnotation; running the same command again while
 * that annotation is selected stops insertion instead. The fields widgetPropertiesDialog,
 * selectedPageElementEditor, addLinkUserFlowData, isCreatingNewFile and ExtraAction carry state
 * from one handler to another. The new-file helpers create an empty document first, then fill it,
 * then mark its state and fit the view, and they close the document again on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommonServiceLocator;
using Prism.Events;
using Microsoft.Win32;
using QuareFen.Modules;
using MiraLor;
using MiraLor.Commands;
using MiraLor.Controls;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.DialogServices.Parameters;
using SaveAsCloudFileParameters = MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels.SaveAsCloudFileParameters;
using MiraLor.FileDialogs;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions;
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using MiraLor.InstanceRunner;
using MiraLor.BrivoVia;
using MiraLor.ResourceManagement;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.ViewModels.Collaboration;
using QuareFen.Framework.Wpf.DialogService;
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using PDF.Controls.Editing;
using PDF.Controls.Events;
using PDFCommon;
using PDFCommon.Bookmarks;
using PDFCommon.Controls;
using PDFCommon.Dialogs;
using PDFCommon.NewFile;
using PDFCommon.PubSubEvents;
using PDFCommon.Settings;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using PDFCommon.Views;
using PDFEditorApp.Controls;
using PDFEditorApp.Controls.Crop;
using PDFEditorApp.Dialogs;
using PDFEditorApp.Dialogs.Parameters;
using PDFEditorApp.PubSubEvents;
using PDFEditorApp.Rating;
using PDFEditorApp.Utils;
using PDFEditorApp.ViewModels;
using PDFEditorApp.Views;
using PDFEditorApp.Views.FileMenu;
using PDFEditorApp.Views.Ribbon.Tabs;
using PDFEditorApp.WIAScanners;
using OfficeSuite.Settings;
using Annotation = PDFCommon.Annotation;
using InsertBlankPagesViewModel = PDFApp.ViewModels.InsertBlankPagesViewModel;
using InsertFilePagesViewModel = PDFApp.ViewModels.InsertFilePagesViewModel;

namespace PDFEditorApp
{
    public partial class PDFEditorWindow : PDFMainWindow
    {
        #region Properties

        /// <summary>
        /// Set from every page-content editor change, before the premium check runs, and read by
        /// CanReplaceImage and OnReplaceImage to decide whether an image can be swapped.
        /// </summary>
        private PageElementEditor selectedPageElementEditor;

        /// <summary>
        /// Modeless properties dialog for form widgets, created lazily in ShowWidgetProperties and
        /// set back to null by its Closed handler, so null means no dialog exists; callers test
        /// IsVisible == true through ?. so a null dialog counts as not visible.
        /// </summary>
        private PDFEditorApp.Dialogs.WidgetPropertiesDialog widgetPropertiesDialog;

        /// <summary>
        /// Created at most once by CreateFileMenu and reused for every later request to show a file
        /// menu section.
        /// </summary>
        private FileMenuView fileMenuWindow { get; set; }

        /// <summary>
        /// Reads the outline side bar's content with 'as', so it yields null when that content is
        /// not an OutlineView; callers use ?. on its BookmarksTree for that reason.
        /// </summary>
        private OutlineView OutlineView => (OutlineViewSideBar.Content as OutlineView);

        /// <summary>
        /// True only while CreateWithBlankPage runs; CanUndo combines it with the base result so
        /// undo is disabled during creation.
        /// </summary>
        bool isCreatingNewFile;

        /// <summary>
        /// Flow data from the most recent add-link command; OnAnnotationBeginEditing passes it to
        /// EditLink when the new link annotation starts editing.
        /// </summary>
        private AddLinkUserFlowData addLinkUserFlowData;

        /// <summary>
        /// Analytics service resolved once in the constructor and used to track the start of each
        /// add-link or edit-link flow.
        /// </summary>
        private IGA4Analytics ga4Analyatics;

        /// <summary>
        /// Key of the text-editing toolbar resource that UpdatePageElementEditorContextMenu
        /// attaches as the extra part of the context menu while a text block's content is being
        /// edited.
        /// </summary>
        public static ResourceKey TextEditorToolbarResourceKey { get; } = CreateResourceKey(nameof(TextEditorToolbarResourceKey));

        /// <summary>
        /// Action to run once a file is open; the OpenOrRecover overloads set it, and when a file
        /// is handed to another instance it is passed on as a string and then reset to None.
        /// </summary>
        public ExtraAction ExtraAction { get; set; }

        /// <summary>
        /// Side bar resolved from application resources in InitSideBarsOnDocumentChange and shown
        /// for both object and document properties.
        /// </summary>
        protected SideBarBase PageObjectPropertiesSideBar { get; set; }

        #endregion

        #region Constructors

        public PDFEditorWindow()
        {
            // InitializeComponent must run first so the named XAML elements PDFDocumentView and
            // PdfStatusBarControl exist before they are assigned below.
            InitializeComponent();

            DocumentView = PDFDocumentView;
            // A method group is stored, so each new text block takes the model's
            // TextBlockEditorProperties as they are when the block is created, not as they were at
            // construction.
            DocumentView.TextStyleProvider = CreateNewTextBlockStyle;

            PDFStatusBar = PdfStatusBarControl;
            // Needs DocumentView assigned above, because the override reads
            // DocumentView.InteractionMode.
            UpdateDocumentviewContextMenu();

            ShowHideFileMenu += MainWindow_ShowHideFileMenu;
            Closing += PDFEditorWindow_Closing;

            ga4Analyatics = ServiceLocator.Current.GetInstance<IGA4Analytics>();

            // Lets a license downgrade move the view out of form-edit mode while the window is
            // open.
            ServiceLocator.Current.GetInstance<MiraLor.AppMode.ApplicationMode>().ModeChanged += OnApplicationModeChanged;
        }

        /// <summary>
        /// Acts only on a transition from a mode that supports form editing to one that does not;
        /// for example, with the view in EditForm at that moment it is switched to Scroll, while
        /// any other mode is left alone. The check and switch are queued with InvokeAsync so they
        /// run on the window's dispatcher thread.
        /// </summary>
        private void OnApplicationModeChanged(object sender, MiraLor.AppMode.ApplicationModeChangedEventArgs e)
        {
            // downgrade license
            if (e.OldMode.IsEditFormsPdfSupported && !e.NewMode.IsEditFormsPdfSupported)
            {
                Dispatcher.InvokeAsync(() =>
                {
                    if (DocumentView.InteractionMode == DocumentViewInteractionMode.EditForm)
                    {
                        // Going through the SetInteractionMode override also closes an open widget
                        // properties dialog, since Scroll is not EditForm.
                        SetInteractionMode(DocumentViewInteractionMode.Scroll);
                    }
                });
            }
        }

        /// <summary>
        /// Expands the pane on the side bar's side and selects it. A null side bar, such as
        /// PageObjectPropertiesSideBar before InitSideBarsOnDocumentChange has run, is ignored, and
        /// nothing happens while the organize-pages view is visible. The visibility check reads
        /// PDFApplication.WindowViewModel while the pane flags are set on windowViewModel.
        /// </summary>
        internal void ShowSideBarInCorrespondingPanel(SideBarBase sideBar)
        {
            if (sideBar != null && !((PdfExtraWindowViewModel)PDFApplication.WindowViewModel).IsOrganizePagesVisible)
            {
                // Left side bars open the left pane; every other position opens the right pane.
                if (sideBar.Position == SideBarPosition.Left)
                {
                    ((PdfExtraWindowViewModel)windowViewModel).IsLeftPaneCollapsed = false;
                }
                else
                {
                    ((PdfExtraWindowViewModel)windowViewModel).IsRightPaneCollapsed = false;
                }

                // Selection happens after the pane has been expanded.
                sideBar.Select();
            }
        }
        #endregion

        #region Window events handlers

        /// <summary>
        /// The file menu opens on its "Home" section when no other section is requested.
        /// </summary>
        protected override string GetDefaultFileMenuItem() => "Home";

        /// <summary>
        /// Empty override, so this window shows no rate dialog through this hook; ratings are
        /// counted elsewhere, such as in OnConvertCompleted.
        /// </summary>
        protected override void ShowRateDialogIfNeeded() { }

        /// <summary>
        /// Passes the shared link and the pending ExtraAction as text to another instance, then
        /// clears ExtraAction so this window does not apply it again.
        /// </summary>
        protected override void OpenSharedLinkInAnotherInstance(string account, string fileKey, string name)
        {
            Runner.OpenSharedLink(account, fileKey, name, ExtraAction.ToString());
            ExtraAction = ExtraAction.None;
        }

        /// <summary>
        /// Stores the close time in UTC in the shared settings before the base class completes
        /// closing.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ServiceLocator.Current.GetInstance<ISharedSettingsRepository>().Write((IPdfExtraCommonSettings settings) =>
            {
                settings.LastClosed = DateTime.UtcNow;
            });

            base.OnClosed(e);
        }
         
        /// <summary>
        /// Checks whether this app is the default handler for the open file's extension. On Windows
        /// 10 or later, when it is not the default, the default-app dialog is shown unless
        /// suppressed and the method returns without writing settings; when it is the default,
        /// suppressPrompt becomes false and is saved. On older Windows, FileAssociationsUtils may
        /// change suppressPrompt through ref and that value is saved.
        /// </summary>
        protected override void OnVerifyFileAssociations()
        {
            IApplicationSettingsRepository settingsRepo = ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>();
            var settings = settingsRepo.Read<IFileAssociationSettings>();

            bool suppressPrompt = settings.SuppressFileAssociationsPrompt;

            // For example a local path ending in "report.pdf" gives ".pdf".
            string extension = System.IO.Path.GetExtension(ViewModel.Document.LocalFilePath);

            if (Windows10Detector.IsWindows10OrHigher())
            {
                if (!ServiceLocator.Current.GetInstance<IFileAssociationChecker>().IsDefaultProgram(extension))
                {
                    if (!suppressPrompt)
                    {
                        new PdfEditorDialogService().ShowDefaultAppDialog(new Dialogs.Parameters.DefaultAppDialogParameters("AppFirstStart", true));
                    }

                    // do not save the settings if only ShowDefaultAppDialog is called.
                    return;
                }
                else
                {
                    // Being the default program clears the stored suppression, so if the
                    // association is later lost the dialog is shown again.
                    suppressPrompt = false;
                }
            }
            else
            {
                FileAssociationsUtils.VerifyFileAssociations(extension, LocalizersRegistry.Localize("PdfApplicationName"), LocalizersRegistry.Localize("PDFConfigureFileAssociations"), ref suppressPrompt);
            }

            // Reached on older Windows or when the app is already the default program.
            settingsRepo.Write((IFileAssociationSettings settings) =>
            {
                settings.SuppressFileAssociationsPrompt = suppressPrompt;
            });
        }
        #endregion

        #region Annotations
        /// <summary>
        /// After base handling, a form widget that finishes editing has its inline popup closed,
        /// and an open properties dialog is told to stop editing it.
        /// </summary>
        protected override void OnAnnotationEndEditing(object sender, AnnotationViewEventArgs args)
        {
            base.OnAnnotationEndEditing(sender, args);

            if (args.View is WidgetEditView view)
            {
                CloseWidgetEditPopup(view);

                if (widgetPropertiesDialog?.IsVisible == true)
                {
                    widgetPropertiesDialog.StopEditing();
                }
            }
        }

        private void CloseWidgetEditPopup(WidgetEditView view)
        {
            DocumentView.CloseWidgetEditPopout(view);
        }

        /// <summary>
        /// Exposes the editor's view model to the properties panel, then handles two cases: a newly
        /// created link opens the edit-link dialog, and a widget is loaded into the properties
        /// dialog if that dialog is showing.
        /// </summary>
        protected override void OnAnnotationBeginEditing(object sender, AnnotationViewEventArgs args)
        {
            base.OnAnnotationBeginEditing(sender, args);

            if (((FrameworkElement)args.View).DataContext is AnnotationEditorViewModel annotationEditorViewModel)
            {
                ((PdfExtraDocumentViewModel)Model).AnnotationPropertiesViewModel = annotationEditorViewModel;
            }

            if (args.View is LinkAnnotationView)
            {
                if (args.View.IsNewAnnotation)
                {
                    // Clears the touch handler so the link-insertion handler is no longer active
                    // when the dialog opens.
                    SetTouchHandler(null);

                    // Deferred with BeginInvoke so the dialog opens after the begin-editing event
                    // has returned; it uses the flow data stored by the last add-link command.
                    Dispatcher.BeginInvoke(() =>
                    {
                        EditLink((LinkAnnotationView)args.View, addLinkUserFlowData);
                    });
                }
            }
            else if (args.View is WidgetEditView widgetEditView)
            {
                if (widgetPropertiesDialog?.IsVisible == true)
                {
                    // If the dialog cannot take the widget, the error is reported and the dialog
                    // closed; its Closed handler then resets widgetPropertiesDialog to null.
                    try
                    {
                        widgetPropertiesDialog.SetWidgetEditView(widgetEditView);
                    }
                    catch (Exception ex)
                    {
                        PDFApplication.HandleError(ex, Document != null);
                        widgetPropertiesDialog.Close();
                    }
                }
            }
        }
        #endregion

        #region File Menu Elements
        /// <summary>The editor's file menu (FileMenuView on its PdfExtraFileMenuItemsFactory), made once.</summary>
        public override void CreateFileMenu()
        {
            // The null check keeps a single FileMenuView per window; SetFileMenuView receives the
            // view together with its DataContext cast to FileMenuWindowViewModel.
            if (fileMenuWindow == null)
            {
                fileMenuWindow = new FileMenuView();
                SetFileMenuView(fileMenuWindow, (FileMenuWindowViewModel)fileMenuWindow.DataContext);
            }
        }

        /// <summary>
        /// Ensures the menu exists, then queues the section selection on the dispatcher instead of
        /// selecting it at once.
        /// </summary>
        public override void ShowFileMenuWindow(string selectedMenu, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
            CreateFileMenu();

            if (fileMenuWindow != null)
            {
                Dispatcher.BeginInvoke((System.Action)(() =>
                {
                    fileMenuWindow.SelectFileMenu(selectedMenu, disableBackCommand, parameters);
                }));
            }
        }

        /// <summary>
        /// Null-safe, so hiding before the menu was ever created does nothing.
        /// </summary>
        public override void HideFileMenuWindow() => fileMenuWindow?.FileMenuDeactivated();

        /// <summary>
        /// Opens local file and executes the given action
        /// </summary>
        public async Task OpenOrRecoverLocalFile(string filePath, ExtraAction extraAction)
        {
            // ExtraAction is set before opening so that, if the base open hands the file to
            // another instance, RunAnotherInstance can forward it. After the open completes, an
            // ActionExecutor on the shared messenger runs the action passed in.
            ExtraAction = extraAction;
            // Calls the overload that takes a boolean second argument, not this method again.
            await OpenOrRecoverLocalFile(filePath, true);
            var actionExecutor = new ActionExecutor(messenger);
            actionExecutor.Execute(extraAction);
        }

        /// <summary>
        /// Same order as the local-file overload: store the action, open the cloud file, then
        /// execute the action.
        /// </summary>
        public async Task OpenOrRecoverCloudFile(DriveFile driveFile, ExtraAction extraAction)
        {
            ExtraAction = extraAction;
            await OpenOrRecoverCloudFile(driveFile);
            var actionExecutor = new ActionExecutor(messenger);
            actionExecutor.Execute(extraAction);
        }

        /// <summary>
        /// Same order for shared links; OpenSharedLinkInAnotherInstance reads ExtraAction if the
        /// link is opened in another instance.
        /// </summary>
        public async Task OpenOrRecoverSharedLink(SharedFile sharedFile, ExtraAction extraAction)
        {
            ExtraAction = extraAction;
            await OpenOrRecoverSharedLink(sharedFile);
            var actionExecutor = new ActionExecutor(messenger);
            actionExecutor.Execute(extraAction);
        }

        #region Open file methods

        /// <summary>
        /// Starts another instance for the local file with the pending action as text, then resets
        /// the action to None.
        /// </summary>
        protected override void RunAnotherInstance(string filePath)
        {
            Runner.OpenLocalFile(filePath, ExtraAction.ToString());
            ExtraAction = ExtraAction.None;
        }

        /// <summary>
        /// The cloud file is described to the runner by its account, the FileId's account and key,
        /// its name and its path.
        /// </summary>
        protected override void RunAnotherInstance(DriveFile driveFile)
        {
            Runner.OpenCloudFile(driveFile.Account, driveFile.FileId.Account, driveFile.FileId.Key, driveFile.Name, driveFile.FilePath, ExtraAction.ToString());
            ExtraAction = ExtraAction.None;
        }
        #endregion

        #endregion

        #region user input events handlers

        /// <summary>
        /// Runs on window closing: stops the clipboard monitor and removes the ShowHideFileMenu and
        /// Closing handlers the constructor added.
        /// </summary>
        private void PDFEditorWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ClipboardMonitor.Stop();

            ShowHideFileMenu -= MainWindow_ShowHideFileMenu;
            Closing -= PDFEditorWindow_Closing;
        }

        /// <summary>
        /// The clipboard monitor runs only while the file menu is shown: true starts it, false
        /// stops it.
        /// </summary>
        private void MainWindow_ShowHideFileMenu(object sender, bool e)
        {
            if (e)
            {
                ClipboardMonitor.Start();
                return;
            }

            ClipboardMonitor.Stop();
        }

        /// <summary>
        /// Opens the Print section and prefills its custom pages from the current selection. With
        /// logical page numbers on, each normalized range becomes "first-last" in logical labels,
        /// or a single label for a one-page range; otherwise the PageRange values are joined as
        /// they are. For example, ranges whose logical labels are i to iii and 5 give "i-iii, 5".
        /// </summary>
        private void OnPrintPages(object sender, ExecutedRoutedEventArgs e)
        {
            ShowFileMenu(true, "Print");

            // Update print pages from current selected pages
            string rangesPreview = string.Empty;
            // A null selection becomes an empty list, which produces an empty string.
            IEnumerable<PageRange> selectedRanges = Model.SelectedRanges ?? new List<PageRange>();
            if (PDFApplication.WindowViewModel.PdfFileMenuSettingsViewModel.UseLogicalPageNumbers)
            {
                var normalizedRange = PdfPageNumberParser.GetNormalizedCustomRanges(selectedRanges.ToList());
                var textRangeList = new List<string>();
                foreach (var range in normalizedRange)
                {
                    // Expands the range into its page numbers; only the first and last are used
                    // for the text.
                    var pageNumberList = CustomRangeParser.GetPageNumbersFromPageRange(range);
                    if (pageNumberList.Count > 1)
                    {
                        var beginPage = PdfPageNumberParser.GetLogicalPageNumber(pageNumberList.First());
                        var endPage = PdfPageNumberParser.GetLogicalPageNumber(pageNumberList.Last());
                        textRangeList.Add(beginPage + "-" + endPage);
                    }
                    else
                    {
                        textRangeList.Add(PdfPageNumberParser.GetLogicalPageNumber(pageNumberList.First()));
                    }
                }
                rangesPreview = string.Join(", ", textRangeList);
            }
            else
            {
                rangesPreview = string.Join(", ", selectedRanges);
            }            

            // Applied later on the dispatcher at Render priority; rangesPreview is captured by the
            // lambda.
            Dispatcher.BeginInvoke((System.Action)(() =>
            {
                if (fileMenuWindow.DataContext is FileMenuWindowViewModel vm)
                {
                    vm.FileMenuPrint.PrintCustomPages = rangesPreview;
                }
            }), System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Shows the outline side bar, closes any active editor, and inserts a new bookmark as the
        /// first child (index 0) of the selected outline item. A null selection is passed straight
        /// on to the OutlineEditor built on the document's root Outline.
        /// </summary>
        protected void OnInsertChild(object sender, ExecutedRoutedEventArgs e)
        {
            ShowSideBarInCorrespondingPanel(OutlineViewSideBar);

            e.Handled = true;
            DocumentView.CloseActiveEditor();

            Outline parent = Model.Document.Outline;
            var selectedOutline = (OutlineView?.BookmarksTree?.SelectedItem as OutlineItemViewModel);
            var outlineEditor = new OutlineEditor(parent);
            outlineEditor.InsertChild(selectedOutline, newItemIndex: 0);
        }

        /// <summary>
        /// Inserts a bookmark next to the selected item under that item's parent; with nothing
        /// selected both arguments are null.
        /// </summary>
        protected void OnInsertSibling(object sender, ExecutedRoutedEventArgs e)
        {
            ShowSideBarInCorrespondingPanel(OutlineViewSideBar);

            e.Handled = true;
            DocumentView.CloseActiveEditor();

            var outlineEditor = new OutlineEditor(Model.Document.Outline);
            var parent = (OutlineView?.BookmarksTree?.SelectedItem as OutlineItemViewModel);
            outlineEditor.InsertSibling(parent?.Parent, parent);
        }

        /// <summary>
        /// Adds two rules after the generic document check: the effective permissions must include
        /// ExtractPages, and no page may be invalid.
        /// </summary>
        private void CanExtractPages(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteDocumentCommand(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute =
                    Model?.Document.EffectivePermissions.HasFlag(Permissions.ExtractPages) != false
                    && !Model.HasInvalidPages;
            }
        }

        /// <summary>
        /// Splitting needs at least two pages, so a one-page document disables the command.
        /// </summary>
        private void CanSplitFile(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecutePagesEditingCommand(sender, e);
            if (e.CanExecute)
            {
                e.CanExecute = Model?.Document.Pages.Count > 1 && !Model.HasInvalidPages;
            }
        }

        /// <summary>
        /// Tracks the new page-element editor. In a non-premium mode any non-null editor shows the
        /// locked-feature dialog and is closed at once. Otherwise the touch handler is cleared, the
        /// model receives the editor, the property-changed subscription moves from the previous
        /// text editor to the new one, and the context menu is rebuilt.
        /// </summary>
        protected void OnPageContentEditorChanged(object sender, PageElementEditorChangedEventArgs e)
        {
            PDFCommon.Utils.Analytics.SelectObject(DocumentView.PageContentEditor);

            selectedPageElementEditor = e.NewEditor;

            if (e.NewEditor != null && !BrivoVia.Instance.ApplicationMode.IsPremium)
            {
                EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded("Edit PDF", null, TriggeredBySource.EditTab);
                DocumentView.CloseActiveEditor();
                return;
            }

            SetTouchHandler(null);

            (Model as PdfExtraDocumentViewModel).PageElementEditor = e.NewEditor;

            // Detaching from the previous editor leaves only the current text editor driving
            // context-menu updates.
            if (e.PreviousEditor is TextBlockEditor textBlockEditor)
            {
                textBlockEditor.PropertyChanged -= OnTextBlockEditorPropertyChanged;
            }

            if (e.NewEditor is TextBlockEditor newTextBlockEditor)
            {
                newTextBlockEditor.PropertyChanged += OnTextBlockEditorPropertyChanged;
            }

            UpdatePageElementEditorContextMenu(e.NewEditor);
        }

        /// <summary>
        /// Closes any editor, stops if EditImages cannot be entered, closes read mode, selects the
        /// Edit tab and asks for an image file. If one is chosen, an InsertPictureTouchHandler for
        /// that file becomes the active touch handler; if the dialog is cancelled, the mode stays
        /// EditImages and no handler is set.
        /// </summary>
        protected void OnInsertPicture(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.CloseActiveEditor();

            if (!TrySetInteractionMode(DocumentViewInteractionMode.EditImages))
            {
                return;
            }

            ((PubSubEvent)messenger.GetEvent<ReadModeClosedEvent>()).Publish();
            messenger.GetEvent<TabSelectedEvent>().Publish(PDfExtraTab.Edit);

            string extensions = LocalizersRegistry.Localize("PDFInsertImageExtensions");
            FileDialogStore store = EldaNix.Current.LastOpenedPictureStore;
            var fileSelector = new PDFExtraFileSelector(new SelectedFilesStorage(), SelectFileFor.AddImage, store, extensions);
            if (fileSelector.TryGetFilePath(out string filePath))
            {
                var newHandler = InsertPictureTouchHandler.CreateHandler(this, filePath);
                SetTouchHandler(newHandler);
            }
        }

        /// <summary>
        /// Toggles text insertion. Outside the form tab it closes read mode and selects Edit; if
        /// the model is already in EditText it returns to the preferred edit mode, otherwise it
        /// enters EditText and turns on AutomaticallyInsertText.
        /// </summary>
        protected void OnInsertText(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.CloseActiveEditor();

            // Reads as "not a FormTab", which includes a null selected tab.
            if (Ribbon.SelectedTabItem is FormTab == false)
            {
                ((PubSubEvent)messenger.GetEvent<ReadModeClosedEvent>()).Publish();
                messenger.GetEvent<TabSelectedEvent>().Publish(PDfExtraTab.Edit);
            }

            if (Model.InteractionMode == DocumentViewInteractionMode.EditText)
            {
                SelectPreferredEditMode();
                return;
            }

            SetInteractionMode(DocumentViewInteractionMode.EditText);

            DocumentView.AutomaticallyInsertText = true;
        }

        /// <summary>
        /// Only EditingContent changes matter, because they decide whether the text toolbar is
        /// attached.
        /// </summary>
        private void OnTextBlockEditorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(TextBlockEditor.EditingContent))
            {
                UpdatePageElementEditorContextMenu(sender as PageElementEditor);
            }
        }

        /// <summary>
        /// Chooses the context menu for the editor: a text editor editing content gets the default
        /// menu plus the text toolbar; an image editor gets the image menu; no editor gets the
        /// no-selection menu; anything else, including a text editor not editing content, gets the
        /// default menu with no extra part.
        /// </summary>
        private void UpdatePageElementEditorContextMenu(PageElementEditor editor)
        {
            FrameworkElement additionalPart = null;
            var menu = (TwoPartContextMenu)FindResource(SelectedPageContentEditorContextMenu);
            if (editor is TextBlockEditor textEditor && textEditor.EditingContent)
            {
                additionalPart = (FrameworkElement)FindResource(TextEditorToolbarResourceKey);
            }
            else if (editor is ImageEditor)
            {
                menu = (TwoPartContextMenu)FindResource(ImageContentEditorContextMenu);
            }
            else if (editor == null)
            {
                menu = (TwoPartContextMenu)FindResource(NoSelectedPageContentContextMenu);
            }
            // Writing null back into a shared menu resource removes a toolbar left over from an
            // earlier text edit; the assignment is skipped when nothing changes.
            if (menu != null && menu.AdditionalPart != additionalPart)
            {
                menu.AdditionalPart = additionalPart;
            }

            ContextPopupService.SetContextMenu(DocumentView, menu);
        }

        /// <summary>
        /// EditImages mode always uses the no-selection menu; every other mode uses the base logic.
        /// </summary>
        protected override void UpdateDocumentviewContextMenu()
        {
            if (DocumentView.InteractionMode == DocumentViewInteractionMode.EditImages)
            {
                ContextPopupService.SetContextMenu(DocumentView, (ContextMenu)FindResource(NoSelectedPageContentContextMenu));
            }
            else
            {
                base.UpdateDocumentviewContextMenu();
            }
        }
        #endregion

        #region Import methods

        /// <summary>
        /// Builds a new PDF from image files: a document named from the first file is created,
        /// image i is imported as page i with the given DPI, then the state is marked and the view
        /// fitted. NotSupportedException reports an unsupported format; every failure closes the
        /// new document. An empty list fails at First() and lands in the general handler. Returns
        /// true only when all images imported.
        /// </summary>
        public override async Task<bool> CreateFromImages(IEnumerable<string> sourceFiles, double horizontalDpi, double verticalDpi)
        {
            bool importedSuccessfully = false;

            try
            {
                ImageImporter importer = new ImageImporter();
                IFileNameFormatter fileNameFormatter = new NewPDFFileNameFormatter(sourceFiles.First());
                await PDFApplication.MainWindow.CreateNew(fileNameFormatter);
                bool extendEndingPagesRange = true;
                bool isDPIAwareImage = true;
                // Page index equals file index: three files give pages 0, 1 and 2.
                for (int pageIndex = 0; pageIndex < sourceFiles.Count(); pageIndex++)
                {
                    await importer.Import(sourceFiles.ElementAt(pageIndex), PDFApplication.ActivePdfDocumentViewModel.Document, pageIndex, pageIndex,
                            extendEndingPagesRange, isDPIAwareImage, horizontalDpi, verticalDpi);
                }

                // The document state is marked only after every page is imported, so the marked
                // state includes them.
                ResetUndoStack();
                FitDocumentView();
                importedSuccessfully = true;
            }
            catch (NotSupportedException)
            {
                await CloseDocumentAsync();
                PDFApplication.HandleError(PDFApplication.UnsupportedFormatErrorId);
            }
            catch (Exception ex)
            {
                await CloseDocumentAsync();
                PDFApplication.HandleError(ex, Document != null);
            }

            return importedSuccessfully;
        }

        /// <summary>
        /// Same flow for a single clipboard image placed as page 0 with DPI values of 0; any
        /// exception closes the new document.
        /// </summary>
        public override async Task<bool> CreateFromClipboard()
        {
            bool importedSuccessfully = false;

            try
            {
                ImageImporter importer = new ImageImporter();
                await PDFApplication.MainWindow.CreateNew();

                bool extendEndingPagesRange = true;
                bool isDPIAwareImage = true;
                await importer.Import(Clipboard.GetImage(), PDFApplication.ActivePdfDocumentViewModel.Document, 0, 0,
                        extendEndingPagesRange, isDPIAwareImage, 0, 0);

                ResetUndoStack();
                FitDocumentView();
                importedSuccessfully = true;
            }
            catch (Exception ex)
            {
                await CloseDocumentAsync();
                PDFApplication.HandleError(ex, Document != null);
            }

            return importedSuccessfully;
        }

        /// <summary>
        /// Creates a one-page document of the given width and height. isCreatingNewFile is raised
        /// and commands requeried so undo is disabled while it runs; the flag is cleared after both
        /// success and failure because the catch does not rethrow.
        /// </summary>
        public override async Task<bool> CreateWithBlankPage(double width, double height)
        {
            bool importedSuccessfully = false;

            isCreatingNewFile = true;
            CommandManager.InvalidateRequerySuggested();

            try
            {
                ImageImporter importer = new ImageImporter();
                await PDFApplication.MainWindow.CreateNew();

                bool spawnBlankPage = true;
                PDF.Rect pageSize = new PDF.Rect(0, 0, width, height);
                // Inserts one page at index 0 whose rectangle runs from (0, 0) to (width, height).
                PDFApplication.ActivePdfDocumentViewModel.Document.Document.InsertPages(0, 1, pageSize, spawnBlankPage);
                ResetUndoStack();
                FitDocumentView();
                importedSuccessfully = true;
            }
            catch (Exception ex)
            {
                await CloseDocumentAsync();
                PDFApplication.HandleError(ex, Document != null);
            }

            isCreatingNewFile = false;
            CommandManager.InvalidateRequerySuggested();

            return importedSuccessfully;
        }

        /// <summary>
        /// Undo stays disabled while isCreatingNewFile is true, whatever the base class decides.
        /// </summary>
        protected override void CanUndo(object sender, CanExecuteRoutedEventArgs args)
        {
            base.CanUndo(sender, args);
            args.CanExecute &= !isCreatingNewFile;
        }

        /// <summary>
        /// The lambda captures formatter, so the named or default OpenNewFile is chosen when
        /// ProcessOperation invokes it; an empty string is passed as the operation's second
        /// argument.
        /// </summary>
        public override async Task CreateNew(IFileNameFormatter formatter = null)
        {
            Func<Task> openDocument = () => formatter != null
                ? ViewModel.Document.OpenNewFile(formatter)
                : ViewModel.Document.OpenNewFile();

            await ProcessOperation(openDocument, string.Empty);
        }

        #endregion

        #region Utilities
        /// <summary>
        /// Horizontal scrolling fits the width; every other scroll mode fits a whole page.
        /// </summary>
        public void FitDocumentView()
        {
            if (DocumentView.PageScrollMode == PageScrollMode.Horizontal)
            {
                DocumentView.FitWidth();
            }
            else
            {
                DocumentView.FitPage();
            }
        }

        /// <summary>
        /// Temporary files are deleted before the base closing steps run.
        /// </summary>
        protected override void OnBeforeClosing()
        {
            TempFilesStorage.Delete();

            base.OnBeforeClosing();
        }
        #endregion

        #region Mode Browse

        /// <summary>
        /// Any edit mode is left for the preferred mode before read mode starts.
        /// </summary>
        protected override void OnStartReadMode(object sender, ExecutedRoutedEventArgs e)
        {
            if (Model.InteractionMode.IsEdit())
            {
                SetMode(Model.PreferredInteractionMode);
            }

            base.OnStartReadMode(sender, e);
        }
        #endregion

        #region Export to PDF
        /// <summary>
        /// Shows the exported dialog with the file name, cloud flag and target module, then counts
        /// one successful conversion in RateUsProcessor.
        /// </summary>
        protected override void OnConvertCompleted(string fileName, Modules? moduleToOpenIn, bool savedInCloud)
        {
            new PdfEditorDialogService().ShowDocumentExportedDialog(new DocumentExportedDialogParameters(fileName, savedInCloud, moduleToOpenIn));
            ServiceLocator.Current.GetInstance<RateUsProcessor>().ProcessSuccessfulConversion();
        }
        #endregion

        #region OnAttachFile
        /// <summary>
        /// Asks for a file to attach to the placed attachment annotation; cancelling deletes that
        /// annotation. The selected-files storage is deleted on both paths, after the attach has
        /// been awaited.
        /// </summary>
        protected override async Task AttachFile(FileAttachmentView view)
        {
            string extensions = LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles");
            FileDialogStore store = EldaNix.Current.LastUsedDocumentStore;
            var fileStorage = new SelectedFilesStorage();
            var fileSelector = new PDFExtraFileSelector(fileStorage, SelectFileFor.AttachFile, store, extensions);
            if (fileSelector.TryGetFilePath(out string filePath))
            {
                await AttachFileCore(view, filePath);
            }
            else
            {
                DeleteAnnotation(view);
            }

            fileStorage.Delete();
        }
        #endregion

        /// <summary>
        /// Null-safe: without a model or document nothing is marked.
        /// </summary>
        private void ResetUndoStack()
        {
            Model?.Document?.MarkState(true);
        }

        #region Modes

        /// <summary>
        /// Switches to the mode in the command parameter only if it differs. Entering EditImages
        /// also closes read mode, selects Edit unless the form tab is showing, shows the object
        /// properties side bar and gives the panel a PageElementEditorViewModel built with null
        /// arguments.
        /// </summary>
        private void OnSwitchEditing(object sender, ExecutedRoutedEventArgs e)
        {
            var mode = (DocumentViewInteractionMode)e.Parameter;

            if (Model.InteractionMode != mode)
            {
                SetMode(mode);

                if (mode == DocumentViewInteractionMode.EditImages)
                {
                    ((PubSubEvent)messenger.GetEvent<ReadModeClosedEvent>()).Publish();
                    if (Ribbon.SelectedTabItem is FormTab == false)
                    {
                        messenger.GetEvent<TabSelectedEvent>().Publish(PDfExtraTab.Edit);
                    }

                    ShowSideBarInCorrespondingPanel(PageObjectPropertiesSideBar);

                    (Model as PdfExtraDocumentViewModel).AnnotationPropertiesViewModel = new PageElementEditorViewModel(null, null);
                }
            }
        }
        #endregion

        #region Sidebars

        /// <summary>
        /// Only records the side bar; its tab is built later by InitiateSideBarTabs.
        /// </summary>
        public override void ShowSideBarImpl(SideBarBase sideBar)
        {
            SideBars.Add(sideBar);
        }

        /// <summary>
        /// Creates one tab per recorded side bar and adds it to the tab control that TabControlFor
        /// returns for it.
        /// </summary>
        protected override void InitiateSideBarTabs()
        {
            foreach (var sideBar in SideBars)
            {
                TabItem tab = TabItemForSideBar(sideBar);
                TabControlFor(sideBar).Items.Add(tab);
            }
        }

        /// <summary>
        /// Empty override, so this window changes no side bar visibility through this hook.
        /// </summary>
        protected override void ChangeSideBarsVisibilityIfNeeded()
        {
        }

        /// <summary>
        /// On a document change, and only when the left pane is open, picks the left side bar:
        /// outline if it has items, else layers if optional content exists, else pages if PageMode
        /// is set and not None, else the base choice. Independently, an open right pane selects the
        /// comments side bar.
        /// </summary>
        protected override void SelectSideBarOnDocumentChange()
        {
            if (!((PdfExtraWindowViewModel)windowViewModel).IsLeftPaneCollapsed)
            {
                if (Document?.Outline?.ChildCount > 0)
                {
                    ShowSideBarInCorrespondingPanel(OutlineViewSideBar);
                }
                else if (Document?.OptionalContent != null)
                {
                    ShowSideBarInCorrespondingPanel(LayersSideBar);
                }
                else if (Document?.PageMode != null && Document.PageMode != PageMode.None)
                {
                    PagesViewSideBar?.Select();
                }
                else
                {
                    base.SelectSideBarOnDocumentChange();
                }
            }

            if (!((PdfExtraWindowViewModel)windowViewModel).IsRightPaneCollapsed)
            {
                CommentsViewSideBar?.Select();
            }
        }

        /// <summary>
        /// After base initialization, resolves the properties and outline side bars from
        /// EldaNix.Current.Resources the first time, and on every document change sets both
        /// DataContexts to the current Model.
        /// </summary>
        protected override void InitSideBarsOnDocumentChange()
        {
            base.InitSideBarsOnDocumentChange();

            if (PageObjectPropertiesSideBar == null)
            {
                PageObjectPropertiesSideBar =
                    EldaNix.Current.Resources["PageObjectPropertiesSideBar"] as SideBarBase;
            }

            if (OutlineViewSideBar == null)
            {
                OutlineViewSideBar = EldaNix.Current.Resources["PDFEditorOutlineSideBar"] as SideBarBase;
                // Inside the null check, so OnPdfAction is subscribed once; OutlineView reads the
                // content of the side bar just assigned.
                OutlineView.ExecuteAction += OnPdfAction;
            }

            PageObjectPropertiesSideBar.DataContext = Model;
            OutlineViewSideBar.DataContext = Model;
        }

        /// <summary>
        /// Routing through ShowSideBarInCorrespondingPanel also expands the pages panel's pane.
        /// </summary>
        protected override void ShowPagesPanel()
        {
            ShowSideBarInCorrespondingPanel(PagesViewSideBar);
        }
        #endregion

        #region Inserting annotations

        /// <summary>
        /// An annotation that is being inserted is closed before the mode changes, then the
        /// SetInteractionMode override runs.
        /// </summary>
        private void SetMode(DocumentViewInteractionMode mode)
        {
            if (DocumentView.IsInsertingAnnotation)
            {
                DocumentView.CloseActiveEditor();
            }

            SetInteractionMode(mode);
        }

        /// <summary>
        /// Expands the attachments view and runs its embed command with no parameter.
        /// </summary>
        private void OnInsertAttachment(object sender, ExecutedRoutedEventArgs e)
        {
            Model.IsAttachmentsViewExpanded = true;
            Model.AttachmentsSideBarVM.EmbedFileCommand.Execute(null);
        }

        #endregion

        /// <summary>
        /// Enabled only for an ImageEditor whose View is not read-only; the property pattern fails
        /// for a null editor or a null View.
        /// </summary>
        private void CanReplaceImage(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = selectedPageElementEditor is ImageEditor { View.IsReadOnly: false };
            e.Handled = true;
        }

        /// <summary>
        /// Lets the user choose an image and puts it into the selected image editor; cancelling
        /// does nothing. NotSupportedException reports an unsupported format and other exceptions
        /// go to the general handler.
        /// </summary>
        private void OnReplaceImage(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            var fileDialog = new OpenFileSelector(EldaNix.Current.LastOpenedPictureStore);
            string extensions = LocalizersRegistry.Localize("PDFInsertImageExtensions");
            if (fileDialog.TryGetFileName(extensions, out string filePath))
            {
                try
                {
                    (selectedPageElementEditor as ImageEditor)?.SetImage(filePath);
                }
                catch (NotSupportedException)
                {
                    PDFApplication.HandleError(PDFApplication.UnsupportedFormatErrorId);
                }
                catch (Exception ex)
                {
                    PDFApplication.HandleError(ex, Document != null);
                }
            }
        }

        /// <summary>
        /// Closes any editor, shows the pages panel and imports from a scanner; the parameter is
        /// passed as a string, or null when it is not one.
        /// </summary>
        private void OnInsertFromScanner(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            DocumentView.CloseActiveEditor();

            ShowSideBarInCorrespondingPanel(PagesViewSideBar);
            Scan.Import(e.Parameter as string);
        }

        /// <summary>
        /// Creates a new document from a scanner, passing the parameter as a string or null.
        /// </summary>
        private void OnCreateFileFromScanner(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            Scan.Create(e.Parameter as string);
        }

        /// <summary>
        /// Delegates combining to CombineFilesProvider with true as its argument.
        /// </summary>
        private async void OnCombine(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var provider = new CombineFilesProvider();
            await provider.Provide(true);
        }

        private void OnConvertToImage(object sender, ExecutedRoutedEventArgs e)
        {
            var dialogsService = new PdfEditorDialogService();
            dialogsService.ShowExportToImageDialog();
        }

        #region Content editor commands

        /// <summary>
        /// Switches only between Bold and Normal; any other weight, such as SemiBold, leaves the
        /// command handled but the text unchanged. A non-text editor leaves it unhandled so routing
        /// can continue.
        /// </summary>
        protected void OnToggleBold(object sender, ExecutedRoutedEventArgs e)
        {
            if (DocumentView.PageContentEditor is not TextBlockEditor textEditor)
            {
                return;
            }

            e.Handled = true;

            try
            {
                if (textEditor.Typeface.Weight == FontWeights.Bold)
                {
                    textEditor.FormatSelection(fontWeight: FontWeights.Normal);
                }
                else if (textEditor.Typeface.Weight == FontWeights.Normal)
                {
                    textEditor.FormatSelection(fontWeight: FontWeights.Bold);
                }
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, Document != null);
            }
        }

        /// <summary>
        /// Same rule for italic: only Italic and Normal are toggled, so Oblique text is left as it
        /// is.
        /// </summary>
        protected void OnToggleItalic(object sender, ExecutedRoutedEventArgs e)
        {
            if (DocumentView.PageContentEditor is not TextBlockEditor textEditor)
            {
                return;
            }

            e.Handled = true;

            try
            {
                if (textEditor.Typeface.Style == FontStyles.Italic)
                {
                    textEditor.FormatSelection(fontStyle: FontStyles.Normal);
                }
                else if (textEditor.Typeface.Style == FontStyles.Normal)
                {
                    textEditor.FormatSelection(fontStyle: FontStyles.Italic);
                }
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, Document != null);
            }
        }

        /// <summary>
        /// Requires the generic content-editing check and a text editor that is not read-only.
        /// </summary>
        protected void CanExecuteContentTextEditingCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteContentEditingCommand(sender, e);
            if (!e.CanExecute)
            {
                return;
            }

            var textEditor = DocumentView.PageContentEditor as TextBlockEditor;
            e.CanExecute = textEditor != null && !textEditor.IsReadOnly;
        }

        /// <summary>
        /// Errors from the toggle are reported through PDFApplication.HandleError rather than
        /// rethrown.
        /// </summary>
        protected void OnToggleSubscript(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            var textEditor = DocumentView.PageContentEditor as TextBlockEditor;

            try
            {
                textEditor.ToggleSubscript();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, Document != null);
            }
        }

        /// <summary>
        /// Same pattern as subscript, calling ToggleSuperscript.
        /// </summary>
        protected void OnToggleSuperscript(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            var textEditor = (DocumentView.PageContentEditor as TextBlockEditor);

            try
            {
                textEditor.ToggleSuperscript();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, Document != null);
            }
        }
        #endregion

        #region PageView Hover Menu handlers

        /// <summary>
        /// Parses the page from the command parameter and rotates only that page by -90; an
        /// unparsable parameter does nothing.
        /// </summary>
        private void OnRotatePagesCounterclockwiseFromHoverMenu(object sender, ExecutedRoutedEventArgs e)
        {
            if (int.TryParse(e.Parameter.ToString(), out int page))
            {
                var selectedPageRanges = new List<PageRange> { new PageRange(page, page) };
                PDFApplication.ActivePdfDocumentViewModel?.Document?.Pages?.RotatePages(selectedPageRanges, -90);
            }
        }

        /// <summary>
        /// Same as the counterclockwise handler with a rotation of 90.
        /// </summary>
        private void OnRotatePagesClockwiseFromHoverMenu(object sender, ExecutedRoutedEventArgs e)
        {
            if (int.TryParse(e.Parameter.ToString(), out int page))
            {
                var selectedPageRanges = new List<PageRange> { new PageRange(page, page) };
                PDFApplication.ActivePdfDocumentViewModel?.Document?.Pages?.RotatePages(selectedPageRanges, 90);
            }
        }

        /// <summary>
        /// Removes the page only when the document has more than one; with one page, or when the
        /// chain is null (null &gt; 1 is false), GaldeTix.Show is called with the localized
        /// range-covers-all-pages text and an OK button.
        /// </summary>
        private void OnDeletePagesFromHoverMenu(object sender, ExecutedRoutedEventArgs e)
        {
            if (int.TryParse(e.Parameter.ToString(), out int page))
            {
                if (PDFApplication.ActivePdfDocumentViewModel?.Document?.Pages?.Count > 1)
                {
                    var selectedPageRanges = new List<PageRange> { new PageRange(page, page) };
                    PDFApplication.ActivePdfDocumentViewModel?.Document?.Pages?.RemovePages(selectedPageRanges);
                }
                else
                {
                    GaldeTix.Show(LocalizersRegistry.Localize("DeletePages_RangeCoversAllPages"), LocalizersRegistry.Localize("DeletePages_DialogTitle"), GaldeTixButton.OK, GaldeTixImage.Information);
                }
            }
        }

        #endregion

        #region PageView commands

        /// <summary>
        /// Hides and clears the preview only when one is visible.
        /// </summary>
        private void OnClosePagePreview(object sender, ExecutedRoutedEventArgs e)
        {
            if (Model != null && Model.IsPreviewVisible)
            {
                Model.IsPreviewVisible = false;
                Model.Preview = null;
            }
        }

        /// <summary>
        /// Inserts pages from a chosen file. A .pdf extension goes through InsertFilePagesViewModel
        /// and a progress dialog; any other file is treated as an image and imported with
        /// ImageImporter. Both paths first close the active editor and show the pages panel.
        /// </summary>
        private async void OnInsertPagesFromFile(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            DocumentView.CloseActiveEditor();

            ShowSideBarInCorrespondingPanel(PagesViewSideBar);
            string extensions = LocalizersRegistry.Localize("PDFInsertPagesExtensions");
            FileDialogStore store = EldaNix.Current.LastUsedDocumentStore;
            var fileStorage = new SelectedFilesStorage();
            var fileSelector = new PDFExtraFileSelector(fileStorage, SelectFileFor.InsertPagesFromFile, store, extensions);
            if (fileSelector.TryGetFilePath(out string filePath))
            {
                // ToLower makes ".PDF" match as well; a file with no extension takes the image
                // path.
                if (System.IO.Path.HasExtension(filePath) && System.IO.Path.GetExtension(filePath).ToLower().CompareTo(".pdf") == 0)
                {
                    var viewModel = new InsertFilePagesViewModel(Model, filePath);
                    var dialog = new InsertPagesDialog() { DataContext = viewModel };
                    if (dialog.ShowDialog() == true)
                    {
                        try
                        {
                            var dialogWindow = new ProgressDialog(viewModel);
                            dialogWindow.ShowDialog();
                            // Awaiting the operation task rethrows its failure; the when filter
                            // lets cancellations pass silently.
                            await dialogWindow.GetOperationTask();
                        }
                        catch (Exception ex) when (!(ex is OperationCanceledException))
                        {
                            PDFApplication.HandleError(ex, Document != null);
                        }
                    }

                    // The temporary selection is deleted whether the dialog was confirmed or not.
                    fileStorage.Delete();
                }
                else
                {
                    var viewModel = new InsertPictureViewModel(Model, filePath);
                    var dialog = new InsertPagesDialog() { DataContext = viewModel };
                    if (dialog.ShowDialog() != true)
                    {
                        return;
                    }

                    ImageImporter importer = new ImageImporter();
                    // AsFirst and AsLast pass false; every other position passes true.
                    bool spawnBlankPage = true;
                    // Based on the insert page position, invert the spawnBlankPage result
                    if (viewModel.PagePosition == PagePositions.AsLast || viewModel.PagePosition == PagePositions.AsFirst)
                    {
                        spawnBlankPage = false;
                    }
                    // The import task is handed to SetPdfRunningTask with a label for tracking
                    // rather than awaited here.
                    SetPdfRunningTask(importer.Import(filePath, Model.Document, Model.CurrentPage, viewModel.GetNewPagesPosition(), spawnBlankPage, false), "PDFEditorWindow.OnInsertPagesFromFile");
                    fileStorage.Delete();
                }
            }
        }

        /// <summary>
        /// Starts the export without awaiting and hands the task to Forget with the resolved
        /// ILogger; false is passed for the fifth argument.
        /// </summary>
        internal void OnExportExecuted(string feature, string targetFileExtension, Modules? moduleToOpenIn, int? maxPages, string targetFormat)
        {
            ((Task)OnExport(feature, targetFileExtension, moduleToOpenIn, maxPages, false, targetFormat)).Forget(ServiceLocator.Current.GetInstance<QuareFen.Core.Contracts.Interfaces.ILogger>());
        }

        /// <summary>
        /// Export follows the same enabling rule as document extraction.
        /// </summary>
        internal void OnExportCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExtractDocument(sender, e);
        }

        /// <summary>
        /// Opens the "Home" section only when the command can execute for this window.
        /// </summary>
        private void OnHomeScreen(object sender, ExecutedRoutedEventArgs e)
        {
            if (OfficeCommandsBase.OpenFileMenuSection.CanExecute("Home", this))
            {
                OfficeCommandsBase.OpenFileMenuSection.Execute("Home", this);
            }
        }

        /// <summary>
        /// Runs the CreateFromImage action through a new ActionExecutor on the shared messenger.
        /// </summary>
        private void OnCreateFromImage(object sender, ExecutedRoutedEventArgs e)
        {
            var actionExecutor = new ActionExecutor(messenger);
            actionExecutor.Execute(ExtraAction.CreateFromImage);
        }

        private void OnCreateFromScanner(object sender, ExecutedRoutedEventArgs e)
        {
            Scan.Create(e.Parameter as string);
        }

        /// <summary>
        /// Runs the ConvertFromOfficeDocuments action the same way.
        /// </summary>
        private void OnCreateFromOfficeDocuments(object sender, ExecutedRoutedEventArgs e)
        {
            var actionExecutor = new ActionExecutor(messenger);
            actionExecutor.Execute(ExtraAction.ConvertFromOfficeDocuments);
        }

        /// <summary>
        /// Runs the CreateFromClipboard action the same way.
        /// </summary>
        private void OnCreateFromClipboard(object sender, ExecutedRoutedEventArgs e)
        {
            var actionExecutor = new ActionExecutor(messenger);
            actionExecutor.Execute(ExtraAction.CreateFromClipboard);
        }

        /// <summary>
        /// Enabled only while the clipboard holds an image.
        /// </summary>
        private void CanCreateFromClipboard(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanCreateFromClipboard();
        }

        private bool CanCreateFromClipboard()
        {
            return Clipboard.ContainsImage();
        }

        /// <summary>
        /// Shows the blank-pages dialog on a view model built from the current model; its result is
        /// not checked here.
        /// </summary>
        private void OnInsertBlankPages(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            DocumentView.CloseActiveEditor();

            ShowSideBarInCorrespondingPanel(PagesViewSideBar);
            var viewModel = new InsertBlankPagesViewModel(Model);
            var dialog = new InsertPagesDialog() { DataContext = viewModel };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Extracts the ranges behind a progress dialog, opens the resulting temporary file through
        /// Runner, then deletes the source pages if asked. Because deletion sits after the awaited
        /// extraction inside the try, a failed or cancelled extraction never deletes pages;
        /// cancellation is silent and other errors show a localized message.
        /// </summary>
        private async Task ExtractPagesAsync(IEnumerable<PageRange> pageRanges, bool deleteAfterExtraction)
        {
            try
            {
                var extractProgressViewModel = new ExtractPagesProgressViewModel(pageRanges, Model.Document);
                var progressDialog = new ProgressDialog(extractProgressViewModel);
                progressDialog.ShowDialog();

                await progressDialog.GetOperationTask();

                Runner.OpenTemporaryFile(extractProgressViewModel.TempFilePath, null);

                if (deleteAfterExtraction)
                {
                    DeletePages(pageRanges);
                }
            }
            catch (Exception ex)
            {
                if (!(ex is OperationCanceledException))
                {
                    GaldeTix.Show(LocalizersRegistry.Localize("ExtractingPagesFailed"), EldaNix.ApplicationName, GaldeTixButton.OK,
                                 GaldeTixImage.Error);
                }
            }
        }

        /// <summary>
        /// With no selection the current page is used, for example CurrentPage 4 becomes
        /// PageRange(5). Extraction runs only when the dialog returns true and its selection is
        /// non-null and non-empty.
        /// </summary>
        private async void OnExtractPages(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            DocumentView.CloseActiveEditor();

            ShowSideBarInCorrespondingPanel(PagesViewSideBar);

            IEnumerable<PageRange> selectedRanges = Model.SelectedRanges;

            if (selectedRanges == null)
            {
                selectedRanges = new List<PageRange>();
                ((List<PageRange>)selectedRanges).Add(new PageRange(Model.CurrentPage + 1));
            }

            var pageSelectionViewModel = new ExtractPagesViewModel(Model.Document, selectedRanges);

            var dialog = new ExtractPagesDialog()
            {
                DataContext = pageSelectionViewModel
            };

            var dialogResult = dialog.ShowDialog();
            if (dialogResult == true)
            {
                if (pageSelectionViewModel.Selection != null && pageSelectionViewModel.Selection.Count() > 0)
                {
                    await ExtractPagesAsync(pageSelectionViewModel.Selection.ToList(), pageSelectionViewModel.DeleteAfterExtraction);
                }
            }
        }

        /// <summary>
        /// Closes any editor, shows the pages panel, and tracks the model's clipboard image
        /// insertion with SetPdfRunningTask.
        /// </summary>
        private void OnInsertImageFromClipboard(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            DocumentView.CloseActiveEditor();
            ShowSideBarInCorrespondingPanel(PagesViewSideBar);
            var task = Model.InsertImageFromClipboard();
            SetPdfRunningTask(task, "PDFEditorWindow.OnInsertImageFromClipboard");
        }

        /// <summary>
        /// Hides the organize-pages view first, because ShowSideBarInCorrespondingPanel does
        /// nothing while it is visible. A DocumentPropertiesViewModel in the panel is replaced by a
        /// NoSelectionEditorViewModel so document properties are not shown as object properties.
        /// </summary>
        private void OnShowObjectProperties(object sender, ExecutedRoutedEventArgs e)
        {
            ((PdfExtraWindowViewModel)PDFApplication.WindowViewModel).IsOrganizePagesVisible = false;

            if (((PdfExtraDocumentViewModel)Model).AnnotationPropertiesViewModel is DocumentPropertiesViewModel)
            {
                ((PdfExtraDocumentViewModel)Model).AnnotationPropertiesViewModel =
                    new NoSelectionEditorViewModel(Document.Document);
            }

            ShowSideBarInCorrespondingPanel(PageObjectPropertiesSideBar);
        }

        /// <summary>
        /// Toggles link insertion: if Link is already selected, insertion stops. Otherwise new flow
        /// data from the parameter is tracked and stored for EditLink, the preferred view mode is
        /// set, the current state id is saved as the rollback point, an InsertLinkAnnotationHandler
        /// is installed and insertion is marked on the model.
        /// </summary>
        private void OnAddHyperlink(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation == Annotation.Link)
            {
                StopInsertingAnnotation();
            }
            else
            {
                AddLinkUserFlowData userFlowData = new AddLinkUserFlowData(e.Parameter.ToString());
                ga4Analyatics.TrackAddLinkBegin(userFlowData);
                addLinkUserFlowData = userFlowData;

                TrySetInteractionMode(mPreferredViewMode);

                // Saved before the handler is installed, so the rollback point is the state
                // without the new link.
                mRollbackStateId = Document.Document.CurrentStateId;
                InsertLinkAnnotationHandler newHandler = new InsertLinkAnnotationHandler(DocumentView);
                SetTouchHandler(newHandler);

                Model.IsInsertingAnnotation = true;
                Model.SelectedAnnotation = Annotation.Link;
            }
        }

        /// <summary>
        /// Sets CanExecute only when a document exists and allows creating annotations; otherwise
        /// the arguments are left untouched.
        /// </summary>
        private void CanAddHyperlink(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Document != null && Document.EffectivePermissions.HasFlag(Permissions.AnnotationsCreate))
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same toggle pattern for text form fields: EditForm mode, rollback point,
        /// InsertTextWidgetHandler, then insertion flags.
        /// </summary>
        protected void OnAddTextFormField(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation == Annotation.TextFormField)
            {
                StopInsertingAnnotation();
                return;
            }

            DocumentView.CloseActiveEditor();
            TrySetInteractionMode(DocumentViewInteractionMode.EditForm);

            mRollbackStateId = Document.Document.CurrentStateId;
            var newHandler = InsertTextWidgetHandler.Create(DocumentView);
            SetTouchHandler(newHandler);

            Model.IsInsertingAnnotation = true;
            Model.SelectedAnnotation = Annotation.TextFormField;
        }

        /// <summary>
        /// After the base switch, any mode other than EditForm closes an open widget properties
        /// dialog.
        /// </summary>
        protected override void SetInteractionMode(DocumentViewInteractionMode mode, bool permanent = true)
        {
            base.SetInteractionMode(mode, permanent);

            if (mode != DocumentViewInteractionMode.EditForm)
            {
                if (widgetPropertiesDialog?.IsVisible == true)
                {
                    widgetPropertiesDialog.Close();
                }
            }
        }

        /// <summary>
        /// Uses the shared form-field rule in CanAddFormFields.
        /// </summary>
        private void CanAddTextFormField(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAddFormFields();
        }

        /// <summary>
        /// Read-only or locked links are not edited. In the dialog callback a null result deletes a
        /// new link, a non-null result refreshes its tooltip, and both end insertion and return
        /// focus to the document view.
        /// </summary>
        private void EditLink(LinkAnnotationView view, AddLinkUserFlowData userFlowData)
        {
            if (view.IsReadOnly || view.IsLocked)
                return;

            var dialogService = new PdfEditorDialogService();
            var parameters = new EditLinkDialogParameters(view, Document.Pages.Count, userFlowData, ga4Analyatics);
            dialogService.ShowEditLinkDialog(parameters, (result) =>
            {
                if (result == null && view.IsNewAnnotation)
                    view.Delete();
                if (result != null)
                    view.ToolTip = MarkupToolTip.Create(view);

                StopInsertingAnnotation();
                DocumentView.Focus();
            });
        }

        /// <summary>
        /// Edits the active link with fresh flow data that is tracked but not stored in
        /// addLinkUserFlowData.
        /// </summary>
        private void OnEditHyperlink(object sender, ExecutedRoutedEventArgs e)
        {
            if (DocumentView.ActiveAnnotationView is LinkAnnotationView view)
            {
                AddLinkUserFlowData userFlowData = new AddLinkUserFlowData(e.Parameter.ToString());
                ga4Analyatics.TrackAddLinkBegin(userFlowData);

                EditLink(view, userFlowData);
            }
        }

        /// <summary>
        /// Enables editing when a document exists, the active view is a link that is either not
        /// read-only or not locked, and the effective permissions allow modifying annotations.
        /// </summary>
        private void CanEditHyperlink(object sender, CanExecuteRoutedEventArgs e)
        {
            if(Document != null)
            {
                if ((DocumentView.ActiveAnnotationView as LinkAnnotationView)?.IsReadOnly == false || (DocumentView.ActiveAnnotationView as LinkAnnotationView)?.IsLocked == false)
                {
                    if (Document.EffectivePermissions.HasFlag(Permissions.AnnotationsModify))
                    {
                        e.CanExecute = true;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes whatever annotation view is active.
        /// </summary>
        private void OnRemoveHyperlink(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteAnnotation(DocumentView.ActiveAnnotationView);
        }

        /// <summary>
        /// Requires an active view that is not read-only and permission to delete annotations.
        /// </summary>
        private void CanRemoveHyperlink(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DocumentView.ActiveAnnotationView?.IsReadOnly == false
                && Document.EffectivePermissions.HasFlag(Permissions.AnnotationsDelete);
        }

        /// <summary>
        /// Stores flow data for EditLink, adds a link over the selected text and styles it with the
        /// default border color, width 1 and a solid border. Errors are shown through
        /// MSWindow.ShowErrorForException with an id from PDFApplication.GetErrorMessageId.
        /// </summary>
        private void OnAddLinkOnSelectedText(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                AddLinkUserFlowData userFlowData = new AddLinkUserFlowData(e.Parameter.ToString());
                ga4Analyatics.TrackAddLinkBegin(userFlowData);
                addLinkUserFlowData = userFlowData;

                var annotationView = (AnnotationView)DocumentView.AddLinkOnSelectedText();
                annotationView.Color = InsertAreaHandlerBase.DefaultBorderColor;
                annotationView.BorderWidth = 1;
                annotationView.BorderStyle = AnnotationBorderStyle.Solid;
            }
            catch (Exception ex)
            {
                MSWindow.ShowErrorForException(PDFApplication.MainWindow, ex, PDFApplication.GetErrorMessageId(ex, Document != null));
            }
        }

        /// <summary>
        /// Requires a document, permission to create annotations, and a selection that lies on one
        /// page.
        /// </summary>
        private void CanAddLinkOnSelectedText(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Document != null
                && Document.EffectivePermissions.HasFlag(Permissions.AnnotationsCreate)
                && DocumentView.HasSelection
                && !DocumentView.IsSelectionMultiPage)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only widget views open the properties dialog; other annotation views are ignored.
        /// </summary>
        private void OnAnnotationShowProperties(object sender, AnnotationViewEventArgs args)
        {
            if (args.View is WidgetEditView widgetEditView)
            {
                ShowWidgetProperties(widgetEditView);
            }
        }

        /// <summary>
        /// Creates the dialog and hooks Closed on first use, loads the widget, shows it modelessly
        /// and closes the inline popup. On failure the error is reported and a visible dialog is
        /// closed.
        /// </summary>
        protected override void ShowWidgetProperties(WidgetEditView editView)
        {
            if (widgetPropertiesDialog == null)
            {
                widgetPropertiesDialog = new PDFEditorApp.Dialogs.WidgetPropertiesDialog();
                widgetPropertiesDialog.Closed += WidgetPropertiesDialog_Closed;
            }

            try
            {
                widgetPropertiesDialog.SetWidgetEditView(editView);

                widgetPropertiesDialog.Show();
                CloseWidgetEditPopup(editView);
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, Document != null);

                if (widgetPropertiesDialog.IsVisible)
                {
                    widgetPropertiesDialog.Close();
                }
            }
        }

        /// <summary>
        /// Unhooks and clears the field so the next call builds a fresh dialog.
        /// </summary>
        private void WidgetPropertiesDialog_Closed(object sender, EventArgs e)
        {
            widgetPropertiesDialog.Closed -= WidgetPropertiesDialog_Closed;
            widgetPropertiesDialog = null;
        }

        /// <summary>
        /// Always enabled; OnShowFormProperties passes null when the active view is not a widget.
        /// </summary>
        private void CanShowFormProperties(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void OnShowFormProperties(object sender, ExecutedRoutedEventArgs e)
        {
            var widgetEditView = DocumentView.ActiveAnnotationView as WidgetEditView;

            ShowWidgetProperties(widgetEditView);
        }

        /// <summary>
        /// Stops any annotation insertion, then switches to EditForm through SetMode.
        /// </summary>
        private void OnFormEdit(object sender, ExecutedRoutedEventArgs e)
        {
            StopInsertingAnnotation();
            SetMode(DocumentViewInteractionMode.EditForm);
        }

        /// <summary>
        /// Opens the split dialog with the parameter as text.
        /// </summary>
        private void OnSplitFile(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            var dialog = new PdfEditorDialogService();
            dialog.ShowSplitDocumentDialog(e.Parameter.ToString());
        }

        /// <summary>
        /// Converts the current document to html or txt. When it has no file path or is modified, a
        /// copy is saved to a temporary file and converted instead; the suggested name is
        /// "untitled" or the file's name with the new extension, e.g. "report.pdf" with "html"
        /// gives "report.html". Other formats throw inside the task and show the conversion error.
        /// </summary>
        private async void OnExperimentalExport(object sender, ExecutedRoutedEventArgs e)
        {
            var format = e.Parameter as string;

            string src = PDFApplication.ActivePdfDocumentViewModel.CurrentFile.FilePath;
            string forcedFileName = "untitled";
            bool makeCopy = Document.IsModified;
            if (!String.IsNullOrEmpty(src))
            {
                forcedFileName = System.IO.Path.GetFileNameWithoutExtension(PDFApplication.ActivePdfDocumentViewModel.CurrentFile.FileName)
                    + "." + format;
            }
            else
            {
                makeCopy = true;
            }

            if (makeCopy)
            {
                src = System.IO.Path.GetTempFileName();
                await Document.SaveCopyAsync(src);
            }

            // The filter key is built from the format, e.g. "html" gives
            // "SaveFileDialogFilterHTML".
            var saveExtensionKey = new ConvertSaveExtensionKey("SaveFileDialogFilter" + format.ToUpper());
            var fileSaver = new FileSaver(this, fileTransfer);

            if (fileSaver.TryGetFilePath(out string saveFilePath, out SaveAsCloudFileParameters? cloudFileParameters,
                new SaveAsDialogParameters(forcedFileName, saveExtensionKey, null)))
            {
                try
                {
                    await Task.Run(() =>
                    {
                        if (format == "html")
                        {
                            PDF.Utils.ConvetToHtml(src, saveFilePath, null, System.Threading.CancellationToken.None);
                        }
                        else if (format == "txt")
                        {
                            PDF.Utils.ConvetToPlainText(src, saveFilePath, null, System.Threading.CancellationToken.None);
                        }
                        else
                        {
                            throw new Exception("Unsupported format: " + format);
                        }
                    });

                    // A cloud save reports the cloud file name; a local save reports the chosen
                    // path.
                    bool savedInCloud = cloudFileParameters != null;
                    string fileName = savedInCloud ? cloudFileParameters.FileName : saveFilePath;
                    OnConvertCompleted(fileName, null, savedInCloud);
                }
                catch (OperationCanceledException) { }
                catch (Exception)
                {
                    GaldeTix.Show(LocalizersRegistry.Localize("DocumentConversionError"), LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
                }
            }
            // Only the temporary copy is deleted; the original file is never removed here.
            if (makeCopy)
            {
                System.IO.File.Delete(src);
            }
        }

        /// <summary>
        /// Closes read mode, shows the properties side bar and loads a DocumentPropertiesViewModel
        /// resolved from the service locator.
        /// </summary>
        protected override void OnDocumentProperties(object sender, ExecutedRoutedEventArgs e)
        {
            ((PubSubEvent)messenger.GetEvent<ReadModeClosedEvent>()).Publish();

            ShowSideBarInCorrespondingPanel(PageObjectPropertiesSideBar);

            ((PdfExtraDocumentViewModel)Model).AnnotationPropertiesViewModel = ServiceLocator.Current.GetInstance<DocumentPropertiesViewModel>();
        }

        /// <summary>
        /// Pastes by clipboard content in this order: text, then image, then copied annotation
        /// data. In edit modes text becomes a new text block and an image becomes page content; in
        /// other modes text becomes an annotation and an image a stamp. Annotation data is pasted
        /// only in view modes.
        /// </summary>
        protected override void OnDocumentViewPaste(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            SetTouchHandler(null);
            DocumentView.CloseActiveEditor();

            // Point and rectangle are computed before any mode change below.
            var (pastePoint, clipboardRect) = CalculatePointAndRectWhenPastingFromClipboard();

            try
            {
                // Non-premium users leave EditImages first, so the paste follows the branch for
                // the preferred view mode.
                if (!BrivoVia.Instance.ApplicationMode.IsPremium && DocumentViewInteractionMode.EditImages == DocumentView.InteractionMode)
                {
                    SetInteractionMode(mPreferredViewMode);
                }

                if (Clipboard.ContainsText())
                {
                    if (DocumentView.InteractionMode.IsEdit())
                    {
                        // The new block takes the current text properties from the model.
                        RichTextStyle textStyle = CreateNewTextBlockStyle();
                        ((TextBlockEditor)DocumentView.InsertTextBlock(pastePoint, textStyle)).Paste();
                    }
                    else
                    {
                        PasteTextFromClipboardAsAnnotation(pastePoint);
                    }

                    Focus();
                }
                else if (Clipboard.ContainsImage())
                {
                    var (imageSource, scale) = GetImageAndScale(clipboardRect);

                    if (DocumentView.InteractionMode.IsEdit())
                    {
                        DocumentView.InsertImage(pastePoint, imageSource, scale);
                    }
                    else
                    {
                        // The image drawing spans the image's full width and height and is scaled
                        // by the value from GetImageAndScale.
                        StampEditor editor = (StampEditor)DocumentView.InsertAnnotation<PDF.StampAnnotation>(pastePoint);
                        editor.Focus();
                        editor.SetDrawing(new System.Windows.Media.ImageDrawing(imageSource, new System.Windows.Rect(0, 0, imageSource.Width, imageSource.Height)), scale);
                    }

                    Focus();
                }
                else if (Clipboard.ContainsData(MarkupAnnotationView.ContentType) && DocumentView.InteractionMode.IsView())
                {
                    DocumentView.PasteAnnotation(pastePoint).Focus();
                }
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, Document != null);
            }
        }

        /// <summary>
        /// Installs a handler that lets the user select a crop area on the document view.
        /// </summary>
        private void OnCropArea(object sender, ExecutedRoutedEventArgs e)
        {
            SetTouchHandler(new SelectCropAreaHandler(DocumentView));
        }

        /// <summary>
        /// Opens the crop dialog for the selected page ranges.
        /// </summary>
        private void OnCropPages(object sender, ExecutedRoutedEventArgs e)
        {
            var dialogsService = new PdfEditorDialogService();
            dialogsService.ShowCropDialog(new CropDialogParameters(Model.SelectedRanges.ToList()));
        }

        /// <summary>
        /// Cropping follows the generic content-editing rule.
        /// </summary>
        private void CanCrop(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteContentEditingCommand(sender, e);
        }

        /// <summary>
        /// Opens the page-size dialog for the selected page ranges.
        /// </summary>
        private void OnSetPageSize(object sender, ExecutedRoutedEventArgs e)
        {
            var dialogsService = new PdfEditorDialogService();
            dialogsService.ShowSetPageSizeDialog(new SetPageSizeDialogParameters(Model.SelectedRanges.ToList()));
        }

        /// <summary>
        /// Same toggle pattern for check boxes with InsertCheckBoxWidgetHandler.
        /// </summary>
        private void OnAddCheckboxFormField(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation == Annotation.CheckBoxForm)
            {
                StopInsertingAnnotation();
                return;
            }

            DocumentView.CloseActiveEditor();
            TrySetInteractionMode(DocumentViewInteractionMode.EditForm);

            mRollbackStateId = Document.Document.CurrentStateId;
            var newHandler = InsertCheckBoxWidgetHandler.Create(DocumentView);
            SetTouchHandler(newHandler);

            Model.IsInsertingAnnotation = true;
            Model.SelectedAnnotation = Annotation.CheckBoxForm;
        }

        private void CanAddCheckboxFormField(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAddFormFields();
        }

        /// <summary>
        /// Form fields can be added only when Document.Permissions includes FormAdd and the
        /// document has no XFA content.
        /// </summary>
        private bool CanAddFormFields()
        {
            return Document != null && Document.Permissions.HasFlag(Permissions.FormAdd) && !Document.Document.ContainsXFA;
        }

        /// <summary>
        /// Same toggle pattern for radio buttons with InsertRadioButtonWidgetHandler.
        /// </summary>
        private void OnAddRadioButtonFormField(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (Model.SelectedAnnotation == Annotation.RadioButtonForm)
            {
                StopInsertingAnnotation();
                return;
            }

            DocumentView.CloseActiveEditor();
            TrySetInteractionMode(DocumentViewInteractionMode.EditForm);

            mRollbackStateId = Document.Document.CurrentStateId;
            var newHandler = InsertRadioButtonWidgetHandler.Create(DocumentView);
            SetTouchHandler(newHandler);

            Model.IsInsertingAnnotation = true;
            Model.SelectedAnnotation = Annotation.RadioButtonForm;
        }

        private void CanAddRadioButtonFormField(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAddFormFields();
        }

        /// <summary>
        /// Form editing needs no operation in progress (a null DocumentView fails the == false
        /// test), no XFA content and the full FormFillIn flag in the effective permissions.
        /// </summary>
        private void CanFormEdit(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Document != null
                && DocumentView?.HasOperationInProgress == false
                && !Document.Document.ContainsXFA
                && (Document.EffectivePermissions & Permissions.FormFillIn) == Permissions.FormFillIn;
            e.Handled = true;
        }

        /// <summary>
        /// Publishes the dialog-closed and dialog-hidden events, then opens a native multi-select
        /// dialog from the last used path; for each chosen file the Open section is shown and the
        /// file opened with the action parsed from the parameter.
        /// </summary>
        private void OnShowNativeOpenDialog(object sender, ExecutedRoutedEventArgs e)
        {
            messenger.GetEvent<OpenDialogClosedEvent>().Publish(false);
            messenger.GetEvent<DialogHiddenEvent>().Publish();

            FileDialogStore store = EldaNix.Current.LastUsedDocumentStore;
            string extensions = ((PdfExtraWindowViewModel)PDFApplication.WindowViewModel).GetFileOpenExtensions();
            var fileSelector = new OpenFileSelector(store);
            if (fileSelector.TryGetFileNamesFromInitialDirectory(extensions, store.LastUsedFilePath, out string[] filenames))
            {
                ShowFileMenu(false, "Open");
                // When parsing fails, TryParse leaves extraAction at the enum's default value.
                Enum.TryParse(e.Parameter?.ToString(), out ExtraAction extraAction);
                foreach (var fileName in filenames)
                {
                    OpenOrRecoverLocalFile(fileName, extraAction);
                }
            }
        }

        /// <summary>
        /// Converts the model's text properties to a RichTextStyle: the family name is taken from
        /// its en-us family names, only Italic maps to italic, the weight becomes its OpenType
        /// value (Bold gives 700), stretch becomes a percentage, and the colour keeps R, G and B
        /// only.
        /// </summary>
        private RichTextStyle CreateNewTextBlockStyle()
        {
            var pdfExtraModel = (PdfExtraDocumentViewModel)Model;
            string fontFamilyFamilyName = new System.Windows.Media.FontFamily(pdfExtraModel.TextBlockEditorProperties.FontFamilyName)?.FamilyNames[System.Windows.Markup.XmlLanguage.GetLanguage("en-us")];
            PDF.FontStyle fontStyle = pdfExtraModel.TextBlockEditorProperties.FontStyle == FontStyles.Italic ? PDF.FontStyle.Italic : PDF.FontStyle.Normal;

            return new RichTextStyle
            {
                FontFamily = fontFamilyFamilyName,
                FontStyle = fontStyle,
                FontWeight = pdfExtraModel.TextBlockEditorProperties.FontWeight.ToOpenTypeWeight(),
                FontSize = pdfExtraModel.TextBlockEditorProperties.TextSize,
                FontStretch = PDF.Controls.Host.FontStretchToPercentage(pdfExtraModel.TextBlockEditorProperties.FontStretch),
                Color = new PDF.Rgb(pdfExtraModel.TextBlockEditorProperties.TextColor.R, pdfExtraModel.TextBlockEditorProperties.TextColor.G, pdfExtraModel.TextBlockEditorProperties.TextColor.B),
                TextAlign = pdfExtraModel.TextBlockEditorProperties.TextAlign,
                LineHeight = pdfExtraModel.TextBlockEditorProperties.LineHeight,
                MarginBottom = pdfExtraModel.TextBlockEditorProperties.BottomMargin,
                LetterSpacing = pdfExtraModel.TextBlockEditorProperties.CharSpacing,
                XfaFontHorizontalScale = pdfExtraModel.TextBlockEditorProperties.HorizontalTextScaling
            };
        }

        /// <summary>
        /// Same toggle pattern for push buttons with InsertPushButtonWidgetHandler.
        /// </summary>
        private void OnAddFormPushButton(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation == Annotation.PushButtonForm)
            {
                StopInsertingAnnotation();
                return;
            }

            DocumentView.CloseActiveEditor();
            TrySetInteractionMode(DocumentViewInteractionMode.EditForm);

            mRollbackStateId = Document.Document.CurrentStateId;
            var newHandler = InsertPushButtonWidgetHandler.Create(DocumentView);
            SetTouchHandler(newHandler);

            Model.IsInsertingAnnotation = true;
            Model.SelectedAnnotation = Annotation.PushButtonForm;
        }

        private void CanAddFormPushButton(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAddFormFields();
        }

        /// <summary>
        /// Same toggle pattern for dropdowns with InsertDropdownWidgetHandler.
        /// </summary>
        private void OnAddFormDropdown(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation == Annotation.DropdownForm)
            {
                StopInsertingAnnotation();
                return;
            }

            DocumentView.CloseActiveEditor();
            TrySetInteractionMode(DocumentViewInteractionMode.EditForm);

            mRollbackStateId = Document.Document.CurrentStateId;
            var newHandler = InsertDropdownWidgetHandler.Create(DocumentView);
            SetTouchHandler(newHandler);

            Model.IsInsertingAnnotation = true;
            Model.SelectedAnnotation = Annotation.DropdownForm;
        }

        private void CanAddFormDropdown(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAddFormFields();
        }

        /// <summary>
        /// Same toggle pattern for list boxes with InsertListboxWidgetHandler.
        /// </summary>
        private void OnAddFormListbox(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation == Annotation.ListboxForm)
            {
                StopInsertingAnnotation();
                return;
            }

            DocumentView.CloseActiveEditor();
            TrySetInteractionMode(DocumentViewInteractionMode.EditForm);

            mRollbackStateId = Document.Document.CurrentStateId;
            var newHandler = InsertListboxWidgetHandler.Create(DocumentView);
            SetTouchHandler(newHandler);

            Model.IsInsertingAnnotation = true;
            Model.SelectedAnnotation = Annotation.ListboxForm;
        }

        private void CanAddFormListbox(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAddFormFields();
        }

        /// <summary>
        /// Same toggle pattern for signature fields; this handler is built with its constructor
        /// instead of a Create method.
        /// </summary>
        private void OnAddFormSignature(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation == Annotation.SignatureForm)
            {
                StopInsertingAnnotation();
                return;
            }

            DocumentView.CloseActiveEditor();
            TrySetInteractionMode(DocumentViewInteractionMode.EditForm);

            mRollbackStateId = Document.Document.CurrentStateId;
            var newHandler = new InsertSignatureWidgetHandler(DocumentView);
            SetTouchHandler(newHandler);

            Model.IsInsertingAnnotation = true;
            Model.SelectedAnnotation = Annotation.SignatureForm;
        }

        private void CanAddFormSignature(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanAddFormFields();
        }

        /// <summary>
        /// The support URL is read from the HelpCenterViewModel resolved through the service
        /// locator.
        /// </summary>
        protected override String GetContactSupportUrl()
        {
            return ServiceLocator.Current.GetInstance<PDFEditorApp.ViewModels.HelpCenterViewModel>().Urls.ContactSupportUrl;
        } 

        /// <summary>
        /// After the base paste, an active page content editor also pastes plain text and marks the
        /// command handled.
        /// </summary>
        protected override void OnPastePlainText(object sender, ExecutedRoutedEventArgs e)
        {
            base.OnPastePlainText(sender, e);
            if (DocumentView.PageContentEditor != null)
            {
                DocumentView.PageContentEditor.PastePlainText();
                e.Handled = true;
            }
        }
        #endregion
    }
}
