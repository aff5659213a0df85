/*
 * Hosts a PDF document view in a window and turns routed commands, keyboard and mouse input, and
 * events from a static PDF Environment into actions on the active PdfDocumentViewModel and its
 * PagedDocument. Annotation tools work in one of two ways: the DocumentView inserts an editor, or
 * a touch handler layer is placed over the view. Model.SelectedAnnotation records the active tool,
 * so issuing the same tool command again stops insertion. Begin-editing and end-editing events
 * give annotation views their editor view models, borders and context menus. Signing, timestamping
 * and password protection save through FileSaver, then roll back the document or reset parameters
 * when that save is cancelled or fails.
 */
using CommonServiceLocator;
using Microsoft.Win32;
using Microsoft.Xaml.Behaviors;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using QuareFen.Logging;
using QuareFen.Modules;
using MiraLor;
using MiraLor.Banderols.UI.FillAndSignBanderol;
using MiraLor.Cloud;
using MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels;
using MiraLor.DialogServices.Parameters;
using MiraLor.Dialogs.ViewModels.ConvertPdf;
using MiraLor.EventArguments;
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using MiraLor.LockedFeatures;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.Products;
using MiraLor.Utils.ValueConverters;
using MiraLor.ViewModels;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using PDF.Controls.Events;
using PDFCommon.AnnotationBorders;
using PDFCommon.Attachments;
using PDFCommon.Controls;
using PDFCommon.DialogServices;
using PDFCommon.DialogServices.Results;
using PDFCommon.Dialogs;
using PDFCommon.NewFile;
using PDFCommon.PubSubEvents;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using PDFCommon.Views;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PDFCommon
{
  /// <summary>
  /// Many protected members take routed command or event arguments and are not subscribed inside
  /// this class. A derived window or markup has to bind them for them to run.
  /// </summary>
  public class PDFMainWindow : MSWindow
  {
    /// <summary>
    /// Held in a field because CommandManager.RequerySuggested keeps only weak references to its
    /// handlers. Without this strong reference the delegate could be collected, and the IsModified
    /// sync in CommandManager_RequerySuggested would silently stop.
    /// </summary>
    protected EventHandler RequerySuggestedHandler;
    /// <summary>
    /// The one input layer placed over the DocumentView. SetTouchHandler removes the previous layer
    /// before adding the next, so at most one such handler is active at a time.
    /// </summary>
    private UIElement mTouchHandler;
    /// <summary>
    /// Read when a new FreeTextEditor begins editing. Date makes the editor start with the current
    /// short date, and Text leaves it empty.
    /// </summary>
    private FreeTextType mFreeTextType;
    protected IEventAggregator messenger;
    /// <summary>
    /// Together with mLastAnnotationHashCode, this detects a double click. Two clicks count as one
    /// when they hit the same view within the system double-click time.
    /// </summary>
    private DateTime mLastAnnotationClickTime;
    private int mLastAnnotationHashCode;
    /// <summary>
    /// Set when the page context popup opens over a spot where objects may be inserted, and null
    /// otherwise. Immediately-mode insertion and paste both read it, and every paste position
    /// calculation clears it again.
    /// </summary>
    private Point? mAnnotationInsertPoint;
    /// <summary>
    /// Counts consecutive centred pastes so that each one is shifted 10 more units down and right.
    /// A scroll of the document view resets it to zero.
    /// </summary>
    private int mPasteCount;
    /// <summary>
    /// Intent given to new free-text editors. The FreeTextTypeWriter value makes the editor
    /// borderless and colourless, and the annotation is deleted if it is left empty.
    /// </summary>
    private string mFreeTextIntent;
    /// <summary>
    /// True while a FindDialog is open. It blocks OnFind and CanExecuteSearch, so only one find
    /// dialog exists at a time.
    /// </summary>
    private bool mSearching;
    /// <summary>
    /// Cursor caches filled on first use by CursorUtils.EnsureCursor through a ref argument. Each
    /// cursor file is loaded at most once per window.
    /// </summary>
    private Cursor mOpenHandCursor;
    private Cursor mClosedHandCursor;
    private Cursor mInsertNoteCursor;
    private Cursor mInsertTextBoxCursor;
    private Cursor mInsertAttachmentCursor;
    /// <summary>
    /// Stamp chosen for insertion by name, built through RubberStampFactory. Where CustomStamp is
    /// also set, CustomStamp wins in UpdateStampHandler.
    /// </summary>
    private string StampName;
    /// <summary>
    /// Stored drawing used as the stamp: a signature, a check mark or an X mark. Both stamp fields
    /// are cleared after editing ends unless another insertion is still running.
    /// </summary>
    private DrawingsStorageItem CustomStamp;
    /// <summary>
    /// Document state captured before signing, signature-field insertion, timestamping or area
    /// highlighting. Sign and OnTimestampDocument roll the document back to this state when the
    /// user cancels or the save fails.
    /// </summary>
    protected int mRollbackStateId;
    /// <summary>
    /// Copied into each new model in WindowViewModel_DocumentChanged. A later document therefore
    /// inherits the delete-on-close request made through DeleteFileOnClose.
    /// </summary>
    private bool mDeleteFileOnClose;
    /// <summary>
    /// Makes sure the fill-and-sign banner appears at most once per document.
    /// WindowViewModel_DocumentChanged resets it.
    /// </summary>
    private bool mFillAndSignBanderolShown;
    private Cursor mHighlightCursor;
    private static readonly string FreeTextTypeWriter = "FreeTextTypeWriter";
    /// <summary>
    /// One Environment shared by every window, built on the dispatcher of the thread that first
    /// touches this class. The second constructor argument depends on AutomationTestModeEnabled.
    /// OnLoaded subscribes this window to its events and OnBeforeClosing unsubscribes it.
    /// </summary>
    public static readonly Environment Environment = new Environment(System.Windows.Threading.Dispatcher.CurrentDispatcher, AppConfiguration.AutomationTestModeEnabled ? 0 : 134217728, EldaNix.ApplicationName)
    {
      IsEditor = ProductIdentifier.IsPdfEditor
    };

    /// <summary>
    /// Each key below comes from CreateResourceKey, which names it after the property that
    /// initialises it.
    /// </summary>
    public static ResourceKey AnnotationEditorToolbarResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey ShapeEditorToolbarResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey LineEditorToolbarResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey InkEditorToolbarResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey MarkupEditorMenuResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey HighlightEditorMenuResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey WidgetMenuResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey StampEditorToolbarResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey SelectedPageContentEditorContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey NoSelectedPageContentContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey ImageContentEditorContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey DocumentViewContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey TextSelectionContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey FileAttachEditorContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey QuickSignatureContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey LinkContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey FormFieldContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey WidgetEditContextMenu { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey DigitalSignatureSignedMenuResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    public static ResourceKey DigitalSignatureUnsignedMenuResourceKey { get; } = PDFMainWindow.CreateResourceKey();

    /// <summary>
    /// Used without null checks by nearly every handler, so it must be assigned before Loaded fires
    /// and before any command can run.
    /// </summary>
    public PDF.Controls.DocumentView DocumentView { get; protected set; }

    public PdfStatusBar PDFStatusBar { get; protected set; }

    protected static ComponentResourceKey CreateResourceKey([CallerMemberName] string caller = null)
    {
      return new ComponentResourceKey(typeof (PDFMainWindow), (object) caller);
    }

    /// <summary>
    /// The side bars stay null until the first document change. InitSideBarsOnDocumentChange then
    /// fetches them from application resources.
    /// </summary>
    protected SideBarBase OutlineViewSideBar { get; set; }

    protected SideBarBase PagesViewSideBar { get; set; }

    protected SideBarBase CommentsViewSideBar { get; set; }

    public SideBarBase DigitalSignaturesSideBar { get; protected set; }

    protected SideBarBase LayersSideBar { get; set; }

    protected SideBarBase AttachmentsSideBar { get; set; }

    /// <summary>
    /// An as-cast, so it is null when the pages side bar holds some other content. It throws if
    /// PagesViewSideBar has not been loaded yet.
    /// </summary>
    protected PDFCommon.Views.ThumbnailView ThumbnailView
    {
      get => this.PagesViewSideBar.Content as PDFCommon.Views.ThumbnailView;
    }

    protected PDFCommon.Views.CommentsView CommentsView
    {
      get => this.CommentsViewSideBar.Content as PDFCommon.Views.CommentsView;
    }

    /// <summary>
    /// Resolved once in the constructor and passed on to PageLabelsViewModel.
    /// </summary>
    protected IApplicationSettingsRepository ApplicationSettingsRepository { get; }

    /// <summary>
    /// Removes the old layer before storing the new one. Passing null only removes the current
    /// layer, which is how insertion, snapshot and signature handlers are ended.
    /// </summary>
    protected void SetTouchHandler(UIElement touchHandler)
    {
      if (this.mTouchHandler != null)
        this.DocumentView.RemoveLayer(this.mTouchHandler);
      this.mTouchHandler = touchHandler;
      if (this.mTouchHandler == null)
        return;
      this.DocumentView.AddLayer(this.mTouchHandler);
    }

    protected UIElement TouchHandler => this.mTouchHandler;

    /// <summary>
    /// Mode restored after temporary states such as highlight mode, Space-held navigation or
    /// editing modes. It changes only through a permanent SetTouchMode call with a mode other than
    /// ContentEditing or FormEditing.
    /// </summary>
    protected PDF.Controls.DocumentViewTouchMode mPreferredViewMode = PDF.Controls.DocumentViewTouchMode.TextSelection;

    /// <summary>
    /// Actions from Environment.Exec that arrive before a document is loaded. OnPdfAction queues
    /// them here and ExecuteCashedActions replays them.
    /// </summary>
    private List<PDF.Action> cashedActions = new List<PDF.Action>();

    /// <summary>
    /// Order matters here. InitializeEditingElements sets the static ElementSelection pens and
    /// handles before any view draws a selection. The ServiceLocator must already be configured, or
    /// the two GetInstance calls fail.
    /// </summary>
    public PDFMainWindow()
    {
      this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.MainWindow_DataContextChanged);
      this.NewButtonVisiblility = Visibility.Collapsed;
      this.Loaded += new RoutedEventHandler(this.OnLoaded);
      this.InitializeEditingElements();
      // The ?? keeps a delegate that was assigned earlier, for example by a derived field
      // initializer, and creates one otherwise.
      this.RequerySuggestedHandler = this.RequerySuggestedHandler ?? new EventHandler(this.CommandManager_RequerySuggested);
      CommandManager.RequerySuggested += this.RequerySuggestedHandler;
      this.messenger = ServiceLocator.Current.GetInstance<IEventAggregator>();
      this.ApplicationSettingsRepository = ServiceLocator.Current.GetInstance<IApplicationSettingsRepository>();
    }

    /// <summary>
    /// Shows the pointer position in automation coordinates, cut to whole numbers. For example,
    /// (12.7, 40.2) becomes "12, 40". Nothing happens without a document, or when the view returns
    /// no coordinates for the point.
    /// </summary>
    private void DocumentView_MouseMove(object sender, MouseEventArgs e)
    {
      if (this.Document == null)
        return;
      Point? automationCoordinates = this.DocumentView.GetAutomationCoordinates(e.GetPosition((IInputElement) this.DocumentView));
      if (automationCoordinates.HasValue)
        this.Model.MouseCoordinates = string.Format("{0}, {1}", (object) Math.Truncate(automationCoordinates.Value.X), (object) Math.Truncate(automationCoordinates.Value.Y));
    }

    /// <summary>
    /// Runs once the visual tree exists. It needs the DocumentView template applied so that
    /// FindChildByType can reach the inner ScrollViewer.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      this.DocumentView.PreviewKeyDown += new KeyEventHandler(this.OnDocumentViewPreviewKeyDown);
      this.DocumentView.HighlightSelectionChanged += new EventHandler(this.DocumentView_HighlightSelectionChanged);
      this.DocumentView.MouseMove += new MouseEventHandler(this.DocumentView_MouseMove);
      ScrollViewer scrollViewer = this.DocumentView.FindChildByType<ScrollViewer>();
      // Adds middle-click scrolling in both directions. The binding below enables it only while
      // the current app's WindowViewModel reports a document.
      MiddleClickScrollViewerBehavior scrollViewerBehavior = new MiddleClickScrollViewerBehavior();
      scrollViewerBehavior.IsNorthSouthOnly = false;
      BindingOperations.SetBinding((DependencyObject) scrollViewerBehavior, MiddleClickScrollViewerBehavior.IsEnabledProperty, (BindingBase) new Binding("WindowViewModel.HasDocument")
      {
        Source = (object) EldaNix.CurrentMSApp
      });
      Interaction.GetBehaviors((DependencyObject) scrollViewer).Add((Behavior) scrollViewerBehavior);
      // Any scroll resets mPasteCount, so later pastes start again at the page centre.
      scrollViewer.ScrollChanged += new ScrollChangedEventHandler(this.OnDocumentViewScrollChanged);
      // Subscriptions to the static Environment. Each line here has a matching removal in
      // OnBeforeClosing, except Print.
      PDFCommon.PDFMainWindow.Environment.Exec += new EventHandler<ActionEventArgs>(this.OnPdfAction);
      PDFCommon.PDFMainWindow.Environment.Beep += new EventHandler<BeepEventArgs>(this.OnBeep);
      PDFCommon.PDFMainWindow.Environment.Alert += new EventHandler<AlertEventArgs>(this.OnAlert);
      PDFCommon.PDFMainWindow.Environment.EditWidget += new EventHandler<EditWidgetEventArgs>(this.OnEditWidget);
      PDFCommon.PDFMainWindow.Environment.Print += new EventHandler(this.OnPrint);
      PDFCommon.PDFMainWindow.Environment.GoToPage += new EventHandler<GoToPageEventArgs>(this.OnJSGoToPage);
      PDFCommon.PDFMainWindow.Environment.CannotSaveWritable += new EventHandler<CannotSaveWritableEventArgs>(this.OnCannotSaveWritable);
    }

    /// <summary>
    /// Because Environment is static, handlers left attached would keep this window reachable and
    /// let it keep reacting to PDF script events after it closes.
    /// </summary>
    protected override void OnBeforeClosing()
    {
      base.OnBeforeClosing();
      PDFCommon.PDFMainWindow.Environment.Exec -= new EventHandler<ActionEventArgs>(this.OnPdfAction);
      PDFCommon.PDFMainWindow.Environment.Beep -= new EventHandler<BeepEventArgs>(this.OnBeep);
      PDFCommon.PDFMainWindow.Environment.Alert -= new EventHandler<AlertEventArgs>(this.OnAlert);
      PDFCommon.PDFMainWindow.Environment.EditWidget -= new EventHandler<EditWidgetEventArgs>(this.OnEditWidget);
      PDFCommon.PDFMainWindow.Environment.GoToPage -= new EventHandler<GoToPageEventArgs>(this.OnJSGoToPage);
      PDFCommon.PDFMainWindow.Environment.CannotSaveWritable -= new EventHandler<CannotSaveWritableEventArgs>(this.OnCannotSaveWritable);
    }

    /// <summary>
    /// Each get returns a new DelegateCommand that starts manual page-number input in the status
    /// bar.
    /// </summary>
    public ICommand StartNavigationCommand
    {
      get => (ICommand) new DelegateCommand(new Action<object>(this.StartManualNavigationInput));
    }

    /// <summary>
    /// Marshalled to the dispatcher because user-info changes may come from another thread.
    /// </summary>
    protected void Instance_UserInfoChanged(object sender, UserInfoArgs userInfoArgs)
    {
      this.Dispatcher.BeginInvoke((Delegate) new System.Action(() =>
      {
        PdfDocumentViewModel model = this.Model;
        bool isContentEditing = model != null && model.TouchMode == PDF.Controls.DocumentViewTouchMode.ContentEditing;
        // && binds tighter than ||. The touch mode resets when content editing is active and the
        // new account is empty, or whenever the application mode is not premium.
        if (isContentEditing && string.IsNullOrEmpty(userInfoArgs.NewUser.Account) || !BrivoVia.Instance.ApplicationMode.IsPremium)
          this.SetTouchMode(this.mPreferredViewMode);
      }));
    }

    public override void OnApplyTemplate() => base.OnApplyTemplate();

    /// <summary>
    /// Direct casts are used, so a DataContext of any type other than OfficeWindowViewModel throws.
    /// DocumentChanged moves from the old view model to the new one, so only one window view model
    /// drives this window.
    /// </summary>
    protected void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      OfficeWindowViewModel oldValue = (OfficeWindowViewModel) e.OldValue;
      if (oldValue != null)
        oldValue.DocumentChanged -= new EventHandler(this.WindowViewModel_DocumentChanged);
      OfficeWindowViewModel newValue = (OfficeWindowViewModel) e.NewValue;
      if (newValue == null)
        return;
      newValue.DocumentChanged += new EventHandler(this.WindowViewModel_DocumentChanged);
    }

    /// <summary>
    /// Hooks the new active model's property and closing events. When no model remains, the side
    /// bar's DataContext still holds the previous model, so that is where the handlers are removed.
    /// </summary>
    protected virtual void WindowViewModel_DocumentChanged(object sender, EventArgs e)
    {
      if (this.Model != null)
      {
        this.Model.PropertyChanged += new PropertyChangedEventHandler(this.Model_PropertyChanged);
        this.Model.WillCloseDocument += new EventHandler(this.OnWillClosePDFDocument);
        // Carries a pending delete-on-close request over to the newly opened document.
        this.Model.DeleteFileOnClose = this.mDeleteFileOnClose;
      }
      else
      {
        PdfDocumentViewModel dataContext = this.PagesViewSideBar?.DataContext as PdfDocumentViewModel;
        if (dataContext != null)
        {
          dataContext.PropertyChanged -= new PropertyChangedEventHandler(this.Model_PropertyChanged);
          dataContext.WillCloseDocument -= new EventHandler(this.OnWillClosePDFDocument);
        }
      }
      // Lets the fill-and-sign banner appear again for the next document, and removes any banner
      // still showing.
      this.mFillAndSignBanderolShown = false;
      PDFApplication.WindowViewModel?.BanderolsViewModel.RemoveFillAndSignBanderol();
    }

    /// <summary>
    /// Closes any open annotation editor and clears the insertion cursor before the document goes
    /// away, so nothing left over points at the closed document.
    /// </summary>
    private void OnWillClosePDFDocument(object sender, EventArgs e)
    {
      this.DocumentView.CloseActiveEditor();
      this.DocumentView.Cursor = (Cursor) null;
    }

    /// <summary>
    /// Document changes rebind the side bars and replay queued script actions. Zoom changes rescale
    /// a stamp preview that is in progress, for example zoom 125 gives scale 1.25.
    /// </summary>
    protected virtual void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == PdfDocumentViewModel.DocumentPropertyName)
      {
        this.OnPagedDocumentChanged();
        if (this.Document != null)
          this.ExecuteCashedActions();
      }
      else if (e.PropertyName == PdfDocumentViewModel.ZoomPropertyName)
      {
        if (this.DocumentView.IsInsertingAnnotation && this.TouchHandler is InsertStampTouchHandler touchHandler1)
          touchHandler1.SetScale(this.Model.Zoom / 100.0);
      }
    }

    /// <summary>
    /// Comes from PDFApplication, so every reference reads the application's currently active
    /// document model and not a field of this window.
    /// </summary>
    protected internal PdfDocumentViewModel Model => PDFApplication.ActivePdfDocumentViewModel;

    /// <summary>
    /// Runs at ApplicationIdle so that queued actions execute only after higher-priority dispatcher
    /// work from loading the document has finished. The queue is emptied after all entries have
    /// run.
    /// </summary>
    private void ExecuteCashedActions()
    {
      this.Dispatcher.BeginInvoke((Delegate) new System.Action(() =>
      {
        foreach (PDF.Action action in this.cashedActions)
          this.ExecuteAction(action);
        this.cashedActions.Clear();
      }), DispatcherPriority.ApplicationIdle);
    }

    /// <summary>
    /// Script actions run at once when a document exists, and are queued otherwise.
    /// </summary>
    protected void OnPdfAction(object sender, ActionEventArgs args)
    {
      if (this.Document != null)
        this.ExecuteAction(args.Action);
      else
        this.cashedActions.Add(args.Action);
    }

    /// <summary>
    /// Selects the thumbnails side bar if it is already expanded, and otherwise only expands it.
    /// </summary>
    protected virtual void ShowPagesPanel()
    {
      if (this.Model.IsThumbnailsViewExpanded)
        this.PagesViewSideBar.Select();
      else
        this.Model.IsThumbnailsViewExpanded = true;
    }

    /// <summary>
    /// Accepts either a zero-based int or a string typed by the user. Anything else returns at
    /// once, and that case is already marked handled.
    /// </summary>
    protected void OnGoToPage(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      string str;
      int page;
      switch (e.Parameter)
      {
        // An int parameter is already a zero-based page index and is used as it is.
        case int num:
          page = num;
          str = page.ToString();
          break;
        case string s1:
          str = s1.Trim();
          page = -1;
          // With logical page numbers on, the trimmed text is resolved as a page label. Any lookup
          // error leaves page at -1, which falls through to the invalid-page message.
          if (PDFApplication.WindowViewModel.PdfFileMenuSettingsViewModel.UseLogicalPageNumbers)
          {
            try
            {
              page = this.Model.Document.Pages.GetPageNumber(str);
              break;
            }
            catch
            {
              break;
            }
          }
          else
          {
            int result;
            // Plain numbers count from one. For example, "12" becomes index 11, while text that
            // does not parse keeps -1.
            if (int.TryParse(str, out result))
            {
              page = result - 1;
              break;
            }
            break;
          }
        default:
          return;
      }
      // Only indexes in the range 0 to Pages.Count - 1 navigate. Anything else shows the localized
      // invalid-page message built from the typed text.
      if (page >= 0 && page < this.DocumentView.Pages.Count)
        this.DocumentView.GoToPage(page, true);
      else
      {
        string str1 = LocalizersRegistry.Localize("InvalidPageNumberMessage");
        // Long input is cut to 80 characters so that the message stays readable.
        if (str.Length > 80)
          str = str.Substring(0, 80);
        GaldeTix.Show(string.Format(str1, (object) str));
        this.Model.FireCurrentPageChangedEvent();
      }
    }

    protected PagedDocument Document => this.Model?.Document;

    /// <summary>
    /// Uses nullable lifting, so a missing document or model yields false. For example, with 10
    /// pages and CurrentPage 8 the test 10 &gt; 9 is true, while at CurrentPage 9 the test 10 &gt;
    /// 10 disables the command.
    /// </summary>
    protected void CanExecuteNextPage(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Document?.Pages?.Count > this.Model?.CurrentPage + 1;
    }

    protected void OnNextPage(object sender, ExecutedRoutedEventArgs e)
    {
      this.DocumentView.GoToNextPage(true);
      e.Handled = true;
    }

    protected void OnPreviousPage(object sender, ExecutedRoutedEventArgs e)
    {
      this.DocumentView.GoToPreviousPage(true);
      e.Handled = true;
    }

    /// <summary>
    /// Pages.Count - 1 is the zero-based index of the last page.
    /// </summary>
    protected void OnLastPage(object sender, ExecutedRoutedEventArgs e)
    {
      this.DocumentView.GoToPage(this.DocumentView.Pages.Count - 1, true);
      e.Handled = true;
    }

    protected void OnFirstPage(object sender, ExecutedRoutedEventArgs e)
    {
      this.DocumentView.GoToPage(0, true);
      e.Handled = true;
    }

    protected void CanExecutePreviousPage(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Document != null && this.Model.CurrentPage > 0;
    }

    /// <summary>
    /// Side bars are rebound before one is selected, because SelectSideBarOnDocumentChange picks
    /// from the same side bar fields.
    /// </summary>
    private void OnPagedDocumentChanged()
    {
      this.InitSideBarsOnDocumentChange();
      this.DocumentView.Focus();
      this.SelectSideBarOnDocumentChange();
    }

    /// <summary>
    /// Deferred through the dispatcher so the side bars are set up and bound first. The document's
    /// PageMode decides which one opens, and other modes leave the selection unchanged.
    /// </summary>
    protected virtual void SelectSideBarOnDocumentChange()
    {
      this.Dispatcher.BeginInvoke((Delegate) new System.Action(() =>
      {
        PDF.PageMode? pageMode = this.Document?.PageMode;
        if (!pageMode.HasValue)
          return;
        switch (pageMode.GetValueOrDefault())
        {
          case PDF.PageMode.UseThumbnails:
            this.PagesViewSideBar.Select();
            break;
          case PDF.PageMode.UseOutlines:
            this.OutlineViewSideBar?.Select();
            break;
          case PDF.PageMode.UseLayers:
            this.LayersSideBar.Select();
            break;
          case PDF.PageMode.UseAttachments:
            this.AttachmentsSideBar.Select();
            break;
        }
      }));
    }

    /// <summary>
    /// Each side bar is fetched from application resources only while its field is still null.
    /// Every call points all five at the current model, which keeps them in step with document
    /// switches.
    /// </summary>
    protected virtual void InitSideBarsOnDocumentChange()
    {
      if (this.PagesViewSideBar == null)
        this.PagesViewSideBar = EldaNix.Current.Resources[(object) "PagesViewSideBar"] as SideBarBase;
      if (this.CommentsViewSideBar == null)
        this.CommentsViewSideBar = EldaNix.Current.Resources[(object) "CommentsViewSideBar"] as SideBarBase;
      if (this.DigitalSignaturesSideBar == null)
      {
        this.DigitalSignaturesSideBar = EldaNix.Current.Resources[(object) "DigitalSignaturesSideBar"] as SideBarBase;
        (this.DigitalSignaturesSideBar.Content as DigitalSignaturesView).ItemClick += new EventHandler<EditWidgetEventArgs>(this.OnEditWidget);
      }
      if (this.AttachmentsSideBar == null)
        this.AttachmentsSideBar = EldaNix.Current.Resources[(object) "AttachmentsSideBar"] as SideBarBase;
      if (this.LayersSideBar == null)
        this.LayersSideBar = EldaNix.Current.Resources[(object) "LayersSideBar"] as SideBarBase;
      this.PagesViewSideBar.DataContext = (object) this.Model;
      this.CommentsViewSideBar.DataContext = (object) this.Model;
      this.DigitalSignaturesSideBar.DataContext = (object) this.Model;
      this.LayersSideBar.DataContext = (object) this.Model;
      this.AttachmentsSideBar.DataContext = (object) this.Model;
    }

    /// <summary>
    /// Double clicks open file attachments. Other markup, except free text, opens a popout, and
    /// signature widgets are handled on a single click. Double-click detection compares the clicked
    /// view's hash code and the time since the last click.
    /// </summary>
    protected void OnAnnotationClicked(object sender, AnnotationViewEventArgs args)
    {
      // The limit comes from the Windows Forms SystemInformation.DoubleClickTime setting. Both
      // tracking fields are updated on every click, whatever branch follows.
      bool doubleClicked = args.View.GetHashCode() == this.mLastAnnotationHashCode && (DateTime.Now - this.mLastAnnotationClickTime).TotalMilliseconds <= (double) System.Windows.Forms.SystemInformation.DoubleClickTime;
      this.mLastAnnotationClickTime = DateTime.Now;
      this.mLastAnnotationHashCode = args.View.GetHashCode();
      if (doubleClicked && args.View is PDF.Controls.Annotations.FileAttachmentView view1)
      {
        Attachment attachment = new Attachment(view1.FileSpecification, this.Document);
        attachment.Open();
      }
      else if (args.View is MarkupAnnotationView && !(args.View.AnnotationType == typeof (FreeTextAnnotation)))
      {
        if (doubleClicked)
          this.ShowPopout(args.View as MarkupAnnotationView);
        else if (!this.Model.IsCommentsViewExpanded && (args.View.AnnotationType == typeof (TextAnnotation) || !string.IsNullOrEmpty(args.View.AnnotationContents)))
          this.ShowPopout(args.View as MarkupAnnotationView);
      }
      else
      {
        // A signed widget shows its signature details. An unsigned one records the current state
        // for rollback and starts the signing dialog.
        if (args.View is SignatureWidget signatureWidget)
        {
          PDF.Signature signature = signatureWidget.Signature;
          if (signature != null)
          {
            SignatureDetailsDialog.ShowDialog(this.Document, signature);
            return;
          }
          this.mRollbackStateId = this.Document.CurrentStateId;
          this.Sign(signatureWidget);
          return;
        }
        // Edit views open their property panel only on a double click.
        if (!(args.View is WidgetEditView editView) || !doubleClicked)
          return;
        this.ShowWidgetProperties(editView);
      }
    }

    protected virtual void ShowWidgetProperties(WidgetEditView editView)
    {
    }

    /// <summary>
    /// The popout is read-only when the annotation itself is read-only or locked.
    /// </summary>
    private void ShowPopout(MarkupAnnotationView view)
    {
      AnnotationPopout content = new AnnotationPopout();
      content.Contents.IsReadOnly = view.IsReadOnly || view.IsLocked;
      this.DocumentView.ShowPopout(view, (FrameworkElement) content);
    }

    private void ShowWidgetEditPopup(WidgetEditView view)
    {
      this.DocumentView.ShowWidgetEditPopout(view);
    }

    protected void OnPageViewContextPopupOpening(object sender, ContextPopupEventArgs e)
    {
      // Records the popup position only when the cursor point can take a new object. Otherwise the
      // point is cleared, which blocks Immediately-mode insertion and paste at that spot.
      this.mAnnotationInsertPoint = this.DocumentView.CanInsertObjectAtPoint(new Point(e.CursorLeft, e.CursorTop)) ? new Point?(e.PopupPosition) : new Point?();
    }

    protected void CanInsertAnnotation(object sender, CanExecuteRoutedEventArgs e)
    {
      InsertAnnotationMode InsertFlags = InsertAnnotationMode.Undefined;
      if (e.Parameter is InsertAnnotationMode)
        InsertFlags = (InsertAnnotationMode) e.Parameter;
      e.CanExecute = this.CanInsertAnnotation(InsertFlags, false);
      e.Handled = true;
    }

    /// <summary>
    /// Checks run in order. Immediately mode needs a captured point. Any mode needs a document and
    /// no running operation. Quick sign depends only on SignatureViewModel. Everything else needs
    /// ModifyAnnotations, and EmbedInPage also needs FillAndSign and a document whose form is
    /// empty.
    /// </summary>
    public bool CanInsertAnnotation(InsertAnnotationMode mode, bool quicksign)
    {
      if ((mode & InsertAnnotationMode.Immediately) != InsertAnnotationMode.Undefined && !this.mAnnotationInsertPoint.HasValue)
        return false;
      if (this.Document == null || this.DocumentView.HasOperationInProgress)
        return false;
      // Quick signing returns early, so it does not need the ModifyAnnotations permission checked
      // below.
      if (quicksign)
        return this.Model.SignatureViewModel.CanInsertSignature;
      if ((long) (this.Document.EffectivePermissions & Permissions.ModifyAnnotations) == 0L)
        return false;
      if ((mode & InsertAnnotationMode.EmbedInPage) != InsertAnnotationMode.Undefined && ((long) (this.Document.EffectivePermissions & Permissions.FillAndSign) == 0L || !this.Document.IsFormEmpty))
        return false;
      return true;
    }

    /// <summary>
    /// Toggle pattern shared by the insert handlers: the first command starts a reusable,
    /// repeatable insertion and records the tool, and issuing it again with the same tool selected
    /// stops insertion.
    /// </summary>
    protected void OnInsertSquare(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Model.SelectedAnnotation != Annotation.Rectangle)
      {
        this.Model.LastUsedDrawCommandId = "DrawRectangle";
        this.InsertAnnotation<SquareAnnotation>(AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable);
        this.Model.SelectedAnnotation = Annotation.Rectangle;
      }
      else
        this.StopInsertingAnnotation();
    }

    protected void OnInsertCircle(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Model.SelectedAnnotation != Annotation.Ellipse)
      {
        this.Model.LastUsedDrawCommandId = "DrawEllipse";
        this.InsertAnnotation<CircleAnnotation>(AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable);
        this.Model.SelectedAnnotation = Annotation.Ellipse;
      }
      else
        this.StopInsertingAnnotation();
    }

    /// <summary>
    /// With a Repeat parameter this toggles typewriter text under the FreeType tool, without the
    /// Reusable and Repeatable flags. Otherwise it toggles a repeatable text box under the TextBox
    /// tool. EmbedInPage adds FormEmbedded in both cases.
    /// </summary>
    protected void OnInsertFreeText(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      // The intent is cleared first, so only the typewriter branch below sets FreeTextTypeWriter
      // for the next editor.
      this.mFreeTextIntent = (string) null;
      AnnotationInsertionFlags insertionFlags = AnnotationInsertionFlags.None;
      if (e.Parameter is InsertAnnotationMode)
      {
        InsertAnnotationMode InsertFlags = (InsertAnnotationMode) e.Parameter;
        if ((InsertFlags & InsertAnnotationMode.EmbedInPage) != InsertAnnotationMode.Undefined)
          insertionFlags |= AnnotationInsertionFlags.FormEmbedded;
        if ((InsertFlags & InsertAnnotationMode.Repeat) != InsertAnnotationMode.Undefined)
        {
          if (this.Model.SelectedAnnotation != Annotation.FreeType)
          {
            this.mFreeTextIntent = PDFMainWindow.FreeTextTypeWriter;
            this.mFreeTextType = FreeTextType.Text;
            this.InsertAnnotation<FreeTextAnnotation>(insertionFlags);
            this.Model.SelectedAnnotation = Annotation.FreeType;
            return;
          }
          this.StopInsertingAnnotation();
          return;
        }
        insertionFlags |= AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable;
      }
      else
        insertionFlags |= AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable;
      if (this.Model.SelectedAnnotation != Annotation.TextBox)
      {
        this.mFreeTextType = FreeTextType.Text;
        this.InsertAnnotation<FreeTextAnnotation>(insertionFlags);
        this.Model.SelectedAnnotation = Annotation.TextBox;
      }
      else
        this.StopInsertingAnnotation();
    }

    /// <summary>
    /// Only a parameter equal to exactly Immediately places a single note at the captured context
    /// point, without selecting the Comment tool. Any other value starts repeatable note insertion.
    /// </summary>
    protected void OnInsertNote(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Model.SelectedAnnotation != Annotation.Comment)
      {
        InsertAnnotationMode InsertFlags = InsertAnnotationMode.Undefined;
        if (e.Parameter is InsertAnnotationMode)
          InsertFlags = (InsertAnnotationMode) e.Parameter;
        if (InsertFlags == InsertAnnotationMode.Immediately)
        {
          // Relies on CanInsertAnnotation having refused Immediately mode while no point was
          // captured.
          Point point = this.mAnnotationInsertPoint.Value;
          this.InsertAnnotation<TextAnnotation>(point);
        }
        else
        {
          this.InsertAnnotation<TextAnnotation>(AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable);
          this.Model.SelectedAnnotation = Annotation.Comment;
        }
      }
      else
        this.StopInsertingAnnotation();
    }

    protected void OnInsertLine(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Model.SelectedAnnotation != Annotation.Line)
      {
        this.Model.LastUsedDrawCommandId = "DrawLine";
        this.InsertAnnotation<LineAnnotation>(AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable);
        this.Model.SelectedAnnotation = Annotation.Line;
      }
      else
        this.StopInsertingAnnotation();
    }

    /// <summary>
    /// Picks the editor toolbar and context menu for the view. Markup starts from the generic
    /// annotation toolbar and markup menu, and subtypes override either one. Links and widget edit
    /// views get their own menus, and other views get nothing.
    /// </summary>
    private void BindAnnotationContextViews(AnnotationView view)
    {
      if (view is MarkupAnnotationView)
      {
        FrameworkElement frameworkElement = (FrameworkElement) this.FindResource((object) PDFCommon.PDFMainWindow.AnnotationEditorToolbarResourceKey);
        TwoPartContextMenu component = (TwoPartContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.MarkupEditorMenuResourceKey);
        if (view is LineAnnotationView)
          frameworkElement = (FrameworkElement) this.FindResource((object) PDFCommon.PDFMainWindow.LineEditorToolbarResourceKey);
        else if (view is ShapeAnnotationView)
          frameworkElement = (FrameworkElement) this.FindResource((object) PDFCommon.PDFMainWindow.ShapeEditorToolbarResourceKey);
        else if (view is FreeTextEditor)
          return;
        else if (view is StampEditor)
        {
          // Constant stamps get no toolbar part. Other stamps get the stamp toolbar, and
          // quick-signature stamps also switch to the quick-signature menu.
          if (view.DataContext is StampEditorViewModel dataContext)
          {
            if (dataContext.IsConstantStamp)
            {
              frameworkElement = (FrameworkElement) null;
            }
            else
            {
              frameworkElement = (FrameworkElement) this.FindResource((object) PDFCommon.PDFMainWindow.StampEditorToolbarResourceKey);
              if (dataContext.IsQuickSignatureStamp)
                component = (TwoPartContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.QuickSignatureContextMenu);
            }
          }
        }
        else if (view is PDF.Controls.Annotations.FileAttachmentView)
          component = (TwoPartContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.FileAttachEditorContextMenu);
        else if (view.AnnotationType == typeof (InkAnnotation))
          frameworkElement = (FrameworkElement) this.FindResource((object) PDFCommon.PDFMainWindow.InkEditorToolbarResourceKey);
        else if (view.AnnotationType == typeof (HighlightAnnotation) || view.AnnotationType == typeof (UnderlineAnnotation) || view.AnnotationType == typeof (StrikeOutAnnotation))
          component = (TwoPartContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.HighlightEditorMenuResourceKey);
        // The menu is a shared resource, so AdditionalPart is replaced only when it differs, which
        // avoids reparenting the same toolbar.
        if (component != null && component.AdditionalPart != frameworkElement)
          component.AdditionalPart = frameworkElement;
        ContextPopupService.SetContextMenu((FrameworkElement) view, (ContextMenu) component);
      }
      else if (view is LinkAnnotationView)
      {
        TwoPartContextMenu component = (TwoPartContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.LinkContextMenu);
        ContextPopupService.SetContextMenu((FrameworkElement) view, (ContextMenu) component);
      }
      else
      {
        if (!(view is WidgetEditView))
          return;
        TwoPartContextMenu component = (TwoPartContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.WidgetEditContextMenu);
        ContextPopupService.SetContextMenu((FrameworkElement) view, (ContextMenu) component);
      }
    }

    /// <summary>
    /// Runs when a view is created. Text and combo widgets get the widget menu, signature widgets
    /// get a signed or unsigned menu, and other widgets have popups disabled. Edit views are
    /// skipped because BindAnnotationContextViews handles them once editing begins.
    /// </summary>
    private void BindWidgetContextMenus(AnnotationView view)
    {
      if (!(view is WidgetView) || view is WidgetEditView)
        return;
      if (view is TextWidget || view is ComboWidget)
      {
        ContextMenu component = (ContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.WidgetMenuResourceKey);
        ContextPopupService.SetContextMenu((FrameworkElement) view, component);
      }
      else if (view is SignatureWidget signatureWidget)
        this.BindSignatureWidgetContextMenu(signatureWidget);
      else
        ContextPopupService.SetIsEnabled((FrameworkElement) view, false);
    }

    /// <summary>
    /// The menu follows whether the widget already has a signature. OnAnnotationEndEditing calls
    /// this again, so signing changes the menu after editing.
    /// </summary>
    private void BindSignatureWidgetContextMenu(SignatureWidget signatureWidget)
    {
      if (signatureWidget.Signature == null)
      {
        TwoPartContextMenu component = (TwoPartContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.DigitalSignatureUnsignedMenuResourceKey);
        ContextPopupService.SetContextMenu((FrameworkElement) signatureWidget, (ContextMenu) component);
      }
      else
      {
        TwoPartContextMenu component = (TwoPartContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.DigitalSignatureSignedMenuResourceKey);
        ContextPopupService.SetContextMenu((FrameworkElement) signatureWidget, (ContextMenu) component);
      }
    }

    /// <summary>
    /// Keeps the model's highlight colour in step with the colour chosen in a highlight editor, so
    /// later highlights reuse it.
    /// </summary>
    protected void OnHighlightPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!(e.PropertyName == AnnotationEditorViewModel.ColorPropertyName))
        return;
      this.Model.HighlightColor = (sender as AnnotationEditorViewModel).Color;
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      if (this.Document != null)
      {
        this.DocumentView.Focus();
        // The document's own IsModified is copied to the model before base closing logic, which
        // may rely on the model's value.
        this.Model.IsModified = this.Document.IsModified;
      }
      base.OnClosing(e);
    }

    /// <summary>
    /// Undo needs a document, no running operation and available undo steps. Redo checked below
    /// also requires that no annotation editor is open.
    /// </summary>
    protected virtual void CanUndo(object sender, CanExecuteRoutedEventArgs args)
    {
      args.Handled = true;
      args.CanExecute = this.Document != null && !this.DocumentView.HasOperationInProgress && this.Document.CanUndo;
    }

    protected void CanRedo(object sender, CanExecuteRoutedEventArgs args)
    {
      args.Handled = true;
      args.CanExecute = this.Document != null && !this.DocumentView.HasOperationInProgress && this.DocumentView.ActiveAnnotationView == null && this.Document.CanRedo;
    }

    protected void OnUndo(object sender, ExecutedRoutedEventArgs args)
    {
      args.Handled = true;
      try
      {
        // The active editor is closed and the cursor refreshed before undoing, so the undo does
        // not act under an open editor. Errors go to HandleError instead of escaping the command.
        this.DocumentView.CloseActiveEditor();
        this.UpdateCursor();
        this.Document.Undo();
      }
      catch (Exception ex)
      {
        PDFApplication.HandleError(ex, true);
      }
    }

    protected void OnRedo(object sender, ExecutedRoutedEventArgs args)
    {
      args.Handled = true;
      try
      {
        this.Document.Redo();
      }
      catch (Exception ex)
      {
        PDFApplication.HandleError(ex, true);
      }
    }

    protected void CanExecuteDocumentCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Document != null;
      e.Handled = true;
    }

    /// <summary>
    /// Extraction and snapshots both need the CopyContent permission bit.
    /// </summary>
    protected void CanExtractDocument(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Document != null && (uint) (this.Document.EffectivePermissions & Permissions.CopyContent) > 0U;
      e.Handled = true;
    }

    protected void CanActivateSnapshotMode(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Document != null && (uint) (this.Document.EffectivePermissions & Permissions.CopyContent) > 0U;
      e.Handled = true;
    }

    protected void CanSetTouchMode(object sender, CanExecuteRoutedEventArgs e)
    {
      // The parameter is cast directly, so it must be a DocumentViewTouchMode. ContentEditing and
      // FormEditing also need FillAndSign and no running operation, while other modes need only a
      // document.
      PDF.Controls.DocumentViewTouchMode documentViewTouchMode = (PDF.Controls.DocumentViewTouchMode) e.Parameter;
      if (this.Document != null)
      {
        if (documentViewTouchMode != PDF.Controls.DocumentViewTouchMode.ContentEditing && documentViewTouchMode != PDF.Controls.DocumentViewTouchMode.FormEditing)
          e.CanExecute = true;
        else
          e.CanExecute = (uint) (this.Document.EffectivePermissions & Permissions.FillAndSign) > 0U && !this.DocumentView.HasOperationInProgress;
      }
      else
        e.CanExecute = false;
      e.Handled = true;
    }

    protected void OnFitWidth(object sender, ExecutedRoutedEventArgs e) => this.DocumentView.FitWidth();

    protected void OnFitPage(object sender, ExecutedRoutedEventArgs e) => this.DocumentView.FitPage();

    private void SetScale(double scale)
    {
      scale = (double) ModelToPdfZoomConverter.Converter.ConvertBack((object) scale, typeof (double), (object) null, (CultureInfo) null);
      this.Model.Zoom = scale;
    }

    /// <summary>
    /// Columns and scroll mode together define the layout. The single-page layouts fit the whole
    /// page, and the continuous ones fit the width.
    /// </summary>
    protected void OnSetViewMode(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      switch ((ViewMode) e.Parameter)
      {
        case ViewMode.SinglePage:
          this.DocumentView.Columns = 1;
          this.DocumentView.PageScrollMode = PageScrollMode.SinglePage;
          this.DocumentView.FitPage();
          break;
        case ViewMode.Continuous:
          this.DocumentView.Columns = 1;
          this.DocumentView.PageScrollMode = PageScrollMode.Continuous;
          this.DocumentView.FitWidth();
          break;
        case ViewMode.TwoPages:
          this.DocumentView.Columns = 2;
          this.DocumentView.PageScrollMode = PageScrollMode.SinglePage;
          this.DocumentView.FitPage();
          break;
        case ViewMode.TwoPagesContinuous:
          this.DocumentView.Columns = 2;
          this.DocumentView.PageScrollMode = PageScrollMode.Continuous;
          this.DocumentView.FitWidth();
          break;
      }
    }

    /// <summary>
    /// 100 is the model's unscaled zoom.
    /// </summary>
    protected void OnResetZoom(object sender, ExecutedRoutedEventArgs e) => this.Model.Zoom = 100.0;

    /// <summary>
    /// When a condition fails the event stays unhandled, so routing can continue and CanExecute
    /// keeps its default false.
    /// </summary>
    protected void CanInsertTextMarkup(object sender, CanExecuteRoutedEventArgs e)
    {
      if (this.DocumentView.HasOperationInProgress || !this.DocumentView.HasSelection || (this.Document.EffectivePermissions & Permissions.ModifyAnnotations) == 0)
        return;
      e.CanExecute = true;
      e.Handled = true;
    }

    protected void CanHighlight(object sender, CanExecuteRoutedEventArgs e)
    {
      if (this.DocumentView.HasOperationInProgress || this.Document == null || (this.Document.EffectivePermissions & Permissions.ModifyAnnotations) == 0)
        return;
      e.CanExecute = true;
      e.Handled = true;
    }

    /// <summary>
    /// Starts area highlighting, or stops insertion when area highlighting was already the selected
    /// tool.
    /// </summary>
    protected void OnHighlightArea(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.TryHighlightArea())
        return;
      this.StopInsertingAnnotation();
    }

    /// <summary>
    /// The drop-down variant only starts area highlighting and never toggles it off.
    /// </summary>
    protected void OnHighlightAreaDropDown(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.TryHighlightArea();
    }

    /// <summary>
    /// Returns false when area highlighting is already active. Otherwise it restores the preferred
    /// mode, saves a rollback state, installs the area handler and marks insertion in progress.
    /// </summary>
    private bool TryHighlightArea()
    {
      bool highlighted = false;
      if (this.Model.SelectedAnnotation != Annotation.HighlightArea)
      {
        this.TrySetTouchMode(this.mPreferredViewMode);
        this.mRollbackStateId = this.Document.CurrentStateId;
        this.SetTouchHandler((UIElement) new InsertHighlightAreaAnnotationHandler(this.DocumentView));
        this.Model.SelectedAnnotation = Annotation.HighlightArea;
        this.Model.IsInsertingAnnotation = true;
        highlighted = true;
      }
      return highlighted;
    }

    /// <summary>
    /// A highlight made from the current selection, or highlight mode already being on, keeps the
    /// window in temporary text-selection highlight mode. With no selection and the mode off, it
    /// switches back to the preferred mode instead. The cursor follows the resulting mode.
    /// </summary>
    protected void OnHighlight(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.TryHighght() || this.Model.IsHighlightModeActivated)
      {
        // Passing false keeps this text-selection switch from replacing the preferred mode.
        this.SetTouchMode(PDF.Controls.DocumentViewTouchMode.TextSelection, false);
        this.Model.IsHighlightModeActivated = true;
      }
      else
      {
        this.SetTouchMode(this.mPreferredViewMode);
        this.Model.IsHighlightModeActivated = false;
      }
      this.DocumentView.Cursor = this.Model.IsHighlightModeActivated ? CursorUtils.EnsureCursor(ref this.mHighlightCursor, "Highlight.cur") : (Cursor) null;
    }

    /// <summary>
    /// Always turns highlight mode on, whether or not a selection was highlighted, and returns
    /// focus to the view.
    /// </summary>
    protected void OnHighlightDropDown(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.TryHighght();
      this.SetTouchMode(PDF.Controls.DocumentViewTouchMode.TextSelection, false);
      this.Model.IsHighlightModeActivated = true;
      this.DocumentView.Cursor = CursorUtils.EnsureCursor(ref this.mHighlightCursor, "Highlight.cur");
      this.DocumentView.Focus();
    }

    protected void OnHighlightOnly(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.TryHighght();
      this.DocumentView.Cursor = this.Model.IsHighlightModeActivated ? CursorUtils.EnsureCursor(ref this.mHighlightCursor, "Highlight.cur") : (Cursor) null;
    }

    /// <summary>
    /// Stops any insertion first, then highlights only when text is selected. The return value
    /// tells whether a highlight was made.
    /// </summary>
    private bool TryHighght()
    {
      bool highlighted = false;
      this.StopInsertingAnnotation();
      if (this.DocumentView.HasSelection)
      {
        this.Highlight();
        highlighted = true;
      }
      return highlighted;
    }

    /// <summary>
    /// The colour comes from the stored highlight defaults, with the given string as fallback. The
    /// task is registered through SetRunningTask, whose second argument serves as the
    /// disable-window-close reason, as in SetPdfRunningTask.
    /// </summary>
    private void Highlight()
    {
      System.Windows.Media.Color defultPropery = AnnotationEditorViewModel.GetDefultPropery<System.Windows.Media.Color>(AnnotationEditorType.Highlight, AnnotationEditorViewModel.ColorPropertyName, (System.Windows.Media.Color) ColorConverter.ConvertFromString("#FFEB3B"));
      this.SetRunningTask((Task) this.DocumentView.HighlightSelection(defultPropery, this.Model.CurrentAuthor), "PDFMainWindow.Highlight");
    }

    /// <summary>
    /// Each HighlightSelectionChanged event from the view takes the same highlight path.
    /// </summary>
    private void DocumentView_HighlightSelectionChanged(object sender, EventArgs e)
    {
      this.Highlight();
    }

    protected void OnUnderline(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      // Underline and strikeout share the generic editor's default colour, with black as fallback.
      System.Windows.Media.Color defultPropery = AnnotationEditorViewModel.GetDefultPropery<System.Windows.Media.Color>(AnnotationEditorType.Generic, AnnotationEditorViewModel.ColorPropertyName, Colors.Black);
      this.SetRunningTask((Task) this.DocumentView.UnderlineSelection(defultPropery, this.Model.CurrentAuthor), "PDFMainWindow.OnUnderline");
    }

    protected void OnStrikeout(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      System.Windows.Media.Color defultPropery = AnnotationEditorViewModel.GetDefultPropery<System.Windows.Media.Color>(AnnotationEditorType.Generic, AnnotationEditorViewModel.ColorPropertyName, Colors.Black);
      this.SetRunningTask((Task) this.DocumentView.StrikeoutSelection(defultPropery, this.Model.CurrentAuthor), "PDFMainWindow.OnStrikeout");
    }

    protected void OnShowMarkupPopout(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      // Captured before StopInsertingAnnotation runs, because that call may close the active
      // editor.
      MarkupAnnotationView activeAnnotationView = this.DocumentView.ActiveAnnotationView as MarkupAnnotationView;
      this.StopInsertingAnnotation();
      this.ShowPopout(activeAnnotationView);
    }

    /// <summary>
    /// Saves the active editor's settings as defaults. Highlight colour is copied to the model as
    /// well, and any stamp preview is rebuilt so that it shows the new defaults.
    /// </summary>
    protected void OnStoreDefaultProperties(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      MarkupAnnotationView activeAnnotationView = this.DocumentView.ActiveAnnotationView as MarkupAnnotationView;
      AnnotationEditorViewModel dataContext = activeAnnotationView.DataContext as AnnotationEditorViewModel;
      if (dataContext != null)
        dataContext.StoreDefaultProperties();
      if (activeAnnotationView.AnnotationType == typeof (HighlightAnnotation))
        this.Model.HighlightColor = dataContext.Color;
      this.UpdateStampHandler();
    }

    protected void OnFind(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.mSearching)
        return;
      Window w = (Window) new FindDialog(this.DocumentView);
      // The owner is the window passed as the parameter, falling back to this window. The dialog
      // is modeless and kept out of the taskbar.
      w.Owner = e.Parameter as Window ?? (Window) this;
      w.ShowInTaskbar = false;
      w.Show();
      w.Closing += new CancelEventHandler(this.OnFindDialogClosing);
      this.mSearching = true;
    }

    protected void CanExecuteSearch(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Document != null && !this.mSearching;
      e.Handled = true;
    }

    /// <summary>
    /// Clears the search guard and reactivates the dialog owner, so focus returns to the window
    /// that opened it.
    /// </summary>
    protected void OnFindDialogClosing(object sender, EventArgs e)
    {
      this.mSearching = false;
      (sender as FindDialog)?.Owner?.Activate();
    }

    private void InsertAnnotation<T>(Point point, bool embedInPage = false) where T : MarkupAnnotation
    {
      this.DocumentView.InsertAnnotation<T>(point, false).Focus();
    }

    /// <summary>
    /// Restores the preferred mode, records whether the insertion embeds into forms, and picks a
    /// cursor by annotation type. Stamps use an invisible cursor and a preview handler. Every
    /// editor is hooked so that its Close event resets the insertion state.
    /// </summary>
    private void InsertAnnotation<T>(AnnotationInsertionFlags mode = AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable) where T : MarkupAnnotation
    {
      this.TrySetTouchMode(this.mPreferredViewMode);
      this.Model.HasAnnotationsForEmbedding = (mode & AnnotationInsertionFlags.FormEmbedded) != 0;
      Cursor freeDraw;
      if (typeof (T).IsEquivalentTo(typeof (FreeTextAnnotation)))
        freeDraw = CursorUtils.EnsureCursor(ref this.mInsertTextBoxCursor, "InsertTextBox.cur");
      else if (typeof (T).IsEquivalentTo(typeof (TextAnnotation)))
        freeDraw = CursorUtils.EnsureCursor(ref this.mInsertNoteCursor, "InsertNote.cur");
      else if (typeof (T).IsEquivalentTo(typeof (PDF.FileAttachmentAnnotation)))
      {
        freeDraw = CursorUtils.EnsureCursor(ref this.mInsertAttachmentCursor, "PinCursor.cur");
      }
      else
      {
        // Stamp insertion hides the cursor and relies on the InsertStampTouchHandler preview.
        if (typeof (T).IsEquivalentTo(typeof (StampAnnotation)))
        {
          Cursor none = System.Windows.Input.Cursors.None;
          this.DocumentView.InsertAnnotation<T>(none, mode).Close += new EventHandler(this.OnMarkupBoundingBoxeEditorClose);
          this.UpdateCursor();
          // A failure while building the stamp preview is logged. Insertion then continues
          // without a preview, under the free-draw cursor.
          try
          {
            this.CreateStampTouchHandler(mode);
          }
          catch (Exception ex)
          {
            Log.WriteDebug("INSERT_STAMP", ex.Message);
            this.DocumentView.Cursor = PDF.Controls.Cursors.FreeDraw;
          }
          return;
        }
        freeDraw = PDF.Controls.Cursors.FreeDraw;
      }
      this.DocumentView.InsertAnnotation<T>(freeDraw, mode).Close += new EventHandler(this.OnMarkupBoundingBoxeEditorClose);
      this.UpdateCursor();
    }

    /// <summary>
    /// Detaches itself so each editor is handled once, removes a stamp preview if one is active,
    /// and clears the model's insertion flag when a model still exists.
    /// </summary>
    protected void OnMarkupBoundingBoxeEditorClose(object sender, EventArgs e)
    {
      (sender as AnnotationBoundingBoxEditor).Close -= new EventHandler(this.OnMarkupBoundingBoxeEditorClose);
      if (this.TouchHandler is InsertStampTouchHandler)
        this.SetTouchHandler((UIElement) null);
      if (this.Model == null)
        return;
      this.Model.IsInsertingAnnotation = false;
    }

    private Cursor CreateStampCursor()
    {
      int dpi = PDF.Controls.DisplayUtils.Dpi;
      if (this.CustomStamp != null)
      {
        DrawingHost drawingHost = new DrawingHost()
        {
          Drawing = SignatureViewModel.UpdateDrawingCursor(this.CustomStamp),
          Strech = true
        };
        Size stampSize;
        if (!StampEditorViewModel.GetStampDefaultSize(this.CustomStamp.Id, out stampSize))
          stampSize = drawingHost.Drawing.Bounds.Size;
        stampSize.Width *= this.Model.Zoom / 100.0 * (double) dpi / 96.0;
        stampSize.Height *= this.Model.Zoom / 100.0 * (double) dpi / 96.0;
        return CursorUtils.CreateCursor((UIElement) drawingHost, stampSize);
      }
      if (this.StampName == null)
        return (Cursor) null;
      DrawingHost drawingHost1 = new DrawingHost()
      {
        Drawing = RubberStampFactory.Create(this.StampName),
        Strech = true
      };
      double width = drawingHost1.Drawing.Bounds.Width * this.Model.Zoom / 100.0 * (double) dpi / 96.0;
      double height = drawingHost1.Drawing.Bounds.Height * this.Model.Zoom / 100.0 * (double) dpi / 96.0;
      return CursorUtils.CreateCursor((UIElement) drawingHost1, new Size(width, height));
    }

    /// <summary>
    /// Rebuilds the preview for the current stamp. A stored drawing uses its remembered default
    /// size when one exists, otherwise the drawing bounds, and a named stamp always uses its
    /// bounds. Zoom is passed as a factor, for example 150 gives 1.5.
    /// </summary>
    private void UpdateStampHandler()
    {
      if (!(this.TouchHandler is InsertStampTouchHandler touchHandler))
        return;
      Drawing stamp;
      Size stampSize;
      if (this.CustomStamp != null)
      {
        stamp = SignatureViewModel.UpdateDrawingCursor(this.CustomStamp);
        if (!StampEditorViewModel.GetStampDefaultSize(this.CustomStamp.Id, out stampSize))
          stampSize = stamp.Bounds.Size;
      }
      else
      {
        stamp = RubberStampFactory.Create(this.StampName);
        stampSize = stamp.Bounds.Size;
      }
      touchHandler.SetStamp(stamp, stampSize, this.Model.Zoom / 100.0);
    }

    /// <summary>
    /// The handler must be installed before UpdateStampHandler runs, because that method works only
    /// while the touch handler is an InsertStampTouchHandler.
    /// </summary>
    private void CreateStampTouchHandler(AnnotationInsertionFlags mode)
    {
      InsertStampTouchHandler handler = InsertStampTouchHandler.Create(this.DocumentView, mode);
      this.SetTouchHandler((UIElement) handler);
      this.UpdateStampHandler();
    }

    protected void OnEditComment(object sender, ExecutedRoutedEventArgs e)
    {
      // Returns when the parameter is missing, or when both the page id and the annotation id are
      // invalid. Lookup failures are reported through HandleError.
      if (!(e.Parameter is AnnotationProperties parameter) || !parameter.PageId.IsValid && !parameter.AnnotationId.IsValid)
        return;
      try
      {
        int pageNumber = this.Document.GetPageNumber(parameter.PageId);
        this.DocumentView.EditAnnotation(pageNumber, parameter.AnnotationId);
      }
      catch (Exception ex)
      {
        PDFApplication.HandleError(ex, true);
      }
    }

    protected void OnInsertFreeDrawEmbeded(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Model.SelectedAnnotation != Annotation.FreeDrawEmbeded)
      {
        this.InsertFreeDraw(e);
        this.Model.SelectedAnnotation = Annotation.FreeDrawEmbeded;
      }
      else
        this.StopInsertingAnnotation();
    }

    protected void OnInsertFreeDraw(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Model.SelectedAnnotation != Annotation.FreeDraw)
      {
        this.InsertFreeDraw(e);
        this.Model.SelectedAnnotation = Annotation.FreeDraw;
      }
      else
        this.StopInsertingAnnotation();
    }

    /// <summary>
    /// Free drawing is reusable but not repeatable. FormEmbedded is added only when the parameter
    /// includes EmbedInPage.
    /// </summary>
    private void InsertFreeDraw(ExecutedRoutedEventArgs e)
    {
      this.Model.LastUsedDrawCommandId = "FreeDraw";
      AnnotationInsertionFlags mode = AnnotationInsertionFlags.Reusable;
      if (e.Parameter is InsertAnnotationMode && ((InsertAnnotationMode) e.Parameter & InsertAnnotationMode.EmbedInPage) == InsertAnnotationMode.EmbedInPage)
        mode |= AnnotationInsertionFlags.FormEmbedded;
      this.InsertAnnotation<InkAnnotation>(mode);
    }

    protected void OnSelectionChanged(object sender, EventArgs e) => this.UpdateDocumentviewContextMenu();

    /// <summary>
    /// This base version completes at once and returns false. The method is virtual, so a derived
    /// window can supply the real creation.
    /// </summary>
    public virtual async Task<bool> CreateFromImages(IEnumerable<string> sourceFiles, double horizontalDpi, double verticalDpi)
    {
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
    /// The text-selection menu applies whenever text is selected, and the general view menu
    /// otherwise. It is reapplied on selection changes and on touch-mode changes.
    /// </summary>
    protected virtual void UpdateDocumentviewContextMenu()
    {
      if (this.DocumentView.HasSelection)
        ContextPopupService.SetContextMenu((FrameworkElement) this.DocumentView, (ContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.TextSelectionContextMenu));
      else
        ContextPopupService.SetContextMenu((FrameworkElement) this.DocumentView, (ContextMenu) this.FindResource((object) PDFCommon.PDFMainWindow.DocumentViewContextMenu));
    }

    /// <summary>
    /// Builds the shared selection visuals from application resources. Handles are two circles: the
    /// inner one has radius Thumb_Size/2, and the outer border is one unit larger. For example, a
    /// Thumb_Size of 10 gives radii 5 and 6. The rotation image and cursor are also loaded here.
    /// </summary>
    private void InitializeEditingElements()
    {
      Brush fillColor = (Brush) System.Windows.Application.Current.FindResource((object) "ShapeEditFrameFillColor");
      Brush lineColor = (Brush) System.Windows.Application.Current.FindResource((object) "ShapeEditFrameStrokeColor");
      Brush resizerBorderColor = (Brush) System.Windows.Application.Current.FindResource((object) "ShapeEditResizerBorderColor");
      double elementOffset = (double) System.Windows.Application.Current.FindResource((object) "Thumb_Size") / 2.0;
      float lineWidth = 1f;
      float borderWidth = 1f;
      double offset = elementOffset + (double) borderWidth;
      ElementSelection.PrimaryPen = new System.Windows.Media.Pen(fillColor, (double) lineWidth);
      ElementSelection.SecondaryPen = new System.Windows.Media.Pen(lineColor, (double) lineWidth);
      ElementSelection.HighlightPen = new System.Windows.Media.Pen(fillColor, (double) lineWidth);
      EllipseGeometry geometry1 = new EllipseGeometry(new Point(0.0, 0.0), elementOffset, elementOffset);
      EllipseGeometry geometry2 = new EllipseGeometry(new Point(0.0, 0.0), offset, offset);
      ElementSelection.ResizingHandle = (Drawing) new DrawingGroup()
      {
        Children = {
          (Drawing) new GeometryDrawing((System.Windows.Media.Brush) null, new System.Windows.Media.Pen(resizerBorderColor, 1.0), (Geometry) geometry2),
          (Drawing) new GeometryDrawing(fillColor, new System.Windows.Media.Pen(lineColor, 2.0), (Geometry) geometry1)
        }
      };
      ImageSource imageSource = DpiAwareImageTools.LoadImage("RotationHandle", "png");
      if (imageSource != null)
        ElementSelection.RotationHandle = (Drawing) new ImageDrawing(imageSource, new Rect(0.0, 0.0, imageSource.Width, imageSource.Height));
      Cursor cursor = (Cursor) null;
      CursorUtils.EnsureCursor(ref cursor, "RotationHandle.cur");
      PDF.Controls.Cursors.Rotation = cursor;
    }

    /// <summary>
    /// Converts the file on disk. When the model has unsaved changes, a copy is saved first, so the
    /// conversion sees the current edits.
    /// </summary>
    private async Task<ConvertDialogResult> Convert(
      string fileName,
      IReadOnlyCollection<string> languages,
      bool useOcr,
      SaveAsCloudFileParameters cloudParameters)
    {
      string tempFilePath = (string) null;
      try
      {
        if (this.Model.IsModified)
        {
          // The copy goes to the model's temp folder, and the finally block below deletes it.
          tempFilePath = this.Model.TempDir + "\\copy.pdf";
          Task saveTask = (Task) this.Document.SaveCopyAsync(tempFilePath, CancellationToken.None);
          this.SetRunningTask(saveTask, "PDFMainWindow.Convert", "SaveFailedError", this.ViewModel.Document.CurrentFile.FileName);
          await saveTask;
        }
        // Uses the temporary copy when one was written, and the model's local file otherwise. The
        // page count goes to the dialog parameters.
        return await new PdfDialogService().ShowConvertDialog(new PDFCommon.DialogServices.Parameters.ConvertDialogParameters(tempFilePath ?? this.Model.LocalFilePath, fileName, languages, new int?(this.Document.Pages.Count), useOcr, cloudParameters));
      }
      finally
      {
        if (tempFilePath != null)
        {
          // Errors while deleting the copy are ignored, so they cannot hide the conversion result
          // or exception.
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
    /// Virtual, so a derived window can choose another export format. The default is the Document
    /// member name of PDFExportFormat.
    /// </summary>
    protected virtual string GetExportToWordFormat()
    {
      return MiraLor.Utils.FilesConversion.PDFExportFormat.Document.ToString();
    }

    protected virtual string GetExportToExcelFormat()
    {
      return MiraLor.Utils.FilesConversion.PDFExportFormat.Spreadsheet.ToString();
    }

    protected void OnExportToWord(object sender, ExecutedRoutedEventArgs e)
    {
      string toWordFormat = this.GetExportToWordFormat();
      // The export task is not awaited. It is handed to Forget with a logger resolved from the
      // ServiceLocator.
      this.OnExport("Export To Word", toWordFormat, true, new Modules?(Modules.Editor)).Forget(ServiceLocator.Current.GetInstance<ILogger>());
    }

    protected void OnExportToExcel(object sender, ExecutedRoutedEventArgs e)
    {
      string toExcelFormat = this.GetExportToExcelFormat();
      this.OnExport("Export To Excel", toExcelFormat, true, new Modules?(Modules.Spreadsheet)).Forget(ServiceLocator.Current.GetInstance<ILogger>());
    }

    protected void OnExportToEPub(object sender, ExecutedRoutedEventArgs e)
    {
      this.OnExport("Export To ePub", "epub").Forget(ServiceLocator.Current.GetInstance<ILogger>());
    }

    protected void OnExportToPowerpoint(object sender, ExecutedRoutedEventArgs e)
    {
      // PowerPoint export skips the options dialog and refuses documents with more than 100 pages.
      this.OnExport("Export to PowerPoint", "pptx", false, new Modules?(Modules.Presentation), new int?(100)).Forget(ServiceLocator.Current.GetInstance<ILogger>());
    }

    /// <summary>
    /// Refuses password-protected documents and documents over maxPages. It may ask for OCR and
    /// language options, then asks for a target path, converts, and hands the result to
    /// OnConvertCompleted.
    /// </summary>
    protected async Task OnExport(
      string feature,
      string targetFileExtension,
      bool convertOptionsDialogAvailable = false,
      Modules? moduleToOpenIn = null,
      int? maxPages = null)
    {
      if (this.Document.IsPasswordRequired)
      {
        GaldeTix.Show(LocalizersRegistry.Localize("ProtectedPDFExportIsNotSupported"), LocalizersRegistry.Localize("PDFExportDialogTitle"), GaldeTixButton.OK, GaldeTixImage.Asterisk);
        return;
      }
      // With maxPages null the lifted comparison is false, so there is no limit. With 100 pages
      // allowed, a 101-page document stops here.
      if (this.Document.Pages.Count > maxPages)
      {
        GaldeTix.Show(LocalizersRegistry.Localize("ExportedFileIsTooLongMessage"), LocalizersRegistry.Localize("ExportedFileIsTooLongTitle"), GaldeTixButton.OK, GaldeTixImage.Asterisk);
        return;
      }
      MiraLor.DialogServices.Results.ConvertOptionsResult options = new MiraLor.DialogServices.Results.ConvertOptionsResult(false, (IReadOnlyCollection<string>) null);
      if (convertOptionsDialogAvailable)
      {
        // The options dialog appears when paid conversion engines are supported or the application
        // mode is not premium. Otherwise the locked-feature dialog may appear, and the export
        // continues unless it was shown and declined.
        if (BrivoVia.Instance.ApplicationMode.IsPaidEnginesPdfConvertSupported || !BrivoVia.Instance.ApplicationMode.IsPremium)
        {
          // OCR defaults to off in the PDF editor product and to on otherwise.
          OcrOptions defaultOcrOption = ProductIdentifier.IsPdfEditor ? OcrOptions.No : OcrOptions.Yes;
          options = new PdfDialogService().ShowSelectConvertOptionsDialog(new SelectConvertOptionsDialogParameters(feature, this.Document.Pages.Count, defaultOcrOption, ProductIdentifier.IsPdfEditor));
          if (options == null)
            return;
        }
        else
        {
          LockedFeatureDialogResult lockedFeatureResult = EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded(feature, (Window) null, TriggeredBySource.Ribbon);
          if (lockedFeatureResult.IsDisplayed && !lockedFeatureResult.Continue)
            return;
        }
      }
      // The suggested name keeps the current base name and swaps the extension. For example,
      // report.pdf with target epub gives report.epub.
      string @string = ((Path.GetFileNameWithoutExtension(PDFApplication.ActivePdfDocumentViewModel.CurrentFile.FileName) ?? "") + "." + targetFileExtension);
      // The save-dialog filter key is built from the upper-cased extension, for example
      // SaveFileDialogFilterEPUB.
      ConvertSaveExtensionKey SaveExtensionKey = new ConvertSaveExtensionKey("SaveFileDialogFilter" + targetFileExtension.ToUpper());
      string FilePath = (string) null;
      SaveAsCloudFileParameters CloudParameters = (SaveAsCloudFileParameters) null;
      // Returns when no path or cloud target was chosen.
      if (!new FileSaver((MSWindow) this).TryGetFilePath(ref FilePath, ref CloudParameters, new SaveAsDialogParameters(@string, (ISaveExtensionKey) SaveExtensionKey)))
        return;
      try
      {
        ConvertDialogResult convertDialogResult = await this.Convert(FilePath, options.SelectedLanguages, options.OcrEnabled, CloudParameters);
        bool savedInCloud = convertDialogResult.CloudParameters != null;
        // Cloud saves report the cloud file name, and local saves report the converted path.
        this.OnConvertCompleted(savedInCloud ? convertDialogResult.CloudParameters.FileName : convertDialogResult.ConvertedFilePath, moduleToOpenIn, savedInCloud);
      }
      catch (OperationCanceledException)
      {
      }
      catch (Exception)
      {
        GaldeTix.Show(LocalizersRegistry.Localize("DocumentConversionError"), LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
      }
    }

    /// <summary>
    /// Opens the converted file in the given module only when a module was given and the file was
    /// saved locally.
    /// </summary>
    protected virtual void OnConvertCompleted(
      string fileName,
      Modules? moduleToOpenIn,
      bool savedInCloud)
    {
      if (!moduleToOpenIn.HasValue || savedInCloud)
        return;
      InstanceRunner.Runner.OpenLocalFile(fileName, moduleToOpenIn.Value);
    }

    /// <summary>
    /// An in-progress insertion editor is closed before the touch mode changes.
    /// </summary>
    protected void OnSetTouchMode(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.DocumentView.IsInsertingAnnotation)
        this.DocumentView.CloseActiveEditor();
      this.TrySetTouchMode((PDF.Controls.DocumentViewTouchMode) e.Parameter);
    }

    /// <summary>
    /// Sets IsInsertingAnnotation from the view and the touch handler. Insertion and highlight mode
    /// keep their own cursors. Navigate mode shows an open or closed hand depending on the left
    /// mouse button, and other modes use the default cursor.
    /// </summary>
    private void UpdateCursor()
    {
      if (this.Model == null)
        return;
      this.Model.IsInsertingAnnotation = this.DocumentView.IsInsertingAnnotation || this.IsTouchHandlerInsertingAnnotation();
      if (this.Model.IsInsertingAnnotation || this.Model.IsHighlightModeActivated)
        return;
      if (this.Model.TouchMode == PDF.Controls.DocumentViewTouchMode.Navigate)
      {
        if (System.Windows.Input.Mouse.LeftButton == MouseButtonState.Released)
          this.DocumentView.Cursor = CursorUtils.EnsureCursor(ref this.mOpenHandCursor, "OpenHand.cur");
        else
          this.DocumentView.Cursor = CursorUtils.EnsureCursor(ref this.mClosedHandCursor, "ClosedHand.cur");
      }
      else
        this.DocumentView.Cursor = (Cursor) null;
    }

    /// <summary>
    /// Only handlers that implement ITouchHandler can report an insertion. Any other layer, or no
    /// layer, counts as false.
    /// </summary>
    private bool IsTouchHandlerInsertingAnnotation()
    {
      return (this.TouchHandler as ITouchHandler)?.IsInsertingAnnotation ?? false;
    }

    /// <summary>
    /// Updated on both press and release, so the navigate hand closes while dragging and opens
    /// again afterwards.
    /// </summary>
    protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      this.UpdateCursor();
      base.OnPreviewMouseLeftButtonDown(e);
    }

    protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      this.UpdateCursor();
      base.OnPreviewMouseLeftButtonUp(e);
    }

    /// <summary>
    /// After closing, stored attachments are deleted and the whole WPF application is shut down.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
      base.OnClosed(e);
      new AttachmentsStorage().Delete();
      System.Windows.Application.Current.Shutdown();
    }

    /// <summary>
    /// Only .pdf files are opened by drag and drop.
    /// </summary>
    protected override string[] DragDropFileOpenExtensions => new string[1]
    {
      ".pdf"
    };

    protected override void FileMenuPrintExecuted(object sender, EventArgs args)
    {
      // Read mode is told to close before the base print path runs.
      this.messenger.GetEvent<ReadModeClosedEvent>().Publish();
      base.FileMenuPrintExecuted(sender, args);
    }

    /// <summary>
    /// Installs a snapshot handler, leaves highlight mode and clears the selected tool.
    /// SnapshotCompleted removes the handler and the snapshot flag once the snapshot is done.
    /// </summary>
    private void ActivateSnapshotMode()
    {
      SnapshotTouchHandler handler = new SnapshotTouchHandler();
      this.SetTouchHandler((UIElement) handler);
      this.Model.IsHighlightModeActivated = false;
      this.Model.IsSnapshotModeActivated = true;
      this.Model.SelectedAnnotation = Annotation.None;
      this.UpdateCursor();
      handler.SnapshotCompleted += new EventHandler(this.SnapshotCompleted);
    }

    /// <summary>
    /// Detaches itself so a handler is handled once, then drops the layer.
    /// </summary>
    private void SnapshotCompleted(object sender, EventArgs e)
    {
      (sender as SnapshotTouchHandler).SnapshotCompleted -= new EventHandler(this.SnapshotCompleted);
      this.SetTouchHandler((UIElement) null);
      this.Model.IsSnapshotModeActivated = false;
    }

    /// <summary>
    /// ContentEditing and FormEditing need the premium application mode. Otherwise the
    /// locked-feature dialog appears and false is returned with the mode unchanged. Other modes
    /// always switch and return true.
    /// </summary>
    protected bool TrySetTouchMode(PDF.Controls.DocumentViewTouchMode mode, bool permanent = true)
    {
      if ((mode == PDF.Controls.DocumentViewTouchMode.ContentEditing || mode == PDF.Controls.DocumentViewTouchMode.FormEditing) && !BrivoVia.Instance.ApplicationMode.IsPremium)
      {
        // Sets IsSnapshotModeActivated to true and then back to false, leaving it false.
        this.Model.IsSnapshotModeActivated = true;
        this.Model.IsSnapshotModeActivated = false;
        EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded("Edit PDF", (Window) null, TriggeredBySource.Ribbon);
        return false;
      }
      this.SetTouchMode(mode, permanent);
      return true;
    }

    /// <summary>
    /// Clears any touch handler and highlight mode before switching. Only permanent switches to
    /// modes other than ContentEditing and FormEditing update the preferred mode, which the model
    /// also records.
    /// </summary>
    protected virtual void SetTouchMode(PDF.Controls.DocumentViewTouchMode mode, bool permanent = true)
    {
      this.SetTouchHandler((UIElement) null);
      this.Model.IsHighlightModeActivated = false;
      this.Model.TouchMode = mode;
      if (mode != PDF.Controls.DocumentViewTouchMode.ContentEditing && mode != PDF.Controls.DocumentViewTouchMode.FormEditing && permanent)
      {
        this.mPreferredViewMode = mode;
        this.Model.PreferredTouchMode = this.mPreferredViewMode;
      }
      this.UpdateCursor();
      this.UpdateDocumentviewContextMenu();
    }

    /// <summary>
    /// Sets up an annotation editor when editing begins. Markup views get an editor view model,
    /// menus, first-use defaults, stamp preview hooks and a border. Widget edit views, widgets and
    /// links get their borders or menus. Every branch first records the selected object for
    /// analytics.
    /// </summary>
    protected virtual void OnAnnotationBeginEditing(object sender, AnnotationViewEventArgs args)
    {
      PDFCommon.Utils.Analytics.SelectObject(args.View);
      MarkupAnnotationView view1 = args.View as MarkupAnnotationView;
      if (view1 != null)
      {
        // The comments list and attachments side bar follow the annotation being edited.
        this.CommentsView.ActiveAnnotationView = view1;
        this.Model.AttachmentsSideBarVM?.SelectAttachment(view1.PageId, view1.AnnotationId);
        this.Model.HasActiveAnnotationView = true;
        MarkupEditorViewModel editorViewModel = (MarkupEditorViewModel) this.CreateAnnotationEditorViewModel(view1);
        view1.DataContext = (object) editorViewModel;
        this.BindAnnotationContextViews((AnnotationView) view1);
        // When the menu has a toolbar part, that part is enabled through inverted IsReadOnly and
        // IsLocked flags, combined by BooleanAggregateMultiConverter.
        if (ContextPopupService.GetContextMenu((FrameworkElement) view1) is TwoPartContextMenu contextMenu && contextMenu.AdditionalPart != null)
        {
          MultiBinding multiValueConverter = new MultiBinding()
          {
            Bindings = {
              (BindingBase) new Binding("IsReadOnly")
              {
                Source = (object) editorViewModel,
                Converter = (IValueConverter) new BooleanToInvertBooleanConverter()
              },
              (BindingBase) new Binding("IsLocked")
              {
                Source = (object) editorViewModel,
                Converter = (IValueConverter) new BooleanToInvertBooleanConverter()
              }
            },
            Converter = (IMultiValueConverter) new BooleanAggregateMultiConverter()
          };
          contextMenu.AdditionalPart.SetBinding(UIElement.IsEnabledProperty, (BindingBase) multiValueConverter);
        }
        // First-time editing resets the editor to stored defaults and sets the current author as
        // the title.
        if (view1.IsNewAnnotation)
        {
          editorViewModel.ResetProperties();
          view1.Title = this.Model.CurrentAuthor;
          this.NotifyActiveAnnotationChanged();
          // New ink returns here, so it skips the cursor, stamp and border steps below.
          if (view1.AnnotationType == typeof (InkAnnotation))
            return;
          this.UpdateCursor();
          if (view1.AnnotationType == typeof (TextAnnotation))
          {
            this.ShowPopout(view1);
          }
          else if (view1 is FreeTextEditor freeTextEditor)
          {
            // Date text boxes start with today's short date. Typewriter text boxes lose their
            // border and colour and are deleted if left empty.
            if (this.mFreeTextType == FreeTextType.Date)
              freeTextEditor.SetContent(DateTime.Now.ToShortDateString());
            if (this.mFreeTextIntent == PDFMainWindow.FreeTextTypeWriter)
            {
              freeTextEditor.BorderWidth = 0.0;
              freeTextEditor.Color = new System.Windows.Media.Color?();
              freeTextEditor.DeleteEmptyAnnotation = true;
            }
          }
          else if (editorViewModel is StampEditorViewModel editorViewModel1 && editorViewModel1.IsQuickSignatureStamp && !BrivoVia.Instance.ApplicationMode.IsPremium)
            this.SaveSignaturesCountToSettings();
        }
        if (view1 is StampEditor)
        {
          // Check and X stamps remember their size whenever it changes, through
          // OnStampSizeChanged.
          if ((editorViewModel as StampEditorViewModel).IsCheckOrXStamp)
            view1.SizeChanged += new SizeChangedEventHandler(this.OnStampSizeChanged);
          if (this.TouchHandler is InsertStampTouchHandler touchHandler)
          {
            // A repeatable insertion drops its preview once the stamp is placed. Otherwise the
            // preview follows colour, opacity and border-width changes in the editor.
            if ((touchHandler.InsertionFlags & AnnotationInsertionFlags.Repeatable) != AnnotationInsertionFlags.None)
              this.SetTouchHandler((UIElement) null);
            else
              (editorViewModel as StampEditorViewModel).PropertyChanged += new PropertyChangedEventHandler(this.OnStampEditorPropertyChanged);
          }
          else
            (editorViewModel as StampEditorViewModel).PropertyChanged -= new PropertyChangedEventHandler(this.OnStampEditorPropertyChanged);
        }
        // Lines get their own border. Other markup gets the resize border only when it can be
        // resized.
        if (view1 is LineAnnotationView view2)
          view2.Border = (IBorder) new LineAnnotationBorder(view2);
        else
          view1.Border = !view1.IsAnnotationResizable ? Borders.AnnotationBorder : Borders.ShapeAnnotationBorder;
      }
      else if (args.View is WidgetEditView)
      {
        args.View.Border = Borders.ShapeAnnotationBorder;
        // A newly placed widget ends insertion, so no second widget is placed.
        if (args.View.IsNewAnnotation)
        {
          this.SetTouchHandler((UIElement) null);
          this.Model.IsInsertingAnnotation = false;
        }
        this.BindAnnotationContextViews(args.View);
      }
      else if (args.View is WidgetView)
      {
        args.View.Border = Borders.WidgetBorder;
        // In form-editing mode, resizable widgets use the resize border instead of the widget
        // border.
        if (this.DocumentView.TouchMode == PDF.Controls.DocumentViewTouchMode.FormEditing && args.View.IsAnnotationResizable)
          args.View.Border = Borders.ShapeAnnotationBorder;
        if (args.View is SignatureWidget && args.View.IsNewAnnotation)
        {
          this.SetTouchHandler((UIElement) null);
          // Signing is deferred through the dispatcher so the widget finishes starting its edit
          // before the dialog opens.
          this.Dispatcher.BeginInvoke((Delegate) new System.Action(() => this.Sign((SignatureWidget) args.View)));
        }
      }
      else
      {
        if (!(args.View is LinkAnnotationView))
          return;
        this.BindAnnotationContextViews(args.View);
      }
    }

    private void SaveSignaturesCountToSettings()
    {
      SettingsHelper.IncrementSignaturesCount();
    }

    /// <summary>
    /// Only colour, opacity and border-width changes rebuild the preview, and only while a stamp
    /// preview is active.
    /// </summary>
    protected void OnStampEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (!(this.TouchHandler is InsertStampTouchHandler))
        return;
      if (e.PropertyName == AnnotationEditorViewModel.ColorPropertyName || e.PropertyName == MarkupEditorViewModel.OpacityPropertyName || e.PropertyName == AnnotationEditorViewModel.BorderWidthPropertyName)
        this.UpdateStampHandler();
    }

    /// <summary>
    /// Stores the new size under the stamp id at the current zoom, so later stamps of this kind
    /// start at that size. An active preview is resized to match.
    /// </summary>
    protected void OnStampSizeChanged(object sender, SizeChangedEventArgs e)
    {
      StampEditor stampEditor = (StampEditor) sender;
      StampEditorViewModel.SetStampDefaultSize((stampEditor.DataContext as StampEditorViewModel).StampId, stampEditor.AnnotationSize, this.Model.Zoom);
      if (!(this.TouchHandler is InsertStampTouchHandler touchHandler))
        return;
      touchHandler.Preview.Width = e.NewSize.Width;
      touchHandler.Preview.Height = e.NewSize.Height;
    }

    /// <summary>
    /// The order of checks matters: view types are tested before annotation types. Named views pick
    /// an editor by annotation type using the page's document, ink and highlight get their own
    /// editors, and the generic markup editor is the fallback.
    /// </summary>
    protected AnnotationEditorViewModel CreateAnnotationEditorViewModel(MarkupAnnotationView view)
    {
      if (view is LineAnnotationView)
        return (AnnotationEditorViewModel) new LineAnnotationEditorViewModel((LineAnnotationView) view);
      if (view is ShapeAnnotationView)
        return (AnnotationEditorViewModel) new ShapeAnnotationEditorViewModel((ShapeAnnotationView) view);
      if (view is FreeTextEditor)
      {
        // Only new free-text annotations take the pending intent, so existing text boxes keep
        // their own.
        if (view.IsNewAnnotation)
          (view as FreeTextEditor).Intent = this.mFreeTextIntent;
        return (AnnotationEditorViewModel) new FreeTextEditorViewModel((FreeTextEditor) view);
      }
      if (view is StampEditor)
        return (AnnotationEditorViewModel) new StampEditorViewModel((StampEditor) view, this.CustomStamp, this.StampName, this.Model.Zoom);
      if (view is NamedAnnotationView)
      {
        // Finds the page with the view's id. If none matches, the document passed on is null.
        PDF.Document document = this.Model.Document.Pages.Where<PDF.Page>((Func<PDF.Page, bool>) (p => p.Id == view.PageId)).FirstOrDefault<PDF.Page>()?.Document;
        if (view.AnnotationType == typeof (TextAnnotation))
          return (AnnotationEditorViewModel) new TextAnnotationEditorViewModel(view, document);
        if (view.AnnotationType == typeof (PDF.FileAttachmentAnnotation))
          return (AnnotationEditorViewModel) new AttachmentEditorViewModel(view, document);
        if (view.AnnotationType == typeof (PDF.SoundAnnotation))
          return (AnnotationEditorViewModel) new SoundEditorViewModel(view, document);
      }
      if (view.AnnotationType == typeof (InkAnnotation))
        return (AnnotationEditorViewModel) new FreeDrawEditorViewModel(view);
      if (view.AnnotationType == typeof (HighlightAnnotation))
      {
        MarkupEditorViewModel editorViewModel = new MarkupEditorViewModel(AnnotationEditorType.Highlight, view);
        // Highlight editors report colour changes back, so the model's highlight colour follows
        // the user's choice.
        editorViewModel.PropertyChanged += new PropertyChangedEventHandler(this.OnHighlightPropertyChanged);
        return (AnnotationEditorViewModel) editorViewModel;
      }
      return (AnnotationEditorViewModel) new MarkupEditorViewModel(AnnotationEditorType.Generic, view);
    }

    /// <summary>
    /// Clears the border and selection state, stores stamp sizes, and rebinds signature menus. The
    /// stamp choice is reset later, once no insertion is running.
    /// </summary>
    protected virtual void OnAnnotationEndEditing(object sender, AnnotationViewEventArgs args)
    {
      PDFCommon.Utils.Analytics.SelectObject((object) null);
      args.View.Border = (IBorder) null;
      // Shared state is cleared only when no other editor became active during the switch.
      if (this.DocumentView.ActiveAnnotationView == null)
      {
        this.Model.HasActiveAnnotationView = false;
        this.CommentsView.ActiveAnnotationView = (MarkupAnnotationView) null;
        this.Model.AttachmentsSideBarVM?.SelectAttachment(PDF.ObjectId.InvalidObjectId, PDF.ObjectId.InvalidObjectId);
      }
      if (args.View is StampEditor)
      {
        StampEditorViewModel context = args.View.DataContext as StampEditorViewModel;
        if (context?.StampId != null)
        {
          Size annotationSize;
          bool editorValid = true;
          // Reading AnnotationSize may throw for a stamp editor that is no longer valid. The size
          // is then simply not stored.
          try
          {
            annotationSize = args.View.AnnotationSize;
          }
          catch
          {
            editorValid = false;
            annotationSize = new Size(0.0, 0.0);
          }
          if (editorValid)
            StampEditorViewModel.SetStampDefaultSize(context.StampId, annotationSize, this.Model.Zoom);
        }
        args.View.SizeChanged -= new SizeChangedEventHandler(this.OnStampSizeChanged);
      }
      if (args.View is SignatureWidget signatureWidget)
        this.BindSignatureWidgetContextMenu(signatureWidget);
      // Deferred so that a repeatable insertion that opens a new editor keeps its stamp name and
      // drawing.
      this.Dispatcher.BeginInvoke((Delegate) new System.Action(() =>
      {
        if (this.DocumentView.IsInsertingAnnotation)
          return;
        this.StampName = (string) null;
        this.CustomStamp = (DrawingsStorageItem) null;
      }));
    }

    protected void OnAnnotationViewCreated(object sender, AnnotationViewEventArgs args)
    {
      // Widget menus are bound on creation. Markup views get a move cursor, and every view gets a
      // markup tooltip.
      this.BindWidgetContextMenus(args.View);
      if (args.View is MarkupAnnotationView)
      {
        args.View.Cursor = System.Windows.Input.Cursors.SizeAll;
        if (args.View is PDF.Controls.Annotations.FileAttachmentView view)
        {
          // A newly placed attachment asks for its file after the view is set up, through the
          // dispatcher.
          if (view.IsNewAnnotation)
            this.Dispatcher.BeginInvoke((Delegate) new System.Action(async () => await this.AttachFile(view)));
        }
        else if (args.View is FreeTextEditor)
          args.View.AnnotationInset = Borders.ShapeAnnotationBorder.Width;
      }
      args.View.ToolTip = (object) MarkupToolTip.Create(args.View);
    }

    /// <summary>
    /// Copies the popout's text back into the annotation and rebuilds the tooltip, so the tooltip
    /// shows the edited contents.
    /// </summary>
    protected void OnAnnotationPopoutClosing(object sender, AnnotationViewEventArgs args)
    {
      if (!(args.View is MarkupAnnotationView view))
        return;
      AnnotationPopout content = (AnnotationPopout) view.PopoutView.Content;
      view.PopoutView.AnnotationContents = content.Contents.Text;
      args.View.ToolTip = (object) MarkupToolTip.Create(view);
      this.NotifyActiveAnnotationChanged();
    }

    /// <summary>
    /// Escape is checked in order: highlight mode returns to the preferred mode, then an active
    /// touch handler stops insertion, then content editing with no page object selected leaves that
    /// mode. Only the first matching case runs.
    /// </summary>
    private void OnDocumentViewPreviewKeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key != Key.Escape)
        return;
      if (this.Model?.IsHighlightModeActivated ?? false)
      {
        this.TrySetTouchMode(this.mPreferredViewMode);
        e.Handled = true;
        return;
      }
      if (this.TouchHandler != null)
      {
        this.StopInsertingAnnotation();
        e.Handled = true;
        return;
      }
      PdfDocumentViewModel model = this.Model;
      bool isContentEditing = model != null && model.TouchMode == PDF.Controls.DocumentViewTouchMode.ContentEditing;
      if (isContentEditing && this.DocumentView.PageContentEditor == null)
      {
        this.TrySetTouchMode(this.mPreferredViewMode);
        e.Handled = true;
      }
    }

    /// <summary>
    /// Single-key shortcuts work only with the view focused, no annotation editor open, no content
    /// editing and no modifier keys. H means navigate, G takes a snapshot, V selects text, and
    /// holding Space is a non-permanent navigate that OnKeyUp undoes.
    /// </summary>
    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (this.Model != null && this.DocumentView.IsKeyboardFocusWithin && this.DocumentView.ActiveAnnotationView == null && this.DocumentView.TouchMode != PDF.Controls.DocumentViewTouchMode.ContentEditing && System.Windows.Input.Keyboard.Modifiers == ModifierKeys.None)
      {
        switch (e.Key)
        {
          case Key.H:
            e.Handled = true;
            this.TrySetTouchMode(PDF.Controls.DocumentViewTouchMode.Navigate);
            return;
          case Key.G:
            e.Handled = true;
            if (PDFCommands.SnapShot.CanExecute((object) null, (IInputElement) this))
              PDFCommands.SnapShot.Execute((object) null, (IInputElement) this);
            return;
          case Key.V:
            e.Handled = true;
            this.TrySetTouchMode(PDF.Controls.DocumentViewTouchMode.TextSelection);
            return;
          case Key.Space:
            this.TrySetTouchMode(PDF.Controls.DocumentViewTouchMode.Navigate, false);
            e.Handled = true;
            return;
        }
      }
      base.OnKeyDown(e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      if (this.DocumentView.IsKeyboardFocusWithin && this.DocumentView.ActiveAnnotationView == null && this.DocumentView.TouchMode != PDF.Controls.DocumentViewTouchMode.ContentEditing)
      {
        // Releasing Space restores the preferred mode whenever the current mode differs from it.
        if (this.mPreferredViewMode != this.Model?.TouchMode && e.Key == Key.Space)
        {
          e.Handled = true;
          PDFCommands.SetTouchMode.Execute((object) this.mPreferredViewMode, (IInputElement) this);
          return;
        }
      }
      base.OnKeyUp(e);
    }

    /// <summary>
    /// Protection also needs an unsigned document and the SetSecurity permission.
    /// </summary>
    protected override bool CanExecuteProtectDocument()
    {
      return base.CanExecuteProtectDocument() && this.Document != null && !this.Document.IsSigned && (this.Document.EffectivePermissions & Permissions.SetSecurity) != 0;
    }

    /// <summary>
    /// Confirms a warning, fills the security dialog from the current standard security handler,
    /// applies the new settings and saves. If the save is cancelled or fails, the continuation
    /// resets the security handler.
    /// </summary>
    protected override bool ProtectDocumentExecuted()
    {
      if (GaldeTix.Show(LocalizersRegistry.Localize("PdfChangePasswordWarning"), LocalizersRegistry.Localize("ProtectDocumentDialog_Title"), GaldeTixButton.OKCancel, GaldeTixImage.Exclamation) != GaldeTixResult.OK)
        return false;
      SecuritySettingsDialog securitySettingsDialog = new SecuritySettingsDialog();
      // The handler is disposed as soon as its values have been copied into the dialog.
      using (StandardSecurityHandler securityHandler = this.Document.LoadSecurityHandler() as StandardSecurityHandler)
      {
        if (securityHandler != null)
        {
          securitySettingsDialog.UserPassword = securityHandler.UserPassword;
          securitySettingsDialog.OwnerPassword = securityHandler.Password;
          securitySettingsDialog.EncryptMetadata = securityHandler.EncryptMetaData;
          securitySettingsDialog.EncryptionAlgorithm = securityHandler.CryptMethod;
          securitySettingsDialog.Permissions = (SecuritySettingsDialog.PermissionFlags) securityHandler.PdfPermissions;
          securitySettingsDialog.WarnWhenUserPasswordIsEmpty = this.Document.IsPasswordRequired;
        }
      }
      bool result = true;
      securitySettingsDialog.ShowDialog();
      bool? dialogResult = securitySettingsDialog.DialogResult;
      if (dialogResult.GetValueOrDefault())
      {
        try
        {
          this.Model.UpdateSecurityHandler(securitySettingsDialog.UserPassword, securitySettingsDialog.OwnerPassword, (int) securitySettingsDialog.Permissions, securitySettingsDialog.EncryptMetadata, securitySettingsDialog.EncryptionAlgorithm);
          // The continuation runs on the UI synchronization context. A fault is rethrown as a
          // localized error after the handler is reset.
          new FileSaver((MSWindow) this).GetSaveTask().ContinueWith((Action<Task>) (saveTask =>
          {
            if (saveTask.IsCanceled || saveTask.IsFaulted)
            {
              this.Model.ResetSecurityHandler();
              result = false;
            }
            if (!saveTask.IsFaulted)
              return;
            PDFApplication.RethrowLocalizedError(saveTask.Exception, true);
            result = false;
          }), TaskScheduler.FromCurrentSynchronizationContext());
        }
        catch (Exception ex)
        {
          PDFApplication.HandleError(ex, true);
          result = false;
        }
      }
      else
        result = false;
      return result;
    }

    protected override bool CanExecutePrint()
    {
      // Printing also requires the Print permission.
      return this.Document != null && (this.Document.EffectivePermissions & Permissions.Print) != 0 && base.CanExecutePrint();
    }

    protected override InputBindingCollection GetModuleInputBindings
    {
      get => EldaNix.Current.Resources[(object) "PdfInputBindings"] as InputBindingCollection;
    }

    /// <summary>
    /// Changes the rotation of the whole view by 90 degrees, unlike OnRotateClockwise, which
    /// rotates chosen pages.
    /// </summary>
    protected void OnRotateClocwise(object sender, ExecutedRoutedEventArgs e)
    {
      this.Document.Rotation += 90;
    }

    protected void OnRotateCounterclocwise(object sender, ExecutedRoutedEventArgs e)
    {
      this.Document.Rotation -= 90;
    }

    protected void OnDecreaseZoom(object sender, ExecutedRoutedEventArgs e)
    {
      // Zoom is delegated to the standard NavigationCommands targeted at the DocumentView.
      NavigationCommands.DecreaseZoom.Execute((object) null, (IInputElement) this.DocumentView);
    }

    protected void OnIncreaseZoom(object sender, ExecutedRoutedEventArgs e)
    {
      NavigationCommands.IncreaseZoom.Execute((object) null, (IInputElement) this.DocumentView);
    }

    protected void CanShowMarkupPopout(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.DocumentView.ActiveAnnotationView is MarkupAnnotationView && !(this.DocumentView.ActiveAnnotationView is FreeTextEditor);
    }

    protected void CanStoreDefaultProperties(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.DocumentView.ActiveAnnotationView is MarkupAnnotationView;
    }

    protected void CanExecuteBrowseBack(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = NavigationCommands.BrowseBack.CanExecute(e.Parameter, (IInputElement) this.DocumentView);
    }

    protected void OnBrowseBack(object sender, ExecutedRoutedEventArgs e)
    {
      NavigationCommands.BrowseBack.Execute(e.Parameter, (IInputElement) this.DocumentView);
    }

    protected void CanExecuteBrowseForward(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = NavigationCommands.BrowseForward.CanExecute(e.Parameter, (IInputElement) this.DocumentView);
    }

    protected void OnBrowseForward(object sender, ExecutedRoutedEventArgs e)
    {
      NavigationCommands.BrowseForward.Execute(e.Parameter, (IInputElement) this.DocumentView);
    }

    /// <summary>
    /// A stored drawing parameter inserts that drawing. The same stamp name while the stamp tool is
    /// active stops insertion. Any other name starts a named stamp insertion under the Stamp tool.
    /// </summary>
    protected void OnInsertStamp(object sender, ExecutedRoutedEventArgs e)
    {
      if (!this.CanInsertAnnotation(InsertAnnotationMode.Undefined, false))
        return;
      this.CustomStamp = e.Parameter as DrawingsStorageItem;
      if (this.CustomStamp != null)
      {
        this.StampName = (string) null;
        AnnotationInsertionFlags mode = AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.FormEmbedded | AnnotationInsertionFlags.Repeatable;
        this.InsertAnnotation<StampAnnotation>(mode);
      }
      else if (this.Model.SelectedAnnotation == Annotation.Stamp && this.StampName?.Equals(e.Parameter as string) == true)
      {
        this.StopInsertingAnnotation();
      }
      else
      {
        this.StampName = e.Parameter as string;
        this.CustomStamp = (DrawingsStorageItem) null;
        this.InsertAnnotation<StampAnnotation>();
        this.Model.SelectedAnnotation = Annotation.Stamp;
      }
    }

    /// <summary>
    /// Shows the add-signature dialog on a reset signature view model. A confirmed drawing is
    /// stored and becomes the current custom stamp, even when quick sign is locked or insertion is
    /// not allowed.
    /// </summary>
    protected void OnNewSignature(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.StampName = (string) null;
      AddSignatureDialog addSignatureDialog = new AddSignatureDialog();
      this.Model.SignatureViewModel.Reset();
      addSignatureDialog.DataContext = (object) this.Model.SignatureViewModel;
      bool? nullable = addSignatureDialog.ShowDialog();
      bool flag = true;
      if (!(nullable.GetValueOrDefault() == flag & nullable.HasValue))
        return;
      this.CustomStamp = DrawingsStorage.Add(addSignatureDialog.Drawing);
      if (this.IsQuickSignLocked())
        return;
      AnnotationInsertionFlags mode = AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.FormEmbedded | AnnotationInsertionFlags.Repeatable;
      if (!this.CanInsertAnnotation(InsertAnnotationMode.Undefined, true))
        return;
      this.InsertAnnotation<StampAnnotation>(mode);
      this.Model.SelectedAnnotation = Annotation.QuickSign;
    }

    protected virtual void OnDocumentProperties(object sender, ExecutedRoutedEventArgs e)
    {
      this.messenger.GetEvent<ReadModeClosedEvent>().Publish();
      this.ShowFileMenu(true, "Info");
    }

    /// <summary>
    /// Uses the X-mark drawing as the custom stamp. Without Repeat, insertion is reusable and
    /// repeatable, and EmbedInPage adds FormEmbedded. Issuing the command again while the X-mark
    /// tool is active stops insertion.
    /// </summary>
    protected void OnInsertXMark(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Model.SelectedAnnotation != Annotation.XMark)
      {
        AnnotationInsertionFlags InsertionFlags = AnnotationInsertionFlags.None;
        if (e.Parameter is InsertAnnotationMode)
        {
          InsertAnnotationMode InsertFlags = (InsertAnnotationMode) e.Parameter;
          if ((InsertFlags & InsertAnnotationMode.EmbedInPage) != InsertAnnotationMode.Undefined)
            InsertionFlags |= AnnotationInsertionFlags.FormEmbedded;
          if ((InsertFlags & InsertAnnotationMode.Repeat) == InsertAnnotationMode.Undefined)
            InsertionFlags |= AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable;
        }
        else
          InsertionFlags |= AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable;
        this.CustomStamp = new DrawingsStorageItem(StampEditorViewModel.XMarkId, RubberStampFactory.CreateXMark());
        this.InsertAnnotation<StampAnnotation>(InsertionFlags);
        this.Model.SelectedAnnotation = Annotation.XMark;
      }
      else
        this.StopInsertingAnnotation();
    }

    /// <summary>
    /// Same flag rules as OnInsertXMark, using the check-mark drawing and tool.
    /// </summary>
    protected void OnInsertCheckMark(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Model.SelectedAnnotation != Annotation.CheckMark)
      {
        AnnotationInsertionFlags InsertionFlags = AnnotationInsertionFlags.None;
        if (e.Parameter is InsertAnnotationMode)
        {
          InsertAnnotationMode InsertFlags = (InsertAnnotationMode) e.Parameter;
          if ((InsertFlags & InsertAnnotationMode.EmbedInPage) != InsertAnnotationMode.Undefined)
            InsertionFlags |= AnnotationInsertionFlags.FormEmbedded;
          if ((InsertFlags & InsertAnnotationMode.Repeat) == InsertAnnotationMode.Undefined)
            InsertionFlags |= AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable;
        }
        else
          InsertionFlags |= AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable;
        this.CustomStamp = new DrawingsStorageItem(StampEditorViewModel.CheckMarkId, RubberStampFactory.CreateCheckMark());
        this.InsertAnnotation<StampAnnotation>(InsertionFlags);
        this.Model.SelectedAnnotation = Annotation.CheckMark;
      }
      else
        this.StopInsertingAnnotation();
    }

    protected void OnStopInsertingAnnotation(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.StopInsertingAnnotation();
    }

    /// <summary>
    /// Clears the model's insertion flag and drops the touch layer. In form-editing mode the active
    /// editor is left open.
    /// </summary>
    protected void StopInsertingAnnotation()
    {
      if (this.Model == null)
        return;
      this.Model.IsInsertingAnnotation = false;
      if (this.DocumentView.TouchMode != PDF.Controls.DocumentViewTouchMode.FormEditing)
        this.DocumentView.CloseActiveEditor();
      this.SetTouchHandler((UIElement) null);
    }

    /// <summary>
    /// Inserts a text box holding the date. A parameter without Repeat makes it repeatable and
    /// typewriter-styled, while no parameter makes it repeatable with no intent.
    /// </summary>
    protected void OnInsertDate(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Model.SelectedAnnotation != Annotation.AddDate)
      {
        this.mFreeTextIntent = (string) null;
        AnnotationInsertionFlags InsertionFlags = AnnotationInsertionFlags.None;
        if (e.Parameter is InsertAnnotationMode)
        {
          InsertAnnotationMode InsertFlags = (InsertAnnotationMode) e.Parameter;
          if ((InsertFlags & InsertAnnotationMode.EmbedInPage) != InsertAnnotationMode.Undefined)
            InsertionFlags |= AnnotationInsertionFlags.FormEmbedded;
          if ((InsertFlags & InsertAnnotationMode.Repeat) == InsertAnnotationMode.Undefined)
          {
            InsertionFlags |= AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable;
            this.mFreeTextIntent = PDFMainWindow.FreeTextTypeWriter;
          }
        }
        else
          InsertionFlags |= AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable;
        this.mFreeTextType = FreeTextType.Date;
        this.InsertAnnotation<FreeTextAnnotation>(InsertionFlags);
        this.Model.SelectedAnnotation = Annotation.AddDate;
      }
      else
        this.StopInsertingAnnotation();
    }

    /// <summary>
    /// Copies the view's current page into the model when a model exists.
    /// </summary>
    protected void OnCurrentPageChanged(object sender, EventArgs e)
    {
      if (this.Model == null)
        return;
      this.Model.CurrentPage = this.DocumentView.CurrentPage;
    }

    protected void CanExecuteContentEditingCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      if (this.Document == null || this.DocumentView.HasOperationInProgress || (this.Document.EffectivePermissions & Permissions.FillAndSign) == 0)
        e.CanExecute = false;
      else
        e.CanExecute = true;
    }

    /// <summary>
    /// Ordering commands need a writable view and a selected page content editor that can move in
    /// that direction.
    /// </summary>
    protected void CanBringObjectsForward(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = !this.DocumentView.IsReadOnly && this.DocumentView.PageContentEditor != null && this.DocumentView.PageContentEditor.CanBringForward;
      e.Handled = true;
    }

    protected void CanSendObjectsBakward(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = !this.DocumentView.IsReadOnly && this.DocumentView.PageContentEditor != null && this.DocumentView.PageContentEditor.CanSendBackward;
      e.Handled = true;
    }

    /// <summary>
    /// Ordering errors are reported through HandleError, and the command is still marked handled.
    /// </summary>
    protected void OnSendObjectToBack(object sender, ExecutedRoutedEventArgs e)
    {
      try
      {
        this.DocumentView.PageContentEditor.SendToBack();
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
        this.DocumentView.PageContentEditor.BringToFront();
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
        this.DocumentView.PageContentEditor.SendBackward();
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
        this.DocumentView.PageContentEditor.BringForward();
      }
      catch (Exception ex)
      {
        PDFApplication.HandleError(ex, true);
      }
      e.Handled = true;
    }

    /// <summary>
    /// Public wrapper for SetRunningTask, letting outside callers register a task under a
    /// close-blocking reason and an optional message.
    /// </summary>
    public void SetPdfRunningTask(
      Task task,
      string disableWindowCloseReason,
      string messageId = null,
      string messageParam = null)
    {
      this.SetRunningTask(task, disableWindowCloseReason, messageId, messageParam);
    }

    /// <summary>
    /// Page ranges arrive counting from one and are shifted to zero-based before removal. For
    /// example, pages 3 to 5 become indexes 2 to 4. Thumbnail selection is refreshed afterwards.
    /// </summary>
    protected void DeletePages(IEnumerable<PageRange> pageRanges)
    {
      this.Model.Document.Pages.RemovePages(pageRanges.Select<PageRange, PageRange>((Func<PageRange, PageRange>) (range => new PageRange()
      {
        PageFrom = range.PageFrom - 1,
        PageTo = range.PageTo - 1
      })));
      this.ThumbnailView?.RefreshPageSelection();
    }

    protected void OnDeletePages(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.DocumentView.CloseActiveEditor();
      IEnumerable<PageRange> pageRanges = this.Model.SelectedRanges;
      if (pageRanges == null)
        pageRanges = (IEnumerable<PageRange>) new List<PageRange>()
        {
          // With no selection, the current page is given as a one-based range for the dialog.
          new PageRange(this.Model.CurrentPage + 1)
        };
      PDFCommon.ViewModels.DeletePagesViewModel ViewModel = new PDFCommon.ViewModels.DeletePagesViewModel(this.Model.Document, pageRanges);
      bool? dialogResult = new DeletePagesDialog()
      {
        DataContext = ((object) ViewModel)
      }.ShowDialog();
      bool flag = true;
      // Deletes only when the dialog returns true and leaves a selection.
      if (!(dialogResult.GetValueOrDefault() == flag & dialogResult.HasValue) || ViewModel.Selection == null)
        return;
      this.DeletePages((IEnumerable<PageRange>) ViewModel.Selection);
    }

    protected void OnPageLabels(object sender, ExecutedRoutedEventArgs e)
    {
      new PageLabelsDialog()
      {
        DataContext = ((object) new PageLabelsViewModel(this.Model, this.Model.SelectedRanges, this.ApplicationSettingsRepository))
      }.ShowDialog();
    }

    protected void CanExecuteAssembleCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      // Assembly needs a document with pages, no invalid pages, no running operation and the
      // Assemble permission.
      e.CanExecute = this.Model != null && this.Model.Document != null && this.Model.Document.Pages != null && !this.Model.HasInvalidPages && !this.DocumentView.HasOperationInProgress && (this.Model.Document.EffectivePermissions & Permissions.Assemble) != 0;
    }

    protected void CanInsertImage(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Model != null && this.Model.Document != null && this.Model.Document.Pages != null && !this.Model.HasInvalidPages && !this.DocumentView.HasOperationInProgress && (this.Model.Document.EffectivePermissions & Permissions.Assemble) != 0 && System.Windows.Clipboard.ContainsImage();
    }

    protected void CanExecutePagesEditingCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      this.CanExecuteAssembleCommand(sender, e);
      if (!e.CanExecute)
        return;
      // Page editing also needs at least one page.
      e.CanExecute = this.Document.Pages.Count > 0;
    }

    protected void CanDeletePagesCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Model != null && this.Model.Document != null && this.Model.Document.Pages != null && !this.DocumentView.HasOperationInProgress && (this.Model.Document.EffectivePermissions & Permissions.Assemble) != 0 && this.Document.Pages.Count > 0;
    }

    protected void CanExecutePrintPagesCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.CanExecutePrint();
    }

    protected void NotifyActiveAnnotationChanged()
    {
    }

    /// <summary>
    /// Rotates the selected pages, or the current page, by 90 degrees, after closing any editor and
    /// showing the pages panel.
    /// </summary>
    protected void OnRotateClockwise(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.DocumentView.CloseActiveEditor();
      this.ShowPagesPanel();
      List<PageRange> ranges = this.GetRanges();
      this.Document.Pages.RotatePages((IEnumerable<PageRange>) ranges, 90);
    }

    protected void OnRotateCounterclockwise(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.DocumentView.CloseActiveEditor();
      this.ShowPagesPanel();
      List<PageRange> ranges = this.GetRanges();
      this.Document.Pages.RotatePages((IEnumerable<PageRange>) ranges, -90);
    }

    protected void OnRotatePages(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.DocumentView.CloseActiveEditor();
      this.ShowPagesPanel();
      List<PageRange> ranges = this.GetRanges();
      PDFCommon.ViewModels.RotatePagesViewModel viewModel = new PDFCommon.ViewModels.RotatePagesViewModel(this.Model.Document.Pages.Count, ranges);
      RotatePagesDialog rotatePagesDialog = new RotatePagesDialog();
      rotatePagesDialog.DataContext = ((object) viewModel);
      bool? nullable = rotatePagesDialog.ShowDialog();
      bool flag = true;
      if (!(nullable.GetValueOrDefault() == flag & nullable.HasValue))
        return;
      // When a custom range does not include the current page, the view first goes to the first
      // rotated page so the change is visible.
      if (viewModel.IsCustomRange && !viewModel.IsInPageRanges(this.Model.CurrentPage))
        this.DocumentView.GoToPage(viewModel.GetFirstRotatedPage(), false);
      this.Document.Pages.RotatePages(viewModel.PageRanges, (int) viewModel.Direction);
    }

    /// <summary>
    /// Turns one-based selected ranges into ordered zero-based ranges. For example, a selection
    /// from 5 to 3 becomes 2 to 4. Without a selection, it returns the current page, which is
    /// already zero-based.
    /// </summary>
    public List<PageRange> GetRanges()
    {
      List<PageRange> ranges = new List<PageRange>();
      if (this.Model.SelectedRanges != null)
      {
        foreach (PageRange selectedRange in this.Model.SelectedRanges)
        {
          int pageFrom = Math.Min(selectedRange.PageFrom, selectedRange.PageTo) - 1;
          int pageTo = Math.Max(selectedRange.PageFrom, selectedRange.PageTo) - 1;
          ranges.Add(new PageRange(pageFrom, pageTo));
        }
      }
      else
        ranges.Add(new PageRange(this.Model.CurrentPage, this.Model.CurrentPage));
      return ranges;
    }

    protected void CanRotatePages(object sender, CanExecuteRoutedEventArgs e)
    {
      this.CanExecutePagesEditingCommand(sender, e);
      if (!e.CanExecute || e.Parameter == null)
        return;
      // With a parameter, the command also needs the thumbnail view to exist.
      e.CanExecute = this.ThumbnailView != null;
    }

    protected void StartManualNavigationInput(object obj)
    {
      this.PDFStatusBar?.OfficePageNavigation?.StartManualInput();
    }

    /// <summary>
    /// Toggles attachment insertion under the AttachFile tool.
    /// </summary>
    protected void OnAttachFile(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.Model.SelectedAnnotation != Annotation.AttachFile)
      {
        this.InsertAnnotation<PDF.FileAttachmentAnnotation>(AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.Repeatable);
        this.Model.SelectedAnnotation = Annotation.AttachFile;
      }
      else
        this.StopInsertingAnnotation();
    }

    /// <summary>
    /// Asks for a file for a new attachment annotation. Cancelling deletes the empty annotation.
    /// </summary>
    protected virtual async Task AttachFile(PDF.Controls.Annotations.FileAttachmentView view)
    {
      OpenFileDialog dialog = new OpenFileDialog();
      if (dialog.ShowDialog().GetValueOrDefault())
        await this.AttachFileCore(view, dialog.FileName);
      else
        this.DeleteAnnotation((AnnotationView) view);
    }

    /// <summary>
    /// The progress dialog is modal, so the operation task is awaited after it closes. Any failure
    /// deletes the annotation so no empty attachment is left behind.
    /// </summary>
    protected async Task AttachFileCore(PDF.Controls.Annotations.FileAttachmentView view, string fileName)
    {
      ProgressDialog dlg = new ProgressDialog((OperationViewModel) new PDFCommon.Attachments.AttachOperationViewModel(view, fileName));
      dlg.ShowDialog();
      try
      {
        await dlg.GetOperationTask();
        this.DocumentView.Focus();
      }
      catch
      {
        this.DeleteAnnotation((AnnotationView) view);
      }
    }

    /// <summary>
    /// Deletion goes through ApplicationCommands.Delete targeted at the view, then focus returns to
    /// the document.
    /// </summary>
    protected void DeleteAnnotation(AnnotationView view)
    {
      ApplicationCommands.Delete.Execute((object) null, (IInputElement) view);
      this.DocumentView.Focus();
    }

    /// <summary>
    /// Errors are reported and logged here, because an async void handler cannot pass exceptions to
    /// its caller.
    /// </summary>
    protected async void OnSaveAttachedFile(object sender, ExecutedRoutedEventArgs e)
    {
      PDF.Controls.Annotations.FileAttachmentView view = this.DocumentView.ActiveAnnotationView as PDF.Controls.Annotations.FileAttachmentView;
      if (view != null)
      {
        try
        {
          Attachment attachment = new Attachment(view.FileSpecification, this.Document);
          await attachment.Save();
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
      PDF.Controls.Annotations.FileAttachmentView view = this.DocumentView.ActiveAnnotationView as PDF.Controls.Annotations.FileAttachmentView;
      if (view != null)
      {
        try
        {
          Attachment attachment = new Attachment(view.FileSpecification, this.Document);
          attachment.Open();
        }
        catch (Exception ex)
        {
          PDFApplication.HandleError(ex, true);
          Log.WriteDebug("OPEN_ATTACHED_FILE", ex.Message);
        }
      }
    }

    protected void OnEditWidget(object sender, EditWidgetEventArgs e)
    {
      // Opens the given widget for editing on the given page. Both Environment.EditWidget and
      // signature side bar clicks arrive here.
      this.DocumentView.EditAnnotation(e.Page, e.WidgetId);
    }

    /// <summary>
    /// Read-only widgets are ignored. A confirmed dialog saves the document, and if that save fails
    /// or is cancelled, the signing parameters are reset and the document rolls back to
    /// mRollbackStateId. A cancelled dialog also rolls back. Insertion always stops at the end.
    /// </summary>
    protected void Sign(SignatureWidget widget)
    {
      if (widget.IsReadOnly)
        return;
      // Computed before validation is cancelled. All signatures are revalidated afterwards when
      // none were present yet, or when a validation was running. Otherwise only this widget is
      // revalidated after a save.
      bool validateSignatures = this.Document.SignaturesStatus != SignatureStatus.SignaturesPresent || DigitalSignaturesHelper.IsValidationInProgress;
      DigitalSignaturesHelper.CancelValidation();
      ConfigureSignatureDialog signatureDialog = new ConfigureSignatureDialog();
      signatureDialog.DataContext = ((object) new ConfigureSignatureViewModel(widget, this.Model));
      bool? dialogResult = signatureDialog.ShowDialog();
      bool flag = true;
      if (dialogResult.GetValueOrDefault() == flag & dialogResult.HasValue)
      {
        this.DocumentView.Focus();
        new FileSaver((MSWindow) this).GetSaveTask().ContinueWith((Action<Task>) (saveTask =>
        {
          if (saveTask.IsCanceled || saveTask.IsFaulted)
          {
            this.Model.ResetSigningParams();
            this.DocumentView.Focus();
            this.Document.RollBackState(this.mRollbackStateId);
            if (saveTask.IsFaulted)
              PDFApplication.RethrowLocalizedError(saveTask.Exception, true);
          }
          if (validateSignatures)
            DigitalSignaturesHelper.ValidateAllSignatures(this.Document);
          else
            DigitalSignaturesHelper.ValidateSignature(this.Document, widget, false);
        }), TaskScheduler.FromCurrentSynchronizationContext());
      }
      else
      {
        this.DocumentView.Focus();
        this.Document.RollBackState(this.mRollbackStateId);
        if (validateSignatures)
          DigitalSignaturesHelper.ValidateAllSignatures(this.Document);
      }
      this.StopInsertingAnnotation();
    }

    protected void OnSignField(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (!(this.DocumentView.ActiveAnnotationView is SignatureWidget widget))
        return;
      // The state is captured before signing so a cancel or a failed save can undo the field's
      // changes.
      this.mRollbackStateId = this.Document.CurrentStateId;
      this.Sign(widget);
    }

    protected void OnSignDocument(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      // Toggles signature-field placement: it captures a rollback state and installs the widget
      // insertion handler.
      if (this.Model.SelectedAnnotation != Annotation.DigitalSignature)
      {
        this.TrySetTouchMode(this.mPreferredViewMode);
        this.mRollbackStateId = this.Document.CurrentStateId;
        this.SetTouchHandler((UIElement) InsertSignatureWidgetHandler.Create(this.DocumentView));
        this.Model.IsInsertingAnnotation = true;
        this.Model.SelectedAnnotation = Annotation.DigitalSignature;
      }
      else
        this.StopInsertingAnnotation();
    }

    protected void OnViewSignedVersion(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (!(this.DocumentView.ActiveAnnotationView is SignatureWidget widget))
        return;
      // Opens the revision covered by the widget's signature, if signature info is found.
      SignatureInfo signatureInfo = DigitalSignaturesHelper.FildSignatureInfo(this.Document, widget);
      if (signatureInfo == null)
        return;
      DigitalSignaturesHelper.OpenDocumentRevision(signatureInfo);
    }

    protected void OnClearSignature(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      if (!(this.DocumentView.ActiveAnnotationView is SignatureWidget widget))
        return;
      SignatureInfo info = DigitalSignaturesHelper.FildSignatureInfo(this.Document, widget);
      if (info == null)
        return;
      // Clears the signature, closes the editor and marks the document state as changed.
      DigitalSignaturesHelper.ClearSignature(info);
      this.DocumentView.CloseActiveEditor();
      this.Document.MarkState(true);
    }

    protected void CanClearSignature(object sender, CanExecuteRoutedEventArgs e)
    {
      // Marked handled even when no signature widget is active, which leaves CanExecute false.
      e.Handled = true;
      if (!(this.DocumentView.ActiveAnnotationView is SignatureWidget widget))
        return;
      SignatureInfo info = DigitalSignaturesHelper.FildSignatureInfo(this.Document, widget);
      e.CanExecute = info != null && DigitalSignaturesHelper.CanClearSignature(this.Document, info);
    }

    protected void CanValidteSignatures(object sender, CanExecuteRoutedEventArgs e)
    {
      SignatureWidget activeAnnotationView = this.DocumentView.ActiveAnnotationView as SignatureWidget;
      e.CanExecute = !DigitalSignaturesHelper.IsValidationInProgress && activeAnnotationView?.Signature != null;
      e.Handled = true;
    }

    protected void OnValidateSignature(object sender, ExecutedRoutedEventArgs e)
    {
      SignatureWidget activeAnnotationView = this.DocumentView.ActiveAnnotationView as SignatureWidget;
      DigitalSignaturesHelper.ValidateSignature(this.Document, activeAnnotationView, true);
    }

    protected void OnShowSignatureProperties(object sender, ExecutedRoutedEventArgs e)
    {
      SignatureWidget activeAnnotationView = this.DocumentView.ActiveAnnotationView as SignatureWidget;
      SignatureDetailsDialog.ShowDialog(this.Document, activeAnnotationView.Signature);
    }

    /// <summary>
    /// Documents flagged for deletion on close always need Save As.
    /// </summary>
    public override bool ShouldSaveAs() => this.Model.DeleteFileOnClose || base.ShouldSaveAs();

    public void DeleteFileOnClose() => this.mDeleteFileOnClose = true;

    /// <summary>
    /// Returns before marking the event handled when quick sign is locked.
    /// </summary>
    protected void OnInsertQuickSign(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.IsQuickSignLocked())
        return;
      e.Handled = true;
      if (!this.CanInsertAnnotation(InsertAnnotationMode.Undefined, true))
        return;
      // Compared before CustomStamp is overwritten. Issuing the same stored signature again while
      // quick sign is active stops insertion, and a different one starts a new insertion.
      bool isSameStamp = this.CustomStamp?.Id == (e.Parameter as DrawingsStorageItem)?.Id;
      this.CustomStamp = e.Parameter as DrawingsStorageItem;
      if (this.CustomStamp == null)
        return;
      this.StampName = (string) null;
      if (this.Model.SelectedAnnotation != Annotation.QuickSign || !isSameStamp)
      {
        AnnotationInsertionFlags mode = AnnotationInsertionFlags.Reusable | AnnotationInsertionFlags.FormEmbedded | AnnotationInsertionFlags.Repeatable;
        this.InsertAnnotation<StampAnnotation>(mode);
        this.Model.SelectedAnnotation = Annotation.QuickSign;
      }
      else
        this.StopInsertingAnnotation();
    }

    /// <summary>
    /// Once the stored count reaches 3, the locked-feature dialog may appear, and quick sign counts
    /// as locked only if that dialog was shown.
    /// </summary>
    private bool IsQuickSignLocked()
    {
      bool quickSignLocked = false;
      if (this.GetUsedSignaturesCount() >= 3)
        quickSignLocked = EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialogIfNeeded("Quick Sign", (Window) null, TriggeredBySource.Ribbon).IsDisplayed;
      return quickSignLocked;
    }

    private int GetUsedSignaturesCount()
    {
      return SettingsHelper.GetSignaturesCount();
    }

    protected void OnInsertOnlinePicture(object sender, ExecutedRoutedEventArgs e)
    {
      this.DocumentView.CloseActiveEditor();
      // Content editing must be allowed, both before the picture search and again after it
      // returns, before the picture handler is installed.
      if (!this.TrySetTouchMode(PDF.Controls.DocumentViewTouchMode.ContentEditing))
        return;
      OnlineImageSearch.ImageResult imageResult = this.Model.InsertOnlinePicture();
      if (imageResult == null || !this.TrySetTouchMode(PDF.Controls.DocumentViewTouchMode.ContentEditing))
        return;
      this.SetTouchHandler(InsertPictureTouchHandler.CreateHandler(this, imageResult.Path));
    }

    protected void OnActivateSnapshotMode(object sender, ExecutedRoutedEventArgs e)
    {
      if (this.DocumentView.IsInsertingAnnotation)
        this.DocumentView.CloseActiveEditor();
      this.ActivateSnapshotMode();
      e.Handled = true;
    }

    /// <summary>
    /// Signing needs a document, no running operation and the SignDocument permission.
    /// </summary>
    protected void CanInsertSignature(object sender, CanExecuteRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Document == null || this.DocumentView.HasOperationInProgress || (this.Document.EffectivePermissions & Permissions.SignDocument) == 0)
        e.CanExecute = false;
      else
        e.CanExecute = true;
    }

    /// <summary>
    /// Takes the URL of the default timestamp server, or asks the user to pick one. Without a URL
    /// it stops, and a malformed URL shows an error. Otherwise it saves with the server set as the
    /// signing parameter.
    /// </summary>
    protected void OnTimestampDocument(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.TrySetTouchMode(this.mPreferredViewMode);
      TimeStampServers.TimeStampServersSettings serversSettings = new TimeStampServers.TimeStampServersSettings();
      string uri = serversSettings.DefaultServer?.URL;
      if (string.IsNullOrWhiteSpace(uri))
      {
        TimeStampServers.TimeStampServerSettingsViewModel viewModel = new TimeStampServers.TimeStampServerSettingsViewModel(serversSettings);
        TimeStampServers.SelectTimeStampServerDialog timeStampServerDialog = new TimeStampServers.SelectTimeStampServerDialog();
        timeStampServerDialog.DataContext = ((object) viewModel);
        if (timeStampServerDialog.ShowDialog().GetValueOrDefault())
          uri = viewModel.SelectedServer?.URL;
      }
      if (string.IsNullOrWhiteSpace(uri))
        return;
      Uri serverUri;
      try
      {
        serverUri = new Uri(uri);
      }
      catch (Exception ex)
      {
        MSWindow.ShowErrorForException((Window) this, ex);
        return;
      }
      this.mRollbackStateId = this.Document.CurrentStateId;
      this.Model.SetSigningParams(serverUri);
      // Saving with the timestamp server set performs the timestamping. On cancel or fault, the
      // document rolls back to mRollbackStateId, read above, and the signing parameters are
      // cleared.
      new FileSaver((MSWindow) this).GetSaveTask().ContinueWith((Action<Task>) (saveTask =>
      {
        if (saveTask.IsCanceled || saveTask.IsFaulted)
        {
          this.Document.RollBackState(this.mRollbackStateId);
          this.Model.ResetSigningParams();
        }
        if (!saveTask.IsFaulted)
          return;
        PDFApplication.RethrowLocalizedError(saveTask.Exception, true);
      }), TaskScheduler.FromCurrentSynchronizationContext());
    }

    protected void OnTimestampServerSettıngs(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      // Opens the server settings dialog on a fresh settings object.
      TimeStampServers.ITimeStampServersSettings serversSettings = (TimeStampServers.ITimeStampServersSettings) new TimeStampServers.TimeStampServersSettings();
      new TimeStampServers.TimeStampServerSettingsDialog()
      {
        DataContext = ((object) new TimeStampServers.TimeStampServerSettingsViewModel(serversSettings))
      }.ShowDialog();
    }

    /// <summary>
    /// Keeps the window view model's IsModified in step with the PDF document on every command
    /// requery.
    /// </summary>
    protected void CommandManager_RequerySuggested(object sender, EventArgs e)
    {
      if (this.ViewModel?.Document == null)
        return;
      this.ViewModel.Document.IsModified = this.Document != null && this.Document.IsModified;
    }

    protected void OnDuplicatePages(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.DocumentView.CloseActiveEditor();
      IList<PageRange> ranges = this.GetRanges();
      try
      {
        // Duplication runs inside a modal progress dialog, and errors are reported through
        // HandleError.
        new ProgressDialog((OperationViewModel) new PDFCommon.ViewModels.DuplicatePagesProgressViewModel(ranges, this.Model)).ShowDialog();
      }
      catch (Exception ex)
      {
        PDFApplication.HandleError(ex, true);
      }
    }

    private void OnJSGoToPage(object sender, GoToPageEventArgs args)
    {
      this.DocumentView.GoToPage(args.Page, true);
    }

    /// <summary>
    /// Shows a localized banner when the document could not be saved as writable.
    /// </summary>
    private void OnCannotSaveWritable(object sender, CannotSaveWritableEventArgs args)
    {
      SavedAsReadOnlyBanderoViewModel banderolViewModel = new SavedAsReadOnlyBanderoViewModel();
      banderolViewModel.Text = LocalizersRegistry.Localize("PdfSaveAsReadOnly");
      SavedAsReadOnlyBanderoViewModel bannerToDisplay = banderolViewModel;
      PDFApplication.WindowViewModel.BanderolsViewModel.AddBanderol(bannerToDisplay);
    }

    public async Task CloseDocumentInViewer() => await this.CloseDocumentAsync();

    public bool CanExecuteSaveDocument() => this.CanSaveExecute();

    /// <summary>
    /// Repeats while the user answers Yes: it saves, and once nothing is left to save it closes the
    /// document, runs the action and closes the window. If the save still leaves changes, it asks
    /// again. No, Cancel or an error ends without running the action, and errors clear the running
    /// task.
    /// </summary>
    public async Task SaveAndDo(Func<Task> action)
    {
      while (this.AskForClose() == GaldeTixResult.Yes)
      {
        try
        {
          Task saveTask = this.Save();
          await (Task) this.SetRunningTask(saveTask, "PDFMainWindow.SaveAndDo", "SaveFailedError", this.ViewModel.Document.CurrentFile.FileName);
          await saveTask;
          if (!this.CanExecuteSaveDocument())
          {
            await this.CloseDocumentInViewer();
            await action();
            this.Close();
          }
          else
            continue;
        }
        catch
        {
          this.ClearRunningTask();
        }
        break;
      }
    }

    protected void OnValidateAllSignatures(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      DigitalSignaturesHelper.ValidateAllSignatures(this.Document);
    }

    protected void CanExecuteValidateAll(object sender, CanExecuteRoutedEventArgs e)
    {
      // Validation of all signatures needs at least one signature and no validation already
      // running.
      e.CanExecute = this.Document?.Signatures != null && this.Document.Signatures.Count > 0 && !DigitalSignaturesHelper.IsValidationInProgress;
    }

    protected void CanExecuteAttachmentCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = (this.DocumentView.ActiveAnnotationView as PDF.Controls.Annotations.FileAttachmentView)?.FileSpecification != null;
      e.Handled = true;
    }

    /// <summary>
    /// Removes any touch layer and editor, then pastes at the computed point. Text wins over an
    /// image, and an image over copied annotation data. Outside the premium mode the touch mode is
    /// reset first.
    /// </summary>
    protected virtual void OnDocumentViewPaste(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.SetTouchHandler((UIElement) null);
      this.DocumentView.CloseActiveEditor();
      var calculatePointAndRectWhenPastingFromClipboard = this.CalculatePointAndRectWhenPastingFromClipboard();
      Point point = calculatePointAndRectWhenPastingFromClipboard.pt;
      Rect rect = calculatePointAndRectWhenPastingFromClipboard.rect;
      try
      {
        if (!BrivoVia.Instance.ApplicationMode.IsPremium)
          this.SetTouchMode(this.mPreferredViewMode);
        if (System.Windows.Clipboard.ContainsText())
        {
          this.PasteTextFromClipboardAsAnnotation(point);
          this.Focus();
        }
        else if (System.Windows.Clipboard.ContainsImage())
        {
          var imageAndScale = this.GetImageAndScale(rect);
          BitmapSource image = imageAndScale.image;
          double scale = imageAndScale.scale;
          StampEditor stampEditor = (StampEditor) this.DocumentView.InsertAnnotation<StampAnnotation>(point, false);
          stampEditor.Focus();
          // The clipboard image becomes a stamp drawing, scaled by GetImageAndScale so that it
          // fits the visible page area.
          stampEditor.SetDrawing((Drawing) new ImageDrawing((ImageSource) image, new Rect(0.0, 0.0, image.Width, image.Height)), scale);
          this.Focus();
        }
        else
        {
          if (!System.Windows.Clipboard.ContainsData(PDF.Controls.Annotations.MarkupAnnotationView.ContentType))
            return;
          this.DocumentView.PasteAnnotation(point).Focus();
        }
      }
      catch (Exception ex)
      {
        // Errors are reported through HandleError, whose second argument depends on whether a
        // document is open.
        PDFApplication.HandleError(ex, this.Document != null);
      }
    }

    protected void PasteTextFromClipboardAsAnnotation(Point pt)
    {
      this.mFreeTextType = FreeTextType.Text;
      FreeTextEditor freeTextEditor = (FreeTextEditor) this.DocumentView.InsertAnnotation<FreeTextAnnotation>(pt, false);
      freeTextEditor.Focus();
      string text = System.Windows.Clipboard.GetText();
      // Pasted text is limited to 4000 characters before it is put into the new text box.
      if (text.Length > 4000)
        text = text.Substring(0, 4000);
      freeTextEditor.IsAutoResizingEnabled = true;
      freeTextEditor.SetContent(text);
    }

    /// <summary>
    /// Shrinks the image to fit the rectangle and never enlarges it. For example, 1000x500 into
    /// 600x800 gives scale 0.6, and 400x1000 into the same rectangle keeps 1 for width and then
    /// drops to 0.8 for height.
    /// </summary>
    protected (BitmapSource image, double scale) GetImageAndScale(Rect rect)
    {
      BitmapSource source = System.Windows.Clipboard.GetImage();
      // Frozen so the bitmap can be shared and used outside the thread that created it.
      source.Freeze();
      double scale = 1.0;
      if (source.Width > rect.Width)
        scale = rect.Width / source.Width;
      if (source.Height * scale > rect.Height)
        scale = rect.Height / source.Height;
      return (source, scale);
    }

    /// <summary>
    /// Uses the context-menu point when it falls on a page. Otherwise it uses the centre of the
    /// visible part of the current page, shifted 10 units per earlier paste while the result stays
    /// inside. For example, with a visible rectangle 600x800 and two earlier pastes, the point
    /// moves from (300,400) to (320,420).
    /// </summary>
    protected (System.Windows.Point pt, Rect rect) CalculatePointAndRectWhenPastingFromClipboard()
    {
      Point pt;
      int pageNumber = this.DocumentView.CurrentPage;
      Rect rect;
      if (this.mAnnotationInsertPoint.HasValue && this.DocumentView.GetPageByPoint(this.mAnnotationInsertPoint.Value, ref pageNumber))
      {
        rect = this.DocumentView.GetPageRect(pageNumber);
        // The page rectangle is clipped to the window's size, so the paste position and image
        // scale use only the visible part.
        rect.Intersect(new Rect(0.0, 0.0, this.ActualWidth, this.ActualHeight));
        pt = this.mAnnotationInsertPoint.Value;
      }
      else
      {
        rect = this.DocumentView.GetPageRect(pageNumber);
        rect.Intersect(new Rect(0.0, 0.0, this.ActualWidth, this.ActualHeight));
        pt = rect.TopLeft;
        pt.X += rect.Width / 2.0;
        pt.Y += rect.Height / 2.0;
        double offset = (double) (this.mPasteCount * 10);
        if (rect.Contains(pt.X + offset, pt.Y + offset))
        {
          pt.X += offset;
          pt.Y += offset;
          ++this.mPasteCount;
        }
      }
      // Cleared so that a later paste from the keyboard does not reuse an old context-menu point.
      this.mAnnotationInsertPoint = new Point?();
      return (pt, rect);
    }

    protected void OnDocumentViewScrollChanged(object sender, ScrollChangedEventArgs e)
    {
      this.mPasteCount = 0;
    }

    /// <summary>
    /// A read-only view, or a context point that cannot take objects, leaves the command disabled.
    /// Content editing accepts text or images under page-editing rules, and other modes also accept
    /// copied annotations under annotation rules.
    /// </summary>
    protected void CanExecuteDocumentViewPaste(object sender, CanExecuteRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.DocumentView.IsReadOnly)
        return;
      if (this.mAnnotationInsertPoint.HasValue && !this.DocumentView.CanInsertObjectAtPoint(this.mAnnotationInsertPoint.Value))
        return;
      if (this.DocumentView.TouchMode == PDF.Controls.DocumentViewTouchMode.ContentEditing)
      {
        if (!System.Windows.Clipboard.ContainsText() && !System.Windows.Clipboard.ContainsImage())
          return;
        this.CanExecutePagesEditingCommand(sender, e);
        return;
      }
      if (!System.Windows.Clipboard.ContainsText() && !System.Windows.Clipboard.ContainsImage() && !System.Windows.Clipboard.ContainsData(PDF.Controls.Annotations.MarkupAnnotationView.ContentType))
        return;
      this.CanInsertAnnotation(sender, e);
    }

    protected void LayerProperties_Executed(object sender, ExecutedRoutedEventArgs e)
    {
      new OCGPropertiesDialog()
      {
        DataContext = ((object) new LayerPropertiesViewModel(this.Model.Document.OptionalContent, e.Parameter as PDF.OptionalContent.Item))
      }.ShowDialog();
    }

    protected void LayerProperties_CanExecuted(object sender, CanExecuteRoutedEventArgs e)
    {
      // Layer properties need the Assemble permission, a valid optional-content item, no running
      // task and no invalid pages.
      e.CanExecute = (this.Model.Document.EffectivePermissions & Permissions.Assemble) == Permissions.Assemble && this.IsItemValid(e.Parameter) && !this.HasRunningTask && !this.Model.HasInvalidPages;
    }

    private bool IsItemValid(object item)
    {
      if (!(item is PDF.OptionalContent.Item optionalContentItem))
        return false;
      return optionalContentItem.Id.IsValid;
    }

    /// <summary>
    /// Shows the fill-and-sign warning once per document, the first time a new annotation meant for
    /// form embedding is active after a mouse release.
    /// </summary>
    private void AddFillAndSignBanderolIfApplicable(AnnotationView view)
    {
      if (this.mFillAndSignBanderolShown || view?.IsNewAnnotation != true || !this.Model.HasAnnotationsForEmbedding)
        return;
      FillAndSignBanderolViewModel banderolViewModel = new FillAndSignBanderolViewModel();
      banderolViewModel.Text = LocalizersRegistry.Localize("FillAndSignAnnotationWarning");
      FillAndSignBanderolViewModel bannerToDisplay = banderolViewModel;
      PDFApplication.WindowViewModel.BanderolsViewModel.AddBanderol(bannerToDisplay);
      this.mFillAndSignBanderolShown = true;
    }

    protected void PDFDocumentView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
    {
      this.AddFillAndSignBanderolIfApplicable(this.DocumentView.ActiveAnnotationView);
    }

    protected void PDFDocumentView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // A double click in highlight mode with text selected highlights it at once.
      if (!this.DocumentView.HasSelection || !this.Model.IsHighlightModeActivated)
        return;
      this.Highlight();
    }

    /// <summary>
    /// Activates the window and asks whether to save, using the formatted current file name in the
    /// question.
    /// </summary>
    private GaldeTixResult AskForClose()
    {
      this.Activate();
      string str = new FileNameFormatter().Format(this.windowViewModel.Document.CurrentFile.FileName);
      string text = $"{LocalizersRegistry.Localize("SaveChangesText")} {str}?";
      return GaldeTix.Show(text, EldaNix.ApplicationName, GaldeTixButton.YesNoCancel, GaldeTixImage.Exclamation, "dialogSaveCancel");
    }

    /// <summary>
    /// Plays the system beep for script beep requests and marks them handled.
    /// </summary>
    private void OnBeep(object sender, BeepEventArgs e)
    {
      e.Handled = true;
      System.Media.SystemSounds.Beep.Play();
    }

    /// <summary>
    /// Turns a script alert into a GaldeTix dialog. Button set and icon are mapped from the alert,
    /// unknown types fall back to OK and Asterisk, and an empty title becomes the application name.
    /// </summary>
    private void OnAlert(object sender, PDF.AlertEventArgs e)
    {
      e.Handled = true;
      GaldeTixButton Button = GaldeTixButton.OK;
      switch (e.Type)
      {
        case PDF.AlertType.OkCancel:
          Button = GaldeTixButton.OKCancel;
          break;
        case PDF.AlertType.YesNo:
          Button = GaldeTixButton.YesNo;
          break;
        case PDF.AlertType.YesNoCancel:
          Button = GaldeTixButton.YesNoCancel;
          break;
      }
      GaldeTixImage Icon;
      switch (e.Icon)
      {
        case PDF.AlertIcon.Error:
          Icon = GaldeTixImage.Error;
          break;
        case PDF.AlertIcon.Question:
          Icon = GaldeTixImage.Question;
          break;
        case PDF.AlertIcon.Exclamation:
          Icon = GaldeTixImage.Exclamation;
          break;
        default:
          Icon = GaldeTixImage.Asterisk;
          break;
      }
      string Caption = e.Title;
      if (string.IsNullOrEmpty(Caption))
        Caption = EldaNix.ApplicationName;
      // Line breaks are normalized to \n, for example "a\r\nb\rc" becomes "a\nb\nc".
      GaldeTixResult result = GaldeTix.Show(e.Message.Replace("\r\n", "\n").Replace("\r", "\n"), Caption, Button, Icon);
      // Any result other than Cancel, No or Yes is reported to the script as Ok.
      switch (result)
      {
        case GaldeTixResult.Cancel:
          e.Result = PDF.AlertResult.Cancel;
          break;
        case GaldeTixResult.No:
          e.Result = PDF.AlertResult.No;
          break;
        case GaldeTixResult.Yes:
          e.Result = PDF.AlertResult.Yes;
          break;
        default:
          e.Result = PDF.AlertResult.Ok;
          break;
      }
    }

    protected void OnCloseActiveEditor(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      this.DocumentView.CloseActiveEditor();
    }

    /// <summary>
    /// Script print requests open the Print page of the file menu.
    /// </summary>
    public void OnPrint(object sender, EventArgs e) => this.ShowFileMenu(true, "Print");

    /// <summary>
    /// With a document already open, the file is opened in another instance. Otherwise this window
    /// marks the file for deletion on close and opens it here, naming it from tempFileName when one
    /// is given.
    /// </summary>
    public Task OpenTemporaryFile(string filePath, string tempFileName)
    {
      if (base.ViewModel.HasDocument)
      {
        InstanceRunner.Runner.OpenTemporaryFile(filePath, tempFileName);
        return Task.CompletedTask;
      }
      this.DeleteFileOnClose();
      return this.OpenTemplateFileInSameInstance(filePath, string.IsNullOrEmpty(tempFileName) ? (IFileNameFormatter) null : (IFileNameFormatter) new NewPDFFileNameFormatter(tempFileName));
    }

    protected virtual void OnCompress(object sender, ExecutedRoutedEventArgs e)
    {
      new PdfDialogService().ShowCompressDialog();
    }

    protected void CanCompress(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = base.ViewModel.IsEnabledCompress;
      e.Handled = true;
    }

    protected void CanDeleteAllAnnotations(object sender, CanExecuteRoutedEventArgs e)
    {
      e.Handled = true;
      // Deleting all annotations needs a document, no running operation and the Comment
      // permission.
      if (this.Document == null || this.DocumentView.HasOperationInProgress || (this.Document.EffectivePermissions & Permissions.Comment) == 0)
        e.CanExecute = false;
      else
        e.CanExecute = true;
    }

    protected void OnDeleteAllAnnotations(object sender, ExecutedRoutedEventArgs e)
    {
      this.DocumentView.CloseActiveEditor();
      this.TrySetTouchMode(this.mPreferredViewMode);
      // Only a Yes answer starts deletion, which runs as a registered running task.
      if (GaldeTix.Show(LocalizersRegistry.Localize("DeleteAllAnnotationsDialogMessage"), LocalizersRegistry.Localize("btDeleteAllAnnotations"), GaldeTixButton.YesNoCancel, GaldeTixImage.Question) != GaldeTixResult.Yes)
        return;
      this.SetRunningTask((Task) this.DocumentView.DeleteAllAnnotations(), "PDFMainWindow.OnDeleteAllAnnotations");
    }

    protected void OnFlatten(object sender, ExecutedRoutedEventArgs e)
    {
      new PdfDialogService().ShowFlattenDialog();
    }

    protected void CanFlatten(object sender, CanExecuteRoutedEventArgs e)
    {
      e.Handled = true;
      if (this.Document == null || this.DocumentView.HasOperationInProgress || (this.Document.EffectivePermissions & Permissions.FillAndSign) == 0)
        e.CanExecute = false;
      else
        e.CanExecute = true;
    }

    protected void OnOpenHyperlink(object sender, ExecutedRoutedEventArgs e)
    {
      e.Handled = true;
      (this.DocumentView.ActiveAnnotationView as LinkAnnotationView)?.OpenLink();
    }

    protected void OnCopyLinkLocation(object sender, ExecutedRoutedEventArgs e)
    {
      string uri = (this.DocumentView.ActiveAnnotationView as LinkAnnotationView)?.Uri;
      if (uri == null)
        return;
      System.Windows.Clipboard.SetText(uri);
    }

    protected void CanCopyLinkLocation(object sender, CanExecuteRoutedEventArgs e)
    {
      // Without an active link the event stays unhandled, so routing can continue.
      if (!(this.DocumentView.ActiveAnnotationView is LinkAnnotationView activeAnnotationView))
        return;
      string uri = activeAnnotationView.Uri;
      e.CanExecute = uri != null;
    }

    protected void CanRecognizeText(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = this.Model?.IsOcrEnabled() ?? false;
    }

    protected void OnRecognizeText(object sender, ExecutedRoutedEventArgs e)
    {
      this.Model.RecognizeText(e.Parameter as string);
    }

    /// <summary>
    /// Closes owned windows, stops insertion, hides this window and hands its content to the
    /// read-mode window. On return the content is restored, the window is shown again, and the view
    /// goes to the page reported by read mode.
    /// </summary>
    protected virtual void OnStartReadMode(object sender, ExecutedRoutedEventArgs e)
    {
      foreach (Window ownedWindow in this.OwnedWindows)
        ownedWindow.Close();
      this.StopInsertingAnnotation();
      this.Hide();
      this.MainContentPresenter.Content = (object) null;
      ServiceLocator.Current.GetInstance<IGA4Analytics>().TrackReadModeLaunched(e.Parameter.ToString());
      new PdfDialogService().ShowReadModeWindow(this, new PDFCommon.DialogServices.Parameters.ReadModeWidnowParameters(PDFApplication.WindowViewModel, this.Content, this.messenger, this.Title, this.Model.CurrentPage), (Action<IDialogResult>) (result =>
      {
        if (result is PDFCommon.DialogServices.Results.ReadModeWindowResult modeWindowResult && this.MainContentPresenter != null)
        {
          this.MainContentPresenter.Content = modeWindowResult.Content;
          // Background priority lets the restored content lay out before navigation.
          this.Dispatcher.BeginInvoke((Delegate) new System.Action(() => this.DocumentView.GoToPage(modeWindowResult.CurrentPage, true)), DispatcherPriority.Background);
        }
        this.Show();
      }));
    }
  }
}
