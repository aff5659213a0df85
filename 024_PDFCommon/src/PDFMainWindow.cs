/*
 * Runs the PDF main window. It connects the document view, the side bars and the PDF engine's
 * static environment events to the active PdfDocumentViewModel, exposed here as Model. It also
 * implements the routed-command handlers for navigation, annotation insertion, highlighting,
 * stamps, signatures, page editing, export and paste. Most CanExecute handlers check that a
 * Document exists, that DocumentView has no operation in progress and that the document's
 * EffectivePermissions allow the action. Executed handlers toggle Model.SelectedAnnotation or hand
 * the work to DocumentView, a dialog or a touch handler layer, and SetTouchHandler removes the old
 * layer before adding a new one. Signing and timestamping capture mRollbackStateId before saving,
 * so a cancelled or failed save can roll the document back, and StampName and CustomStamp describe
 * the stamp being inserted until editing ends.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;
using CommonServiceLocator;
using Microsoft.Win32;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.Modules;
using QuareFen.Telemetry;
using Prism.Events;
using OfficeSuite;
using OfficeSuite.BrivoVia.FileTransfer;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using PDF.Controls.Events;
using PDFCommon.Attachments;
using PDFCommon.Behaviors;
using PDFCommon.Controls;
using PDFCommon.DialogServices;
using PDFCommon.DialogServices.Parameters;
using PDFCommon.DialogServices.Results;
using PDFCommon.Dialogs;
using PDFCommon.PubSubEvents;
using PDFCommon.TimeStampServers;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using PDFCommon.Views;
using PDFApp.Attachments;
using PDFApp.Views;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Wpf;
using MiraLor;
using MiraLor.Banderols.UI.FillAndSignBanderol;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.SaveAs;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using MiraLor.BrivoVia;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ValueConverters;
using MiraLor.ViewModels;
using MiraLor.Wpf.Utils;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using MiraLor.Behaviors;
using OnlineImageSearch;
using Microsoft.Xaml.Behaviors;
using AnnotationBorders = PDFApp.AnnotationBorders;
using ConvertOptionsResult = PDFCommon.DialogServices.Results.ConvertOptionsResult;
using SelectConvertOptionsDialogParameters = PDFCommon.DialogServices.Parameters.SelectConvertOptionsDialogParameters;

namespace PDFCommon
{
    public partial class PDFMainWindow : MSWindow
    {
        /// <summary>
        /// Resolved from the service locator in the constructor and passed to every FileSaver this
        /// window creates for export, protect, sign and timestamp saves.
        /// </summary>
        protected IHttpFileTransfer fileTransfer;
        /// <summary>
        /// Kept in a field because CommandManager.RequerySuggested holds its handlers only weakly.
        /// Without this strong reference the handler could be garbage collected and would stop
        /// copying the modified flag.
        /// </summary>
        protected EventHandler RequerySuggestedHandler;
        /// <summary>
        /// The one input layer currently added to DocumentView, such as a stamp preview, snapshot,
        /// highlight-area, signature or picture handler. Change it only through SetTouchHandler, so
        /// the previous layer is removed before the next is added.
        /// </summary>
        private UIElement? mTouchHandler;
        /// <summary>
        /// Set by the insert commands just before a FreeTextAnnotation is inserted.
        /// OnAnnotationBeginEditing reads it, and the Date value fills the new editor with today's
        /// short date.
        /// </summary>
        private FreeTextType mFreeTextType;

        /// <summary>
        /// Intent marker compared against mFreeTextIntent or a FreeTextEditor's Intent. A
        /// typewriter editor gets no border or color and no context menu from
        /// BindAnnotationContextViews.
        /// </summary>
        private static readonly string FreeTextTypeWriter = "FreeTextTypeWriter";

        protected IEventAggregator messenger;
        /// <summary>
        /// Together with mLastAnnotationHashCode, this records the previous annotation click, so
        /// OnAnnotationClicked can tell a double click apart from two single clicks.
        /// </summary>
        private DateTime mLastAnnotationClickTime;
        private int mLastAnnotationHashCode;
        /// <summary>
        /// Set when the page context popup opens over a point that can take an object, and null
        /// otherwise. Immediately-mode inserts require it, and paste consumes it once and then
        /// clears it.
        /// </summary>
        private Point? mAnnotationInsertPoint;
        /// <summary>
        /// Counts the pastes that were nudged away from the page centre since the last scroll. Each
        /// one adds 10 to the offset of the next paste.
        /// </summary>
        private int mPasteCount;
        private string? mFreeTextIntent;
        /// <summary>
        /// True while the find dialog is open; it blocks a second dialog and disables the search
        /// command.
        /// </summary>
        private bool mSearching;
        /// <summary>
        /// These cursors are loaded lazily by CursorUtils.EnsureCursor on first use and then
        /// reused.
        /// </summary>
        private Cursor? mOpenHandCursor;
        private Cursor? mClosedHandCursor;
        private Cursor? mInsertNoteCursor;
        private Cursor? mInsertTextBoxCursor;
        private Cursor? mInsertAttachmentCursor;
        private Cursor? mHighlightCursor;
        /// <summary>
        /// Name of a built-in rubber stamp being inserted. The stamp commands keep at most one of
        /// StampName and CustomStamp set, and both are cleared after editing ends once no insertion
        /// is running.
        /// </summary>
        private string? StampName;
        /// <summary>
        /// Drawing for a custom stamp, quick signature, check mark or X mark. When set, it takes
        /// precedence over StampName in the stamp preview and cursor code.
        /// </summary>
        private DrawingsStorageItem? CustomStamp;
        /// <summary>
        /// Document state id captured before signing, timestamping or area highlighting starts.
        /// Document.RollBackState uses it when a signing save fails or is cancelled.
        /// </summary>
        protected int mRollbackStateId;
        /// <summary>
        /// Last edit mode that SetInteractionMode accepted as preferable; Escape and
        /// SelectPreferredEditMode return to it.
        /// </summary>
        private PDF.Controls.DocumentViewInteractionMode preferredEditMode = DocumentViewInteractionMode.EditContent;
        /// <summary>
        /// Last view mode set permanently, such as text selection or scroll. Insert commands,
        /// Escape and releasing Space return to it.
        /// </summary>
        protected DocumentViewInteractionMode mPreferredViewMode = DocumentViewInteractionMode.SelectText;

        /// <summary>
        /// Holds PDF actions raised before a document is loaded. ExecuteCashedActions replays and
        /// empties it once Model reports a Document.
        /// </summary>
        private List<PDF.Action>? cashedActions = new();

        /// <summary>
        /// The premium command bindings of the PDF windows' XAML find their locked features by
        /// their commands' names.
        /// </summary>
        static PDFMainWindow()
        {
            // The indexer replaces any existing entry for the same command name instead of
            // throwing as Add would.
            foreach (KeyValuePair<string, string> command in PDFCommon.LockedFeatures.PdfPremiumFeatures.Commands)
                MiraLor.Commands.PremiumFeatureCommandBinding.CommandFeatures[command.Key] = command.Value;
        }

        /// <summary>
        /// Subscribes to DataContextChanged before anything else, so that the view model's
        /// DocumentChanged gets hooked. Editing visuals are set up from application resources, so
        /// those resources must be loaded before the window is built.
        /// </summary>
        public PDFMainWindow()
        {
            DataContextChanged += MainWindow_DataContextChanged;

            NewButtonVisiblility = Visibility.Collapsed;
            Loaded += OnLoaded;

            InitializeEditingElements();
            // The ?? keeps a handler if one is already assigned; otherwise this window's
            // CommandManager_RequerySuggested is used.
            RequerySuggestedHandler = RequerySuggestedHandler ?? CommandManager_RequerySuggested;
            CommandManager.RequerySuggested += RequerySuggestedHandler;

            // These lookups need ServiceLocator.Current configured before any PDFMainWindow is
            // constructed.
            messenger = ServiceLocator.Current.GetInstance<IEventAggregator>();
            ApplicationSettingsRepository = ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>();
            fileTransfer = ServiceLocator.Current.GetInstance<IHttpFileTransfer>();
        }

        /// <summary>
        /// Assigned by derived windows once their content exists. Almost every handler dereferences
        /// it, so it must be set before commands run.
        /// </summary>
        public PDF.Controls.DocumentView DocumentView { get; protected set; } = null!;

        public PdfStatusBar PDFStatusBar { get; protected set; } = null!;

        /// <summary>
        /// CallerMemberName supplies the name of the calling static property as the key id. For
        /// example, AnnotationEditorToolbarResourceKey becomes
        /// ComponentResourceKey(typeof(PDFMainWindow), "AnnotationEditorToolbarResourceKey"), which
        /// XAML resources must match.
        /// </summary>
        protected static ComponentResourceKey CreateResourceKey([CallerMemberName] string? caller = null)
        {
            return new ComponentResourceKey(typeof(PDFMainWindow), caller);
        }

        protected SideBarBase? OutlineViewSideBar { get; set; }

        protected SideBarBase? PagesViewSideBar { get; set; }

        protected SideBarBase? CommentsViewSideBar { get; set; }

        public SideBarBase? DigitalSignaturesSideBar { get; protected set; }

        protected SideBarBase? LayersSideBar { get; set; }

        protected SideBarBase? AttachmentsSideBar { get; set; }

        /// <summary>
        /// Valid only after InitSideBarsOnDocumentChange has assigned PagesViewSideBar; before
        /// that, reading Content on the null side bar throws. The result is null when the side bar
        /// hosts something other than a ThumbnailView.
        /// </summary>
        protected ThumbnailView? ThumbnailView => ((ContentControl)PagesViewSideBar!).Content as ThumbnailView;

        protected CommentsView? CommentsView => ((ContentControl)CommentsViewSideBar!).Content as CommentsView;

        protected IApplicationSettingsRepository ApplicationSettingsRepository { get; }

        /// <summary>
        /// Removes the current layer from DocumentView before storing and adding the new one.
        /// Passing null just removes the current layer, which is how modes and insertions end.
        /// </summary>
        protected void SetTouchHandler(UIElement? touchHandler)
        {
            if (mTouchHandler != null)
                DocumentView.RemoveLayer(mTouchHandler);

            mTouchHandler = touchHandler;

            if (mTouchHandler != null)
                DocumentView.AddLayer(mTouchHandler);
        }

        protected UIElement? TouchHandler => mTouchHandler;

        /// <summary>
        /// Shows the pointer position in page coordinates, truncated toward zero. For example,
        /// (123.7, 45.2) is displayed as "123, 45"; nothing changes when the point is off any page.
        /// </summary>
        private void DocumentView_MouseMove(object sender, MouseEventArgs e)
        {
            if (Document != null)
            {
                Point? sourceImagePosition = DocumentView.GetAutomationCoordinates(e.GetPosition(DocumentView));

                if (sourceImagePosition.HasValue)
                    Model.MouseCoordinates = $"{Math.Truncate(sourceImagePosition.Value.X)}, {Math.Truncate(sourceImagePosition.Value.Y)}";
            }
        }

        /// <summary>
        /// Done on Loaded because the ScrollViewer inside DocumentView exists only after its
        /// template is applied.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            DocumentView.PreviewKeyDown += OnDocumentViewPreviewKeyDown;

            DocumentView.HighlightSelectionChanged += DocumentView_HighlightSelectionChanged;

            DocumentView.MouseMove += DocumentView_MouseMove;
            var scrollViewer = DocumentView.FindChildByType<ScrollViewer>();

            // Add middle click scroll to document view
            var scrollViewerBehavior = new MiddleClickScrollViewerBehavior()
            {
                IsNorthSouthOnly = false,
            };

            // Middle-click scrolling is enabled only while the application's WindowViewModel
            // reports that a document is open.
            BindingOperations.SetBinding(
                scrollViewerBehavior,
                MiddleClickScrollViewerBehavior.IsEnabledProperty,
                new Binding("WindowViewModel.HasDocument")
                {
                    Source = EldaNix.CurrentMSApp,
                });

            Interaction.GetBehaviors(scrollViewer).Add(scrollViewerBehavior);

            // Any scroll resets mPasteCount, so the next centred paste starts again without an
            // offset.
            scrollViewer.ScrollChanged += OnDocumentViewScrollChanged;

            // Add page indicator to document view
            var pageIndicatorScreenViewerBehavior = new MiraLor.Behaviors.PageIndicatorScreenViewerBehavior();

            // CurrentPage holds a zero-based index; the converter turns it into the page number
            // the indicator shows.
            BindingOperations.SetBinding(
                pageIndicatorScreenViewerBehavior,
                MiraLor.Behaviors.PageIndicatorScreenViewerBehavior.CurrentPageProperty,
                new Binding("CurrentPage")
                {
                    Converter = new PageIndexToPageNumberConverter(),
                });

            BindingOperations.SetBinding(
                pageIndicatorScreenViewerBehavior,
                MiraLor.Behaviors.PageIndicatorScreenViewerBehavior.NumPagesProperty,
                new Binding("Document.Pages.Count"));

            Interaction.GetBehaviors(scrollViewer).Add(pageIndicatorScreenViewerBehavior);

            // These handlers are attached to the static PDFApplication.Environment, shared by the
            // whole process, so they must be detached when the window closes.
            PDFApplication.Environment.Exec += OnPdfAction;
            PDFApplication.Environment.Beep += OnBeep;
            PDFApplication.Environment.Alert += OnAlert;
            PDFApplication.Environment.EditWidget += OnEditWidget;
            PDFApplication.Environment.Print += OnPrint;
            PDFApplication.Environment.GoToPage += OnJSGoToPage;
            PDFApplication.Environment.CannotSaveWritable += OnCannotSaveWritable;
        }

        /// <summary>
        /// Detaches the Exec, Beep, Alert, EditWidget, GoToPage and CannotSaveWritable handlers
        /// from the static environment before the window goes away.
        /// </summary>
        protected override void OnBeforeClosing()
        {
            base.OnBeforeClosing();

            PDFApplication.Environment.Exec -= OnPdfAction;
            PDFApplication.Environment.Beep -= OnBeep;
            PDFApplication.Environment.Alert -= OnAlert;
            PDFApplication.Environment.EditWidget -= OnEditWidget;
            PDFApplication.Environment.GoToPage -= OnJSGoToPage;
            PDFApplication.Environment.CannotSaveWritable -= OnCannotSaveWritable;
        }

        /// <summary>
        /// A new DelegateCommand is created on each read; it starts manual page-number input in the
        /// status bar.
        /// </summary>
        public ICommand StartNavigationCommand => new DelegateCommand(StartManualNavigationInput);

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Moves the DocumentChanged subscription from the old window view model to the new one, so
        /// only the current view model drives document changes.
        /// </summary>
        protected void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is OfficeWindowViewModel oldViewModel)
                oldViewModel.DocumentChanged -= WindowViewModel_DocumentChanged;

            if (e.NewValue is OfficeWindowViewModel newViewModel)
                newViewModel.DocumentChanged += WindowViewModel_DocumentChanged;
        }

        /// <summary>
        /// When a document is present, hooks its property and will-close events and passes on the
        /// delete-on-close request. When Model is null, it unhooks the previous model and removes
        /// any touch handler.
        /// </summary>
        protected virtual void WindowViewModel_DocumentChanged(object? sender, EventArgs e)
        {
            PdfDocumentViewModel? oldModel = null;

            if (Model != null)
            {
                Model.PropertyChanged += Model_PropertyChanged;
                Model.WillCloseDocument += OnWillClosePDFDocument;
                Model.DeleteFileOnClose = mDeleteFileOnClose;
            }
            else
            {
                 // Model already reports no document here, so the previous model is recovered from
                 // the DataContext that InitSideBarsOnDocumentChange gave the pages side bar.
                 oldModel = (PagesViewSideBar as FrameworkElement)?.DataContext as PdfDocumentViewModel;

                if (oldModel != null)
                {
                    oldModel.PropertyChanged -= Model_PropertyChanged;
                    oldModel.WillCloseDocument -= OnWillClosePDFDocument;
                }

                SetTouchHandler(null);
            }

            // Resetting the flag lets the fill-and-sign banderol appear once for the new document.
            mFillAndSignBanderolShown = false;
            PDFApplication.WindowViewModel?.BanderolsViewModel.RemoveFillAndSignBanderol();
        }

        /// <summary>
        /// Closes any open annotation or content editor and clears the custom cursor before the
        /// document goes away.
        /// </summary>
        private void OnWillClosePDFDocument(object? sender, EventArgs e)
        {
            DocumentView.CloseActiveEditor();
            DocumentView.Cursor = null;
        }

        /// <summary>
        /// A Document change rebuilds the side bars and replays queued actions. A Zoom change
        /// rescales the stamp preview during stamp insertion.
        /// </summary>
        protected virtual void Model_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PdfDocumentViewModel.DocumentPropertyName)
            {
                OnPagedDocumentChanged();
                // Queued actions are replayed only when the change brought a document; a change to
                // no document leaves them queued.
                if(Document != null)
                    ExecuteCashedActions();
            }
            else if (e.PropertyName == PdfDocumentViewModel.ZoomPropertyName)
            {
                if (DocumentView.IsInsertingAnnotation)
                {
                    var insertStampTouchHandler = TouchHandler as InsertStampTouchHandler;

                    // Zoom is a percentage while SetScale takes a factor, so a zoom of 150 gives a
                    // scale of 1.5.
                    insertStampTouchHandler?.SetScale(Model.Zoom / 100);
                }
            }
        }

        /// <summary>
        /// Always reads PDFApplication.ActivePdfDocumentViewModel, so it follows whichever document
        /// is active; it may be null when no document is open.
        /// </summary>
        protected internal PdfDocumentViewModel Model => PDFApplication.ActivePdfDocumentViewModel;

        /// <summary>
        /// Replays at ApplicationIdle priority, after pending layout and input work, and then
        /// empties the list so no action runs twice.
        /// </summary>
        private void ExecuteCashedActions()
        {
            Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    foreach (PDF.Action a in cashedActions!)
                    {
                        ExecuteAction(a);
                    }

                    cashedActions.Clear();
                }),
                DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Actions raised by the engine run at once when a document is open; otherwise they are
        /// queued for ExecuteCashedActions.
        /// </summary>
        protected void OnPdfAction(object? sender, ActionEventArgs args)
        {
            if (Document != null)
                ExecuteAction(args.Action);
            else
                cashedActions!.Add(args.Action);
        }

        /// <summary>
        /// Runs a link's or a bookmark's action: a web address opens in the browser, a go-to shows
        /// its page; the engine's error for an action it cannot read leaves the view as it is.
        /// </summary>
        private void ExecuteAction(PDF.Action action)
        {
            // Actions other than URI and GoTo-with-Destination fall through the checks and do
            // nothing.
            try
            {
                if (action is ActionURI uriAction)
                    UriUtils.OpenSafe(uriAction.URI);
                else if (action is ActionGoTo goToAction && goToAction.Destination is Destination destination)
                    DocumentView.GoTo(destination);
            }
            catch (PDF.Error)
            {
            }
        }

        /// <summary>
        /// If the thumbnails panel is already expanded, its side bar is selected; otherwise
        /// expanding it through the model is left to do the showing.
        /// </summary>
        protected virtual void ShowPagesPanel()
        {
            if (Model.IsThumbnailsViewExpanded)
                PagesViewSideBar!.Select();
            else
                Model.IsThumbnailsViewExpanded = true;
        }

        /// <summary>
        /// Accepts a zero-based int index or a string typed by the user. For a string, a value
        /// outside the document shows a localized error and re-raises the current page instead of
        /// navigating.
        /// </summary>
        protected void OnGoToPage(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            int index;
            string pageNumberFormatted;
            // An int parameter is already a page index and is used without conversion.
            if (e.Parameter is int arg)
            {
                index = arg;
                pageNumberFormatted = index.ToString();
            }
            else if (e.Parameter is string s)
            {
                pageNumberFormatted = s.Trim();

                index = -1;

                // With logical page numbers, the page label is resolved by the document; any
                // failure leaves the index at -1, which fails the range check below.
                if (PDFApplication.WindowViewModel.PdfFileMenuSettingsViewModel.UseLogicalPageNumbers)
                {
                    try
                    {
                        index = Model.Document!.Pages.GetPageNumber(pageNumberFormatted);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // Physical numbers are one-based, so "5" becomes index 4; text that does not
                    // parse leaves -1.
                    if (int.TryParse(pageNumberFormatted, out int arg2))
                        index = arg2 - 1;
                }
            }
            else
                return;

            // With 10 pages, valid indices are 0 to 9, so a typed "11" (index 10) or "0" (index
            // -1) shows the error.
            if (index < 0 || index >= DocumentView.Pages.Count)
            {
                string errorMessage = OfficeSuite.Localization.LocalizersRegistry.Localize("InvalidPageNumberMessage");
                // Long input is cut to its first 80 characters before being put into the message.
                if (pageNumberFormatted.Length > 80)
                {
                    pageNumberFormatted = pageNumberFormatted.Substring(0, 80);
                }

                GaldeTix.Show(string.Format(errorMessage, pageNumberFormatted));
                // Re-raises the current page so listeners again show the page that is still
                // current.
                Model.FireCurrentPageChangedEvent();

                return;
            }

            DocumentView.GoToPage(index, true);
        }

        protected PagedDocument? Document => Model?.Document;

        /// <summary>
        /// Lifted comparison: with 10 pages and CurrentPage 8 it is 10 &gt; 9, so true; at
        /// CurrentPage 9 it is false. A missing document or model yields null, which also counts as
        /// false.
        /// </summary>
        protected void CanExecuteNextPage(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Document?.Pages?.Count > Model?.CurrentPage + 1;
        }

        protected void OnNextPage(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.GoToNextPage(true);
            e.Handled = true;
        }

        protected void OnPreviousPage(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.GoToPreviousPage(true);
            e.Handled = true;
        }

        /// <summary>
        /// Goes to the last index, Count - 1, and scrolls it into view.
        /// </summary>
        protected void OnLastPage(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.GoToPage(DocumentView.Pages.Count - 1, true);
            e.Handled = true;
        }

        protected void OnFirstPage(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.GoToPage(0, true);
            e.Handled = true;
        }

        protected void CanExecutePreviousPage(object sender, CanExecuteRoutedEventArgs e)
        {
            // Previous page needs a document and a current index above 0.
            e.CanExecute = Document != null && Model.CurrentPage > 0;
        }

        /// <summary>
        /// The side bars must be created and bound before they are shown, and selection is queued
        /// last so it runs after this layout work.
        /// </summary>
        private void OnPagedDocumentChanged()
        {
            InitSideBarsOnDocumentChange();
            ShowSideBarsOnDocumentChange();

            DocumentView.Focus();

            SelectSideBarOnDocumentChange();
        }

        /// <summary>
        /// Queued on the dispatcher so that selection happens after the side bars have been shown.
        /// The document's PageMode picks the initial panel, and any mode without a dedicated panel
        /// falls back to the pages panel.
        /// </summary>
        protected virtual void SelectSideBarOnDocumentChange()
        {
            Dispatcher.BeginInvoke((System.Action)(() =>
            {
                switch (Document?.PageMode)
                {
                    case PageMode.ShowBookmarks:
                        OutlineViewSideBar?.Select();
                        break;
                    case PageMode.ShowLayers:
                        LayersSideBar!.Select();
                        break;
                    case PageMode.ShowAttachments:
                        AttachmentsSideBar!.Select();
                        break;
                    case PageMode.ShowAnnotations:
                    case PageMode.ShowSignatures:
                    case null:
                    default:
                        PagesViewSideBar!.Select();
                        break;
                }
            }));
        }

        /// <summary>
        /// Takes each side bar from application resources the first time and keeps it. Every
        /// document change rebinds all five side bars to the current Model.
        /// </summary>
        protected virtual void InitSideBarsOnDocumentChange()
        {
            PagesViewSideBar ??= Application.Current.Resources["PagesViewSideBar"] as SideBarBase;
            CommentsViewSideBar ??= Application.Current.Resources["CommentsViewSideBar"] as SideBarBase;

            if (DigitalSignaturesSideBar == null)
            {
                // ItemClick is hooked only when the signatures side bar is first fetched, so
                // clicks are not handled twice.
                DigitalSignaturesSideBar = Application.Current.Resources["DigitalSignaturesSideBar"] as SideBarBase;
                ((DigitalSignaturesView)((ContentControl)DigitalSignaturesSideBar!).Content).ItemClick += OnEditWidget;
            }

            // The attached files are listed while the side bar shows.
            if (AttachmentsSideBar == null)
                ((SideBarBase)Application.Current.Resources["AttachmentsSideBar"]).IsVisibleChanged += (sender, e) => Model.IsAttachmentsViewExpanded = (bool)e.NewValue;
            AttachmentsSideBar ??= Application.Current.Resources["AttachmentsSideBar"] as SideBarBase;
            LayersSideBar ??= Application.Current.Resources["LayersSideBar"] as SideBarBase;

            // The side bars may be the same shared resource instances across documents, so their
            // DataContext is reset to the new Model each time.
            PagesViewSideBar!.DataContext = Model;
            CommentsViewSideBar!.DataContext = Model;
            DigitalSignaturesSideBar!.DataContext = Model;
            LayersSideBar!.DataContext = Model;
            AttachmentsSideBar!.DataContext = Model;
        }

        /// <summary>
        /// Handles clicks on annotation views. Attachments open on a double click, markup shows a
        /// popout, signature fields show details or start signing, and widget edit views show
        /// properties on a double click.
        /// </summary>
        protected void OnAnnotationClicked(object? sender, AnnotationViewEventArgs args)
        {
            // Show popout on double click or select on first click
            bool doubleClicked = args.View.GetHashCode() == mLastAnnotationHashCode
                && (DateTime.Now - mLastAnnotationClickTime).TotalMilliseconds <= System.Windows.Forms.SystemInformation.DoubleClickTime;
            // The time and the view's hash code are stored after the check, so a third quick click
            // compares against the second one.
            mLastAnnotationClickTime = DateTime.Now;
            mLastAnnotationHashCode = args.View.GetHashCode();

            // A double click on a file attachment opens the embedded file through Attachment.
            if (doubleClicked && args.View is FileAttachmentView attachmentView)
            {
                var attachment = new Attachment(attachmentView.FileSpecification, Document);
                attachment.Open();
            }
            else if (args.View is MarkupAnnotationView markupView && args.View.AnnotationType != typeof(FreeTextAnnotation))
            {
                // Free text is excluded from popouts. A double click opens the popout; a single
                // click does so only when the comments pane is closed and the annotation is a note
                // or has text.
                if (doubleClicked)
                {
                    ShowPopout(args.View as MarkupAnnotationView);
                }
                else if (!Model.IsCommentsViewExpanded && (args.View.AnnotationType == typeof(TextAnnotation) || !string.IsNullOrEmpty(args.View.AnnotationContents)))
                {
                    ShowPopout(args.View as MarkupAnnotationView);
                }
            }
            else if (args.View is SignatureWidget signatureWidget)
            {
                // A signed field shows its details and stops. An unsigned field first records the
                // rollback state, so Sign can undo the field if signing is abandoned.
                var signature = signatureWidget.Signature;

                if (signature != null)
                {
                    SignatureDetailsDialog.ShowDialog(Document, signature);
                    return;
                }

                mRollbackStateId = Document!.Document.CurrentStateId;

                Sign(signatureWidget);
            }
            else if (args.View is WidgetEditView widgetView)
            {
                // Widget properties open only on a double click; a single click leaves the edit
                // view as it is.
                if (doubleClicked)
                {
                    ShowWidgetProperties(widgetView);
                }
            }
        }

        /// <summary>
        /// Hook with an empty body here; derived windows can override it to show a properties
        /// dialog for a form field being edited.
        /// </summary>
        protected virtual void ShowWidgetProperties(WidgetEditView editView)
        {
        }

        /// <summary>
        /// The popout text is read-only when the annotation view is read-only or locked.
        /// </summary>
        private void ShowPopout(MarkupAnnotationView view)
        {
            var popout = new AnnotationPopout();
            popout.Contents.IsReadOnly = view.IsReadOnly || view.IsLocked;
            DocumentView.ShowPopout(view, popout);
        }

        private void ShowWidgetEditPopup(WidgetEditView view)
        {
            DocumentView.ShowWidgetEditPopout(view);
        }

        /// <summary>
        /// The point is kept only if DocumentView can place an object where the popup was opened;
        /// this lets context-menu inserts and paste target that spot.
        /// </summary>
        protected void OnPageViewContextPopupOpening(object sender, ContextPopupEventArgs e)
        {
            if (DocumentView.CanInsertObjectAtPoint(new Point(e.CursorLeft, e.CursorTop)))
                mAnnotationInsertPoint = e.PopupPosition;
            else
                mAnnotationInsertPoint = null;
        }

        /// <summary>
        /// A missing or unknown parameter checks the plain insert rules with Undefined mode.
        /// </summary>
        protected void CanInsertAnnotation(object sender, CanExecuteRoutedEventArgs e)
        {
            var mode = InsertAnnotationMode.Undefined;

            if (e.Parameter is InsertAnnotationMode insertAnnotationMode)
                mode = insertAnnotationMode;

            e.CanExecute = CanInsertAnnotation(mode, false);
            e.Handled = true;
        }

        /// <summary>
        /// Rules in order: Immediately mode needs a stored context point; a document and an idle
        /// view are required; a quick signature needs only the signature model's permission.
        /// Otherwise FormFillIn is required, and EmbedInPage also needs FormAdd and a document with
        /// no form fields.
        /// </summary>
        public bool CanInsertAnnotation(InsertAnnotationMode mode, bool quicksign)
        {
            if ((mode & InsertAnnotationMode.Immediately) != 0 && !mAnnotationInsertPoint.HasValue)
                return false;

            if (Document == null || DocumentView.HasOperationInProgress)
                return false;

            // Quick signatures skip the permission checks below and rely only on
            // SignatureViewModel.CanInsertSignature.
            if (quicksign)
                return Model.SignatureViewModel.CanInsertSignature;

            if ((Document.EffectivePermissions & Permissions.FormFillIn) == 0)
                return false;

            // For example, a request with EmbedInPage on a document whose Form is not empty
            // returns false even though FormFillIn and FormAdd are granted.
            if ((mode & InsertAnnotationMode.EmbedInPage) != 0)
            {
                if ((Document.EffectivePermissions & Permissions.FormAdd) == 0)
                    return false;

                if (!Document.Document.Form.IsEmpty)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Toggles rectangle insertion: the first call starts it and marks Rectangle as selected; a
        /// call while Rectangle is already selected stops insertion.
        /// </summary>
        protected void OnInsertSquare(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation != Annotation.Rectangle)
            {
                // Recorded so the drawing tool group can remember the last shape used.
                Model.LastUsedDrawCommandId = "DrawRectangle";
                InsertAnnotation<SquareAnnotation>(AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor);
                Model.SelectedAnnotation = Annotation.Rectangle;
            }
            else
            {
                StopInsertingAnnotation();
            }
        }

        /// <summary>
        /// Same toggle as the rectangle, for ellipses.
        /// </summary>
        protected void OnInsertCircle(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation != Annotation.Ellipse)
            {
                Model.LastUsedDrawCommandId = "DrawEllipse";
                InsertAnnotation<CircleAnnotation>(AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor);
                Model.SelectedAnnotation = Annotation.Ellipse;
            }
            else
                StopInsertingAnnotation();
        }

        /// <summary>
        /// Without a parameter, inserts a text box with a persistent menu and an interactive
        /// editor. A mode with Repeat inserts a typewriter-style text with only the EmbedInPage
        /// flag if present, and a mode without Repeat adds the usual flags to the text box path.
        /// </summary>
        protected void OnInsertFreeText(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            mFreeTextIntent = null;

            AnnotationInsertionFlags flags = AnnotationInsertionFlags.Empty;

            if (e.Parameter is InsertAnnotationMode mode)
            {
                if ((mode & InsertAnnotationMode.EmbedInPage) != 0)
                    flags |= AnnotationInsertionFlags.EmbedInPage;

                // Example: Repeat | EmbedInPage gives flags EmbedInPage only, sets the typewriter
                // intent and selects FreeType; EmbedInPage alone gives EmbedInPage |
                // PersistentContextMenu | InteractiveEditor and selects TextBox.
                if ((mode & InsertAnnotationMode.Repeat) == 0)
                    flags |= AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor;
                else
                {
                    if (Model.SelectedAnnotation != Annotation.FreeType)
                    {
                        mFreeTextIntent = FreeTextTypeWriter;
                        mFreeTextType = FreeTextType.Text;
                        InsertAnnotation<FreeTextAnnotation>(flags);
                        Model.SelectedAnnotation = Annotation.FreeType;
                    }
                    else
                        StopInsertingAnnotation();

                    // The Repeat path returns here so the text box branch below does not also run.
                    return;
                }
            }
            else
                flags = AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor;

            if (Model.SelectedAnnotation != Annotation.TextBox)
            {
                mFreeTextType = FreeTextType.Text;
                InsertAnnotation<FreeTextAnnotation>(flags);
                Model.SelectedAnnotation = Annotation.TextBox;
            }
            else
                StopInsertingAnnotation();
        }

        /// <summary>
        /// A parameter of exactly Immediately drops a note at the stored context-menu point without
        /// entering insert mode. Any other value toggles note insertion like the shape commands.
        /// </summary>
        protected void OnInsertNote(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (Model.SelectedAnnotation != Annotation.Comment)
            {
                InsertAnnotationMode mode = InsertAnnotationMode.Undefined;

                if (e.Parameter is InsertAnnotationMode insertAnnotationMode)
                    mode = insertAnnotationMode;

                // Equality rather than a flag test: Immediately combined with other flags takes
                // the interactive branch. The stored point must exist, which CanInsertAnnotation
                // checks for Immediately.
                if (mode == InsertAnnotationMode.Immediately)
                    InsertAnnotation<TextAnnotation>(mAnnotationInsertPoint!.Value, false);
                else
                {
                    InsertAnnotation<TextAnnotation>(AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor);
                    Model.SelectedAnnotation = Annotation.Comment;
                }
            }
            else
            {
                StopInsertingAnnotation();
            }
        }

        /// <summary>
        /// Same toggle as the rectangle, for lines.
        /// </summary>
        protected void OnInsertLine(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (Model.SelectedAnnotation != Annotation.Line)
            {
                Model.LastUsedDrawCommandId = "DrawLine";
                InsertAnnotation<LineAnnotation>(AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor);
                Model.SelectedAnnotation = Annotation.Line;
            }
            else
            {
                StopInsertingAnnotation();
            }
        }

        /// <summary>
        /// Each of these keys takes its own property name as its id through CreateResourceKey, and
        /// XAML resources must use the same ComponentResourceKey to be found.
        /// </summary>
        public static ResourceKey AnnotationEditorToolbarResourceKey { get; } = CreateResourceKey();

        public static ResourceKey ShapeEditorToolbarResourceKey { get; } = CreateResourceKey();

        public static ResourceKey LineEditorToolbarResourceKey { get; } = CreateResourceKey();

        public static ResourceKey InkEditorToolbarResourceKey { get; } = CreateResourceKey();

        public static ResourceKey MarkupEditorMenuResourceKey { get; } = CreateResourceKey();

        public static ResourceKey HighlightEditorMenuResourceKey { get; } = CreateResourceKey();

        public static ResourceKey WidgetMenuResourceKey { get; } = CreateResourceKey();

        public static ResourceKey StampEditorToolbarResourceKey { get; } = CreateResourceKey();

        public static ResourceKey SelectedPageContentEditorContextMenu { get; } = CreateResourceKey();

        public static ResourceKey NoSelectedPageContentContextMenu { get; } = CreateResourceKey();

        public static ResourceKey ImageContentEditorContextMenu { get; } = CreateResourceKey();

        public static ResourceKey DocumentViewContextMenu { get; } = CreateResourceKey();

        public static ResourceKey TextSelectionContextMenu { get; } = CreateResourceKey();

        public static ResourceKey FileAttachEditorContextMenu { get; } = CreateResourceKey();

        public static ResourceKey QuickSignatureContextMenu { get; } = CreateResourceKey();

        public static ResourceKey LinkContextMenu { get; } = CreateResourceKey();

        public static ResourceKey FormFieldContextMenu { get; } = CreateResourceKey();

        public static ResourceKey WidgetEditContextMenu { get; } = CreateResourceKey();

        public static ResourceKey DigitalSignatureSignedMenuResourceKey { get; } = CreateResourceKey();

        public static ResourceKey DigitalSignatureUnsignedMenuResourceKey { get; } = CreateResourceKey();

        /// <summary>
        /// Chooses the context menu, and the toolbar shown inside it, for an annotation view that
        /// has started editing. Markup views start from the generic toolbar and markup menu, and
        /// then more specific view types replace one or both.
        /// </summary>
        private void BindAnnotationContextViews(AnnotationView view)
        {
            if (view is MarkupAnnotationView)
            {
                FrameworkElement? editorToolbar = (FrameworkElement)FindResource(AnnotationEditorToolbarResourceKey);
                TwoPartContextMenu? menu = FindResource(MarkupEditorMenuResourceKey) as TwoPartContextMenu;

                if (view is LineAnnotationView)
                    editorToolbar = (FrameworkElement)FindResource(LineEditorToolbarResourceKey);
                else if (view is ShapeAnnotationView)
                    editorToolbar = (FrameworkElement)FindResource(ShapeEditorToolbarResourceKey);
                else if (view is FreeTextEditor editor)
                {
                    // A new editor has no intent of its own yet, so the intent chosen by the last
                    // insert command is used.
                    string? editAnnotationIntent = editor.Intent;
                    if (editor.IsNewAnnotation)
                        editAnnotationIntent = mFreeTextIntent;

                    if (editAnnotationIntent == FreeTextTypeWriter)
                        editorToolbar = null;
                    // Free text editors leave here, before any menu is assigned, so the menu
                    // lookups above are not applied to them.
                    return;
                }
                else if (view is StampEditor)
                {
                    // Constant stamps get no toolbar. Other stamps get the stamp toolbar, and
                    // quick-signature stamps also use their own menu.
                    var sampEditorVM = view.DataContext as StampEditorViewModel;
                    if (sampEditorVM != null)
                    {
                        if (sampEditorVM.IsConstantStamp)
                            editorToolbar = null;
                        else
                        {
                            editorToolbar = (FrameworkElement)FindResource(StampEditorToolbarResourceKey);

                            if (sampEditorVM.IsQuickSignatureStamp)
                            {
                                menu = (TwoPartContextMenu)FindResource(QuickSignatureContextMenu);
                            }
                        }
                    }
                }
                else if (view is FileAttachmentView)
                {
                    // Attachments keep the generic toolbar but use the attachment menu with its
                    // open and save items.
                    menu = (TwoPartContextMenu)FindResource(FileAttachEditorContextMenu);
                }
                else if (view.AnnotationType == typeof(InkAnnotation))
                    editorToolbar = (FrameworkElement)FindResource(InkEditorToolbarResourceKey);
                else if ((view.AnnotationType == typeof(HighlightAnnotation)) || (view.AnnotationType == typeof(UnderlineAnnotation)) || (view.AnnotationType == typeof(StrikeOutAnnotation)))
                {
                    // Text markup (highlight, underline, strikeout) uses the highlight menu with
                    // the generic toolbar.
                    menu = (TwoPartContextMenu)FindResource(HighlightEditorMenuResourceKey);
                }

                // Menus come from resources and may be shared between views, so the toolbar part
                // is switched to this view's toolbar, or to none, before the menu is attached.
                if (menu != null && menu.AdditionalPart != editorToolbar)
                {
                    menu.AdditionalPart = editorToolbar;
                }

                ContextPopupService.SetContextMenu(view, menu);
            }
            else if (view is LinkAnnotationView)
            {
                // Links and widget edit views get fixed menus without a toolbar part.
                var menu = (TwoPartContextMenu)FindResource(LinkContextMenu);
                ContextPopupService.SetContextMenu(view, menu);
            }
            else if (view is WidgetEditView)
            {
                var menu = (TwoPartContextMenu)FindResource(WidgetEditContextMenu);
                ContextPopupService.SetContextMenu(view, menu);
            }
        }

        /// <summary>
        /// Runs when a view is created. Text and combo fields get the field menu, signature fields
        /// get a signed or unsigned menu, and other form widgets have their context popup disabled.
        /// Views in form-editing mode (WidgetEditView) are skipped here.
        /// </summary>
        private void BindWidgetContextMenus(AnnotationView view)
        {
            if (view is WidgetView && view is not WidgetEditView)
            {
                if (view is TextWidget || view is ComboWidget)
                {
                    var menu = (ContextMenu)FindResource(WidgetMenuResourceKey);
                    ContextPopupService.SetContextMenu(view, menu);
                }
                else if (view is SignatureWidget signatureWidget)
                {
                    BindSignatureWidgetContextMenu(signatureWidget);
                }
                else
                    ContextPopupService.SetIsEnabled(view, false);
            }
        }

        /// <summary>
        /// Picks the menu by whether the field already holds a signature. OnAnnotationEndEditing
        /// calls it again, so the menu follows a field that was signed or cleared while editing.
        /// </summary>
        private void BindSignatureWidgetContextMenu(SignatureWidget signatureWidget)
        {
            TwoPartContextMenu? menu;
            if (signatureWidget.Signature == null)
            {
                menu = (TwoPartContextMenu)FindResource(DigitalSignatureUnsignedMenuResourceKey);

                ContextPopupService.SetContextMenu(signatureWidget, menu);
            }
            else
            {
                menu = (TwoPartContextMenu)FindResource(DigitalSignatureSignedMenuResourceKey);
                ContextPopupService.SetContextMenu(signatureWidget, menu);
            }
        }

        /// <summary>
        /// Keeps Model.HighlightColor in step with the color chosen in a highlight editor.
        /// </summary>
        protected void OnHighlightPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == AnnotationEditorViewModel.ColorPropertyName)
                Model.HighlightColor = (sender as AnnotationEditorViewModel)!.Color;
        }

        /// <summary>
        /// Copies the document's modified flag to Model before base closing runs, so the base logic
        /// sees the current state.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (Document != null)
            {
                DocumentView.Focus();

                Model.IsModified = Document.IsModified;
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Undo needs a document with history and no running view operation; an open annotation
        /// editor does not block it.
        /// </summary>
        protected virtual void CanUndo(object sender, CanExecuteRoutedEventArgs args)
        {
            args.Handled = true;
            args.CanExecute = Document != null
                && !DocumentView.HasOperationInProgress
                && Document.CanUndo;
        }

        /// <summary>
        /// Redo is also blocked while an annotation view is active.
        /// </summary>
        protected void CanRedo(object sender, CanExecuteRoutedEventArgs args)
        {
            args.Handled = true;
            args.CanExecute = Document != null
                && !DocumentView.HasOperationInProgress
                && DocumentView.ActiveAnnotationView == null
                && Document.CanRedo;
        }

        /// <summary>
        /// Closes the active editor before undoing, so the editor does not hold on to an object the
        /// undo changes. Errors go to PDFApplication.HandleError instead of propagating.
        /// </summary>
        protected void OnUndo(object sender, ExecutedRoutedEventArgs args)
        {
            args.Handled = true;

            try
            {
                DocumentView.CloseActiveEditor();
                UpdateCursor();
                Document!.Undo();
            }
            catch (Exception e)
            {
                PDFApplication.HandleError(e, true);
            }
        }

        protected void OnRedo(object sender, ExecutedRoutedEventArgs args)
        {
            args.Handled = true;
            try
            {
                Document!.Redo();
            }
            catch (Exception e)
            {
                PDFApplication.HandleError(e, true);
            }
        }

        protected void CanExecuteDocumentCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Document != null;
            e.Handled = true;
        }

        /// <summary>
        /// Extract permission gates both extracting and snapshots, since both copy content out of
        /// the document.
        /// </summary>
        protected void CanExtractDocument(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Document != null && (Document.EffectivePermissions & Permissions.Extract) != 0;
            e.Handled = true;
        }

        protected void CanActivateSnapshotMode(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Document != null && (Document.EffectivePermissions & Permissions.Extract) != 0;
            e.Handled = true;
        }

        /// <summary>
        /// The parameter must be a DocumentViewInteractionMode, since the cast throws otherwise.
        /// Content and form editing need FormAdd and an idle view; every other mode is allowed once
        /// a document is open.
        /// </summary>
        protected void CanSetInteractionMode(object sender, CanExecuteRoutedEventArgs e)
        {
            var mode = (DocumentViewInteractionMode)e.Parameter;

            if (Document != null)
            {
                switch (mode)
                {
                    case DocumentViewInteractionMode.EditContent:
                    case DocumentViewInteractionMode.EditForm:
                        e.CanExecute = (Document.EffectivePermissions & Permissions.FormAdd) == Permissions.FormAdd && !DocumentView.HasOperationInProgress;
                        break;
                    default:
                        e.CanExecute = true;
                        break;
                }
            }
            else
                e.CanExecute = false;

            e.Handled = true;
        }


        protected void OnFitWidth(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.FitWidth();
        }

        protected void OnFitPage(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.FitPage();
        }

        /// <summary>
        /// Converts a view scale back to the model's zoom value through ModelToPdfZoomConverter
        /// before storing it in Model.Zoom.
        /// </summary>
        private void SetScale(double scale)
        {
            scale = (double)ModelToPdfZoomConverter.Converter.ConvertBack(scale, typeof(double), null, null!);

            Model.Zoom = scale;
        }

        /// <summary>
        /// One or two columns, with either page-by-page scrolling and fit-to-page, or continuous
        /// scrolling and fit-to-width.
        /// </summary>
        protected void OnSetViewMode(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            switch ((ViewMode)e.Parameter)
            {
                case ViewMode.SinglePage:
                    DocumentView.Columns = 1;
                    DocumentView.PageScrollMode = PDF.Controls.PageScrollMode.Enabled;
                    DocumentView.FitPage();
                    break;
                case ViewMode.Continuous:
                    DocumentView.Columns = 1;
                    DocumentView.PageScrollMode = PDF.Controls.PageScrollMode.Disabled;
                    DocumentView.FitWidth();
                    break;
                case ViewMode.TwoPages:
                    DocumentView.Columns = 2;
                    DocumentView.PageScrollMode = PDF.Controls.PageScrollMode.Enabled;
                    DocumentView.FitPage();
                    break;
                case ViewMode.TwoPagesContinuous:
                    DocumentView.Columns = 2;
                    DocumentView.PageScrollMode = PDF.Controls.PageScrollMode.Disabled;
                    DocumentView.FitWidth();
                    break;
            }
        }

        /// <summary>
        /// 100 is the model's zoom value for actual size.
        /// </summary>
        protected void OnResetZoom(object sender, ExecutedRoutedEventArgs e)
        {
            Model.Zoom = 100;
        }

        /// <summary>
        /// Sets CanExecute only when true; otherwise the event stays unhandled and routing
        /// continues with CanExecute false. A document is assumed whenever a selection exists.
        /// </summary>
        protected void CanInsertTextMarkup(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DocumentView.HasOperationInProgress
                && DocumentView.HasSelection
                && (Document!.EffectivePermissions & Permissions.FormFillIn) != 0)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        protected void CanHighlight(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!DocumentView.HasOperationInProgress
                && Document != null
                && (Document.EffectivePermissions & Permissions.FormFillIn) != 0)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Toggles area highlighting: when it is already active, TryHighlightArea does nothing and
        /// returns false, so insertion stops.
        /// </summary>
        protected void OnHighlightArea(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (!TryHighlightArea())
            {
                StopInsertingAnnotation();
            }   
        }

        /// <summary>
        /// The drop-down variant only turns the mode on and never toggles it off.
        /// </summary>
        protected void OnHighlightAreaDropDown(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            TryHighlightArea();
        }

        /// <summary>
        /// Switches to the preferred view mode first, which also removes any previous touch
        /// handler. It then records the rollback state and installs the area handler as the active
        /// layer.
        /// </summary>
        private bool TryHighlightArea()
        {
            bool highlighted = false;
            if (Model.SelectedAnnotation != Annotation.HighlightArea)
            {
                TrySetInteractionMode(mPreferredViewMode, true);

                mRollbackStateId = Document!.Document.CurrentStateId;

                var handler = new InsertHighlightAreaAnnotationHandler(DocumentView);

                SetTouchHandler(handler);

                Model.SelectedAnnotation = Annotation.HighlightArea;
                Model.IsInsertingAnnotation = true;
                highlighted = true;
            }

            return highlighted;
        }

        /// <summary>
        /// TryHighght always runs first and highlights any selection. Highlight mode turns on, or
        /// stays on, when there was a selection or the mode was already on. With no selection and
        /// the mode off, the view returns to the preferred view mode with the flag false.
        /// </summary>
        protected void OnHighlight(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (TryHighght() || Model.IsHighlightModeActivated)
            {
                SetInteractionMode(DocumentViewInteractionMode.SelectText, false);
                Model.IsHighlightModeActivated = true;
            }
            else
            {
                SetInteractionMode(mPreferredViewMode, true);
                Model.IsHighlightModeActivated = false;
            }
            // The highlight cursor shows only while highlight mode is on; null restores the view's
            // default cursor.
            DocumentView.Cursor = Model.IsHighlightModeActivated ? CursorUtils.EnsureCursor(ref mHighlightCursor, "Highlight.cur") : null;
        }

        /// <summary>
        /// Forces highlight mode on whether or not a selection was highlighted, and focuses the
        /// view so keys such as Escape reach it.
        /// </summary>
        protected void OnHighlightDropDown(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            TryHighght();
            SetInteractionMode(DocumentViewInteractionMode.SelectText, false);
            Model.IsHighlightModeActivated = true;
            DocumentView.Cursor = CursorUtils.EnsureCursor(ref mHighlightCursor, "Highlight.cur");
            DocumentView.Focus();
        }

        /// <summary>
        /// Highlights any current selection but leaves the interaction mode unchanged; only the
        /// cursor is refreshed from the flag.
        /// </summary>
        protected void OnHighlightOnly(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            TryHighght();
            DocumentView.Cursor = Model.IsHighlightModeActivated ? CursorUtils.EnsureCursor(ref mHighlightCursor, "Highlight.cur") : null;
        }

        /// <summary>
        /// Ends any annotation insertion, then highlights the selection if there is one; returns
        /// whether it did.
        /// </summary>
        private bool TryHighght()
        {
            bool highlighted = false;
            StopInsertingAnnotation();
            if (DocumentView.HasSelection)
            {
                Highlight();
                highlighted = true;
            }

            return highlighted;
        }

        /// <summary>
        /// Uses the stored default highlight color, or the fixed fallback color when none is
        /// stored. The task goes to SetRunningTask, with the string serving as the reason the
        /// window may not close while it runs.
        /// </summary>
        private void Highlight()
        {
            Color color = AnnotationEditorViewModel.GetDefultPropery(
                AnnotationEditorType.Highlight, AnnotationEditorViewModel.ColorPropertyName, (Color)ColorConverter.ConvertFromString("#FFEB3B"));

            SetRunningTask(DocumentView.HighlightSelection(color, Model.CurrentAuthor), "PDFMainWindow.Highlight");
        }

        /// <summary>
        /// Raised by the view when the text selection used for highlighting changes; the new
        /// selection is highlighted at once.
        /// </summary>
        private void DocumentView_HighlightSelectionChanged(object sender, System.EventArgs e)
        {
            Highlight();
        }

        /// <summary>
        /// Underline and strikeout share the generic editor's default color, with black as the
        /// fallback.
        /// </summary>
        protected void OnUnderline(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            var color = AnnotationEditorViewModel.GetDefultPropery(
                AnnotationEditorType.Generic, AnnotationEditorViewModel.ColorPropertyName, Colors.Black);

            SetRunningTask(DocumentView.UnderlineSelection(color, Model.CurrentAuthor), "PDFMainWindow.OnUnderline");
        }

        protected void OnStrikeout(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            var color = AnnotationEditorViewModel.GetDefultPropery(
                AnnotationEditorType.Generic, AnnotationEditorViewModel.ColorPropertyName, Colors.Black);

            SetRunningTask(DocumentView.StrikeoutSelection(color, Model.CurrentAuthor), "PDFMainWindow.OnStrikeout");
        }

        /// <summary>
        /// The active view is read before StopInsertingAnnotation, which can close the editor.
        /// </summary>
        protected void OnShowMarkupPopout(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            var view = DocumentView.ActiveAnnotationView as MarkupAnnotationView;
            StopInsertingAnnotation();
            ShowPopout(view!);
        }

        /// <summary>
        /// Saves the active editor's settings as defaults for new annotations. A highlight also
        /// updates Model's color, and any stamp preview is redrawn with the new defaults.
        /// </summary>
        protected void OnStoreDefaultProperties(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            var annotationView = DocumentView.ActiveAnnotationView as MarkupAnnotationView;
            var editorViewModel = annotationView!.DataContext as AnnotationEditorViewModel;
            editorViewModel?.StoreDefaultProperties();
            if (annotationView.AnnotationType == typeof(HighlightAnnotation))
            {
                Model.HighlightColor = editorViewModel!.Color;
            }
            UpdateStampHandler();
        }

        /// <summary>
        /// Modeless dialog owned by the window given as parameter, or by this window. mSearching
        /// stays set until the dialog starts closing.
        /// </summary>
        protected void OnFind(object sender, ExecutedRoutedEventArgs e)
        {
            if (mSearching)
                return;

            var dialog = new FindDialog(DocumentView);
            dialog.Owner = e.Parameter as Window ?? this;
            dialog.ShowInTaskbar = false;
            dialog.Show();
            dialog.Closing += OnFindDialogClosing;
            mSearching = true;
        }

        protected void CanExecuteSearch(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Document != null && !mSearching;
            e.Handled = true;
        }

        /// <summary>
        /// Clears the search flag and returns focus to the dialog's owner.
        /// </summary>
        protected void OnFindDialogClosing(object sender, System.EventArgs e)
        {
            mSearching = false;
            (sender as FindDialog)?.Owner?.Activate();
        }

        /// <summary>
        /// Inserts and focuses the annotation at a fixed point. The embedInPage argument is not
        /// read here.
        /// </summary>
        private void InsertAnnotation<T>(Point point, bool embedInPage = false)
            where T : MarkupAnnotation
        {
            DocumentView.InsertAnnotation<T>(point).Focus();
        }

        /// <summary>
        /// Starts interactive insertion of annotation type T. It switches to the preferred view
        /// mode, records whether the result will be embedded, picks a type-specific cursor and
        /// subscribes to the editor's Close event so insertion state is reset.
        /// </summary>
        private void InsertAnnotation<T>(AnnotationInsertionFlags mode = AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor)
            where T : MarkupAnnotation
        {
            TrySetInteractionMode(mPreferredViewMode, true);

            // This flag drives the one-time fill-and-sign banderol shown after the first embedded
            // annotation is placed.
            Model.HasAnnotationsForEmbedding = (mode & AnnotationInsertionFlags.EmbedInPage) == AnnotationInsertionFlags.EmbedInPage;

            Cursor cursor;

            if (typeof(T).IsEquivalentTo(typeof(FreeTextAnnotation)))
            {
                cursor = CursorUtils.EnsureCursor(ref mInsertTextBoxCursor, "InsertTextBox.cur");
            }
            else if (typeof(T).IsEquivalentTo(typeof(TextAnnotation)))
            {
                cursor = CursorUtils.EnsureCursor(ref mInsertNoteCursor, "InsertNote.cur");
            }
            else if (typeof(T).IsEquivalentTo(typeof(FileAttachmentAnnotation)))
            {
                cursor = CursorUtils.EnsureCursor(ref mInsertAttachmentCursor, "PinCursor.cur");
            }
            else if (typeof(T).IsEquivalentTo(typeof(StampAnnotation)))
            {
                // Stamps hide the system cursor; InsertStampTouchHandler draws a preview of the
                // stamp in its place. If the handler cannot be created, the error is logged and the
                // fallback cursor is shown instead.
                cursor = System.Windows.Input.Cursors.None;

                // The stamp editor starts with no visible cursor, and the stamp preview layer is
                // created after it.
                DocumentView.InsertAnnotation<T>(cursor, mode).Close += OnMarkupBoundingBoxeEditorClose;
                UpdateCursor();

                try
                {
                    CreateStampTouchHandler(mode);
                }
                catch (Exception ex)
                {
                    // The failure is logged under "INSERT_STAMP" and the free-draw cursor replaces
                    // the hidden one, so the pointer stays visible.
                    Log.WriteDebug("INSERT_STAMP", ex.Message);
                    cursor = PDF.Controls.Cursors.FreeDraw;
                    DocumentView.Cursor = cursor;
                }
                return;
            }
            else
                cursor = PDF.Controls.Cursors.FreeDraw;

            var editor = DocumentView.InsertAnnotation<T>(cursor, mode);

            editor.Close += OnMarkupBoundingBoxeEditorClose;

            UpdateCursor();
        }

        /// <summary>
        /// Runs once per editor: it unsubscribes itself, removes a stamp preview layer if one is
        /// active and ends the insertion flag on the model.
        /// </summary>
        protected void OnMarkupBoundingBoxeEditorClose(object? sender, EventArgs e)
        {
            (sender as AnnotationBoundingBoxEditor)!.Close -= OnMarkupBoundingBoxeEditorClose;

            if (TouchHandler is InsertStampTouchHandler)
                SetTouchHandler(null);

            if (Model != null)
                Model.IsInsertingAnnotation = false;
        }

        /// <summary>
        /// Renders the pending stamp as a cursor sized to the on-screen zoom and monitor DPI. A
        /// custom stamp uses its stored default size when there is one. For example, a 200×100
        /// drawing at zoom 150 and 144 DPI becomes 200×1.5×1.5 = 450 by 225.
        /// </summary>
        private Cursor? CreateStampCursor()
        {
            int dpi = DisplayUtils.Dpi;

            if (CustomStamp != null)
            {
                var previewHost = new DrawingHost()
                {
                    Drawing = SignatureViewModel.UpdateDrawingCursor(CustomStamp.Drawing),
                    Strech = true,
                };

                if (!StampEditorViewModel.GetStampDefaultSize(CustomStamp.Id, out Size size))
                    size = previewHost.Drawing.Bounds.Size;

                size.Width *= Model.Zoom / 100 * dpi / 96;
                size.Height *= Model.Zoom / 100 * dpi / 96;

                return CursorUtils.CreateCursor(previewHost, size);
            }
            else if (StampName != null)
            {
                var previewHost = new DrawingHost()
                {
                    Drawing = RubberStampFactory.Create(StampName),
                    Strech = true,
                };

                double width = previewHost.Drawing.Bounds.Width * Model.Zoom / 100 * dpi / 96;
                double height = previewHost.Drawing.Bounds.Height * Model.Zoom / 100 * dpi / 96;

                return CursorUtils.CreateCursor(previewHost, new Size(width, height));
            }

            return null;
        }

        /// <summary>
        /// Refreshes the stamp preview from the custom drawing, or from StampName when there is no
        /// custom stamp, scaled by Zoom/100. StampName must be set whenever CustomStamp is null
        /// while a stamp handler exists.
        /// </summary>
        private void UpdateStampHandler()
        {
            var insertStampTouchHandler = TouchHandler as InsertStampTouchHandler;

            if (insertStampTouchHandler == null)
                return;

            Drawing drawing;
            Size size;

            if (CustomStamp != null)
            {
                drawing = SignatureViewModel.UpdateDrawingCursor(CustomStamp.Drawing);

                if (!StampEditorViewModel.GetStampDefaultSize(CustomStamp.Id, out size))
                    size = drawing.Bounds.Size;
            }
            else
            {
                drawing = RubberStampFactory.Create(StampName!);
                size = drawing.Bounds.Size;
            }

            insertStampTouchHandler.SetStamp(drawing, size, Model.Zoom / 100);
        }

        /// <summary>
        /// Creates the preview layer, makes it the active touch handler and then loads the current
        /// stamp into it; this order is needed because UpdateStampHandler reads TouchHandler.
        /// </summary>
        private void CreateStampTouchHandler(AnnotationInsertionFlags mode)
        {
            InsertStampTouchHandler stampHandler = InsertStampTouchHandler.Create(DocumentView, mode);
            SetTouchHandler(stampHandler);
            UpdateStampHandler();
        }

        /// <summary>
        /// Opens the editor for an annotation named by page and annotation id, as sent from the
        /// comments list. It returns early only when both ids are invalid, and errors such as an
        /// unknown page go to HandleError.
        /// </summary>
        protected void OnEditComment(object sender, ExecutedRoutedEventArgs e)
        {
            var props = e.Parameter as AnnotationProperties;

            if (!props!.PageId.IsValid() && !props.AnnotationId.IsValid())
                return;

            try
            {
                int pageNumber = Document!.GetPageNumber(props.PageId);
                DocumentView.EditAnnotation(pageNumber, props.AnnotationId);
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
                return;
            }
        }

        /// <summary>
        /// Toggles freehand drawing tracked as FreeDrawEmbeded; InsertFreeDraw reads the parameter
        /// for the embedding flag.
        /// </summary>
        protected void OnInsertFreeDrawEmbeded(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
    
            if (Model.SelectedAnnotation != Annotation.FreeDrawEmbeded)
            {
                InsertFreeDraw(e);
                Model.SelectedAnnotation = Annotation.FreeDrawEmbeded;
            }
            else
                StopInsertingAnnotation();
        }

        protected void OnInsertFreeDraw(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation != Annotation.FreeDraw)
            {
                InsertFreeDraw(e);
                Model.SelectedAnnotation = Annotation.FreeDraw;
            }
            else
                StopInsertingAnnotation();
        }

        /// <summary>
        /// Freehand drawing uses an interactive editor without a persistent menu, and it is
        /// embedded only when the parameter carries EmbedInPage.
        /// </summary>
        private void InsertFreeDraw(ExecutedRoutedEventArgs e)
        {
            Model.LastUsedDrawCommandId = "FreeDraw";

            AnnotationInsertionFlags mode = AnnotationInsertionFlags.InteractiveEditor;

            if (e.Parameter is InsertAnnotationMode && ((InsertAnnotationMode)e.Parameter & InsertAnnotationMode.EmbedInPage) == InsertAnnotationMode.EmbedInPage)
                mode |= AnnotationInsertionFlags.EmbedInPage;

            InsertAnnotation<InkAnnotation>(mode);
        }

        /// <summary>
        /// Swaps the view's context menu between the text-selection menu and the plain view menu.
        /// </summary>
        protected void OnSelectionChanged(object? sender, EventArgs e)
        {
            UpdateDocumentviewContextMenu();
        }

        /// <summary>
        /// Creates a pdf from the specified image files.
        /// </summary>
        /// <param name="sourceFiles"></param>
        /// <param name="horizontalDpi"></param>
        /// <param name="verticalDpi"></param>
        /// <returns>true if the file was created, false otherwise</returns>
        public virtual async Task<bool> CreateFromImages(IEnumerable<string> sourceFiles, double horizontalDpi, double verticalDpi)
        {
            // The base implementation completes at once and returns false without creating
            // anything.
            await Task.CompletedTask;

            return false;
        }

        public virtual async Task<bool> CreateFromClipboard()
        {
            await Task.CompletedTask;

            return false;
        }

        public virtual async Task<bool> CreateWithBlankPage(double width, double height)
        {
            await Task.CompletedTask;

            return false;
        }

        /// <summary>
        /// Chosen by whether text is selected in the view at the moment of the call.
        /// </summary>
        protected virtual void UpdateDocumentviewContextMenu()
        {
            if (DocumentView.HasSelection)
                ContextPopupService.SetContextMenu(DocumentView, (ContextMenu)FindResource(TextSelectionContextMenu));
            else
                ContextPopupService.SetContextMenu(DocumentView, (ContextMenu)FindResource(DocumentViewContextMenu));
        }

        /// <summary>
        /// Sets the process-wide ElementSelection pens, resize handle and rotation handle used by
        /// every document view. For example, a Thumb_Size of 10 gives a filled handle of radius 5
        /// inside a 1-pixel ring of radius 6.
        /// </summary>
        private void InitializeEditingElements()
        {
            var fillColor = (Brush)Application.Current.FindResource("ShapeEditFrameFillColor");
            var lineColor = (Brush)Application.Current.FindResource("ShapeEditFrameStrokeColor");
            var resizerBorderColor = (Brush)Application.Current.FindResource("ShapeEditResizerBorderColor");
            double elementOffset = (double)Application.Current.FindResource("Thumb_Size") / 2;

            float lineWidth = 1;
            float borderWidth = 1;

            var offset = elementOffset + borderWidth;

            PDF.Controls.ElementSelection.PrimaryPen = new Pen(fillColor, lineWidth);
            PDF.Controls.ElementSelection.SecondaryPen = new Pen(lineColor, lineWidth);
            PDF.Controls.ElementSelection.HighlightPen = new Pen(fillColor, lineWidth);

            var resizingElement = new EllipseGeometry(new Point(0, 0), elementOffset, elementOffset);
            var resizingFrame = new EllipseGeometry(new Point(0, 0), offset, offset);

            var drawing = new DrawingGroup();

            drawing.Children.Add(new GeometryDrawing(null, new Pen(resizerBorderColor, 1), resizingFrame));
            drawing.Children.Add(new GeometryDrawing(fillColor, new Pen(lineColor, 2), resizingElement));

            PDF.Controls.ElementSelection.ResizingHandle = drawing;

            // Initializing rotation handle
            var imageSource = DpiAwareImageTools.LoadImage("RotationHandle", "png");

            if (imageSource != null)
                PDF.Controls.ElementSelection.RotationHandle = new ImageDrawing(imageSource, new Rect(0, 0, imageSource.Width, imageSource.Height));

            Cursor? rotationCursor = null;

            // Loads the rotation cursor into a local variable and publishes it through
            // PDF.Controls.Cursors.Rotation.
            CursorUtils.EnsureCursor(ref rotationCursor, "RotationHandle.cur");

            PDF.Controls.Cursors.Rotation = rotationCursor;
        }

        /// <summary>
        /// A modified document is first saved as a copy into the model's temp folder, so the
        /// converter reads current content; an unmodified one is converted from its local file. The
        /// temporary copy is removed in finally, and errors while removing it are ignored.
        /// </summary>
        private async Task<ConvertDialogResult?> Convert(string fileName, IReadOnlyCollection<string>? languages, bool useOcr, string? targetFormat, SaveAsCloudFileParameters? cloudParameters)
        {
            string? tempFilePath = null;
            try
            {
                if (Model.IsModified)
                {
                    tempFilePath = Model.TempDir + "\\copy.pdf";
                    Task saveCopyTask = Document!.SaveCopyAsync(tempFilePath, CancellationToken.None);

                    // The save task is registered as a running task, with a localized failure
                    // message naming the current file.
                    SetRunningTask(saveCopyTask, "PDFMainWindow.Convert", "SaveFailedError", base.ViewModel.Document.CurrentFile.FileName);

                    await saveCopyTask;
                }

                var result =  await new PDFCommon.DialogServices.PdfDialogService()
                    .ShowConvertDialog(new ConvertDialogParameters(tempFilePath ?? Model.LocalFilePath, fileName, languages, Document!.Pages.Count, useOcr, targetFormat, cloudParameters));
                return result;
            }
            finally
            {
                if (tempFilePath != null)
                {
                    try
                    {
                        if (File.Exists(tempFilePath))
                            File.Delete(tempFilePath);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

        }

        /// <summary>
        /// Virtual formats, so a derived window can export to another Word or Excel extension.
        /// </summary>
        protected virtual string GetExportToWordFormat() => "docx";

        protected virtual string GetExportToExcelFormat() => "xlsx";

        protected void OnExportToWord(object sender, ExecutedRoutedEventArgs e)
        {
           // The handler does not await the export; the task is passed to Forget along with the
           // resolved ILogger.
           OnExport("Export To Word", GetExportToWordFormat(), Modules.Documents, showConvertOptionsDialog: true).Forget(ServiceLocator.Current.GetInstance<ILogger>());
        }

        protected void OnExportToExcel(object sender, ExecutedRoutedEventArgs e)
        {
            OnExport("Export To Excel", GetExportToExcelFormat(), Modules.Sheets, showConvertOptionsDialog: true).Forget(ServiceLocator.Current.GetInstance<ILogger>());
        }

        protected void OnExportToEPub(object sender, ExecutedRoutedEventArgs e)
        {
            OnExport("Export To ePub", "epub", showConvertOptionsDialog: false).Forget(ServiceLocator.Current.GetInstance<ILogger>());
        }

        protected void OnExportToPowerpoint(object sender, ExecutedRoutedEventArgs e)
        {
            // PowerPoint export allows at most 100 pages and does not show the conversion options
            // dialog.
            OnExport("Export to PowerPoint", "pptx", Modules.Slides, 100).Forget(ServiceLocator.Current.GetInstance<ILogger>());
        }

        /// <summary>
        /// Refuses password-protected documents and documents over maxPages. It can ask for OCR
        /// options, asks where to save, runs Convert and opens the result in moduleToOpenIn when it
        /// was saved locally.
        /// </summary>
        protected async Task OnExport(string feature, string targetFileExtension, Modules? moduleToOpenIn = null, int? maxPages = null, bool showConvertOptionsDialog = false, string? targetFormat = null)
        {
            if (Document!.Document.RequiresPassword)
            {
                GaldeTix.Show(LocalizersRegistry.Localize("ProtectedPDFExportIsNotSupported"), LocalizersRegistry.Localize("PDFExportDialogTitle"));
            }
            else if (Document.Pages.Count > maxPages)
            {
                // With a null maxPages the lifted comparison is false, so no page limit applies;
                // with 120 pages and a limit of 100 the message is shown.
                GaldeTix.Show(LocalizersRegistry.Localize("ExportedFileIsTooLongMessage"), LocalizersRegistry.Localize("ExportedFileIsTooLongTitle"));
            }
            else
            {
                ConvertOptionsResult? convertOptionsResult;
                if (showConvertOptionsDialog)
                {
                    // A null result means the options dialog was dismissed, and the export stops.
                    convertOptionsResult = new PDFCommon.DialogServices.PdfDialogService()
                        .ShowSelectConvertOptionsDialog(new SelectConvertOptionsDialogParameters(feature, Document.Pages.Count, MiraLor.Utils.Products.ProductIdentifier.IsPdfEditor));

                    if (convertOptionsResult == null)
                        return;

                    // Limited OCR switches the target to the older format by trimming the trailing
                    // 'x': "docx" becomes "doc" and "xlsx" becomes "xls".
                    if (convertOptionsResult.LimitedOcrEnabled && (targetFileExtension == "docx" || targetFileExtension == "xlsx"))
                        targetFileExtension = targetFileExtension.TrimEnd('x');
                }
                else
                {
                    // Without the dialog, the export runs with OCR off and no language list.
                    convertOptionsResult = new ConvertOptionsResult(false, null, false);
                }

                // For "Report.pdf" exported as docx, this yields "Report.docx". With a
                // targetFormat it yields "Report-" followed by that format.
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(PDFApplication.ActivePdfDocumentViewModel.CurrentFile.FileName) + (targetFormat == null ? $".{targetFileExtension}" : $"-{targetFormat}");
                // The filter key is built from the uppercased format, for example
                // "SaveFileDialogFilterDOCX".
                ConvertSaveExtensionKey saveExtensionKey = new ConvertSaveExtensionKey("SaveFileDialogFilter" + (targetFormat ?? targetFileExtension).ToUpper());

                string? localFilePath = null;
                SaveAsCloudFileParameters? cloudParameters = null;
                // TryGetFilePath fills either a local path or cloud save parameters; false means
                // the user cancelled, so nothing is converted.
                if (new FileSaver(this, fileTransfer).TryGetFilePath(ref localFilePath, ref cloudParameters,
                    new SaveAsDialogParameters(fileNameWithoutExtension, saveExtensionKey)))
                {
                    try
                    {
                        var convertDialogResult = await Convert(localFilePath!, convertOptionsResult.SelectedLanguages, convertOptionsResult.OcrEnabled, targetFormat, cloudParameters);
                        // No result: the conversion has shown its notice (no connection, the account service's error).
                        if (convertDialogResult == null)
                            return;
                        // A cloud result is reported by its cloud file name, and a local one by
                        // the converted file's path.
                        string resultFileName = convertDialogResult!.CloudParameters != null ? convertDialogResult.CloudParameters.FileName : convertDialogResult.ConvertedFilePath;
                        bool savedInCloud = convertDialogResult.CloudParameters != null;
                        OnConvertCompleted(resultFileName, moduleToOpenIn, savedInCloud);
                    }
                    catch (OperationCanceledException)
                    {
                        // do nothing
                    }
                    catch (Exception)
                    {
                        GaldeTix.Show(LocalizersRegistry.Localize("DocumentConversionError"), LocalizersRegistry.Localize("ErrorTitle"));
                    }
                }
            }

        }

        /// <summary>
        /// Only local results open in another module; cloud saves and exports with no target module
        /// stop here.
        /// </summary>
        protected virtual void OnConvertCompleted(string fileName, Modules? moduleToOpenIn, bool savedInCloud)
        {
            if (moduleToOpenIn.HasValue && !savedInCloud)
            {
                MiraLor.InstanceRunner.Runner.OpenLocalFile(fileName, moduleToOpenIn.Value);
            }
        }

        /// <summary>
        /// Any annotation being inserted is closed before the mode switch, so the editor does not
        /// stay open in the new mode.
        /// </summary>
        protected void OnSetInteractionMode(object sender, ExecutedRoutedEventArgs e)
        {
            if (DocumentView.IsInsertingAnnotation)
                DocumentView.CloseActiveEditor();
            var mode = (DocumentViewInteractionMode)e.Parameter;

            TrySetInteractionMode(mode, true);
        }

        /// <summary>
        /// Recomputes whether an insertion is running, from the view or the touch handler. It
        /// leaves the cursor alone during insertion or highlight mode, and otherwise shows an open
        /// or closed hand in scroll mode, or the default cursor.
        /// </summary>
        private void UpdateCursor()
        {
            if (Model == null)
                return;

            Model.IsInsertingAnnotation = DocumentView.IsInsertingAnnotation || IsTouchHandlerInsertingAnnotation();

            if (Model.IsInsertingAnnotation)
                return;

            if (Model.IsHighlightModeActivated)
                return;

            if (Model.InteractionMode == DocumentViewInteractionMode.Scroll)
            {
                if (Mouse.LeftButton == MouseButtonState.Released)
                    DocumentView.Cursor = CursorUtils.EnsureCursor(ref mOpenHandCursor, "OpenHand.cur");
                else
                    DocumentView.Cursor = CursorUtils.EnsureCursor(ref mClosedHandCursor, "ClosedHand.cur");
            }
            else
                DocumentView.Cursor = null;
        }

        private bool IsTouchHandlerInsertingAnnotation()
        {
            var touchHandler = TouchHandler as ITouchHandler;

            return touchHandler?.IsInsertingAnnotation ?? false;
        }

        /// <summary>
        /// Refreshed on both button edges, so scroll mode switches between the open and closed hand
        /// as the button is pressed and released.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            UpdateCursor();
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            UpdateCursor();
            base.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Closing this window deletes the extracted attachment storage and shuts the whole
        /// application down.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            AttachmentsStorage.Delete();

            Application.Current.Shutdown();
        }

        protected override string[] DragDropFileOpenExtensions => new string[] { ".pdf" };

        /// <summary>The PDF programs' file menus have no New page.</summary>
        protected override bool HasNewFileMenuPage => false;

        /// <summary>
        /// Read mode is closed before the base print flow opens the file menu's print page.
        /// </summary>
        protected override void FileMenuPrintExecuted(object sender, EventArgs args)
        {
            messenger.GetEvent<ReadModeClosedEvent>().Publish();

            base.FileMenuPrintExecuted(sender, args);
        }

        /// <summary>
        /// Snapshot mode replaces any current layer, turns highlight mode off and clears the
        /// selected tool. The handler removes itself when the snapshot is done.
        /// </summary>
        private void ActivateSnapshotMode()
        {
            var handler = new SnapshotTouchHandler();

            SetTouchHandler(handler);

            Model.IsHighlightModeActivated = false;
            Model.IsSnapshotModeActivated = true;
            Model.SelectedAnnotation = Annotation.None;

            UpdateCursor();

            handler.SnapshotCompleted += SnapshotCompleted;
        }

        /// <summary>
        /// One-shot: it unsubscribes, removes the snapshot layer and clears the model's snapshot
        /// flag.
        /// </summary>
        private void SnapshotCompleted(object? sender, EventArgs e)
        {
            ((SnapshotTouchHandler)sender!).SnapshotCompleted -= SnapshotCompleted;

            SetTouchHandler(null);
            Model.IsSnapshotModeActivated = false;
        }

        /// <summary>
        /// Sets DocumentView.InteractionMode.
        /// Where mode is TextSelection or EditMode and permanent is true, sets the mode as a preferred mode.
        /// </summary>
        protected bool TrySetInteractionMode(DocumentViewInteractionMode mode, bool permanent = true)
        {
            // Edit modes require premium mode; otherwise the locked-feature dialog for "Edit PDF"
            // is offered and the current mode stays, with false returned.
            if (mode.IsEdit() && !MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremium)
            {
                Model.IsSnapshotModeActivated = true;
                Model.IsSnapshotModeActivated = false;

                EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded("Edit PDF");
                return false;
            }
            SetInteractionMode(mode, permanent);
            return true;
        }

        /// <summary>
        /// Sets DocumentView.InteractionMode.
        /// Where mode is TextSelection or EditMode and permanent is true, sets the mode as a preferred mode.
        /// </summary>
        protected virtual void SetInteractionMode(DocumentViewInteractionMode mode, bool permanent = true)
        {
            // Removes any touch handler and turns highlight mode off before changing the mode.
            // Only permanent switches update the remembered modes: Space-to-scroll passes false,
            // so releasing Space can return to the mode used before.
            SetTouchHandler(null);
            Model.IsHighlightModeActivated = false;
            Model.InteractionMode = mode;

            if (permanent)
            {
                if (mode.IsEditThatCanBePreferred())
                    preferredEditMode = mode;
                else if (mode.IsView())
                {
                    mPreferredViewMode = mode;
                    Model.PreferredInteractionMode = mPreferredViewMode;
                }
            }

            UpdateCursor();
            UpdateDocumentviewContextMenu();
        }

        /// <summary>
        /// Prepares an annotation view that has started editing. It builds its editor view model,
        /// binds menus and alignment guides, handles per-type setup for new annotations, wires the
        /// stamp preview and sets the selection border.
        /// </summary>
        protected virtual void OnAnnotationBeginEditing(object? sender, AnnotationViewEventArgs args)
        {
            Utils.Analytics.SelectObject(args.View);

            if (args.View is MarkupAnnotationView markupView)
            {
                ManageAligmentGuides(markupView);

                CommentsView!.ActiveAnnotationView = markupView;

                Model.AttachmentsSideBarVM?.SelectAttachment(markupView.PageId, markupView.AnnotationId);

                Model.HasActiveAnnotationView = true;

                // The view model must exist before menus are bound, because the menu's toolbar is
                // enabled only while the annotation is neither read-only nor locked.
                var vm = (MarkupEditorViewModel)CreateAnnotationEditorViewModel(markupView);

                BindAnnotationContextViews(markupView);

                if (ContextPopupService.GetContextMenu(markupView) is TwoPartContextMenu menu && menu.AdditionalPart != null)
                {
                    var multiBinding = new MultiBinding
                    {
                        Bindings =
                    {
                        new Binding("IsReadOnly")
                            {Source = vm, Converter = new BooleanToInvertBooleanConverter()},
                        new Binding("IsLocked")
                            {Source = vm, Converter = new BooleanToInvertBooleanConverter()}
                    },
                        Converter = new BooleanAggregateMultiConverter()
                    };
                    menu.AdditionalPart.SetBinding(IsEnabledProperty, multiBinding);
                }

                markupView.DataContext = vm;

                // New annotations start from default properties and the current author as title.
                if (markupView.IsNewAnnotation)
                {
                    vm.ResetProperties();

                    markupView.Title = Model.CurrentAuthor;

                    NotifyActiveAnnotationChanged();

                    // Freehand drawings need none of the later setup, not even a cursor refresh.
                    if (markupView.AnnotationType == typeof(InkAnnotation))
                        return;

                    UpdateCursor();

                    if (markupView.AnnotationType == typeof(TextAnnotation))
                    {
                        ShowPopout(markupView);
                    }
                    else if (markupView is FreeTextEditor editor)
                    {

                        // A date text box is filled with today's date in short format at creation.
                        if (mFreeTextType == FreeTextType.Date)
                        {
                            editor.SetContent(DateTime.Now.ToShortDateString());
                        }
                        // Typewriter text has no border or color and is deleted automatically if
                        // left empty.
                        if (mFreeTextIntent == FreeTextTypeWriter)
                        {
                            editor.BorderWidth = 0;
                            editor.Color = default;
                            editor.DeleteEmptyAnnotation = true;
                        }
                    }
                    else if (vm is StampEditorViewModel stampVm)
                    {
                        // In non-premium mode each new quick signature increments the stored count
                        // that IsQuickSignLocked checks.
                        if (stampVm.IsQuickSignatureStamp && !MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremium)
                            SaveSignaturesCountToSettings();
                    }
                }

                // Check and X stamps store their size as the new default whenever it changes.
                if (markupView is StampEditor)
                {
                    if (((StampEditorViewModel)vm).IsCheckOrXStamp)
                        markupView.SizeChanged += OnStampSizeChanged;

                    if (TouchHandler is InsertStampTouchHandler stampHandler)
                    {
                        // A persistent-menu insertion ends the preview once the stamp is placed.
                        // Otherwise the preview keeps running and follows the editor's color,
                        // opacity and border width.
                        if ((stampHandler.InsertionFlags & AnnotationInsertionFlags.PersistentContextMenu) != 0)
                            SetTouchHandler(null);
                        else
                           ((StampEditorViewModel)vm).PropertyChanged += OnStampEditorPropertyChanged;
                    }
                    else
                        ((StampEditorViewModel)vm).PropertyChanged -= OnStampEditorPropertyChanged;
                }

                // Lines get a border fitted to their endpoints; other markup gets the resizable or
                // fixed frame.
                if (markupView is LineAnnotationView line)
                    line.Border = new AnnotationBorders.LineAnnotationBorder(line);
                else
                    markupView.Border = markupView.IsAnnotationResizable
                        ? AnnotationBorders.Borders.ShapeAnnotationBorder
                        : AnnotationBorders.Borders.AnnotationBorder;
            }
            else if (args.View is WidgetEditView widgetView)
            {
                // A newly placed form field ends the insertion that created it.
                widgetView.Border = AnnotationBorders.Borders.ShapeAnnotationBorder;

                if (widgetView.IsNewAnnotation)
                {
                    SetTouchHandler(null);
                    Model.IsInsertingAnnotation = false;
                }
                BindAnnotationContextViews(widgetView);

                ManageAligmentGuides(widgetView);
            }
            else if (args.View is WidgetView)
            {
                args.View.Border = AnnotationBorders.Borders.WidgetBorder;

                // In form-editing mode, a resizable widget gets the resizable frame instead of the
                // plain widget border.
                if (DocumentView.InteractionMode == DocumentViewInteractionMode.EditForm)
                    if (args.View.IsAnnotationResizable)
                        args.View.Border = AnnotationBorders.Borders.ShapeAnnotationBorder;

                if (args.View is SignatureWidget && args.View.IsNewAnnotation)
                {
                    SetTouchHandler(null);
                    // A newly placed signature field starts signing after the current event has
                    // finished.
                    Dispatcher.BeginInvoke(new System.Action(() => Sign((SignatureWidget)args.View)));
                }
            }
            else if (args.View is LinkAnnotationView)
            {
                BindAnnotationContextViews(args.View);
            }
        }

        /// <summary>
        /// Adds one alignment-guides behavior when the setting is on and removes such behaviors
        /// when it is off; any exception while changing the collection is ignored.
        /// </summary>
        private void ManageAligmentGuides<T>(T element) where T : AnnotationView
        {
            var behaviors = Interaction.GetBehaviors(element);

            try
            {
                if (SettingsHelper.IsAlignmentGuidesOn)
                {
                    if (!behaviors.Any(b => b is AlignmentGuidesBehavior<T>))
                    {
                        behaviors.Add(new AlignmentGuidesBehavior<T>());
                    }
                }
                else
                {
                    foreach (var item in behaviors.Where(b => b is AlignmentGuidesBehavior<T>))
                    {
                        behaviors.Remove(item);
                    }
                }
            }
            catch { }
        }

        private void SaveSignaturesCountToSettings()
        {
            SettingsHelper.IncrementSignaturesCount();
        }

        /// <summary>
        /// Redraws the preview only for color, opacity and border width changes, and only while a
        /// stamp preview is active.
        /// </summary>
        protected void OnStampEditorPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (TouchHandler is not InsertStampTouchHandler)
                return;

            if (e.PropertyName == AnnotationEditorViewModel.ColorPropertyName
                || e.PropertyName == MarkupEditorViewModel.OpacityPropertyName
                || e.PropertyName == AnnotationEditorViewModel.BorderWidthPropertyName)
            {
                UpdateStampHandler();
            }
        }

        /// <summary>
        /// Stores the new size as the default for this stamp id at the current zoom, and resizes a
        /// running preview to match.
        /// </summary>
        protected void OnStampSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var stampEditor = (StampEditor)sender;

            StampEditorViewModel.SetStampDefaultSize((((StampEditorViewModel)stampEditor.DataContext).StampId)!, stampEditor.AnnotationSize, Model.Zoom);

            var handler = TouchHandler as InsertStampTouchHandler;

            if (handler != null)
            {
                handler.Preview.Width = e.NewSize.Width;
                handler.Preview.Height = e.NewSize.Height;
            }
        }

        /// <summary>
        /// Picks the editor view model from the first matching view or annotation type, so the
        /// order of checks matters; anything unmatched gets a generic markup editor.
        /// </summary>
        protected AnnotationEditorViewModel CreateAnnotationEditorViewModel(MarkupAnnotationView view)
        {
            if (view is LineAnnotationView line)
                return new LineAnnotationEditorViewModel(line);
            if (view is ShapeAnnotationView shape)
                return new ShapeAnnotationEditorViewModel(shape);
            if (view is FreeTextEditor freeText)
            {
                // A new free-text editor takes the intent chosen by the insert command before its
                // view model is built.
                if (view.IsNewAnnotation)
                    (view as FreeTextEditor)!.Intent = mFreeTextIntent;
                return new PDFApp.ViewModels.FreeTextEditorViewModel(freeText);
            }
            if (view is StampEditor stamp)
                return new StampEditorViewModel(stamp, CustomStamp, StampName, Model.Zoom);
            if (view is NamedAnnotationView)
            {
                // Named annotations get the document of the page they sit on, found by page id;
                // the result is null if no page matches.
                var doc = Model.Document!.Pages.Where(p => p.Id == view.PageId).FirstOrDefault()?.Document;
                if (view.AnnotationType == typeof(TextAnnotation))
                    return new TextAnnotationEditorViewModel(view, doc);
                if (view.AnnotationType == typeof(FileAttachmentAnnotation))
                    return new AttachmentEditorViewModel(view, doc);
                if (view.AnnotationType == typeof(SoundAnnotation))
                    return new SoundEditorViewModel(view, doc);
            }
            if (view.AnnotationType == typeof(InkAnnotation))
                return new FreeDrawEditorViewModel(view);
            if (view.AnnotationType == typeof(HighlightAnnotation))
            {
                // Highlight editors are watched, so color changes reach Model.HighlightColor.
                var vm = new MarkupEditorViewModel(AnnotationEditorType.Highlight, view);
                vm.PropertyChanged += OnHighlightPropertyChanged;
                return vm;
            }
            return new MarkupEditorViewModel(AnnotationEditorType.Generic, view);
        }

        /// <summary>
        /// Ends selection tracking and removes the border. If no other view is active, it clears
        /// the comments and attachments selection. A stamp's size is stored as its default, and a
        /// signature field's menu is rebound.
        /// </summary>
        protected virtual void OnAnnotationEndEditing(object? sender, AnnotationViewEventArgs args)
        {
            Utils.Analytics.SelectObject(null);

            args.View.Border = null;

            if (DocumentView.ActiveAnnotationView == null)
            {
                Model.HasActiveAnnotationView = false;
                CommentsView!.ActiveAnnotationView = null;
                Model.AttachmentsSideBarVM?.SelectAttachment(ObjectId.InvalidObjectId, ObjectId.InvalidObjectId);
            }

            if (args.View is StampEditor)
            {
                var vm = ((StampEditor)args.View).DataContext as StampEditorViewModel;

                if (vm?.StampId != null)
                {
                    Size size;
                    bool editorValid = true;

                    // Reading AnnotationSize can fail once the editor is no longer valid; in that
                    // case no default size is stored.
                    try
                    {
                        size = args.View.AnnotationSize;
                    }
                    catch
                    {
                        editorValid = false;
                        size = new Size();
                    }

                    if (editorValid)
                    {
                        StampEditorViewModel.SetStampDefaultSize(vm.StampId, size, Model.Zoom);
                    }
                }

                ((StampEditor)args.View).SizeChanged -= OnStampSizeChanged;
            }

            if (args.View is SignatureWidget signatureWidget)
            {
                BindSignatureWidgetContextMenu(signatureWidget);
            }

            // Stamp state is cleared after the current event finishes, and only when no insertion
            // is running, so repeated stamping keeps its stamp.
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                if (!DocumentView.IsInsertingAnnotation)
                {
                    StampName = null;
                    CustomStamp = null;
                }
            }));
        }

        /// <summary>
        /// Runs once per created view: binds widget menus, gives markup a move cursor and sets the
        /// tooltip.
        /// </summary>
        protected void OnAnnotationViewCreated(object sender, AnnotationViewEventArgs args)
        {
            BindWidgetContextMenus(args.View);

            if (args.View is MarkupAnnotationView)
            {
                args.View.Cursor = System.Windows.Input.Cursors.SizeAll;

                if (args.View is FileAttachmentView attachmentView)
                {
                    if (attachmentView.IsNewAnnotation)
                    {
                        // A newly placed attachment asks for its file after the current event
                        // finishes; if the dialog is cancelled, the placeholder is deleted.
                        Dispatcher.BeginInvoke(new System.Action(async () => await AttachFile(attachmentView)));
                    }
                }
                else if (args.View is FreeTextEditor editor)
                {
                    // Free text is inset by the width of the shape border, so its text clears the
                    // selection frame.
                    editor.AnnotationInset = AnnotationBorders.Borders.ShapeAnnotationBorder.Width;
                }
            }

            args.View.ToolTip = MarkupToolTip.Create(args.View);
        }

        /// <summary>
        /// Copies the popout text back into the annotation before it closes, then rebuilds the
        /// tooltip from the new contents.
        /// </summary>
        protected void OnAnnotationPopoutClosing(object sender, AnnotationViewEventArgs args)
        {
            var markupView = args.View as MarkupAnnotationView;
            var popout = (AnnotationPopout)markupView!.PopoutView!.Content;

            markupView.PopoutView.AnnotationContents = popout.Contents.Text;

            args.View.ToolTip = MarkupToolTip.Create(markupView);

            NotifyActiveAnnotationChanged();
        }

        /// <summary>
        /// Escape undoes the most specific state first: highlight mode, then a touch handler or
        /// insertion, then an edit mode that cannot be preferred, then content editing with no
        /// object selected. Each case consumes the key.
        /// </summary>
        private void OnDocumentViewPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (Model?.IsHighlightModeActivated == true)
                {
                    TrySetInteractionMode(mPreferredViewMode, true);

                    e.Handled = true;
                }
                else if (TouchHandler != null)
                {
                    StopInsertingAnnotation();

                    e.Handled = true;
                }
                else if (Model?.InteractionMode.IsEditThatCannotBePreferred() == true)
                {
                    SelectPreferredEditMode();

                    e.Handled = true;
                }
                else if (Model?.InteractionMode == DocumentViewInteractionMode.EditContent && DocumentView.PageContentEditor == null)
                {
                    TrySetInteractionMode(mPreferredViewMode, true);

                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns to the last preferred edit mode and turns off automatic text insertion in the
        /// view.
        /// </summary>
        protected void SelectPreferredEditMode()
        {
            SetInteractionMode(preferredEditMode, true);

            DocumentView.AutomaticallyInsertText = false;
        }

        /// <summary>
        /// Single-key shortcuts work only when the document view has focus, no annotation is being
        /// edited, a view mode is active and no modifier is held. H selects scroll, G takes a
        /// snapshot if allowed, V selects text and Space scrolls temporarily.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (Model != null
                && DocumentView.IsKeyboardFocusWithin
                && DocumentView.ActiveAnnotationView == null
                && DocumentView.InteractionMode.IsView()
                && Keyboard.Modifiers == ModifierKeys.None)
            {
                switch (e.Key)
                {
                    case Key.H:
                        e.Handled = true;
                        TrySetInteractionMode(DocumentViewInteractionMode.Scroll, true);
                        return;

                    case Key.G:
                        e.Handled = true;
                        if (PDFCommands.SnapShot.CanExecute(null, this))
                            PDFCommands.SnapShot.Execute(null, this);
                        return;

                    case Key.V:
                        e.Handled = true;
                        TrySetInteractionMode(DocumentViewInteractionMode.SelectText, true);
                        return;

                    case Key.Space:
                        // Not permanent, so the preferred view mode is kept and OnKeyUp can
                        // restore it.
                        TrySetInteractionMode(DocumentViewInteractionMode.Scroll, false);
                        e.Handled = true;
                        return;
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Releasing Space goes back to the preferred view mode through the command, unless that
        /// mode is already active.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (DocumentView.IsKeyboardFocusWithin
                && DocumentView.ActiveAnnotationView == null
                && DocumentView.InteractionMode.IsView())
            {
                if (mPreferredViewMode != Model?.InteractionMode
                    && e.Key == Key.Space)
                {
                    e.Handled = true;
                    PDFCommands.SetInteractionMode.Execute(mPreferredViewMode, this);
                    return;
                }
            }

            base.OnKeyUp(e);
        }

        /// <summary>
        /// Password protection is refused for signed documents and needs SecurityChange permission.
        /// </summary>
        protected override bool CanExecuteProtectDocument()
        {
            return base.CanExecuteProtectDocument()
                && Document != null
                && !Document.IsSigned
                && (Document.EffectivePermissions & Permissions.SecurityChange) != 0;
        }

        /// <summary>
        /// Asks for confirmation and prefills the dialog from an existing standard security
        /// handler. It applies the new settings and saves; a cancelled or failed save restores the
        /// previous handler.
        /// </summary>
        protected override bool ProtectDocumentExecuted()
        {
            var message = LocalizersRegistry.Localize("PdfChangePasswordWarning");
            var title = LocalizersRegistry.Localize("ProtectDocumentDialog_Title");
            if (GaldeTix.Show(message, title, GaldeTixButton.OKCancel, GaldeTixImage.Warning)
                != GaldeTixResult.OK)
            {
                return false;
            }

            var dialog = new SecuritySettingsDialog();

            // The handler is disposed after its values are copied; the as-cast gives null for
            // non-standard handlers, whose values are not prefilled.
            using (var handler = Document!.LoadSecurityHandler() as StandardSecurityHandler)
            {
                if (handler != null)
                {
                    dialog.UserPassword = handler.UserPassword;
                    dialog.OwnerPassword = handler.Password;
                    dialog.EncryptMetadata = handler.EncryptMetaData;
                    dialog.EncryptionAlgorithm = handler.CryptMethod;
                    dialog.Permissions = (SecuritySettingsDialog.PermissionFlags)handler.PdfPermissions;
                    dialog.WarnWhenUserPasswordIsEmpty = Document.Document.RequiresPassword;
                }
            }

            bool result = true;
            dialog.ShowDialog();

            if (dialog.DialogResult == true)
            {
                try
                {
                    Model.UpdateSecurityHandler(
                        dialog.UserPassword,
                        dialog.OwnerPassword,
                        (int)dialog.Permissions,
                        dialog.EncryptMetadata,
                        dialog.EncryptionAlgorithm);

                    // The continuation runs on the UI thread so it can touch Model and show
                    // errors.
                    new FileSaver(this, fileTransfer).GetSaveTask().ContinueWith(saveTask =>
                    {
                        if (saveTask.IsCanceled || saveTask.IsFaulted)
                        {
                            Model.ResetSecurityHandler();
                            result = false;
                        }

                        if (saveTask.IsFaulted)
                        {
                            PDFApplication.RethrowLocalizedError(saveTask.Exception, true);
                            result = false;
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                catch (Exception e)
                {
                    PDFApplication.HandleError(e, true);
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        protected override bool CanExecutePrint()
        {
            // Printing needs at least one of the low- or high-quality print permissions before the
            // base checks run.
            if (Document == null || (Document.EffectivePermissions & (Permissions.PrintLowQuality | Permissions.PrintHighQuality)) == 0)
                return false;

            return base.CanExecutePrint();
        }

        protected override InputBindingCollection GetModuleInputBindings => Application.Current.Resources["PdfInputBindings"] as InputBindingCollection;

        /// <summary>
        /// Rotates the whole document view by a quarter turn; the page rotation commands below
        /// change page data instead.
        /// </summary>
        protected void OnRotateClocwise(object sender, ExecutedRoutedEventArgs e)
        {
            Document!.Document.Rotation += 90;
        }

        protected void OnRotateCounterclocwise(object sender, ExecutedRoutedEventArgs e)
        {
            Document!.Document.Rotation -= 90;
        }

        /// <summary>
        /// Zoom steps are forwarded to the document view's own navigation commands, targeted at the
        /// view.
        /// </summary>
        protected void OnDecreaseZoom(object sender, ExecutedRoutedEventArgs e)
        {
            if (NavigationCommands.DecreaseZoom.CanExecute(null, DocumentView))
                NavigationCommands.DecreaseZoom.Execute(null, DocumentView);
        }

        protected void OnIncreaseZoom(object sender, ExecutedRoutedEventArgs e)
        {
            if (NavigationCommands.IncreaseZoom.CanExecute(null, DocumentView))
                NavigationCommands.IncreaseZoom.Execute(null, DocumentView);
        }

        /// <summary>
        /// Popouts exist for markup annotations other than free text.
        /// </summary>
        protected void CanShowMarkupPopout(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DocumentView.ActiveAnnotationView is MarkupAnnotationView and not FreeTextEditor;
        }

        protected void CanStoreDefaultProperties(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DocumentView.ActiveAnnotationView is MarkupAnnotationView;
        }

        protected void CanExecuteBrowseBack(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = NavigationCommands.BrowseBack.CanExecute(e.Parameter, DocumentView);
        }

        protected void OnBrowseBack(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationCommands.BrowseBack.Execute(e.Parameter, DocumentView);
        }

        protected void CanExecuteBrowseForward(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = NavigationCommands.BrowseForward.CanExecute(e.Parameter, DocumentView);
        }

        protected void OnBrowseForward(object sender, ExecutedRoutedEventArgs e)
        {
            NavigationCommands.BrowseForward.Execute(e.Parameter, DocumentView);
        }

        /// <summary>
        /// A DrawingsStorageItem parameter inserts that custom drawing embedded in the page; a
        /// string parameter toggles insertion of the named rubber stamp.
        /// </summary>
        protected void OnInsertStamp(object sender, ExecutedRoutedEventArgs e)
        {
            if (!CanInsertAnnotation(InsertAnnotationMode.Undefined, false))
                return;

            CustomStamp = e.Parameter as DrawingsStorageItem;

            if (CustomStamp != null)
            {
                StampName = null;

                var mode = AnnotationInsertionFlags.EmbedInPage |
                           AnnotationInsertionFlags.PersistentContextMenu |
                           AnnotationInsertionFlags.InteractiveEditor;

                InsertAnnotation<StampAnnotation>(mode);
            }
            else
            {
                // Choosing the same named stamp while it is already selected stops insertion;
                // choosing another name switches to it.
                if (Model.SelectedAnnotation != Annotation.Stamp || (StampName?.Equals(e.Parameter as string) != true))
                {
                    StampName = e.Parameter as string;
                    CustomStamp = null;

                    InsertAnnotation<StampAnnotation>(AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor);

                    Model.SelectedAnnotation = Annotation.Stamp;
                }
                else
                    StopInsertingAnnotation();
            }
        }

        /// <summary>
        /// Lets the user create a signature drawing, stores it and, unless quick sign is locked or
        /// not allowed, starts inserting it embedded in the page.
        /// </summary>
        protected void OnNewSignature(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            StampName = null;

            var dlg = new PDFApp.Dialogs.AddSignatureDialog();

            Model.SignatureViewModel.Reset();
            dlg.DataContext = Model.SignatureViewModel;

            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                CustomStamp = DrawingsStorage.Add(dlg.Drawing);
                if (!IsQuickSignLocked())
                {
                    var mode = AnnotationInsertionFlags.EmbedInPage |
                    AnnotationInsertionFlags.PersistentContextMenu |
                    AnnotationInsertionFlags.InteractiveEditor;

                    if (CanInsertAnnotation(InsertAnnotationMode.Undefined, true))
                    {
                        InsertAnnotation<StampAnnotation>(mode);

                        Model.SelectedAnnotation = Annotation.QuickSign;
                    }
                }
            }
        }

        /// <summary>
        /// Read mode is closed, then the file menu opens on its Info page.
        /// </summary>
        protected virtual void OnDocumentProperties(object sender, ExecutedRoutedEventArgs e)
        {
            messenger.GetEvent<ReadModeClosedEvent>().Publish();

            ShowFileMenu(true, "Info");
        }

        /// <summary>
        /// The flags follow the free-text rules: EmbedInPage passes through, and
        /// PersistentContextMenu with InteractiveEditor is added unless Repeat is set. The X mark
        /// is inserted as a predefined custom stamp.
        /// </summary>
        protected void OnInsertXMark(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation != Annotation.XMark)
            {
                AnnotationInsertionFlags mode = AnnotationInsertionFlags.Empty;

                if (e.Parameter is InsertAnnotationMode)
                {
                    var insertAnnotationMode = (InsertAnnotationMode)e.Parameter;

                    if ((insertAnnotationMode & InsertAnnotationMode.EmbedInPage) != 0)
                        mode |= AnnotationInsertionFlags.EmbedInPage;

                    if ((insertAnnotationMode & InsertAnnotationMode.Repeat) == 0)
                        mode |= AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor;
                }
                else
                    mode |= AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor;

                CustomStamp = new DrawingsStorageItem(StampEditorViewModel.XMarkId, RubberStampFactory.CreateXMark());

                InsertAnnotation<StampAnnotation>(mode);
                Model.SelectedAnnotation = Annotation.XMark;
            }
            else
                StopInsertingAnnotation();
        }

        protected void OnInsertCheckMark(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation != Annotation.CheckMark)
            {
                AnnotationInsertionFlags mode = AnnotationInsertionFlags.Empty;

                if (e.Parameter is InsertAnnotationMode)
                {
                    var insertAnnotationMode = (InsertAnnotationMode)e.Parameter;

                    if ((insertAnnotationMode & InsertAnnotationMode.EmbedInPage) != 0)
                        mode |= AnnotationInsertionFlags.EmbedInPage;

                    if ((insertAnnotationMode & InsertAnnotationMode.Repeat) == 0)
                        mode |= AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor;
                }
                else
                    mode |= AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor;

                CustomStamp = new DrawingsStorageItem(StampEditorViewModel.CheckMarkId, RubberStampFactory.CreateCheckMark());

                InsertAnnotation<StampAnnotation>(mode);
                Model.SelectedAnnotation = Annotation.CheckMark;
            }
            else
                StopInsertingAnnotation();
        }

        protected void OnStopInsertingAnnotation(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            StopInsertingAnnotation();
        }

        /// <summary>
        /// Ends any insertion: the flag is cleared, the active editor closes unless in form-editing
        /// mode, and the touch handler is removed. Nothing happens without a model.
        /// </summary>
        protected void StopInsertingAnnotation()
        {
            if (Model is not null)
            {
                Model.IsInsertingAnnotation = false;
                if (DocumentView.InteractionMode != DocumentViewInteractionMode.EditForm)
                    DocumentView.CloseActiveEditor();

                SetTouchHandler(null);
            }
        }

        /// <summary>
        /// Inserts a date text box. Without Repeat in the parameter it uses the typewriter intent
        /// and the usual flags; without any parameter it uses the usual flags and no intent.
        /// </summary>
        protected void OnInsertDate(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (Model.SelectedAnnotation != Annotation.AddDate)
            {
                mFreeTextIntent = null;
                AnnotationInsertionFlags mode = AnnotationInsertionFlags.Empty;

                if (e.Parameter is InsertAnnotationMode)
                {
                    var insertAnnotationMode = (InsertAnnotationMode)e.Parameter;

                    if ((insertAnnotationMode & InsertAnnotationMode.EmbedInPage) != 0)
                        mode |= AnnotationInsertionFlags.EmbedInPage;

                    if ((insertAnnotationMode & InsertAnnotationMode.Repeat) == 0)
                    {
                        mode |= AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor;
                        mFreeTextIntent = FreeTextTypeWriter;
                    }
                }
                else
                    mode |= AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor;

                mFreeTextType = FreeTextType.Date;
                InsertAnnotation<FreeTextAnnotation>(mode);
                Model.SelectedAnnotation = Annotation.AddDate;
            }
            else
                StopInsertingAnnotation();
        }

        /// <summary>
        /// Copies the view's current page into the model for bindings and side bars.
        /// </summary>
        protected void OnCurrentPageChanged(object? sender, EventArgs e)
        {
            if (Model != null)
                Model.CurrentPage = DocumentView.CurrentPage;
        }

        protected void CanExecuteContentEditingCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Document == null || DocumentView.HasOperationInProgress || (Document.EffectivePermissions & Permissions.FormAdd) == 0)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Z-order commands require an editable view with a selected content object that can still
        /// move that way.
        /// </summary>
        protected void CanBringObjectsForward(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DocumentView.IsReadOnly && DocumentView.PageContentEditor != null && DocumentView.PageContentEditor.CanBringForward;
            e.Handled = true;
        }

        protected void CanSendObjectsBakward(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DocumentView.IsReadOnly && DocumentView.PageContentEditor != null && DocumentView.PageContentEditor.CanSendBackward;
            e.Handled = true;
        }

        /// <summary>
        /// Each z-order change reports errors through HandleError and marks the command handled
        /// either way.
        /// </summary>
        protected void OnSendObjectToBack(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                DocumentView.PageContentEditor!.SendToBack();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            e.Handled = true;
        }

        protected void OnBringObjectToFront(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                DocumentView.PageContentEditor!.BringToFront();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            e.Handled = true;
        }

        protected void OnSendBackward(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                DocumentView.PageContentEditor!.SendBackward();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
            e.Handled = true;
        }

        protected void OnBringObjectForward(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                DocumentView.PageContentEditor!.BringForward();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Public entry for other components to register a running task with this window.
        /// </summary>
        public void SetPdfRunningTask(Task task, string disableWindowCloseReason, string? messageId = null, string? messageParam = null)
        {
            SetRunningTask(task, disableWindowCloseReason, messageId, messageParam);
        }

        /// <summary>
        /// Takes one-based ranges and deletes the zero-based pages; for example, pages 2–3 become
        /// indices 1–2.
        /// </summary>
        protected void DeletePages(IEnumerable<PageRange> pageRanges)
        {
            Model.Document!.Pages.RemovePages(pageRanges.Select(range => new PageRange { PageFrom = range.PageFrom - 1, PageTo = range.PageTo - 1 }));
            (ThumbnailView as ThumbnailView)?.RefreshPageSelection();
        }

        protected void OnDeletePages(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            DocumentView.CloseActiveEditor();
            // Without a selection, the dialog starts with the current page, converted to
            // one-based.
            var selection = Model.SelectedRanges ?? new List<PageRange> { new PageRange(Model.CurrentPage + 1) };
            var vm = new PageSelectionViewModel(Model.Document!, selection);
            var dlg = new DeletePagesDialog { DataContext = vm };
            bool? result = dlg.ShowDialog();

            if (result == true)
            {
                if (vm.Selection is null)
                    return;
                DeletePages(vm.Selection);
            }
        }

        protected void OnPageLabels(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog edits the model's page labels for the selected ranges.
            var vm = new PageLabelsViewModel(Model, Model.SelectedRanges, ApplicationSettingsRepository);

            var dlg = new PageLabelsDialog { DataContext = vm };
            dlg.ShowDialog();
        }

        /// <summary>
        /// Page assembly needs a document with pages, no invalid pages, an idle view and Assemble
        /// permission.
        /// </summary>
        protected void CanExecuteAssembleCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Model != null &&
                Model.Document != null &&
                Model.Document.Pages != null &&
                !Model.HasInvalidPages &&
                !DocumentView.HasOperationInProgress &&
                (Model.Document.EffectivePermissions & Permissions.Assemble) != 0;
        }

        /// <summary>
        /// Image insertion adds the condition that the clipboard holds an image.
        /// </summary>
        protected void CanInsertImage(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Model != null &&
                Model.Document != null &&
                Model.Document.Pages != null &&
                !Model.HasInvalidPages &&
                !DocumentView.HasOperationInProgress &&
                (Model.Document.EffectivePermissions & Permissions.Assemble) != 0 &&
                System.Windows.Clipboard.ContainsImage();
        }

        /// <summary>
        /// Adds the rule that the document has at least one page to the assembly checks.
        /// </summary>
        protected void CanExecutePagesEditingCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteAssembleCommand(sender, e);
            if (e.CanExecute)
                e.CanExecute = Document!.Pages.Count > 0;
        }

        protected void CanDeletePagesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Model != null &&
                            Model.Document != null &&
                            Model.Document.Pages != null &&
                            !DocumentView.HasOperationInProgress &&
                            (Model.Document.EffectivePermissions & Permissions.Assemble) != 0 &&
                            Document!.Pages.Count > 0;
        }

        protected void CanExecutePrintPagesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecutePrint();
        }

        protected void NotifyActiveAnnotationChanged()
        {
        }

        /// <summary>
        /// The pages panel is shown so the rotation is visible, then the selected pages or the
        /// current page turn 90° clockwise.
        /// </summary>
        protected void OnRotateClockwise(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            DocumentView.CloseActiveEditor();
            ShowPagesPanel();
            List<PageRange> ranges = GetRanges();
            Document!.Pages.RotatePages(ranges, 90);
        }

        protected void OnRotateCounterclockwise(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            DocumentView.CloseActiveEditor();
            ShowPagesPanel();
            List<PageRange> ranges = GetRanges();
            Document!.Pages.RotatePages(ranges, -90);
        }

        /// <summary>
        /// When the custom range leaves out the current page, the view first jumps to the first
        /// rotated page.
        /// </summary>
        protected void OnRotatePages(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            DocumentView.CloseActiveEditor();
            ShowPagesPanel();
            List<PageRange> ranges = GetRanges();

            var viewModel = new RotatePagesViewModel(Model.Document!.Pages.Count, ranges);
            var dlg = new RotatePagesDialog { DataContext = viewModel };

            if (dlg.ShowDialog() == true)
            {
                if (viewModel.IsCustomRange && !viewModel.IsInPageRanges(Model.CurrentPage))
                    DocumentView.GoToPage(viewModel.GetFirstRotatedPage(), false);
                Document!.Pages.RotatePages(viewModel.PageRanges, (int)viewModel.Direction);
            }
        }

        /// <summary>
        /// Normalizes one-based selected ranges into zero-based ascending ones; a selection of 5 to
        /// 3 becomes 2 to 4. Without a selection, the zero-based current page is used as is.
        /// </summary>
        public List<PageRange> GetRanges()
        {
            var ranges = new List<PageRange>();
            if (Model.SelectedRanges != null)
            {
                foreach (var range in Model.SelectedRanges)
                {
                    var from = Math.Min(range.PageFrom, range.PageTo) - 1;
                    var to = Math.Max(range.PageFrom, range.PageTo) - 1;
                    ranges.Add(new PageRange(from, to));
                }
            }
            else
                ranges.Add(new PageRange(Model.CurrentPage, Model.CurrentPage));
            return ranges;
        }

        /// <summary>
        /// With a parameter, rotation also needs the thumbnails view.
        /// </summary>
        protected void CanRotatePages(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecutePagesEditingCommand(sender, e);

            if (e.CanExecute && e.Parameter != null)
                e.CanExecute = ThumbnailView != null;
        }

        protected void StartManualNavigationInput(object obj)
        {
            PDFStatusBar?.OfficePageNavigation?.StartManualInput();
        }

        /// <summary>
        /// Toggles attachment insertion; the file is requested when the placed annotation's view is
        /// created.
        /// </summary>
        protected void OnAttachFile(object sender, ExecutedRoutedEventArgs e)
        {
            if (Model.SelectedAnnotation != Annotation.AttachFile)
            {
                InsertAnnotation<FileAttachmentAnnotation>(AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.InteractiveEditor);
                Model.SelectedAnnotation = Annotation.AttachFile;
            }
            else
                StopInsertingAnnotation();
        }

        /// <summary>
        /// A cancelled file dialog deletes the placeholder annotation.
        /// </summary>
        protected virtual async Task AttachFile(FileAttachmentView view)
        {
            var dialog = new OpenFileDialog();

            if (dialog.ShowDialog().GetValueOrDefault())
                await AttachFileCore(view, dialog.FileName);
            else
            {
                DeleteAnnotation(view);
            }
        }

        /// <summary>
        /// The attach operation runs behind a modal progress dialog; a failed or cancelled
        /// operation removes the annotation.
        /// </summary>
        protected async Task AttachFileCore(FileAttachmentView view, string fileName)
        {
            var dlg = new ProgressDialog(new AttachOperationViewModel(view, fileName));

            dlg.ShowDialog();

            try
            {
                await dlg.GetOperationTask();

                DocumentView.Focus();
            }
            catch
            {
                DeleteAnnotation(view);
            }
        }

        /// <summary>
        /// Deletion goes through the Delete command targeted at the view, then focus returns to the
        /// document.
        /// </summary>
        protected void DeleteAnnotation(AnnotationView view)
        {
            ApplicationCommands.Delete.Execute(null, view);
            DocumentView.Focus();
        }

        /// <summary>
        /// Saves the active attachment's file; errors are shown and logged under
        /// "SAVE_ATTACHED_FILE".
        /// </summary>
        protected async void OnSaveAttachedFile(object sender, ExecutedRoutedEventArgs e)
        {
            if (DocumentView.ActiveAnnotationView is FileAttachmentView view)
            {
                try
                {
                    var attachment = new Attachment(view.FileSpecification, Document);
                    attachment.Save();
                }
                catch (Exception ex)
                {
                    PDFApplication.HandleError(ex, true);
                    Log.WriteDebug("SAVE_ATTACHED_FILE", ex.Message);
                }
            }
        }

        protected void OnOpenAttachedFile(object sender, ExecutedRoutedEventArgs e)
        {
            if (DocumentView.ActiveAnnotationView is FileAttachmentView view)
            {
                try
                {
                    var attachment = new Attachment(view.FileSpecification, Document);
                    attachment.Open();
                }
                catch (Exception ex)
                {
                    PDFApplication.HandleError(ex, true);
                    Log.WriteDebug("OPEN_ATTACHED_FILE", ex.Message);
                }
            }
        }

        /// <summary>
        /// Opens the given form field for editing; used for engine requests and signature list
        /// clicks.
        /// </summary>
        protected void OnEditWidget(object? sender, EditWidgetEventArgs e)
        {
            DocumentView.EditAnnotation(e.Page, e.WidgetId);
        }

        /// <summary>
        /// Callers set mRollbackStateId first. Validation is cancelled, and if signatures were not
        /// all valid or were still being validated, all of them are validated again afterwards.
        /// </summary>
        protected void Sign(SignatureWidget widget)
        {
            if (widget.IsReadOnly)
                return;
            var validateSignatures = Document!.SignaturesStatus != SignatureStatus.Valid || DigitalSignaturesHelper.IsValidationInProgress;
            DigitalSignaturesHelper.CancelValidation();

            new PdfDialogService().ShowDigitalSignatureDialog(widget, Model, result =>
            {
                // A completed signature is saved at once. A cancelled or failed save resets the
                // signing settings and rolls the document back, and the signature is validated
                // either way.
                if (result is SignDocumentResult sd && sd.IsSigned)
                {
                    // Ensure to focus document in case caret was hidden when User did not signed
                    DocumentView.Focus();

                    new FileSaver(this, fileTransfer).GetSaveTask().ContinueWith(saveTask =>
                    {
                        if (saveTask.IsCanceled || saveTask.IsFaulted)
                        {
                            Model.ResetSigningParams();
                            DocumentView.Focus();
                            Document!.RollBackState(mRollbackStateId);

                            if (saveTask.IsFaulted)
                            {
                                PDFApplication.RethrowLocalizedError(saveTask.Exception, true);
                            }
                        }

                        if (validateSignatures)
                        {
                            DigitalSignaturesHelper.ValidateAllSignatures(Document);
                        }
                        else
                        {
                            DigitalSignaturesHelper.ValidateSignature(Document, widget, false);
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    // If the dialog was not completed, the field placed for signing is rolled
                    // back.
                    DocumentView.Focus();
                    Document!.RollBackState(mRollbackStateId);

                    if (validateSignatures)
                    {
                        DigitalSignaturesHelper.ValidateAllSignatures(Document);
                    }
                }
            });

            // Runs right after the dialog is requested, ending any insertion that led here.
            StopInsertingAnnotation();
        }

        protected void OnSignField(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (DocumentView.ActiveAnnotationView is not SignatureWidget widget) return;

            mRollbackStateId = Document!.Document.CurrentStateId;

            Sign(widget);
        }

        /// <summary>
        /// Toggles placing a new signature field. The rollback state is captured first, so an
        /// abandoned signing removes the field.
        /// </summary>
        protected void OnSignDocument(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (Model.SelectedAnnotation != Annotation.DigitalSignature)
            {
                TrySetInteractionMode(mPreferredViewMode, true);

                mRollbackStateId = Document!.Document.CurrentStateId;

                var handler = new InsertSignatureWidgetHandler(DocumentView);

                SetTouchHandler(handler);

                Model.IsInsertingAnnotation = true;
                Model.SelectedAnnotation = Annotation.DigitalSignature;
            }
            else
                StopInsertingAnnotation();
        }

        /// <summary>
        /// Opens the document revision that the selected signature covers, if its info is found.
        /// </summary>
        protected void OnViewSignedVersion(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (DocumentView.ActiveAnnotationView is not SignatureWidget signatureWidget) return;

            var signInfo = DigitalSignaturesHelper.FildSignatureInfo(Document!, signatureWidget);

            if (signInfo == null)
                return;

            DigitalSignaturesHelper.OpenDocumentRevision(signInfo);
        }

        /// <summary>
        /// Clearing a signature changes the document, so its state is marked after the editor
        /// closes.
        /// </summary>
        protected void OnClearSignature(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            if (DocumentView.ActiveAnnotationView is not SignatureWidget signatureWidget) return;

            var signInfo = DigitalSignaturesHelper.FildSignatureInfo(Document!, signatureWidget);

            if (signInfo == null)
                return;

            DigitalSignaturesHelper.ClearSignature(signInfo);
            DocumentView.CloseActiveEditor();

            Document!.MarkState(true);
        }

        /// <summary>
        /// Without an active signature field, CanExecute stays false.
        /// </summary>
        protected void CanClearSignature(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;

            if (DocumentView.ActiveAnnotationView is SignatureWidget signatureWidget)
            {
                var signInfo = DigitalSignaturesHelper.FildSignatureInfo(Document!, signatureWidget);
                e.CanExecute = signInfo != null && DigitalSignaturesHelper.CanClearSignature(Document, signInfo);
            }
        }

        protected void CanValidteSignatures(object sender, CanExecuteRoutedEventArgs e)
        {
            var signatureWidget = DocumentView.ActiveAnnotationView as SignatureWidget;

            e.CanExecute = !DigitalSignaturesHelper.IsValidationInProgress
                && signatureWidget?.Signature != null;
            e.Handled = true;
        }

        protected void OnValidateSignature(object sender, ExecutedRoutedEventArgs e)
        {
            var signatureWidget = DocumentView.ActiveAnnotationView as SignatureWidget;
            DigitalSignaturesHelper.ValidateSignature(Document!, signatureWidget, true);
        }

        protected void OnShowSignatureProperties(object sender, ExecutedRoutedEventArgs e)
        {
            var signatureWidget = DocumentView.ActiveAnnotationView as SignatureWidget;
            SignatureDetailsDialog.ShowDialog(Document!, signatureWidget!.Signature!);
        }

        /// <summary>
        /// A temporary document marked for deletion on close is always saved as a new file.
        /// </summary>
        public override bool ShouldSaveAs()
        {
            if (Model.DeleteFileOnClose)
            {
                return true;
            }
            return base.ShouldSaveAs();
        }

        /// <summary>
        /// The flag is passed to Model on the next document change.
        /// </summary>
        public void DeleteFileOnClose() { mDeleteFileOnClose = true; }
        private bool mDeleteFileOnClose;


        /// <summary>
        /// Quick sign needs the feature to be unlocked and insertion to be allowed. The same
        /// drawing chosen twice while quick sign is selected stops insertion; a different drawing
        /// restarts it.
        /// </summary>
        protected void OnInsertQuickSign(object sender, ExecutedRoutedEventArgs e)
        {
            if (IsQuickSignLocked())
                return;

            e.Handled = true;

            if (!CanInsertAnnotation(InsertAnnotationMode.Undefined, true))
                return;

            // Compared before CustomStamp is replaced; two null ids count as the same.
            bool isSameStamp = CustomStamp?.Id == (e.Parameter as DrawingsStorageItem)?.Id;
            CustomStamp = e.Parameter as DrawingsStorageItem;

            if (CustomStamp == null)
                return;

            StampName = null;

            if (Model.SelectedAnnotation != Annotation.QuickSign || !isSameStamp)
            {
                var mode = AnnotationInsertionFlags.EmbedInPage |
                AnnotationInsertionFlags.PersistentContextMenu |
                AnnotationInsertionFlags.InteractiveEditor;

                InsertAnnotation<StampAnnotation>(mode);

                Model.SelectedAnnotation = Annotation.QuickSign;
            }
            else
                StopInsertingAnnotation();
        }

        /// <summary>
        /// After three quick signatures, the locked-feature dialog is offered; quick sign counts as
        /// locked only if that dialog is displayed.
        /// </summary>
        private bool IsQuickSignLocked()
        {
            bool quicksignLocked = false;

            int signaturesUsed = GetUsedSignaturesCount();
            if (signaturesUsed >= 3)
            {
                quicksignLocked = EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded("Quick Sign").IsDisplayed;
            }

            return quicksignLocked;
        }

        private int GetUsedSignaturesCount()
        {
            return SettingsHelper.GetSignaturesCount();
        }

        /// <summary>
        /// Content editing is checked both before and after the picture search. The chosen picture
        /// is placed by a touch handler that waits for the user's click.
        /// </summary>
        protected void OnInsertOnlinePicture(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.CloseActiveEditor();

            if (!TrySetInteractionMode(DocumentViewInteractionMode.EditContent))
                return;

            ImageResult? searchResult = Model.InsertOnlinePicture();

            if (searchResult is null || !TrySetInteractionMode(DocumentViewInteractionMode.EditContent))
                return;

            var handler = InsertPictureTouchHandler.CreateHandler(this, searchResult.Path);

            SetTouchHandler(handler);
        }

        protected void OnActivateSnapshotMode(object sender, ExecutedRoutedEventArgs e)
        {
            // An open insert editor is closed, so the snapshot handler gets the input.
            if (DocumentView.IsInsertingAnnotation)
                DocumentView.CloseActiveEditor();

            ActivateSnapshotMode();
            e.Handled = true;
        }

        /// <summary>
        /// Signature insertion needs SignatureSign permission and an idle view.
        /// </summary>
        protected void CanInsertSignature(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;

            if (Document == null || DocumentView.HasOperationInProgress || (Document.EffectivePermissions & Permissions.SignatureSign) == 0)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Uses the default timestamp server, or asks the user to pick one. The server is stored in
        /// the signing settings and the document is saved; failure rolls back and resets those
        /// settings.
        /// </summary>
        protected void OnTimestampDocument(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            TrySetInteractionMode(mPreferredViewMode, true);

            var settings = new TimeStampServersSettings();

            string? server = settings.DefaultServer?.URL;

            if (string.IsNullOrWhiteSpace(server))
            {
                var vm = new TimeStampServerSettingsViewModel(settings);
                var dlg = new SelectTimeStampServerDialog { DataContext = vm };

                if (dlg.ShowDialog() == true)
                {
                    server = vm.SelectedServer?.URL;
                }
            }

            if (!string.IsNullOrWhiteSpace(server))
            {
                Uri serverUri;
                try
                {
                    // A malformed server address is reported and nothing is changed.
                    serverUri = new Uri(server);
                }
                catch (Exception ex)
                {
                    ShowErrorForException(this, ex);
                    return;
                }

                mRollbackStateId = Document!.Document.CurrentStateId;

                Model.SetSigningParams(serverUri);

                new FileSaver(this, fileTransfer).GetSaveTask().ContinueWith(saveTask =>
                {
                    if (saveTask.IsCanceled || saveTask.IsFaulted)
                    {
                        Document!.RollBackState(mRollbackStateId);
                        Model.ResetSigningParams();
                    }

                    if (saveTask.IsFaulted)
                    {
                        PDFApplication.RethrowLocalizedError(saveTask.Exception, true);
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        protected void OnTimestampServerSettıngs(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            ITimeStampServersSettings settings = new TimeStampServersSettings();

            var vm = new TimeStampServerSettingsViewModel(settings);
            var dlg = new TimeStampServerSettingsDialog { DataContext = vm };

            dlg.ShowDialog();
        }

        /// <summary>
        /// Copies the document's modified flag to the window's document model each time commands
        /// are requeried, so the UI reflects unsaved changes.
        /// </summary>
        protected void CommandManager_RequerySuggested(object? sender, EventArgs e)
        {
            if (windowViewModel?.Document != null)
            {
                var isModified = Document?.IsModified;

                windowViewModel.Document.IsModified = Document != null && Document.IsModified;
            }
        }

        /// <summary>
        /// The selected ranges, or the current page, are duplicated behind a progress dialog.
        /// </summary>
        protected void OnDuplicatePages(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            DocumentView.CloseActiveEditor();

            IList<PageRange> pageRanges = GetRanges();

            try
            {
                var vm = new DuplicatePagesProgressViewModel(pageRanges, Model);

                var dlg = new ProgressDialog(vm);
                dlg.ShowDialog();
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, true);
            }
        }

        /// <summary>
        /// Page requests from document scripts navigate and scroll to that page.
        /// </summary>
        private void OnJSGoToPage(object? sender, GoToPageEventArgs args)
        {
            DocumentView.GoToPage(args.Page, true);
        }

        /// <summary>
        /// Shows a banderol when the file could only be saved as read-only.
        /// </summary>
        private void OnCannotSaveWritable(object? sender, CannotSaveWritableEventArgs args)
        {
            var banderol = new SavedAsReadOnlyBanderoViewModel()
            {
                Text = LocalizersRegistry.Localize("PdfSaveAsReadOnly")
            };
            PDFApplication.WindowViewModel!.BanderolsViewModel.AddBanderol(banderol);
        }

        public async Task CloseDocumentInViewer()
        {
            await CloseDocumentAsync();
        }

        public bool CanExecuteSaveDocument()
        {
            return CanSaveExecute();
        }
        /// <summary>
        /// Asks to save and stops if the answer is not Yes. After a save that still leaves the
        /// document savable, it asks again. Otherwise it closes the document, awaits action and
        /// closes the window; any error clears the running task and stops the loop.
        /// </summary>
        public async Task SaveAndDo(Func<Task> action)
        {
            while (true)
            {
                if (AskForClose() == GaldeTixResult.Yes)
                {
                    try
                    {
                        var saveTask = Save();
                        await SetRunningTask(saveTask, "PDFMainWindow.SaveAndDo", "SaveFailedError", windowViewModel.Document.CurrentFile.FileName);
                        await saveTask;
                        if (CanExecuteSaveDocument())
                            continue;

                        // Runs the action once the document has closed, then closes the window
                        // once the action's task completes.
                        await CloseDocumentInViewer();
                        await action.Invoke();
                        Close();
                    }
                    catch
                    {
                        ClearRunningTask();
                    }
                }
                break;
            }
        }
        protected void OnValidateAllSignatures(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            DigitalSignaturesHelper.ValidateAllSignatures(Document!);
        }

        /// <summary>
        /// Validate-all needs at least one signature and no validation running.
        /// </summary>
        protected void CanExecuteValidateAll(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Document?.Document.Signatures != null
                && Document.Document.Signatures.Count > 0
                && !DigitalSignaturesHelper.IsValidationInProgress;
        }

        /// <summary>
        /// Attachment commands need an active attachment that has a file.
        /// </summary>
        protected void CanExecuteAttachmentCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var view = DocumentView.ActiveAnnotationView as FileAttachmentView;

            e.CanExecute = view?.FileSpecification != null;

            e.Handled = true;
        }

        /// <summary>
        /// Pastes at the context point or near the page centre. Text becomes a text box, an image
        /// becomes a stamp scaled to the page area, and copied annotation data is pasted as an
        /// annotation. In non-premium mode the view first returns to the preferred view mode.
        /// </summary>
        protected virtual void OnDocumentViewPaste(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            SetTouchHandler(null);

            DocumentView.CloseActiveEditor();

            (Point pt, Rect rect) = CalculatePointAndRectWhenPastingFromClipboard();

            try
            {
                if (!MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.IsPremium)
                {
                    SetInteractionMode(mPreferredViewMode, true);
                }

                if (System.Windows.Clipboard.ContainsText())
                {
                    PasteTextFromClipboardAsAnnotation(pt);
                    Focus();
                }
                else if (System.Windows.Clipboard.ContainsImage())
                {
                    (BitmapSource img, double scale) = GetImageAndScale(rect);

                    var stampEditor = (StampEditor)DocumentView.InsertAnnotation<StampAnnotation>(pt);

                    stampEditor.Focus();

                    stampEditor.SetDrawing(
                        new ImageDrawing(
                            img,
                            new Rect(
                                0,
                                0,
                                img.Width,
                                img.Height)), 
                        scale);
                    Focus();
                }
                else if (System.Windows.Clipboard.ContainsData(MarkupAnnotationView.ContentType))
                {
                    DocumentView.PasteAnnotation(pt).Focus();
                }
            }
            catch (Exception ex)
            {
                PDFApplication.HandleError(ex, Document != null);
            }
        }

        /// <summary>
        /// The editor is focused and templated before pasting, because its inner Editor comes from
        /// the template.
        /// </summary>
        protected void PasteTextFromClipboardAsAnnotation(Point pt)
        {
            mFreeTextType = FreeTextType.Text;
            var freeTextEditor = (FreeTextEditor)DocumentView.InsertAnnotation<FreeTextAnnotation>(pt);

            freeTextEditor.Focus();
            freeTextEditor.IsAutoResizingEnabled = true;
            freeTextEditor.ApplyTemplate();
            freeTextEditor.Editor.SetContent(freeTextEditor, freeTextEditor);
            freeTextEditor.Editor.Paste();
        }

        /// <summary>
        /// Shrinks the clipboard image to fit the page area. For example, 1200×900 in a 600×800
        /// area gives 0.5; 400×1600 keeps width scale 1 and then height gives 0.5.
        /// </summary>
        protected (BitmapSource image, double scale) GetImageAndScale(Rect rect)
        {
            var img = System.Windows.Clipboard.GetImage();
            img.Freeze();

            double scale = 1.0;
            if (img.Width > rect.Width)
                scale = rect.Width / img.Width;

            if (img.Height * scale > rect.Height)
                scale = rect.Height / img.Height;

            return (img, scale);
        }

        /// <summary>
        /// Uses the context point when it lies on a page. Otherwise it uses the centre of the
        /// current page's visible area, shifted 10 per earlier paste while still inside. For
        /// example, centre (400,450) with two earlier pastes gives (420,470).
        /// </summary>
        protected (Point insertPoint, Rect pageRect) CalculatePointAndRectWhenPastingFromClipboard()
        {
            Point pt;
            Rect pageRect;

            int pageIndex = DocumentView.CurrentPage;

            // If clicked and pasted, paste at click coords
            if (mAnnotationInsertPoint.HasValue && DocumentView.GetPageByPoint(mAnnotationInsertPoint.Value, ref pageIndex))
            {
                pageRect = DocumentView.GetPageRect(pageIndex);
                pageRect.Intersect(new Rect(0, 0, ActualWidth, ActualHeight));
                pt = mAnnotationInsertPoint.Value;
            }
            else // paste at center of current pageRect
            {
                pageRect = DocumentView.GetPageRect(pageIndex);
                pageRect.Intersect(new Rect(0, 0, ActualWidth, ActualHeight));

                pt = pageRect.TopLeft;
                pt.X += pageRect.Width / 2;
                pt.Y += pageRect.Height / 2;

                double offset = mPasteCount * 10;
                if (pageRect.Contains(pt.X + offset, pt.Y + offset))
                {
                    pt.X += offset;
                    pt.Y += offset;
                    mPasteCount++;
                }
            }

            // The context point is consumed, so a later paste without a new right-click goes to
            // the centre.
            mAnnotationInsertPoint = null;

            return (pt, pageRect);
        }

        /// <summary>
        /// Any scroll starts the paste offsets over.
        /// </summary>
        protected void OnDocumentViewScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            mPasteCount = 0;
        }

        /// <summary>
        /// Paste is refused when the view is read-only or the context point cannot take an object.
        /// Content editing needs text or an image and page-editing rights; other modes also accept
        /// copied annotations and need insert rights.
        /// </summary>
        protected void CanExecuteDocumentViewPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;

            if (DocumentView.IsReadOnly)
                return;

            if (mAnnotationInsertPoint.HasValue && !DocumentView.CanInsertObjectAtPoint(mAnnotationInsertPoint.Value))
                return;

            if (DocumentView.InteractionMode == DocumentViewInteractionMode.EditContent)
            {
                if (!System.Windows.Clipboard.ContainsText() && !System.Windows.Clipboard.ContainsImage())
                    return;

                CanExecutePagesEditingCommand(sender, e);
            }
            else
            {
                if (!System.Windows.Clipboard.ContainsText()
                    && !System.Windows.Clipboard.ContainsData(MarkupAnnotationView.ContentType)
                    && !System.Windows.Clipboard.ContainsImage())
                    return;

                CanInsertAnnotation(sender, e);
            }
        }

        protected void LayerProperties_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The dialog edits the optional-content properties of the given layer item.
            var vm = new LayerPropertiesViewModel(Model.Document!.OptionalContent, e.Parameter as PDF.OptionalContent.Item);
            var dlg = new OCGPropertiesDialog { DataContext = vm };

            dlg.ShowDialog();
        }

        protected void LayerProperties_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
        {
            // Layer properties need Assemble permission, a valid layer item, no running task and
            // no invalid pages.
            e.CanExecute = (Model.Document!.EffectivePermissions & Permissions.Assemble) == Permissions.Assemble
                && IsItemValid(e.Parameter)
                && !HasRunningTask && !Model.HasInvalidPages;
        }

        private bool IsItemValid(object item)
        {
            var validItem = item as PDF.OptionalContent.Item;

            if (item is not PDF.OptionalContent.Item)
                return false;

            return validItem!.Id.IsValid();
        }

        private bool mFillAndSignBanderolShown;

        /// <summary>
        /// Shows a banderol on new annotation mouse up about
        /// images and markup annotations being embedded in the documents. The
        /// banderol is only shown once.
        /// </summary>
        private void AddFillAndSignBanderolIfApplicable(AnnotationView? view)
        {
            // Shown after the first new embedded annotation is placed; the flag resets on each
            // document change.
            if (!mFillAndSignBanderolShown && view?.IsNewAnnotation == true && Model.HasAnnotationsForEmbedding)
            {
                var banderol = new FillAndSignBanderolViewModel()
                {
                    Text = LocalizersRegistry.Localize("FillAndSignAnnotationWarning")
                };
                PDFApplication.WindowViewModel!.BanderolsViewModel.AddBanderol(banderol);

                mFillAndSignBanderolShown = true;
            }
        }

        protected void PDFDocumentView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            AddFillAndSignBanderolIfApplicable(DocumentView.ActiveAnnotationView);
        }

        /// <summary>
        /// A double click in highlight mode highlights the word selection it creates.
        /// </summary>
        protected void PDFDocumentView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (DocumentView.HasSelection && Model.IsHighlightModeActivated)
            {
                Highlight();
            }
        }

        /// <summary>
        /// Returns the user's Yes or Cancel answer to saving changes to the current file.
        /// </summary>
        private GaldeTixResult AskForClose()
        {
            Activate();

            var f = new MiraLor.Utils.FileNameFormatter();
            var fileName = f.Format(windowViewModel.Document.CurrentFile.FileName);

            var dlg = GaldeTix.Show(
                LocalizersRegistry.Localize("SaveChangesText") + " " + fileName + "?",
                EldaNix.ApplicationName,
                GaldeTixButton.YesCancel,
                GaldeTixImage.Warning,
                "dialogSaveCancel");

            return dlg;
        }

        private void OnBeep(object? sender, BeepEventArgs e)
        {
            e.Handled = true;
            System.Media.SystemSounds.Beep.Play();
        }

        /// <summary>
        /// Maps the script alert's button set and icon to GaldeTix values, then maps the answer
        /// back; unknown types or results become OK.
        /// </summary>
        private void OnAlert(object? sender, AlertEventArgs e)
        {
            e.Handled = true;

            GaldeTixButton buttons = GaldeTixButton.OK;
            switch (e.Type)
            {
                case AlertType.AlertTypeOk: break;
                case AlertType.AlertTypeOkCancel: buttons = GaldeTixButton.OKCancel; break;
                case AlertType.AlertTypeYesNo: buttons = GaldeTixButton.YesNo; break;
                case AlertType.AlertTypeYesNoCancel: buttons = GaldeTixButton.YesNoCancel; break;
            }

            GaldeTixImage icon;
            switch (e.Icon)
            {
                case AlertIcon.AlertIconError: icon = GaldeTixImage.Error; break;
                case AlertIcon.AlertIconWarning: icon = GaldeTixImage.Warning; break;
                case AlertIcon.AlertIconQuestion: icon = GaldeTixImage.Question; break;
                case AlertIcon.AlertIconStatus:
                default: icon = GaldeTixImage.Information; break;
            }

            string title = e.Title!;
            if (string.IsNullOrEmpty(title))
                title = EldaNix.ApplicationName;

            // Carriage-return line endings, "\r\n" or a lone "\r", are turned into "\n" before
            // display.
            var result = GaldeTix.Show(e.Message!.Replace("\r\n", "\n").Replace("\r", "\n"), title, buttons, icon);
            switch (result)
            {
                case GaldeTixResult.Yes: e.Result = AlertResult.AlertResultYes; break;
                case GaldeTixResult.No: e.Result = AlertResult.AlertResultNo; break;
                case GaldeTixResult.Cancel: e.Result = AlertResult.AlertResultCancel; break;
                case GaldeTixResult.OK:
                default: e.Result = AlertResult.AlertResultOk; break;
            }
        }

        protected void OnCloseActiveEditor(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            DocumentView.CloseActiveEditor();
        }

        /// <summary>
        /// Print requests from the engine open the file menu on its Print page.
        /// </summary>
        public void OnPrint(object sender, EventArgs e)
        {
            ShowFileMenu(true, "Print");
        }

        /// <summary>
        /// With a document already open, the file goes to another instance. Otherwise it opens
        /// here, is marked for deletion on close and uses tempFileName for its display name when
        /// given.
        /// </summary>
        public Task OpenTemporaryFile(string filePath, string tempFileName)
        {
            if (base.ViewModel.HasDocument)
            {
                MiraLor.InstanceRunner.Runner.OpenTemporaryFile(filePath, tempFileName);
                return Task.CompletedTask;
            }
            DeleteFileOnClose();

            PDFCommon.NewFile.NewPDFFileNameFormatter? formatter = string.IsNullOrEmpty(tempFileName) ? null : new PDFCommon.NewFile.NewPDFFileNameFormatter(tempFileName);
            return OpenTemplateFileInSameInstance(filePath, formatter);
        }

        protected virtual void OnCompress(object sender, ExecutedRoutedEventArgs e)
        {
            var pdfDialogService = new PDFCommon.DialogServices.PdfDialogService();
            pdfDialogService.ShowCompressDialog();
        }

        protected void CanCompress(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = base.ViewModel.IsEnabledCompress;
            e.Handled = true;
        }

        /// <summary>
        /// Deleting all annotations needs GeneralModify permission and an idle view.
        /// </summary>
        protected void CanDeleteAllAnnotations(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;

            if (Document == null || DocumentView.HasOperationInProgress || (Document.EffectivePermissions & Permissions.GeneralModify) == 0)
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// The editor is closed and the view mode restored before asking; only Yes runs the
        /// deletion as a tracked task.
        /// </summary>
        protected void OnDeleteAllAnnotations(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.CloseActiveEditor();
            TrySetInteractionMode(mPreferredViewMode, true);
            if (GaldeTix.Show(
                LocalizersRegistry.Localize("DeleteAllAnnotationsDialogMessage"),
                LocalizersRegistry.Localize("btDeleteAllAnnotations"),
                GaldeTixButton.YesCancel,
                GaldeTixImage.Question)
                != GaldeTixResult.Yes)
            {
                return;
            }
            SetRunningTask(DocumentView.DeleteAllAnnotations(), "PDFMainWindow.OnDeleteAllAnnotations");
        }

        protected void OnFlatten(object sender, ExecutedRoutedEventArgs e)
        {
            var pdfDialogService = new PDFCommon.DialogServices.PdfDialogService();
            pdfDialogService.ShowFlattenDialog();
        }

        protected void CanFlatten(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;

            // Flattening needs FormAdd permission and an idle view.
            if (Document == null || DocumentView.HasOperationInProgress || (Document.EffectivePermissions & Permissions.FormAdd) == 0)
            {
                e.CanExecute = false;
                return;
            }

           e.CanExecute = true;
        }

        protected void OnOpenHyperlink(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            (DocumentView.ActiveAnnotationView as LinkAnnotationView)?.OpenLink();
        }

        /// <summary>
        /// The link's address is copied only when the link has one.
        /// </summary>
        protected void OnCopyLinkLocation(object sender, ExecutedRoutedEventArgs e)
        {
            if (DocumentView.ActiveAnnotationView is LinkAnnotationView linkViev)
            {
                var link = linkViev.Uri!;

                if (link != null)
                    System.Windows.Clipboard.SetText(link);
            }
        }

        /// <summary>
        /// CanExecute stays false when no link is active.
        /// </summary>
        protected void CanCopyLinkLocation(object sender, CanExecuteRoutedEventArgs e)
        {
            if (DocumentView.ActiveAnnotationView is LinkAnnotationView linkViev)
            {
                var link = linkViev.Uri;

                e.CanExecute = link is not null;
            }
        }

        protected void CanRecognizeText(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = Model?.IsOcrEnabled() ?? false;
        }

        protected void OnRecognizeText(object sender, ExecutedRoutedEventArgs e)
        {
            Model!.RecognizeText(e.Parameter as string);
        }

        /// <summary>
        /// Closes owned windows, ends insertion and hides this window. The main content moves into
        /// the read mode window and comes back when it closes, and the page shown there is restored
        /// after layout.
        /// </summary>
        protected virtual void OnStartReadMode(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (Window w in OwnedWindows)
                w.Close();

			StopInsertingAnnotation();
            Hide();
            MainContentPresenter!.Content = null;

            ServiceLocator.Current.GetInstance<IGA4Analytics>().TrackReadModeLaunched(e.Parameter.ToString()!);

            new PdfDialogService().ShowReadModeWindow(this,
                new ReadModeWidnowParameters(PDFApplication.WindowViewModel, Content, messenger, Title, Model.CurrentPage),
                result =>
                {
                    if (result is ReadModeWindowResult rm)
                    {
                        if (MainContentPresenter is not null)
                        {
                            MainContentPresenter.Content = rm.Content!;
                            Dispatcher.BeginInvoke(new System.Action(() => DocumentView.GoToPage(rm.CurrentPage, true)), DispatcherPriority.Background);
                        }
                    }
                    Show();
                });
        }

        protected virtual string GetContactSupportUrl() => ServiceLocator.Current.GetInstance<MiraLor.TagManager.Providers.AppLinks.IAppLinksConfigProvider>().GetContactSupportUrl();

        /// <summary>
        /// Password-protected documents cannot be translated; otherwise the translate dialog gets
        /// the page count and a support link.
        /// </summary>
        protected void OnTranslatePDF(object sender, ExecutedRoutedEventArgs e)
        {
            if (Document!.Document.RequiresPassword)
            {
                GaldeTix.Show(LocalizersRegistry.Localize("ProtectedPDFExportIsNotSupported"), LocalizersRegistry.Localize("PDFExportDialogTitle"));
                return;
            }

            var supportUrl = GetContactSupportUrl();

            var pdfDialogService = new PDFCommon.DialogServices.PdfDialogService();
            pdfDialogService.ShowTranslateDialog(new TranslateFileParameters(Model.UserProvider, Model.TranslationViewModel, Model.Document!.Pages.Count, supportUrl));
        }

        /// <summary>
        /// Closing the editor means the guides setting is applied again when an annotation next
        /// starts editing.
        /// </summary>
        protected void OnShowAlignmentGuides(object sender, ExecutedRoutedEventArgs e)
        {
            DocumentView.CloseActiveEditor();
        }

        /// <summary>
        /// Pastes unformatted clipboard text into the active text box; other targets leave the
        /// command unhandled.
        /// </summary>
        protected virtual void OnPastePlainText(object sender, ExecutedRoutedEventArgs e)
        {
            if (DocumentView.ActiveAnnotationView is FreeTextEditor freeTextEditor)
            {
                freeTextEditor.Editor.PastePlainText();
                e.Handled = true;
            }
        }

        protected void CanPastePlainText(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = System.Windows.Clipboard.ContainsText();
        }
    }
}
