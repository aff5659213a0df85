/*
 * Hosts the main PDF viewing and editing window. WPF command handlers for navigation, zoom,
 * annotation insertion, page assembly, export, security and signatures are routed to the
 * DocumentView control and to the PdfDocumentViewModel held in DataContext. At most one input
 * layer at a time sits over the document view in _touchHander; SetTouchMode, the insertion
 * handlers and the editor-change handler remove the previous layer before replacing or clearing
 * it. StampName and CustomStamp choose the drawing for the next stamp insertion and are cleared
 * once editing ends with no insertion pending. _preferredViewMode remembers the last permanent
 * non-snapshot touch mode, so temporary modes such as Space-bar panning and annotation insertion
 * can return to it. Long operations are registered through SetRunningTask, and most CanExecute
 * handlers check HasRunningTask, DocumentView.HasOperationInProgress and the document's
 * Permissions flags before enabling a command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.Win32;
using MiraLor;
using MiraLor.Controls;
using MiraLor.InstanceRunner;
using MiraLor.BrivoVia;
using MiraLor.Utils;
using MiraLor.Utils.Pdf;
using QuareFen.Logging;
using OfficeSuite.Localization;
using OnlineImageSearch;
using PDF;
using PDF.Controls;
using PDF.Controls.Annotations;
using PDF.Controls.Editing;
using PDF.Controls.Events;
using PDFApp.Attachments;
using PDFApp.Controls;
using PDFApp.Dialogs;
using PDFApp.TimeStampServers;
using PDFApp.Utils;
using PDFApp.ViewModels;
using PDFApp.Views;
using Prism.Events;
using Telerik.Windows.Controls;
using Action = System.Action;
using AnnotationInsertionFlags = PDF.Controls.AnnotationInsertionFlags;
using ContextPopupToolbar = MiraLor.Controls.ContextPopupToolbar;
using ElementSelection = PDF.Controls.ElementSelection;
using PageScrollMode = PDF.Controls.PageScrollMode;
using Point = System.Windows.Point;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;

namespace PDFApp
{
	public partial class MainWindow : MSWindow
	{
		/// <summary>
		/// Supplied to the constructor, which throws ArgumentNullException when it is null; it is
		/// stored only after the UI wiring above that check has run.
		/// </summary>
		IEventAggregator eventAggregator = null;
		#region Commands

		/// <summary>
		/// CommandManager.RequerySuggested keeps only weak references to its handlers, so the
		/// delegate is held in this field to stay alive as long as the window does.
		/// </summary>
		private EventHandler RequerySuggestedHandler;

		/// <summary>
		/// Win32 message identifier; HwndSourceHook marks this message as handled and returns zero,
		/// so the default window procedure never computes a non-client area for it.
		/// </summary>
		private const int WM_NCCALCSIZE = 0x0083;

		/// <summary>
		/// The input layer currently placed over DocumentView (stamp preview, snapshot, picture or
		/// text insertion, signature widget insertion), or null; code that replaces it removes the
		/// old layer from DocumentView first.
		/// </summary>
		private UIElement _touchHander;
		/// <summary>
		/// Set by OnInsertFreeText and OnInsertDate; OnAnnotationBeginEditing reads it to decide
		/// whether a new free-text box is pre-filled with today's short date.
		/// </summary>
		private FreeTextType _freeTextType;
		/// <summary>
		/// Together with _lastHashCode, detects a double click in OnAnnotationClicked: same view
		/// hash code and a gap no longer than the system double-click time.
		/// </summary>
		private DateTime _lastAnnotationClickTime;
		private int _lastHashCode;
		/// <summary>
		/// Popup position saved when the context popup opens over a spot where an object can be
		/// inserted, otherwise null; CanInsertAnnotation refuses Immediately-mode insertion while
		/// it is null.
		/// </summary>
		private Point? _annotationInsertPoint;
		private bool _searching;
		/// <summary>
		/// These cursor fields are passed by ref to CursorUtils.EnsureCursor together with a cursor
		/// file name when the cursor is first needed.
		/// </summary>
		private Cursor _openHandCursor;
		private Cursor _closedHandCursor;
		private Cursor _insertNoteCursor;
		private Cursor _insertTextBoxCursor;
		private Cursor _insertAttachmentCursor;
		/// <summary>
		/// StampName names a built-in stamp for RubberStampFactory.Create, and CustomStamp holds a
		/// stored drawing; the insertion handlers set one and null the other, and CreateStampCursor
		/// and UpdateStampHandler test CustomStamp first.
		/// </summary>
		private string StampName;
		private DrawingsStorageItem CustomStamp;
		/// <summary>
		/// Last touch mode chosen permanently, never SnapshotMode; insertion, signing and
		/// timestamping switch back to it, and releasing Space restores it after temporary hand
		/// mode.
		/// </summary>
		private DocumentViewTouchMode _preferredViewMode = DocumentViewTouchMode.TextMode;

		/// <summary>
		/// Each key is built by CreateResourceKey with the property's own name, e.g. this one
		/// becomes ComponentResourceKey(typeof(MainWindow), "AnnotationEditorToolbarResourceKey");
		/// FindResource later fetches the toolbars and menus defined under these keys.
		/// </summary>
		public static ResourceKey AnnotationEditorToolbarResourceKey { get; } = CreateResourceKey();
		public static ResourceKey ShapeEditorToolbarResourceKey { get; } = CreateResourceKey();
		public static ResourceKey FreeTextEditorToolbarResourceKey { get; } = CreateResourceKey();
		public static ResourceKey LineEditorToolbarResourceKey { get; } = CreateResourceKey();
		public static ResourceKey InkEditorToolbarResourceKey { get; } = CreateResourceKey();
		public static ResourceKey TextEditorToolbarResourceKey { get; } = CreateResourceKey();
		public static ResourceKey MarkupEditorMenuResourceKey { get; } = CreateResourceKey();
		public static ResourceKey HighlightEditorMenuResourceKey { get; } = CreateResourceKey();
		public static ResourceKey FreeTextEditorMenuResourceKey { get; } = CreateResourceKey();
		public static ResourceKey WidgetMenuResourceKey { get; } = CreateResourceKey();
		public static ResourceKey StampEditorToolbarResourceKey { get; } = CreateResourceKey();
		public static ResourceKey PageContentsEditorContextMenu { get; } = CreateResourceKey();
		public static ResourceKey DocumentViewContextMenu { get; } = CreateResourceKey();
		public static ResourceKey TextSelectionContextMenu { get; } = CreateResourceKey();
		public static ResourceKey FileAttachEditorContextMenu { get; } = CreateResourceKey();
		public static ResourceKey DigitalSignatureSignedMenuResourceKey { get; } = CreateResourceKey();
		public static ResourceKey DigitalSignatureUnsignedMenuResourceKey { get; } = CreateResourceKey();

		/// <summary>
		/// CallerMemberName fills caller with the name of the property whose initializer makes the
		/// call, so keys stay distinct as long as property names do.
		/// </summary>
		private static ComponentResourceKey CreateResourceKey([System.Runtime.CompilerServices.CallerMemberName] string caller = null)
		{
			return new ComponentResourceKey(typeof(MainWindow), caller);
		}

		// Sidebars and their underlying views

		private SideBarBase OutlineViewSideBar { get; set; }

		private SideBarBase PagesViewSideBar { get; set; }

		private SideBarBase CommentsViewSideBar { get; set; }

		/// <summary>
		/// Returns null when the sidebar's Content is not a ThumbnailView; page commands therefore
		/// reach it through ?. and fall back to the current page.
		/// </summary>
		private PDFApp.Views.ThumbnailView ThumbnailView
		{
			get { return PagesViewSideBar.Content as PDFApp.Views.ThumbnailView; }
		}

		private PDFApp.Views.CommentsView CommentsView
		{
			get { return CommentsViewSideBar.Content as PDFApp.Views.CommentsView; }
		}

		private SideBarBase PageObjectPropertiesSideBar { get; set; }

		private SideBarBase DigitalSignaturesSideBar { get; set; }

		public PDFApp.Controls.DigitalSignaturesView DigitalSignaturesView
		{
			get { return DigitalSignaturesSideBar.Content as PDFApp.Controls.DigitalSignaturesView; }
		}
		
		/// <summary>
		/// Read in OnPrintPages to reach the print view model through its DataContext.
		/// </summary>
		private Pdf.Views.FileMenu.FileMenuView FileMenuWindow { get; set; }

		private PDFApp.Views.OutlineView OutlineView
		{
			get { return OutlineViewSideBar.Content as PDFApp.Views.OutlineView; }
		}

		#endregion

		#region Overriden members

		/// <summary>
		/// InitializeComponent runs first so that named elements such as LastGroup and DocumentView
		/// exist before handlers are attached and before UpdateDocumentviewContextMenu reads
		/// DocumentView.TouchMode.
		/// </summary>
		public MainWindow(IEventAggregator eventAggregator) : base()
		{
			InitializeComponent();

			DataContextChanged += MainWindow_DataContextChanged;
			LastGroup.LayoutUpdated += LastGroup_LayoutUpdated;
			NewButtonVisiblility = Visibility.Collapsed;
			UpdateDocumentviewContextMenu();
			InitializeEditingElements();
			// Sidebars are shared application resources looked up by key; the as casts leave a
			// property null when a key is missing or holds another type.
			OutlineViewSideBar = Application.Current.Resources["OutlineSideBar"] as SideBarBase;
			(OutlineViewSideBar.Content as PDFApp.Views.OutlineView).ExecuteAction += OnPdfAction;
			OutlineView.StartEditing += OnOutlineVewStartEditing;
			PagesViewSideBar = Application.Current.Resources["PagesViewSideBar"] as SideBarBase;
			CommentsViewSideBar = Application.Current.Resources["CommentsViewSideBar"] as SideBarBase;
			PageObjectPropertiesSideBar = Application.Current.Resources["PageObjectPropertiesSideBar"] as SideBarBase;
			DigitalSignaturesSideBar = Application.Current.Resources["DigitalSignaturesSideBar"] as SideBarBase;
			// Clicking an entry in the digital signatures list opens the matching annotation for
			// editing through OnEditAnnotation.
			DigitalSignaturesView.ItemClick += OnEditAnnotation;

			if (eventAggregator == null)
			{
				throw new ArgumentNullException(
					"EventAggregator is null! It is needed for comunication between DocumentVM and FileMenuVM");
			}

			this.eventAggregator = eventAggregator;

			// The ?? keeps an existing delegate; during construction the field is still null, so a
			// new delegate for CommandManager_RequerySuggested is created and stored.
			RequerySuggestedHandler = RequerySuggestedHandler ?? CommandManager_RequerySuggested;
			CommandManager.RequerySuggested += RequerySuggestedHandler;
		}

		/// <summary>
		/// Gets the command that is executed when initiating navigation to a particular page.
		/// </summary>
		/// <value>The start navigation command.</value>
		public ICommand StartNavigationCommand
		{
			// Each read returns a new DelegateCommand that calls StartManualNavigationInput.
			get
			{
				return new MiraLor.DelegateCommand(this.StartManualNavigationInput);
			}
		}

		/// <summary>
		/// Only WM_NCCALCSIZE is marked handled; every other message passes on unhandled with a
		/// zero result.
		/// </summary>
		protected virtual IntPtr HwndSourceHook(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_NCCALCSIZE)
			{
				handled = true;
			}

			return IntPtr.Zero;
		}

		/// <summary>
		/// The HwndSource is looked up before base.OnSourceInitialized and the hook is added
		/// afterwards, once the window handle exists.
		/// </summary>
		protected override void OnSourceInitialized(EventArgs e)
		{
			HwndSource hwndSource = PresentationSource.FromVisual(this) as HwndSource;
			base.OnSourceInitialized(e);
			hwndSource.AddHook(HwndSourceHook);
		}

		/// <summary>
		/// BeginInvoke runs the check on the window's dispatcher thread, where Model and
		/// SetTouchMode are used. Snapshot mode is dropped for the preferred mode when the new user
		/// has no account id or the application is neither premium nor trial.
		/// </summary>
		private void Instance_UserInfoChanged(UserInfo newUserInfo)
		{
			this.Dispatcher.BeginInvoke(new Action<UserInfo>(x =>
			{
				if (Model?.TouchMode == DocumentViewTouchMode.SnapshotMode
					&& ((string.IsNullOrEmpty(x.AccountId)) || (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)))
				{
					SetTouchMode(_preferredViewMode);
				}
			}), newUserInfo);

		}

		/// <summary>
		/// Runs after each layout pass until the template part named SeparatorBorder exists,
		/// collapses it, then unsubscribes so the search stops after its first success.
		/// </summary>
		void LastGroup_LayoutUpdated(object sender, EventArgs e)
		{
			Border border =
				LastGroup.ChildrenOfType<Border>().FirstOrDefault(b => b.Name == "SeparatorBorder");
			if (border != null)
			{
				border.Visibility = Visibility.Collapsed;
				LastGroup.LayoutUpdated -= LastGroup_LayoutUpdated;
			}
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
		}

		/// <summary>
		/// When a PdfDocumentViewModel arrives, every sidebar shares it as DataContext and the
		/// delete-on-close flag recorded earlier by DeleteFileOnClose is copied onto it; a
		/// DataContext that is not a model only unsubscribes from user-info changes.
		/// </summary>
		void MainWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (Model != null)
			{
				Model.PropertyChanged += Model_PropertyChanged;
				OutlineViewSideBar.DataContext = DataContext;
				CommentsViewSideBar.DataContext = DataContext;
				PagesViewSideBar.DataContext = DataContext;
				PageObjectPropertiesSideBar.DataContext = DataContext;
				DigitalSignaturesSideBar.DataContext = DataContext;
				Model.DeleteFileOnClose = _deleteFileOnClose;
				BrivoVia.Instance.UserInfoChanged += Instance_UserInfoChanged;
			}
			else
			{
				BrivoVia.Instance.UserInfoChanged -= Instance_UserInfoChanged;
			}
		}

		/// <summary>
		/// A document change moves focus to the view; a zoom change during stamp insertion rescales
		/// the preview, e.g. Zoom 150 calls SetScale(1.5).
		/// </summary>
		void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == PdfDocumentViewModel.DocumentPropertyName)
			{
				OnDocumnetChanged();
			}
			else if (e.PropertyName == PdfDocumentViewModel.ZoomPropertyName)
			{
				if (DocumentView.IsInsertingAnnotation)
				{
					var handler = _touchHander as InsertStampTouchHandler;
					if (handler != null)
						handler.SetScale(Model.Zoom / 100);
				}
			}
		}

		/// <summary>
		/// Null whenever DataContext is not a PdfDocumentViewModel.
		/// </summary>
		internal PdfDocumentViewModel Model => DataContext as PdfDocumentViewModel;

		private void OnPdfAction(object sender, ActionEventArgs args)
		{
			ExecuteAction(args.Action);
		}

		/// <summary>
		/// Dispatches by action type: URI actions open externally, GoTo navigates inside the
		/// document, GoToRemote opens another local file, and named actions move between pages.
		/// </summary>
		private void ExecuteAction(PDF.Action action)
		{
			try
			{
				if (action is ActionURI)
				{
					MiraLor.Utils.UriUtils.Open(((ActionURI)action).URI, false);
					return;
				}

				if (action is ActionGoTo)
				{
					Destination dest = ((ActionGoTo)action).Destination;
					DocumentView.GoTo(dest);
					return;
				}

				// The remote path is resolved against the current document's URI, so a relative
				// path such as b.pdf names b.pdf in the current document's folder; if no URI can
				// be formed, nothing opens.
				if (action is ActionGoToRemote)
				{
					var path = ((ActionGoToRemote)action).Path;
					Uri destination;

					if (Uri.TryCreate(MiraLor.Utils.UriUtils.CurrentDocumentUri, path, out destination))
					{
						OpenOrRecoverLocalFile(destination.LocalPath, true);
					}

					return;
				}

				if (action is ActionNamed)
				{
					ActionName name = ((ActionNamed)action).Name;

					// Only the four page-movement names are handled; every other name is ignored.
					switch (name)
					{
						case ActionName.NextPage:
							DocumentView.ScrollToNextPage();
							break;
						case ActionName.PrevPage:
							DocumentView.ScrollToPreviousPage();
							break;
						case ActionName.FirstPage:
							DocumentView.ScrollToPage(0);
							break;
						case ActionName.LastPage:
							// With 12 pages, LastPage scrolls to index 11.
							DocumentView.ScrollToPage(DocumentView.Pages.Count - 1);
							break;
						default:
							break;
					}
				}
			}
			catch (PDF.Error)
			{
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
		}

		/// <summary>
		/// An int parameter is used directly as the zero-based index; a string is trimmed and
		/// turned into an index, and any other parameter type leaves the command without effect.
		/// </summary>
		private void OnGoToPage(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			int index;

			string label;

			if (e.Parameter is int)
			{
				index = (int)(e.Parameter);
				label = index.ToString();
			}
			else if (e.Parameter is string)
			{
				label = ((string)e.Parameter).Trim();
				index = -1;

				// With logical numbering the label is looked up among page labels, and a failed
				// lookup leaves index at -1; otherwise the text is a one-based number, so "5"
				// gives index 4.
				if (Model.PdfFileMenuSettingsViewModel.UseLogicalPageNumbers)
				{
					try
					{
						index = Model.Document.Pages.GetPageNumber(label);
					}
					catch (Exception) { }
				}
				else
				{
					int pageNr;

					if (int.TryParse(label, out pageNr))
					{
						index = pageNr - 1;
					}
				}
			}
			else
			{
				return;
			}

			// An out-of-range index shows the localized error with the label cut to 80 characters,
			// then FireCurrentPageChangedEvent lets the page box display the real current page
			// again.
			if (index < 0 || index >= DocumentView.Pages.Count)
			{
				string format = LocalizersRegistry.Localize("InvalidPageNumberMessage");

				if (label.Length > 80)
				{
					label = label.Substring(0, 80);
				}

				GaldeTix.Show(string.Format(format, label));
				Model.FireCurrentPageChangedEvent();
				return;
			}

			// A page that has not been loaded yet is only scrolled to, since no transform can be
			// computed for it.
			if (Model.Document.Pages[index] == null)
			{
				DocumentView.ScrollToPage(index);
				return;
			}

			PDF.Page page = Model.Document.Pages[index];
			// Inverting the content-to-display mapping and converting the display origin (0, 0)
			// gives the content-space point drawn at the page's top-left corner; the XYZ
			// destination targets that point and passes null as its zoom argument.
			PDF.Matrix m = page.MakeTransformMappingContentToRect(0f, 0f, page.Width, page.Height);
			m.Invert();
			PDF.Point p = m.ConvertPoint(new PDF.Point(0f, 0f));
			Destination dest = Destination.CreateXYZ(page.Id, p.x, p.y, null);
			DocumentView.GoTo(dest);
		}

		/// <summary>
		/// Returns Model.Document, or null when there is none; Model itself must be set, since it
		/// is dereferenced without a check.
		/// </summary>
		private PDF.Controls.PagedDocument Document
		{
			get
			{
				if (Model.Document == null)
				{
					return null;
				}

				return Model.Document;
			}
		}

		/// <summary>
		/// CurrentPage is zero-based: with 10 pages and CurrentPage 9, 10 &gt; 10 is false, so
		/// NextPage is disabled on the last page.
		/// </summary>
		private void CanExecuteNextPage(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Document != null && Document.Pages.Count > (Model.CurrentPage + 1);
		}

		private void OnNextPage(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			DocumentView.ScrollToNextPage();
			e.Handled = true;
		}

		private void OnPreviousPage(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			DocumentView.ScrollToPreviousPage();
			e.Handled = true;
		}

		private void OnLastPage(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			DocumentView.ScrollToPage(DocumentView.Pages.Count - 1);
			e.Handled = true;
		}

		private void OnFirstPage(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			DocumentView.ScrollToPage(0);
			e.Handled = true;
		}

		private void CanExecutePreviousPage(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
		{
			// Disabled on the first page, where CurrentPage is 0.
			e.CanExecute = Document != null && Model.CurrentPage > 0;
		}

		/// <summary>
		/// Focusing the view after a new document arrives lets the single-key shortcuts in
		/// OnKeyDown work, since they require keyboard focus inside DocumentView.
		/// </summary>
		void OnDocumnetChanged()
		{
			if (Document == null)
			{
				return;
			}

			DocumentView.Focus();
		}

		/// <summary>
		/// A double click on a file attachment opens the file. A double click on any markup other
		/// than free text shows its popout; a single click shows it only while the comments panel
		/// is collapsed and the note is a text annotation or has contents. Signature widgets show
		/// details when signed and start signing when not.
		/// </summary>
		void OnAnnotationClicked(object sender, AnnotationViewEventArgs args)
		{
			// DoubleClickTime is in milliseconds, e.g. with 500, clicks 400 ms apart on the same
			// view count as a double click while 600 ms apart do not.
			bool doubleClick = (args.View).GetHashCode() == _lastHashCode
				&& (DateTime.Now - _lastAnnotationClickTime).TotalMilliseconds <= System.Windows.Forms.SystemInformation.DoubleClickTime;

			_lastAnnotationClickTime = DateTime.Now;
			_lastHashCode = (args.View).GetHashCode();

			FileAttachmentView attachmentView = args.View as FileAttachmentView;

			if (doubleClick && attachmentView != null)
			{
				OpenAttachedFile(attachmentView);
			}
			else if (args.View is MarkupAnnotationView && args.View.AnnotationType!=typeof(FreeTextAnnotation))
			{
				if (doubleClick)
				{
					ShowPopout((MarkupAnnotationView)args.View);
				}
				else if (!Model.IsCommentsViewExpanded) //Enter the edit mode if only if the comments panel is not expanded
				{
					if (args.View.AnnotationType == typeof(TextAnnotation) || args.View.AnnotationContents.Length > 0)
					{
						ShowPopout((MarkupAnnotationView)args.View);
					}
				}
			}
			else if (args.View is SignatureWidget)
			{
				var widget = (SignatureWidget)args.View;
				var signature = widget.Signature;

				if (signature != null)
				{
					SignatureDetailsDialog.ShowDialog(signature);
				}
				else
				{
					Sign(widget);
				}
			}
		}

		/// <summary>
		/// The popout is read-only whenever the annotation view is.
		/// </summary>
		private void ShowPopout(MarkupAnnotationView view)
		{
			var popout = new AnnotationPopout();
			popout.Contents.IsReadOnly = view.IsReadOnly;
			DocumentView.ShowPopout(view, popout);
		}

		/// <summary>
		/// Over an annotation the open popout is closed and the annotation gets focus unless
		/// locked; elsewhere the popup position is remembered for Immediately-mode insertion only
		/// if an object can be inserted at the cursor.
		/// </summary>
		void OnPageViewContextPopupOpening(object sender, ContextPopupEventArgs e)
		{
			AnnotationView view = e.OriginalSource as AnnotationView;

			if (view != null)
			{
				DocumentView.ClosePopout();

				if (!view.IsAnnotationLocked)
				{
					view.Focus();
				}
			}
			else if (DocumentView.CanInsertObjectAtPoint(new Point(e.CursorLeft, e.CursorTop)))
			{
				_annotationInsertPoint = e.PopupPosition;
			}
			else
			{
				_annotationInsertPoint = null;
			}
		}

		/// <summary>
		/// A parameter that is not an InsertAnnotationMode is treated as Undefined, which only
		/// applies the general checks.
		/// </summary>
		void CanInsertAnnotation(object sender, CanExecuteRoutedEventArgs e)
		{
			InsertAnnotationMode mode = InsertAnnotationMode.Undefined;
			if (e.Parameter is InsertAnnotationMode)
			{
				mode = (InsertAnnotationMode)e.Parameter;
			}

			e.CanExecute = CanInsertAnnotation(mode);
			e.Handled = true;
		}

		/// <summary>
		/// Every insertion needs a document, no running task or view operation, and the
		/// CommentOrFillForm permission; Immediately also needs a remembered insertion point, and
		/// EmbedInPage needs ModifyContents plus a document with an empty form.
		/// </summary>
		public bool CanInsertAnnotation(InsertAnnotationMode mode)
		{
			if (HasRunningTask || Document == null || DocumentView.HasOperationInProgress || (Document.Permissions & PDF.Permissions.CommentOrFillForm) == 0)
			{
				return false;
			}

			if ((mode & InsertAnnotationMode.Immediately) != 0 && _annotationInsertPoint == null)
			{
				return false;
			}

			if ((mode & InsertAnnotationMode.EmbedInPage) != 0)
			{
				if ((Document.Permissions & PDF.Permissions.ModifyContents) == 0)
				{
					return false;
				}

				if (!Document.IsFormEmpty)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// LastUsedDrawCommandId records which drawing tool was used most recently.
		/// </summary>
		void OnInsertSquare(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			Model.LastUsedDrawCommandId = "DrawRectangle";
			InsertAnnotation<SquareAnnotation>();
		}

		void OnInsertCircle(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			Model.LastUsedDrawCommandId = "DrawEllipse";
			InsertAnnotation<CircleAnnotation>();
		}

		/// <summary>
		/// With no mode parameter all resize modes are allowed; with one, EmbedInPage carries over
		/// and resize modes are added only without Repeat, e.g. EmbedInPage|Repeat yields just
		/// EmbedInPage.
		/// </summary>
		void OnInsertFreeText(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			var mode = AnnotationInsertionFlags.None;
			if (e.Parameter is InsertAnnotationMode)
			{
				var insertionMode = (InsertAnnotationMode)e.Parameter;
				if ((insertionMode & InsertAnnotationMode.EmbedInPage) != 0)
				{
					mode |= AnnotationInsertionFlags.EmbedInPage;
				}

				if ((insertionMode & InsertAnnotationMode.Repeat) == 0)
				{
					mode |= AnnotationInsertionFlags.AllResizeModes;
				}
			}
			else
			{
				mode = AnnotationInsertionFlags.AllResizeModes;
			}

			_freeTextType = FreeTextType.Text;
			InsertAnnotation<FreeTextAnnotation>(mode);
		}

		void OnInsertNote(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			var mode = InsertAnnotationMode.Undefined;
			if (e.Parameter is InsertAnnotationMode)
			{
				mode = (InsertAnnotationMode)e.Parameter;
			}

			// Only exactly Immediately inserts at the remembered point; .Value relies on
			// CanInsertAnnotation having refused this mode while the point was null. Every other
			// mode starts interactive placement.
			if (mode == InsertAnnotationMode.Immediately)
			{
				InsertAnnotation<TextAnnotation>(_annotationInsertPoint.Value);
			}
			else
			{
				InsertAnnotation<TextAnnotation>(AnnotationInsertionFlags.AllResizeModes);
			}
		}

		void OnInsertLine(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			Model.LastUsedDrawCommandId = "DrawLine";
			InsertAnnotation<LineAnnotation>(AnnotationInsertionFlags.AllResizeModes);
		}

		/// <summary>
		/// Markup views start with the generic toolbar and markup menu, and the first matching
		/// branch replaces one or both. Text and combo widgets get the widget menu, signature
		/// widgets get the signed or unsigned menu, and any other widget has its context popup
		/// disabled.
		/// </summary>
		private void BindAnnotationContextViews(AnnotationView view)
		{
			if (view is MarkupAnnotationView)
			{
				ContextPopupToolbar toolbar = (ContextPopupToolbar)FindResource(AnnotationEditorToolbarResourceKey);
				RadContextMenu menu = (RadContextMenu)FindResource(MarkupEditorMenuResourceKey);

				if (view is LineAnnotationView)
				{
					toolbar = (ContextPopupToolbar)FindResource(LineEditorToolbarResourceKey);
				}
				else if (view is ShapeAnnotationView)
				{
					toolbar = (ContextPopupToolbar)FindResource(ShapeEditorToolbarResourceKey);
				}
				else if (view is FreeTextEditor)
				{
					menu = (RadContextMenu)FindResource(FreeTextEditorMenuResourceKey);
					toolbar = (ContextPopupToolbar)FindResource(FreeTextEditorToolbarResourceKey);
				}
				else if (view is StampEditor)
				{
					toolbar = (ContextPopupToolbar)FindResource(StampEditorToolbarResourceKey);
				}
				else if (view is FileAttachmentView)
				{
					menu = (RadContextMenu)FindResource(FileAttachEditorContextMenu);
				}
				else if (view.AnnotationType == typeof(InkAnnotation))
				{
					toolbar = (ContextPopupToolbar)FindResource(InkEditorToolbarResourceKey);
				}
				else if (view.AnnotationType == typeof(HighlightAnnotation))
				{
					menu = (RadContextMenu)FindResource(HighlightEditorMenuResourceKey);
				}

				ContextPopupService.SetContextToolBar(view, toolbar);
				ContextPopupService.SetContextMenu(view, menu);
			}
			else if (view is WidgetView)
			{
				if (view is TextWidget || view is ComboWidget)
				{
					RadContextMenu contextMenu = (RadContextMenu)FindResource(WidgetMenuResourceKey);
					ContextPopupService.SetContextMenu(view, contextMenu);
				}
				else if (view is SignatureWidget)
				{
					// The menu depends on whether the widget already carries a signature; Sign
					// calls this method again after a successful save so the signed menu takes
					// over.
					if ((view as SignatureWidget).Signature == null)
					{
						RadContextMenu contextMenu = (RadContextMenu)FindResource(DigitalSignatureUnsignedMenuResourceKey);
						ContextPopupService.SetContextMenu(view, contextMenu);
					}
					else
					{
						RadContextMenu contextMenu = (RadContextMenu)FindResource(DigitalSignatureSignedMenuResourceKey);
						ContextPopupService.SetContextMenu(view, contextMenu);
					}
				}
				else
				{
					ContextPopupService.SetIsEnabled(view, false);
				}
			}
		}

		/// <summary>
		/// Keeps Model.HighlightColor equal to the colour picked in a highlight editor, so later
		/// highlights reuse it.
		/// </summary>
		void OnHighlightPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == AnnotationEditorViewModel.ColorPropertyName)
			{
				Model.HighlightColor = ((AnnotationEditorViewModel)sender).Color;
			}

		}

		/// <summary>
		/// Pending edits are requested to be saved into the document, and its modified state is
		/// copied to the model before base.OnClosing runs.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (Document != null)
			{
				Document.RequestSaveChanges(); 
				Model.IsModified = Document.IsModified;
			}

			base.OnClosing(e);
		}
		
		void CanUndo(object sender, CanExecuteRoutedEventArgs args)
		{
			args.Handled = true;
			args.CanExecute = Document != null && !HasRunningTask && Document.CanUndo;
		}
		
		void CanRedo(object sender, CanExecuteRoutedEventArgs args)
		{
			args.Handled = true;
			// Redo is also disabled while an annotation editor is active.
			args.CanExecute = Document != null && !HasRunningTask && DocumentView.ActiveAnnotationView == null && Document.CanRedo;
		}

		void OnUndo(object sender, ExecutedRoutedEventArgs args)
		{
			args.Handled = true;

			try
			{
				// The active editor is closed and the cursor refreshed before undoing; errors go
				// to App.HandleError instead of leaving the command handler.
				DocumentView.CloseActiveEditor();
				UpdateCursor();
				Document.Undo();
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
		}

		void OnRedo(object sender, ExecutedRoutedEventArgs args)
		{
			args.Handled = true;

			try
			{
				Document.Redo();
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
		}

		private void CanExecuteDocumentCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Document != null;
			e.Handled = true;
		}

		private void CanExtractDocument(object sender, CanExecuteRoutedEventArgs e)
		{
			// Extraction-style commands require the ExtractAsAccessible permission bit.
			e.CanExecute = Document != null && ((Document.Permissions & PDF.Permissions.ExtractAsAccessible) != 0);
			e.Handled = true;
		}

		private void CanActivateSnapshotMode(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Document != null && ((Document.Permissions & PDF.Permissions.ExtractAsAccessible) != 0);
			e.Handled = true;
		}
		
		/// <summary>
		/// The parameter is cast to DocumentViewTouchMode without a type check. Snapshot mode also
		/// requires that no save is in progress and that ModifyContents is granted.
		/// </summary>
		private void CanSetTouchMode(object sender, CanExecuteRoutedEventArgs e)
		{
			DocumentViewTouchMode mode = (DocumentViewTouchMode)(e.Parameter);        

			if (Document != null)
			{
				if (mode != DocumentViewTouchMode.SnapshotMode)
				{
					e.CanExecute = true;
				}
				else
				{
					e.CanExecute = !Document.IsSaveInProgress && ((Document.Permissions & PDF.Permissions.ModifyContents) == PDF.Permissions.ModifyContents);
				}
			}
			else
			{
				e.CanExecute = false;
			}
			e.Handled = true;
		}

		/// <summary>
		/// The typed text is parsed with the UI culture, focus is moved off the combo box, values
		/// of zero or less are rejected, and the model zoom becomes a view scale clamped to the
		/// view's range before SetScale stores it; any parse or conversion error leaves the zoom
		/// unchanged.
		/// </summary>
		void OnZoom(object sender, ExecutedRoutedEventArgs args)
		{
			args.Handled = true;
			ZoomPercentageConverter converter = new ZoomPercentageConverter();
			string zoom = ZoomLevelComboBox.Text;
			ZoomLevelComboBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));

			try
			{
				var factor = (double)converter.ConvertBack(zoom, typeof(double), null, System.Globalization.CultureInfo.CurrentUICulture);

				if (factor <= 0)
				{
					throw new ArgumentOutOfRangeException();
				}

				double s = (double)ModelToPdfZoomConverter.Converter.Convert(factor, typeof(double), null, null);

				if (s < DocumentView.MinContentScale)
				{
					s = DocumentView.MinContentScale;
				}

				if (s > DocumentView.MaxContentScale)
				{
					s = DocumentView.MaxContentScale;
				}

				SetScale(s);
			}
			catch (Exception)
			{
			}
		}

		void OnFitWidth(object sender, ExecutedRoutedEventArgs e)
		{
			DocumentView.FitWidth();
		}

		void OnFitPage(object sender, ExecutedRoutedEventArgs e)
		{
			DocumentView.FitPage();
		}

		/// <summary>
		/// Converts a view scale back into model zoom units before storing it, the reverse of the
		/// conversion used in OnZoom.
		/// </summary>
		void SetScale(double scale)
		{
			scale = (double)ModelToPdfZoomConverter.Converter.ConvertBack(scale, typeof(double), null, null);
			Model.Zoom = scale;
		}

		/// <summary>
		/// The fit items set the scale from the view's fit values and reload the combo text from
		/// the model; any other choice pushes the combo text into the model through its binding.
		/// </summary>
		void OnZoomLevelChanged(object sender, SelectionChangedEventArgs e)
		{
			if (ZoomLevelComboBox.SelectedItem == FitWidthItem)
			{
				SetScale(DocumentView.FitPageWidthContentScale);
				ZoomLevelComboBox.GetBindingExpression(RadComboBox.TextProperty).UpdateTarget();
			}
			else if (ZoomLevelComboBox.SelectedItem == FitPageItem)
			{
				SetScale(DocumentView.FitPageContentScale);
				ZoomLevelComboBox.GetBindingExpression(RadComboBox.TextProperty).UpdateTarget();
				DocumentView.FitPage();
			}
			else
			{
				ZoomLevelComboBox.GetBindingExpression(RadComboBox.TextProperty).UpdateSource();
			}
		}

		/// <summary>
		/// Columns picks one or two pages side by side; single-page modes fit the whole page,
		/// continuous modes fit the width.
		/// </summary>
		void OnSetViewMode(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;

			switch ((ViewMode)e.Parameter)
			{
				case ViewMode.SinglePage:
					Model.Columns = 1;
					Model.PageScrollMode = PageScrollMode.SinglePage;
					DocumentView.FitPage();
					break;
				case ViewMode.Continuous:
					Model.Columns = 1;
					Model.PageScrollMode = PageScrollMode.Continuous;
					DocumentView.FitWidth();
					break;
				case ViewMode.TwoPages:
					Model.Columns = 2;
					Model.PageScrollMode = PageScrollMode.SinglePage;
					DocumentView.FitPage();
					break;
				case ViewMode.TwoPagesContinuous:
					Model.Columns = 2;
					Model.PageScrollMode = PageScrollMode.Continuous;
					DocumentView.FitWidth();
					break;
				default:
					break;
			}
		}
		
		void OnResetZoom(object sender, ExecutedRoutedEventArgs e)
		{
			// Model zoom is a percentage elsewhere divided by 100 to get a scale, so 100 means
			// factor 1.
			Model.Zoom = 100;
		}

		/// <summary>
		/// Leaves CanExecute false and the event unhandled unless there is a text selection and
		/// CommentOrFillForm is granted, so routing can continue to other bindings; it returns
		/// early while a task or view operation runs.
		/// </summary>
		void CanInsertTextMarkup(object sender, CanExecuteRoutedEventArgs e)
		{
			if (HasRunningTask || DocumentView.HasOperationInProgress)
			{
				return;
			}

			if (DocumentView.HasSelection && (Document.Permissions & PDF.Permissions.CommentOrFillForm) != 0)
			{
				e.CanExecute = true;
				e.Handled = true;
			}
		}

		void OnHighlight(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			// The colour comes from the stored highlight defaults, falling back to yellow; the
			// markup task is registered so other commands stay disabled while it runs.
			System.Windows.Media.Color color1 = AnnotationEditorViewModel.GetDefultPropery<System.Windows.Media.Color>(AnnotationEditorType.Highlight, AnnotationEditorViewModel.ColorPropertyName, Colors.Yellow);
			SetRunningTask(DocumentView.HighlightSelection(color1, Model.CurrentAuthor));
		}

		void OnUnderline(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			// Underline and strikeout read the generic editor's stored colour, falling back to
			// black.
			System.Windows.Media.Color color1 = AnnotationEditorViewModel.GetDefultPropery<System.Windows.Media.Color>(AnnotationEditorType.Generic, AnnotationEditorViewModel.ColorPropertyName, Colors.Black);
			SetRunningTask(DocumentView.UnderlineSelection(color1, Model.CurrentAuthor));
		}

		void OnStrikeout(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			
			System.Windows.Media.Color color1 = AnnotationEditorViewModel.GetDefultPropery<System.Windows.Media.Color>(AnnotationEditorType.Generic, AnnotationEditorViewModel.ColorPropertyName, Colors.Black);
			SetRunningTask(DocumentView.StrikeoutSelection(color1, Model.CurrentAuthor));
		}

		void OnShowMarkupPopout(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			MarkupAnnotationView markupView = DocumentView.ActiveAnnotationView as MarkupAnnotationView;
			ShowPopout(markupView);
		}

		/// <summary>
		/// Saves the active editor's properties as defaults, mirrors a highlight colour into the
		/// model, and refreshes any pending stamp preview so it picks up the new look.
		/// </summary>
		void OnStoreDefaultProperties(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			MarkupAnnotationView markupView = DocumentView.ActiveAnnotationView as MarkupAnnotationView;
			AnnotationEditorViewModel viewModel = markupView.DataContext as AnnotationEditorViewModel;

			if (viewModel != null)
			{
				viewModel.StoreDefaultProperties();
			}

			if (markupView.AnnotationType == typeof(HighlightAnnotation))
			{
				Model.HighlightColor = viewModel.Color;
			}

			UpdateStampHandler();
		}

		/// <summary>
		/// Only one find dialog may exist; _searching blocks a second one until the dialog's
		/// Closing handler clears it and re-activates this window.
		/// </summary>
		void OnFind(object sender, ExecutedRoutedEventArgs e)
		{
			if (_searching)
			{
				return;
			}

			Window window = new FindDialog(DocumentView);
			window.Owner = this;
			window.ShowInTaskbar = false;
			window.Show();
			window.Closing += OnFindDialogClosing;
			_searching = true;
		}

		private void CanExecuteSearch(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Document != null && !_searching;
			e.Handled = true;
		}

		void OnFindDialogClosing(object sender, EventArgs e)
		{
			_searching = false;
			Activate();
		}

		/// <summary>
		/// Inserts the annotation at the given point without interactive placement and gives the
		/// new editor keyboard focus.
		/// </summary>
		void InsertAnnotation<T>(Point point, bool embedInPage = false) where T : MarkupAnnotation
		{
			DocumentView.InsertAnnotation<T>(point, false).Focus();
		}

		/// <summary>
		/// Returns to the preferred touch mode first, which removes any input layer, then picks the
		/// cursor by annotation type. Stamps hide the system cursor and draw their own preview
		/// through an InsertStampTouchHandler; if that handler cannot be created the FreeDraw
		/// cursor is used instead.
		/// </summary>
		void InsertAnnotation<T>(AnnotationInsertionFlags mode =
			(AnnotationInsertionFlags.AllResizeModes)) where T : MarkupAnnotation
		{
			SetTouchMode(_preferredViewMode);
			Cursor cursor = null;

			if (typeof(T).IsEquivalentTo(typeof(FreeTextAnnotation)))
			{
				cursor = CursorUtils.EnsureCursor(ref _insertTextBoxCursor, "InsertTextBox.cur");
			}
			else if (typeof(T).IsEquivalentTo(typeof(TextAnnotation)))
			{
				cursor = CursorUtils.EnsureCursor(ref _insertNoteCursor, "InsertNote.cur");
			}
			else if (typeof(T).IsEquivalentTo(typeof(FileAttachmentAnnotation)))
			{
				cursor = CursorUtils.EnsureCursor(ref _insertAttachmentCursor, "PinCursor.cur");
			}
			else if (typeof(T).IsEquivalentTo(typeof(StampAnnotation)))
			{
				cursor = System.Windows.Input.Cursors.None;
				// The Close subscription lets OnMorkupBoundingBoxeEditorClose detach the stamp
				// preview and clear the model's insertion flag when placement ends.
				DocumentView.InsertAnnotation<T>(cursor, mode).Close += OnMorkupBoundingBoxeEditorClose;
				UpdateCursor();

				try
				{
					CreateStampTouchHandler(mode);
				}
				catch (Exception ex)
				{
					Log.WriteDebug("INSERT_STAMP", ex.Message);
					cursor = PDF.Controls.Cursors.FreeDraw;
					DocumentView.Cursor = cursor;
				}

				return;
			}
			else
			{
				cursor = PDF.Controls.Cursors.FreeDraw;
			}

			DocumentView.InsertAnnotation<T>(cursor, mode).Close += OnMorkupBoundingBoxeEditorClose;
			UpdateCursor();
		}

		/// <summary>
		/// Unsubscribes itself so each editor is cleaned up once, detaches a stamp preview layer if
		/// present, and marks insertion as finished in the model.
		/// </summary>
		void OnMorkupBoundingBoxeEditorClose(object sender, EventArgs e)
		{
			(sender as MarkupBoundingBoxEditor).Close -= OnMorkupBoundingBoxeEditorClose;
			var stampHandler = _touchHander as InsertStampTouchHandler;
			if (stampHandler != null)
			{
				stampHandler.Detach();
				_touchHander = null;
			}

			Model.IsInsertingAnnotation = false;
		}

		/// <summary>
		/// Stamp size is scaled by zoom and display DPI relative to 96, e.g. a 100×50 stamp at Zoom
		/// 150 and DPI 144 becomes 100×1.5×1.5 = 225 by 112.5; returns null when no stamp is
		/// selected.
		/// </summary>
		Cursor CreateStampCursor()
		{
			int dpi = PDF.Controls.PageFragment.DisplayDpi;

			if (CustomStamp != null)
			{
				var host = new DrawingHost()
				{
					Drawing = SignatureViewModel.UpdateDrawingCursor(CustomStamp.Drawing),
					Strech = true
				};

				Size size;
				// A custom stamp uses its remembered default size if one was saved, otherwise the
				// drawing's own bounds.
				if (!StampEditorViewModel.GetStampDefaultSize(CustomStamp.Id, out size))
				{
					size = host.Drawing.Bounds.Size;
				}

				size.Width *= Model.Zoom / 100 * dpi / 96;
				size.Height *= Model.Zoom / 100 * dpi / 96;
				return CursorUtils.CreateCursor(host, size);
			}
			else if (StampName != null)
			{
				var host = new DrawingHost()
				{
					Drawing = RubberStampFactory.Create(StampName),
					Strech = true
				};

				double width = host.Drawing.Bounds.Width * Model.Zoom / 100 * dpi / 96;
				double height = host.Drawing.Bounds.Height * Model.Zoom / 100 * dpi / 96;
				return CursorUtils.CreateCursor(host, new Size(width, height));
			}

			return null;
		}

		/// <summary>
		/// Does nothing without a stamp preview handler; otherwise hands it the selected drawing,
		/// its size (saved default or natural bounds) and the zoom factor, e.g. Zoom 200 passes 2.
		/// </summary>
		void UpdateStampHandler()
		{
			var handler = _touchHander as InsertStampTouchHandler;
			if (handler == null)
				return;

			System.Windows.Media.Drawing drawing = null;
			Size size;

			
			if (CustomStamp != null)
			{
				drawing = SignatureViewModel.UpdateDrawingCursor(CustomStamp.Drawing);

				if (!StampEditorViewModel.GetStampDefaultSize(CustomStamp.Id, out size))
				{
					size = drawing.Bounds.Size;
				}
			}
			else
			{
				drawing = RubberStampFactory.Create(StampName);
				size = drawing.Bounds.Size;
			}

			handler.SetStamp(drawing, size, (Model.Zoom / 100));
		}

		/// <summary>
		/// Any existing layer is removed before the new preview handler is attached, keeping at
		/// most one layer; the drawing is set right after attaching.
		/// </summary>
		void CreateStampTouchHandler(AnnotationInsertionFlags mode)
		{
			if (_touchHander != null)
			{
				DocumentView.RemoveLayer(_touchHander);
				_touchHander = null;
			}

			var handler = InsertStampTouchHandler.Create(DocumentView, mode);
			_touchHander = handler;
			handler.Attach();
			UpdateStampHandler();
		}

		/// <summary>
		/// The comments list passes a Comment; its page id is turned into a page number before the
		/// annotation is opened for editing, and lookup errors are reported.
		/// </summary>
		void OnEditComment(object sender, ExecutedRoutedEventArgs e)
		{
			PDF.Controls.Collections.Comment comment = e.Parameter as PDF.Controls.Collections.Comment;

			if (comment == null)
			{
				return;
			}

			try
			{
				int page = Document.GetPageNumber(comment.PageId);
				DocumentView.EditAnnotation(page, comment.AnnotationId);
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
		}

		void OnInsertFreeDraw(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			Model.LastUsedDrawCommandId = "FreeDraw";
			// Free drawing always uses DrawFreeCurves; EmbedInPage is added only when the
			// parameter asks for it.
			var mode = AnnotationInsertionFlags.DrawFreeCurves;

			if (e.Parameter is InsertAnnotationMode)
			{
				var insertionMode = (InsertAnnotationMode)e.Parameter;
				if ((insertionMode & InsertAnnotationMode.EmbedInPage) == InsertAnnotationMode.EmbedInPage)
				{
					mode |= AnnotationInsertionFlags.EmbedInPage;
				}
			}

			InsertAnnotation<InkAnnotation>(mode);
		}

		void OnSelectionChanged(object sender, EventArgs e)
		{
			UpdateDocumentviewContextMenu();
		}

		/// <summary>
		/// Priority: snapshot mode gets the page-contents menu, then a text selection gets the
		/// selection menu, otherwise the general view menu; it runs on selection changes and after
		/// every touch-mode change.
		/// </summary>
		void UpdateDocumentviewContextMenu()
		{
			if (DocumentView.TouchMode == DocumentViewTouchMode.SnapshotMode)
			{
				ContextPopupService.SetContextMenu(DocumentView, (RadContextMenu)FindResource(PageContentsEditorContextMenu));
				return;
			}
			else if (DocumentView.HasSelection)
			{
				ContextPopupService.SetContextMenu(DocumentView, (RadContextMenu)FindResource(TextSelectionContextMenu));
				return;
			}

			ContextPopupService.SetContextMenu(DocumentView,
				(RadContextMenu)FindResource(DocumentViewContextMenu));
		}

		/// <summary>
		/// Sets the static pens and handle drawings used by every ElementSelection, from
		/// application brushes and the Thumb_Size resource.
		/// </summary>
		private void InitializeEditingElements()
		{
			Brush fillBrush = (Brush)Application.Current.FindResource("ShapeEditFrameFillColor");
			Brush strokeBrush = (Brush)Application.Current.FindResource("ShapeEditFrameStrokeColor");
			Brush cornerBrush = (Brush)Application.Current.FindResource("ShapeEditResizerBorderColor");

			double resizerBorderRadius = ((double)Application.Current.FindResource("Thumb_Size")) / 2;
			const double lineWidth = 1;
			const double cornerWidth = 1;
			// The outer ring is one corner width larger than the filled dot, e.g. Thumb_Size 10
			// gives a dot of radius 5 inside a ring of radius 6.
			double hotAreaWidth = resizerBorderRadius + cornerWidth;

			ElementSelection.PrimaryPen = new Pen(fillBrush, lineWidth);
			ElementSelection.SecondaryPen = new Pen(strokeBrush, lineWidth);
			ElementSelection.HighlightPen = new Pen(fillBrush, lineWidth);
			EllipseGeometry l_fill = new EllipseGeometry(new Point(0, 0), resizerBorderRadius, resizerBorderRadius);
			EllipseGeometry l_stroke = new EllipseGeometry(new Point(0, 0), hotAreaWidth, hotAreaWidth);

			ElementSelection.ResizingHandle = new DrawingGroup
			{
				Children =
				{
					new GeometryDrawing(null, new Pen(cornerBrush, cornerWidth), l_stroke),
					new GeometryDrawing(fillBrush, new Pen(strokeBrush, 2), l_fill)
				}
			};

			ImageSource source = DpiAwareImageTools.LoadImage("RotationHandle", "png");
			ElementSelection.RotationHandle = new ImageDrawing(source, new Rect(0, 0, source.Width, source.Height));
			// The rotation cursor is loaded into a local and published through
			// PDF.Controls.Cursors.Rotation.
			Cursor  rotationCursor = null;
			CursorUtils.EnsureCursor(ref rotationCursor, "RotationHandle.cur");
			PDF.Controls.Cursors.Rotation = rotationCursor;
		}

		/// <summary>
		/// Password-protected documents are refused. The target name is the current file's name
		/// with the format as extension; an unmodified document is converted from its local file,
		/// while a modified one is first saved to copy.pdf in TempDir, and that copy is deleted
		/// after conversion or after a failed save.
		/// </summary>
		void ExportDocument(string format, string exportDialogTitle)
		{
			if (Document.IsPasswordRequired)
			{
				GaldeTix.Show(LocalizersRegistry.Localize("ProtectedPDFExportIsNotSupported"), exportDialogTitle, GaldeTixButton.OK, GaldeTixImage.Information);
				return;
			}

			SaveFileDialog dlg = new SaveFileDialog();
			dlg.FileName = Path.GetFileNameWithoutExtension(App.ActivePdfDocumentViewModel.CurrentFile.FileName) + "." + format;
			dlg.Filter = LocalizersRegistry.Localize("SaveFileDialogFilter" + format.ToUpper());

			if (dlg.ShowDialog() == true)
			{
				string targetPath = dlg.FileName;
				PdfConverter converter = new PdfConverter();
				string srcPath = Model.LocalFilePath;

				if (Model.IsModified)
				{
					srcPath = Model.TempDir + @"\copy.pdf";
					var soptask = Document.SaveCopy(srcPath, CancellationToken.None);
					// The continuation runs on the UI synchronization context, because Convert
					// shows a dialog.
					var task = soptask.ContinueWith(t =>
					{
						if (t.IsFaulted)
						{
							App.HandleError(t.Exception, true);
							File.Delete(srcPath);
						}
						else
						{
							Convert(converter, exportDialogTitle, format, srcPath, targetPath, true);
						}
					}, TaskScheduler.FromCurrentSynchronizationContext());

					SetRunningTask(task, "SaveFailedError", ViewModel.CurrentFile.FileName);
				}
				else
				{
					Convert(converter, exportDialogTitle, format, srcPath, targetPath, false);
				}
			}
		}

		/// <summary>
		/// A modified document is saved to a temporary copy, registered as the running task and
		/// awaited before conversion; the finally block removes the copy whether saving or
		/// converting fails.
		/// </summary>
		async Task<bool> Convert(string fileName, string exportDialogTitle, string format)
		{
			PdfConverter converter = new PdfConverter();
			bool success;

			if (Model.IsModified)
			{
				string srcPath = Model.TempDir + @"\copy.pdf";

				try
				{
					var saveTask = Document.SaveCopy(srcPath, CancellationToken.None);
					SetRunningTask(saveTask, "SaveFailedError", ViewModel.CurrentFile.FileName);
					await saveTask;
					return await Convert(converter, exportDialogTitle, format, srcPath, fileName);
				}
				finally
				{
					TryDeleteFile(srcPath);
				}
			}
			else
			{
				success = await Convert(converter, exportDialogTitle, format, Model.LocalFilePath, fileName);
			}

			return success;
		}

		/// <summary>
		/// Deletion errors are swallowed so cleanup never hides the real result.
		/// </summary>
		private void TryDeleteFile(string filePath)
		{
			try
			{
				if (File.Exists(filePath))
				{
					File.Delete(filePath);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The progress dialog is opened through Dispatcher.InvokeAsync so its modal loop does not
		/// block this method, and it is closed in finally whatever the conversion does.
		/// </summary>
		async Task<bool> Convert(PdfConverter converter, string title, string format, string srcPath, string targetPath)
		{
			var exportDialog = new ExportDocumentDialog() { Title = title, DataContext = converter };
			Application.Current.Dispatcher.InvokeAsync(() => exportDialog.ShowDialog());

			try
			{
				return await converter.Convert(srcPath, format, targetPath);
			}
			finally
			{
				exportDialog.Close();
			}
		}

		/// <summary>
		/// ShowDialog blocks after the conversion starts; the continuation runs on the UI context,
		/// which the dialog's message loop keeps processing, so it can delete the source, close the
		/// dialog and report a fault or a false result. A cancelled conversion is silent.
		/// </summary>
		void Convert(PdfConverter converter, string title, string format, string srcPath, string targetPath, bool deleteSource)
		{
			var exportDialog = new ExportDocumentDialog();
			exportDialog.Title = title;
			exportDialog.DataContext = converter;

			converter.Convert(srcPath, format, targetPath).ContinueWith(task =>
				{
					if (deleteSource)
					{
						File.Delete(srcPath);
					}

					exportDialog.Close();

					if (!task.IsCanceled)
					{
						if (task.IsFaulted)
						{
							App.HandleError(task.Exception, true);
						}
						else if (!task.Result)
						{
							GaldeTix.Show(LocalizersRegistry.Localize("DocumentConversionError"), LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
						}
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());

			exportDialog.ShowDialog();
		}

		/// <summary>
		/// Requires premium or trial mode and a document without a password, then converts to .doc
		/// and opens the result in Word; a false result shows the conversion error, cancellation is
		/// ignored, and other failures are reported.
		/// </summary>
		async void OnExportToWord(object sender, ExecutedRoutedEventArgs e)
		{
			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
			{
				ShowPremiumFeatureDialog(LocalizersRegistry.Localize("ConvertPdfToWordDialogTitle"), LocalizersRegistry.Localize("ConvertPdfToWordDialogMessage"), "ExportPDFToWord");
			}
			else if (Document.IsPasswordRequired)
			{
				GaldeTix.Show(LocalizersRegistry.Localize("ProtectedPDFExportIsNotSupported"), LocalizersRegistry.Localize("PDFExportDialogTitle"), GaldeTixButton.OK, GaldeTixImage.Information);
			}
			else
			{
				SaveFileDialog dlg = new SaveFileDialog();
				dlg.FileName = Path.GetFileNameWithoutExtension(App.ActivePdfDocumentViewModel.CurrentFile.FileName) + ".doc";
				dlg.Filter = LocalizersRegistry.Localize("SaveFileDialogFilter" + "doc".ToUpper());

				if (dlg.ShowDialog() == true)
				{
					try
					{
						if (await Convert(dlg.FileName, LocalizersRegistry.Localize("PDFExportDialogTitle"), "doc"))
						{
							Runner.OpenLocalFile(dlg.FileName, Modules.Word);
						}
						else
						{
							GaldeTix.Show(LocalizersRegistry.Localize("DocumentConversionError"), LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
						}
					}
					catch (OperationCanceledException)
					{ }
					catch (Exception ex)
					{
						App.HandleError(ex, true);
					}
				}
			}
		}

		/// <summary>
		/// Same flow as the Word export, writing .xls and opening the result in Excel.
		/// </summary>
		async void OnExportToExcel(object sender, ExecutedRoutedEventArgs e)
		{
			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
			{
				ShowPremiumFeatureDialog(LocalizersRegistry.Localize("ConvertPdfToExcelDialogTitle"), LocalizersRegistry.Localize("ConvertPdfToExcelDialogMessage"), "ExportPDFToExcel");
			}
			else if (Document.IsPasswordRequired)
			{
				GaldeTix.Show(LocalizersRegistry.Localize("ProtectedPDFExportIsNotSupported"), LocalizersRegistry.Localize("PDFExportDialogTitle"), GaldeTixButton.OK, GaldeTixImage.Information);
			}
			else
			{
				SaveFileDialog dlg = new SaveFileDialog();
				dlg.FileName = Path.GetFileNameWithoutExtension(App.ActivePdfDocumentViewModel.CurrentFile.FileName) + ".xls";
				dlg.Filter = LocalizersRegistry.Localize("SaveFileDialogFilter" + "xls".ToUpper());

				if (dlg.ShowDialog() == true)
				{
					try
					{
						if (await Convert(dlg.FileName, LocalizersRegistry.Localize("PDFExportDialogTitle"), "xls"))
						{
							Runner.OpenLocalFile(dlg.FileName, Modules.Excel);
						}
						else
						{
							GaldeTix.Show(LocalizersRegistry.Localize("DocumentConversionError"), LocalizersRegistry.Localize("ErrorTitle"), GaldeTixButton.OK, GaldeTixImage.Error);
						}
					}
					catch (OperationCanceledException)
					{ }
					catch (Exception ex)
					{
						App.HandleError(ex, true);
					}
				}
			}
		}

		/// <summary>
		/// The upgrade button's command parameter names the feature that triggered the dialog.
		/// </summary>
		private void ShowPremiumFeatureDialog(string feature, string message, string upgradeButtonCommandParameter)
		{
			var premiumFeatureDialog = new PremiumFeatureDialog()
			{
				Feature = feature,
				Message = message,
				UpgradeButtonCommandParameter = upgradeButtonCommandParameter
			};

			premiumFeatureDialog.ShowDialog();
		}

		/// <summary>
		/// EPUB uses ExportDocument, which performs its own password check.
		/// </summary>
		void OnExportToEPub(object sender, ExecutedRoutedEventArgs e)
		{
			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
			{
				ShowPremiumFeatureDialog(LocalizersRegistry.Localize("ConvertPdfToEPubDialogTitle"), LocalizersRegistry.Localize("ConvertPdfToEPubDialogMessage"), "ExportPDFToEPub");
			}
			else
			{
				ExportDocument("epub", LocalizersRegistry.Localize("PDFExportDialogTitle"));
			}
		}

		void OnSetTouchMode(object sender, ExecutedRoutedEventArgs e)
		{
			// An unfinished insertion is closed before the mode changes, so no placement editor
			// outlives its mode.
			if (DocumentView.IsInsertingAnnotation)
			{
				DocumentView.CloseActiveEditor();
			}

			DocumentViewTouchMode mode = (DocumentViewTouchMode)(e.Parameter);
			SetTouchMode(mode);
		}

		/// <summary>
		/// Copies the view's insertion state to the model and leaves the cursor alone during
		/// insertion; otherwise snapshot mode shows a cross, hand mode shows an open or closed hand
		/// by the left button's state, and other modes clear it.
		/// </summary>
		void UpdateCursor()
		{
			Model.IsInsertingAnnotation = DocumentView.IsInsertingAnnotation;

			if (DocumentView.IsInsertingAnnotation)
			{
				return;
			}

			if (Model.IsSnapshotModeActivated)
			{
				DocumentView.Cursor = System.Windows.Input.Cursors.Cross;
			}
			else
			{
				DocumentViewTouchMode touchMode = Model.TouchMode;

				if (touchMode == DocumentViewTouchMode.HandMode)
				{
					if (Mouse.LeftButton == MouseButtonState.Released)
					{
						DocumentView.Cursor = CursorUtils.EnsureCursor(ref _openHandCursor, "OpenHand.cur");
					}
					else
					{
						DocumentView.Cursor = CursorUtils.EnsureCursor(ref _closedHandCursor, "ClosedHand.cur");
					}
				}
				else
				{
					DocumentView.Cursor = null;
				}
			}
		}

		/// <summary>
		/// Refreshing on both press and release switches the hand cursor between open and closed
		/// while panning.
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
		/// Closing the window deletes the attachments storage and ends the whole application.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			AttachmentsStorage.Delete();
			Application.Current.Shutdown();
		}

		/// <summary>
		/// Only .pdf files are opened by drag and drop.
		/// </summary>
		protected override string[] DragDropFileOpenExtensions => new[]
		{ 
			".pdf"
		};

		/// <summary>
		/// The suppress flag comes from dynamic settings, where null or a non-bool value counts as
		/// false; the verify call may change it through ref, and the result is written back to
		/// settings.
		/// </summary>
		protected override void OnVerifyFileAssociations()
		{
			bool suppressPrompt = (((dynamic)RenriNia.Settings).PDF.SuppressFileAssociationsPrompt as bool?) == true;
			string extension = System.IO.Path.GetExtension(ViewModel.LocalFilePath);

			if (Windows10Detector.IsWindows10OrHigher())
			{
				FileAssociationsUtils.VerifyFileAssociationsWin10(extension, LocalizersRegistry.Localize("PdfApplicationName"), LocalizersRegistry.Localize("PDFConfigureFileAssociationsWin10"), ref suppressPrompt);
			}
			else
			{
				FileAssociationsUtils.VerifyFileAssociations(extension, LocalizersRegistry.Localize("PdfApplicationName"), LocalizersRegistry.Localize("PDFConfigureFileAssociations"), ref suppressPrompt);
			}

			RenriNia.ChangeSettings(settings =>
			{
				((dynamic)settings).PDF.SuppressFileAssociationsPrompt = suppressPrompt;
				return true;
			});
		}
		
		/// <summary>
		/// Replaces any layer with a snapshot handler and flags snapshot mode in the model;
		/// Model.TouchMode is not changed here.
		/// </summary>
		void ActivateSnapshotMode()
		{
			if (_touchHander != null)
			{
				DocumentView.RemoveLayer(_touchHander);
			}
			_touchHander = new PDFApp.Controls.SnapshotTouchHandler();
			DocumentView.AddLayer(_touchHander);
			Model.IsSnapshotModeActivated = true;
			UpdateCursor();
		}

		/// <summary>
		/// Snapshot mode without premium or trial shows the premium dialog and returns false, so
		/// callers such as OnInsertPicture stop. Otherwise the current layer is removed, the mode
		/// is set, and only permanent non-snapshot modes become the preferred mode.
		/// </summary>
		bool SetTouchMode(DocumentViewTouchMode mode, bool permanent = true)
		{
			if (mode == DocumentViewTouchMode.SnapshotMode && !BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
			{
				Model.IsSnapshotModeActivated = true;
				Model.IsSnapshotModeActivated = false;
				Model.ShowPremiumFeatureDialog();
				return false;
			}

			if (_touchHander != null)
			{
				DocumentView.RemoveLayer(_touchHander);
			}

			_touchHander = null;

			Model.TouchMode = mode;

			if (mode != DocumentViewTouchMode.SnapshotMode && permanent)
			{
				_preferredViewMode = mode;
			}

			UpdateCursor();
			UpdateDocumentviewContextMenu();
			return true;
		}

		/// <summary>
		/// For markup, read-only follows ModifyAnnotations, the matching comment is selected, and
		/// an editor view model is reused or created and bound to the toolbar, which is disabled
		/// when read-only. A new annotation gets reset properties and the current author, and new
		/// ink returns early, skipping the cursor update and border setup.
		/// </summary>
		void OnAnnotationBeginEditing(object sender, AnnotationViewEventArgs args)
		{
			if (args.View is MarkupAnnotationView)
			{
				args.View.IsReadOnly = (Document.Permissions & PDF.Permissions.ModifyAnnotations) == 0;
				CommentsView.SelectComment(args.View.PageId, args.View.AnnotationId);
				ContextPopupToolbar toolbar = ContextPopupService.GetContextToolBar(args.View);
				AnnotationEditorViewModel viewModel;

				if (args.View.DataContext is AnnotationEditorViewModel)
				{
					viewModel = (AnnotationEditorViewModel)args.View.DataContext;
				}
				else
				{
					viewModel = CreateAnnotationEditorViewModel(args.View as MarkupAnnotationView);
					args.View.DataContext = viewModel;
				}

				toolbar.IsEnabled = !args.View.IsReadOnly;
				toolbar.DataContext = viewModel;

				if (args.View.IsNewAnnotation)
				{
					viewModel.ResetProperties();

					if (args.View is MarkupAnnotationView)
					{
						((MarkupAnnotationView)args.View).Title = Model.CurrentAuthor;
					}

					NotifyActiveAnnotationChanged();

					if (args.View.AnnotationType == typeof(InkAnnotation))
					{
						return;
					}

					UpdateCursor();

					if (args.View.AnnotationType == typeof(TextAnnotation))
					{
						ShowPopout((MarkupAnnotationView)args.View);
					}
					else if (args.View is FreeTextEditor && _freeTextType == FreeTextType.Date)
					{
						((FreeTextEditor)args.View).Contents = DateTime.Now.ToShortDateString();
					}
				}

				if (args.View is PDF.Controls.Annotations.StampEditor)
				{
					// The cast assumes the view model was built by CreateAnnotationEditorViewModel
					// for a StampEditor. X and check marks track resizing so their size becomes
					// the default.
					string stampId = ((StampEditorViewModel)viewModel).StampId;
					if (stampId == StampEditorViewModel.XMarkId || StampEditorViewModel.CheckMarkId == stampId)
					{
						args.View.SizeChanged += OnStampSizeChanged;
					}

					if (_touchHander is InsertStampTouchHandler)
					{
						var handler = (InsertStampTouchHandler)_touchHander;
						// A single-insertion stamp ends its preview here; a repeating one listens
						// to style changes so the preview follows the placed stamp's look.
						if ((handler.InsertionFlags & PDF.Controls.AnnotationInsertionFlags.SingleInsertion) != 0)
						{
							handler.Detach();
							_touchHander = null;
						}
						else
						{
							((StampEditorViewModel)viewModel).PropertyChanged += OnStampEditorPropertyChanged;
						}
					}
					else
					{
						((StampEditorViewModel)viewModel).PropertyChanged -= OnStampEditorPropertyChanged;
					}
				}

				if (args.View is LineAnnotationView)
				{
					args.View.Border = new AnnotationBorders.LineAnnotationBorder(args.View as LineAnnotationView);
				}
				else if (args.View.IsAnnotationResizable)
				{
					args.View.Border = AnnotationBorders.Borders.ShapeAnnotationBorder;
				}
				else
				{
					args.View.Border = AnnotationBorders.Borders.AnnotationBorder;
				}
			}
			else if (args.View is WidgetView)
			{
				// Form fields are editable only with FillFormFields. A newly placed signature
				// widget drops the insertion layer and starts signing after the current event
				// finishes.
				args.View.Border = AnnotationBorders.Borders.AnnotationBorder;
				args.View.IsReadOnly = (Document.Permissions & PDF.Permissions.FillFormFields) == 0;

				if (args.View is SignatureWidget && args.View.IsNewAnnotation)
				{
					DocumentView.RemoveLayer(_touchHander);
					_touchHander = null;
					Dispatcher.BeginInvoke(new Action(() => { Sign((SignatureWidget)args.View); }));
				}
			}
		}

		/// <summary>
		/// Only colour, opacity and border-width changes rebuild the preview, and only while a
		/// stamp preview is active.
		/// </summary>
		void OnStampEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!(_touchHander is InsertStampTouchHandler))
			{
				return;
			}

			if (e.PropertyName == AnnotationEditorViewModel.ColorPropertyName
			    || e.PropertyName == MarkupEditorViewModel.OpacityPropertyName
			    || e.PropertyName == AnnotationEditorViewModel.BorderWidthPropertyName)
			{
				UpdateStampHandler();
			}
		}

		/// <summary>
		/// Saves the resized stamp's size as the default for its stamp id at the current zoom, and
		/// keeps the preview the same size as the stamp.
		/// </summary>
		void OnStampSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var stamp = (StampEditor)sender;
			var viewModel = (StampEditorViewModel)ContextPopupService.GetContextToolBar(stamp).DataContext;
			var size = stamp.AnnotationSize;
			StampEditorViewModel.SetStampDefaultSize(viewModel.StampId, size, Model.Zoom);
			var handler = _touchHander as InsertStampTouchHandler;
			if (handler != null)
			{
				handler.Preview.Width = e.NewSize.Width;
				handler.Preview.Height = e.NewSize.Height;
			}
		}

		/// <summary>
		/// View types are tested before AnnotationType, and the first match wins; anything
		/// unmatched gets a generic markup editor. Highlight editors also report colour changes to
		/// OnHighlightPropertyChanged.
		/// </summary>
		AnnotationEditorViewModel CreateAnnotationEditorViewModel(MarkupAnnotationView view)
		{
			if (view is LineAnnotationView)
			{
				return new LineAnnotationEditorViewModel((LineAnnotationView)view);
			}

			if (view is ShapeAnnotationView)
			{
				return new ShapeAnnotationEditorViewModel((ShapeAnnotationView)view);
			}

			if (view is FreeTextEditor)
			{
				return new FreeTextEditorViewModel((FreeTextEditor)view);
			}

			if (view is StampEditor)
			{
				return new StampEditorViewModel((StampEditor)view, CustomStamp, StampName, Model.Zoom);
			}

			if (view.AnnotationType == typeof(TextAnnotation))
			{
				return new TextAnnotationEditorViewModel(view);
			}

			if (view.AnnotationType == typeof(InkAnnotation))
			{
				return new FreeDrawEditorViewModel(view);
			}

			if (view.AnnotationType == typeof(HighlightAnnotation))
			{
				MarkupEditorViewModel viewModel = new MarkupEditorViewModel(AnnotationEditorType.Highlight, view);
				viewModel.PropertyChanged += OnHighlightPropertyChanged;
				return viewModel;
			}

			if (view.AnnotationType == typeof(FileAttachmentAnnotation))
			{
				return new AttachmentEditorViewModel(view);
			}

			return new MarkupEditorViewModel(AnnotationEditorType.Generic, view);
		}

		/// <summary>
		/// Clears the border and, when no editor remains active, the comment selection; a stamp's
		/// size is stored as its default only if reading AnnotationSize succeeds.
		/// </summary>
		void OnAnnotationEndEditing(object sender, AnnotationViewEventArgs args)
		{
			args.View.Border = null;

			if(DocumentView.ActiveAnnotationView == null)
			{
				CommentsView.SelectComment(ObjectId.InvalidObjectId, ObjectId.InvalidObjectId);
			}

			if (args.View is StampEditor)
			{
				ContextPopupToolbar toolbar = ContextPopupService.GetContextToolBar(args.View);
				StampEditorViewModel viewModel = (StampEditorViewModel)toolbar.DataContext;

				if (viewModel.StampId != null)
				{
					Size size;

					bool isDocReadOnly = true;
					try
					{
						size = args.View.AnnotationSize;
					}
					catch
					{
						isDocReadOnly = false;
						size = new Size(0, 0);
					}

					if (isDocReadOnly)
					{
						StampEditorViewModel.SetStampDefaultSize(viewModel.StampId, size, Model.Zoom);
					}
				}

				((StampEditor)args.View).SizeChanged -= OnStampSizeChanged;
			}

			// Deferred to a later dispatcher turn, so a repeated stamp insertion that has already
			// restarted keeps its StampName and CustomStamp.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				if (DocumentView.IsInsertingAnnotation == false)
				{
					StampName = null;
					CustomStamp = null;
				}
			}));
		}
		
		/// <summary>
		/// Each new view gets its context toolbar and menu; form widgets follow FillFormFields, and
		/// a newly placed attachment asks for its file after the creation event finishes.
		/// </summary>
		void OnAnnotationViewCreated(object sender, AnnotationViewEventArgs args)
		{
			BindAnnotationContextViews(args.View);

			if (args.View is WidgetView)
			{
				args.View.IsReadOnly = (Document.Permissions & PDF.Permissions.FillFormFields) == 0;
			}

			if (args.View is MarkupAnnotationView)
			{
				FileAttachmentView attachmentView = args.View as FileAttachmentView;
				
				if (attachmentView != null && attachmentView.IsNewAnnotation)
				{
					Dispatcher.BeginInvoke(new Action(async () => await AttachFile(attachmentView)));
				}

				MarkupAnnotationView markupView = args.View as MarkupAnnotationView;
				args.View.ToolTip = MarkupToolTip.Create(markupView);
			}
		}

		/// <summary>
		/// Copies the popout's text into the annotation and rebuilds the tooltip so it shows the
		/// new contents.
		/// </summary>
		void OnAnnotationPopoutClosing(object sender, AnnotationViewEventArgs args)
		{
			MarkupAnnotationView view = args.View as MarkupAnnotationView;
			AnnotationPopout popout = (AnnotationPopout)view.PopoutView.Content;
			view.PopoutView.AnnotationContents = popout.Contents.Text;
			args.View.ToolTip = MarkupToolTip.Create(view);
			NotifyActiveAnnotationChanged();
		}

		/// <summary>
		/// Single-key shortcuts work only while the document view has focus, no annotation is
		/// active, snapshot mode is off and no modifier is held: H hand, G snapshot, V text, and
		/// Space a temporary hand mode that does not change the preferred mode.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (DocumentView.IsKeyboardFocusWithin && DocumentView.ActiveAnnotationView == null && DocumentView.TouchMode != DocumentViewTouchMode.SnapshotMode)
			{
				if (Keyboard.Modifiers == ModifierKeys.None)
				{
					switch (e.Key)
					{
						case Key.H:
							e.Handled = true;
							SetTouchMode(DocumentViewTouchMode.HandMode);
							return;
						case Key.G:
							e.Handled = true;
							ActivateSnapshotMode();
							return;
						case Key.V:
							e.Handled = true;
							SetTouchMode(DocumentViewTouchMode.TextMode);
							return;
						case Key.Space:
							SetTouchMode(DocumentViewTouchMode.HandMode, false);
							e.Handled = true;
							return;
					}
				}
			}
			base.OnKeyDown(e);
		}
		
		/// <summary>
		/// Releasing Space returns to the preferred mode only when the current mode differs from
		/// it, i.e. after a temporary switch.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (DocumentView.IsKeyboardFocusWithin && DocumentView.ActiveAnnotationView == null && DocumentView.TouchMode != DocumentViewTouchMode.SnapshotMode && _preferredViewMode != Model.TouchMode)
			{
				if (e.Key == Key.Space)
				{
					e.Handled = true;
					PDFCommands.SetTouchMode.Execute(_preferredViewMode, this);
					return;
				}
			}

			base.OnKeyUp(e);
		}

		/// <summary>
		/// Protection also needs an unsigned document and every bit of
		/// ChangeSecuritySettingsOrExtractDocument.
		/// </summary>
		protected override bool CanExecuteProtectDocument()
		{
			return
				base.CanExecuteProtectDocument() &&
				Document != null && !Document.IsSigned &&
				(Document.Permissions & PDF.Permissions.ChangeSecuritySettingsOrExtractDocument) == PDF.Permissions.ChangeSecuritySettingsOrExtractDocument;
		}
		
		/// <summary>
		/// Requires premium or trial mode and confirmation of the warning; the dialog is pre-filled
		/// from the current standard security handler. On OK a target file is chosen, the new
		/// settings are applied and a save-as starts; true means the save was started, not
		/// finished.
		/// </summary>
		protected override bool ProtectDocumentExecuted()
		{
			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
			{
				Model.ShowPremiumFeatureDialog();
				return false;
			}

			if (GaldeTix.Show(LocalizersRegistry.Localize("PdfChangePasswordWarning"), LocalizersRegistry.Localize("ProtectDocumentDialog_Title"), GaldeTixButton.OKCancel, GaldeTixImage.Warning) != GaldeTixResult.OK)
				return false;

			var dialog = new PDFApp.Dialogs.SecuritySettingsDialog();

			// The using block disposes the security handler once its values have been copied into
			// the dialog.
			using (var protection = Document.LoadSecurityHandler() as PDF.StandardSecurityHandler)
			{
				if (protection != null)
				{
					dialog.UserPassword = protection.UserPassword;
					dialog.OwnerPassword = protection.Password;
					dialog.EncryptMetadata = protection.EncryptMetaData;
					dialog.EncryptionAlgorithm = protection.CryptMethod;
					dialog.Permissions = (Dialogs.SecuritySettingsDialog.PermissionFlags)protection.PdfPermissions;
					dialog.WarnWhenUserPasswordIsEmpty = Document.IsPasswordRequired;
				}
			}

			dialog.ShowDialog();

			if (dialog.DialogResult == true)
			{
				string folder;
				string fileName;

                var selector = new MiraLor.Controls.FileMenuWindow.SaveAs.SaveAsFileSelector();

                if (!selector.TryGetFileName(out folder, out fileName))
					return false;
				
				try
				{
                    Model.UpdateSecurityHandler(
						dialog.UserPassword,
						dialog.OwnerPassword,
						(int)dialog.Permissions,
						dialog.EncryptMetadata,
						dialog.EncryptionAlgorithm);

					var task = ViewModel.SaveAs(folder, fileName).ContinueWith(saveTask =>
						{
							if (saveTask.IsFaulted)
							{
								// A faulted save is rethrown as a localized error inside the
								// continuation.
								App.RethrowLocalizedError(saveTask.Exception, true);
							}
						});

					SetRunningTask(task, "SaveFailedError", ViewModel.CurrentFile.FileName);
				}
				catch (Exception ex)
				{
					App.HandleError(ex, true);
					return false;
				}

				return true;
			}

			return false;
		}		

		protected override bool CanExecutePrint()
		{
			// Printing requires the AllowExtraction permission as well as the base checks.
			if (Document == null || (Document.Permissions & PDF.Permissions.AllowExtraction) == 0)
				return false;
				
			return base.CanExecutePrint();
		}

		void OnRotateClocwise(object sender, ExecutedRoutedEventArgs e)
		{
			// Rotates the whole view by a quarter turn; page-level rotation uses RotatePages
			// further down.
			Document.Rotation += 90;
		}

		void OnRotateCounterclocwise(object sender, ExecutedRoutedEventArgs e)
		{
			Document.Rotation -= 90;
		}

		void OnDecreaseZoom(object sender, ExecutedRoutedEventArgs e)
		{
			// Zoom steps are left to DocumentView's own command bindings.
			NavigationCommands.DecreaseZoom.Execute(null, DocumentView);
		}

		void OnIncreaseZoom(object sender, ExecutedRoutedEventArgs e)
		{
			NavigationCommands.IncreaseZoom.Execute(null, DocumentView);
		}

		void CanShowMarkupPopout(object sender, CanExecuteRoutedEventArgs e)
		{
			// Free-text editors have no popout, so the command is off for them.
			e.CanExecute = DocumentView.ActiveAnnotationView is MarkupAnnotationView && !(DocumentView.ActiveAnnotationView is FreeTextEditor);
		}

		void CanStoreDefaultProperties(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = DocumentView.ActiveAnnotationView is MarkupAnnotationView;
		}

		private void CanExecuteBrowseBack(object sender, CanExecuteRoutedEventArgs e)
		{
			// Back and forward navigation history belongs to DocumentView; these handlers only
			// forward to it.
			e.CanExecute = NavigationCommands.BrowseBack.CanExecute(e.Parameter, DocumentView);
		}

		void OnBrowseBack(object sender, ExecutedRoutedEventArgs e)
		{
			NavigationCommands.BrowseBack.Execute(e.Parameter, DocumentView);
		}

		private void CanExecuteBrowseForward(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = NavigationCommands.BrowseForward.CanExecute(e.Parameter, DocumentView);
		}

		void OnBrowseForward(object sender, ExecutedRoutedEventArgs e)
		{
			NavigationCommands.BrowseForward.Execute(e.Parameter, DocumentView);
		}

		/// <summary>
		/// A DrawingsStorageItem parameter inserts that custom drawing with all flags; otherwise
		/// the parameter is taken as a stamp name, null if it is not a string, with resize modes
		/// only.
		/// </summary>
		void OnInsertStamp(object sender, ExecutedRoutedEventArgs e)
		{
			if (CanInsertAnnotation(InsertAnnotationMode.Undefined))
			{
				CustomStamp = e.Parameter as DrawingsStorageItem;

				if (CustomStamp != null)
				{
					StampName = null;
					InsertAnnotation<StampAnnotation>(AnnotationInsertionFlags.All);
				}
				else
				{
					StampName = e.Parameter as string;
					CustomStamp = null;
					InsertAnnotation<StampAnnotation>(AnnotationInsertionFlags.AllResizeModes);
				}
			}
		}

		/// <summary>
		/// The drawn signature is saved to DrawingsStorage and kept as CustomStamp; it is inserted
		/// as a stamp only when embedding in the page is allowed.
		/// </summary>
		void OnNewSignature(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			StampName = null;
			var dialog = new AddSignatureDialog();
			dialog.DataContext = Model.SignatureViewModel;

			if (dialog.ShowDialog() == true)
			{
				CustomStamp = DrawingsStorage.Add(dialog.Drawing);
				var insertionFlags = AnnotationInsertionFlags.All;

				if (CanInsertAnnotation(InsertAnnotationMode.EmbedInPage))
				{
					InsertAnnotation<StampAnnotation>(insertionFlags);
				}
			}
		}

		void OnDocumentProperties(object sender, ExecutedRoutedEventArgs e)
		{
			// Opens the file menu on its Info page.
			ShowFileMenu(true, StartFileMenuItems.Info);
		}

		void OnInsertXMark(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			// Flags follow the same rule as OnInsertFreeText; the generated drawing is tagged with
			// XMarkId so OnAnnotationBeginEditing can recognise the X mark.
			var mode = AnnotationInsertionFlags.None;
			if (e.Parameter is InsertAnnotationMode)
			{
				var insertionMode = (InsertAnnotationMode)e.Parameter;
				if ((insertionMode & InsertAnnotationMode.EmbedInPage) != 0)
				{
					mode |= AnnotationInsertionFlags.EmbedInPage;
				}

				if ((insertionMode & InsertAnnotationMode.Repeat) == 0)
				{
					mode |= AnnotationInsertionFlags.AllResizeModes;
				}
			}
			else
			{
				mode |= AnnotationInsertionFlags.AllResizeModes;
			}

			CustomStamp = new DrawingsStorageItem(StampEditorViewModel.XMarkId, RubberStampFactory.CreateXMark());
			InsertAnnotation<StampAnnotation>(mode);
		}

		void OnInsertCheckMark(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			var mode = AnnotationInsertionFlags.None;
			if (e.Parameter is InsertAnnotationMode)
			{
				var insertionMode = (InsertAnnotationMode)e.Parameter;
				if ((insertionMode & InsertAnnotationMode.EmbedInPage) != 0)
				{
					mode |= AnnotationInsertionFlags.EmbedInPage;
				}

				if ((insertionMode & InsertAnnotationMode.Repeat) == 0)
				{
					mode |= AnnotationInsertionFlags.AllResizeModes;
				}
			}
			else
			{
				mode |= AnnotationInsertionFlags.AllResizeModes;
			}

			// Tagged with CheckMarkId for the same recognition as the X mark.
			CustomStamp = new DrawingsStorageItem(StampEditorViewModel.CheckMarkId, RubberStampFactory.CreateCheckMark());
			InsertAnnotation<StampAnnotation>(mode);
		}

		void OnInsertDate(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			var mode = AnnotationInsertionFlags.None;
			if (e.Parameter is InsertAnnotationMode)
			{
				var insertionMode = (InsertAnnotationMode)e.Parameter;
				if ((insertionMode & InsertAnnotationMode.EmbedInPage) != 0)
				{
					mode |= AnnotationInsertionFlags.EmbedInPage;
				}

				if ((insertionMode & InsertAnnotationMode.Repeat) == 0)
				{
					mode |= AnnotationInsertionFlags.AllResizeModes;
				}
			}
			else
			{
				mode |= AnnotationInsertionFlags.AllResizeModes;
			}

			// A free-text insertion marked as a date, so the new box is filled with today's short
			// date.
			_freeTextType = FreeTextType.Date;
			InsertAnnotation<FreeTextAnnotation>(mode);
		}

		void OnCurrentPageChanged(object sender, EventArgs e)
		{
			// Keeps the model's page number in line with the view's.
			Model.CurrentPage = DocumentView.CurrentPage;
		}

		/// <summary>
		/// Any input layer is dropped and the properties sidebar gets a view model for the new
		/// editor; the PropertyChanged subscription moves from the previous text editor to the new
		/// one, so only one is watched.
		/// </summary>
		void OnPageContentEditorChanged(object sender, PageElementEditorChangedEventArgs e)
		{
			if (_touchHander != null)
			{
				DocumentView.RemoveLayer(_touchHander);
				_touchHander = null;
			}

			(PageObjectPropertiesSideBar.Content as PageObjectPropertiesView).DataContext =
				new PageObjectPropertiesViewModel(e.NewEditor);

			TextBlockEditor textEditor = e.PreviousEditor as TextBlockEditor;

			if (textEditor != null)
			{
				textEditor.PropertyChanged -= OnTextBlockEditorPropertyChanged;
			}

			textEditor = e.NewEditor as TextBlockEditor;

			if (textEditor != null)
			{
				textEditor.PropertyChanged += OnTextBlockEditorPropertyChanged;
			}

			UpdatePageElementEditorToolbar(e.NewEditor);
		}

		/// <summary>
		/// The text toolbar appears only while a text block editor is editing content and shares
		/// the properties sidebar's view model; otherwise a null toolbar clears it.
		/// </summary>
		void UpdatePageElementEditorToolbar(PDF.Controls.Editing.PageElementEditor editor)
		{
			ContextPopupToolbar toolbar = null;
			TextBlockEditor textEditor = editor as TextBlockEditor;

			if (textEditor != null && textEditor.EditingContent)
			{
				toolbar = (ContextPopupToolbar)FindResource(TextEditorToolbarResourceKey);

				PDFApp.Views.PageObjectPropertiesView pagePropertiesView = (PageObjectPropertiesSideBar.Content as PDFApp.Views.PageObjectPropertiesView);

				toolbar.DataContext = pagePropertiesView.DataContext;
			}

			ContextPopupService.SetContextToolBar(DocumentView, toolbar);
		}

		void OnTextBlockEditorPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == TextBlockEditor.EditingContentPropertyName)
			{
				UpdatePageElementEditorToolbar(sender as PDF.Controls.Editing.PageElementEditor);
			}
		}

		/// <summary>
		/// Content editing requires ModifyContents and no running task or view operation; the event
		/// is left unhandled.
		/// </summary>
		void CanExecuteContentEditingCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			if (HasRunningTask || Document == null || DocumentView.HasOperationInProgress || (Document.Permissions & PDF.Permissions.ModifyContents) == 0)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = true;
		}

		void OnInsertPicture(object sender, ExecutedRoutedEventArgs e)
		{
			DocumentView.CloseActiveEditor();

			// Snapshot mode must be entered first, which may be refused without premium; a null
			// handler means no picture layer is added.
			if (!SetTouchMode(DocumentViewTouchMode.SnapshotMode))
			{
				return;
			}

			_touchHander = InsertPictureTouchHandler.CreateLocalHnadler(this);

			if (_touchHander != null)
			{
				DocumentView.AddLayer(_touchHander);
			}
		}

		void OnInsertText(object sender, ExecutedRoutedEventArgs e)
		{
			DocumentView.CloseActiveEditor();

			if (!SetTouchMode(DocumentViewTouchMode.SnapshotMode))
			{
				return;
			}

			_touchHander = InsertTextTouchHandler.Create(DocumentView);
			DocumentView.AddLayer(_touchHander);
		}

		/// <summary>
		/// The z-order commands need an editable view and a page-content editor that reports the
		/// move as possible.
		/// </summary>
		void CanBringObjectsForward(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = !DocumentView.IsReadOnly && DocumentView.PageContentEditor != null && DocumentView.PageContentEditor.CanBringForward;
			e.Handled = true;
		}

		void CanSendObjectsBakward(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = !DocumentView.IsReadOnly && DocumentView.PageContentEditor != null && DocumentView.PageContentEditor.CanSendBackward;
			e.Handled = true;
		}

		/// <summary>
		/// Each z-order change reports its own errors and marks the event handled either way.
		/// </summary>
		void OnSendObjectToBack(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				DocumentView.PageContentEditor.SendToBack();
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
			e.Handled = true;
		}

		void OnBringObjectToFront(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				DocumentView.PageContentEditor.BringToFront();
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
			e.Handled = true;
		}

		void OnSendBackward(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				DocumentView.PageContentEditor.SendBackward();
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
			e.Handled = true;
		}

		void OnBringObjectForward(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				DocumentView.PageContentEditor.BringForward();
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
			e.Handled = true;
		}
		
		/// <summary>
		/// Forwards to the base overload with true as its second argument.
		/// </summary>
		internal void SetRunningTask(Task task, string messageId = null,
			string messageParam = null)
		{
			SetRunningTask(task, true, messageId, messageParam);
		}

		void OnToggleBold(object sender, ExecutedRoutedEventArgs e)
		{
			TextBlockEditor editor = DocumentView.PageContentEditor as TextBlockEditor;

			if (editor == null)
			{
				return;
			}

			e.Handled = true;

			try
			{
				// Toggles only between Bold and Normal; any other weight, such as SemiBold, is
				// left unchanged.
				if (editor.Typeface.Weight == FontWeights.Bold)
				{
					editor.FormatSelection(weight: FontWeights.Normal);
				}
				else if (editor.Typeface.Weight == FontWeights.Normal)
				{
					editor.FormatSelection(weight: FontWeights.Bold);
				}
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
		}

		void OnToggleItalic(object sender, ExecutedRoutedEventArgs e)
		{
			TextBlockEditor editor = DocumentView.PageContentEditor as TextBlockEditor;

			if (editor == null)
			{
				return;
			}

			e.Handled = true;

			try
			{
				// Toggles only between Italic and Normal; an Oblique style is left unchanged.
				if (editor.Typeface.Style == FontStyles.Italic)
				{
					editor.FormatSelection(style: FontStyles.Normal);
				}
				else if (editor.Typeface.Style == FontStyles.Normal)
				{
					editor.FormatSelection(style: FontStyles.Italic);
				}
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
		}

		/// <summary>
		/// Content-editing rules plus the requirement that the page-content editor is a text block
		/// editor.
		/// </summary>
		void CanExecuteContentTextEditingCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			CanExecuteContentEditingCommand(sender, e);
			e.CanExecute = e.CanExecute && DocumentView.PageContentEditor is TextBlockEditor;
		}

		void OnToggleSubscript(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			TextBlockEditor editor = DocumentView.PageContentEditor as TextBlockEditor;

			try
			{
				editor.ToggleSubscript(-0.2f);
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
		}

		void OnToggleSuperscript(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			TextBlockEditor editor = DocumentView.PageContentEditor as TextBlockEditor;

			try
			{
				editor.ToggleSuperscript(0.5f);
			}
			catch (Exception ex)
			{
				App.HandleError(ex, true);
			}
		}

		/// <summary>
		/// Dialog ranges are one-based and the document's are zero-based, so pages 3–5 become 2–4;
		/// the thumbnails then refresh their selection.
		/// </summary>
		private void DeletePages(IEnumerable<PageRange> pageRanges)
		{
			var nativeRanges = pageRanges.Select(range => new PageRange
			{
				PageFrom = range.PageFrom - 1,
				PageTo = range.PageTo - 1
			});

			Model.Document.Pages.RemovePages(nativeRanges);
			ThumbnailView?.RefreshPageSelection();
		}

		private void OnDeletePages(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;

			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial)
			{
				Model.ShowPremiumFeatureDialog();
				return;
			}

			DocumentView.CloseActiveEditor();

			// Without thumbnails the current page is offered, one-based, so CurrentPage 0 becomes
			// page 1; a null selection from the dialog aborts.
			var pageRanges = ThumbnailView?.SelectedPages ?? new List<PageRange> { new PageRange(Model.CurrentPage + 1) };
			var viewModel = new DeletePagesViewModel(Model.Document, pageRanges);
			var deletePagesDialog = new PDFApp.Dialogs.DeletePagesDialog() { DataContext = viewModel };

			if (deletePagesDialog.ShowDialog() == true)
			{
				if (viewModel.Selection == null)
				{
					return;
				}

				DeletePages(viewModel.Selection);
				Model.UpdateCurrentPage();
			}
		}

		/// <summary>
		/// The dialog's view model performs the insertion itself.
		/// </summary>
		private void OnInsertBlankPages(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			DocumentView.CloseActiveEditor();

			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial) {
				Model.ShowPremiumFeatureDialog();
				return;
			}

			var viewModel = new InsertBlankPagesViewModel(Model);
			var dialog = new PDFApp.Dialogs.InsertPagesDialog() { DataContext = viewModel };
			dialog.ShowDialog();
		}

		private async void OnInsertPagesFromFile(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			DocumentView.CloseActiveEditor();

			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial) {
				Model.ShowPremiumFeatureDialog();
				return;
			}

			var openFileDialog = new OpenFileDialog() { Filter = "PDF files (.pdf)|*.pdf" };

			// ! on a bool? keeps null, so ?? true returns when the dialog gives null, and !false
			// returns on cancel; only an OK result continues.
			if(!openFileDialog.ShowDialog() ?? true)
				return;

			var viewModel = new InsertFilePagesViewModel(Model, openFileDialog.FileName);
			var documentSourceSelectorDialog = new PDFApp.Dialogs.InsertPagesDialog() { DataContext = viewModel };

			if (documentSourceSelectorDialog.ShowDialog() != true)
				return;

			// The progress dialog runs the insertion; cancellation is silent and other failures
			// are reported.
			try
			{
				var dialog = new ProgressDialog(viewModel);
				dialog.ShowDialog();
				await dialog.GetOperationTask();
			}
			catch (Exception ex)
			{
				if (!(ex is OperationCanceledException))
				{
					App.HandleError(ex, true);
				}
			}
		}

		/// <summary>
		/// Registered as the running task so other commands stay disabled until the paste finishes.
		/// </summary>
		private void OnInsertImageFromClipboard(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			DocumentView.CloseActiveEditor();
			var task = Model.InsertImageFromClipboard();
			SetRunningTask(task);
		}

		private void OnPageLabels(object sender, ExecutedRoutedEventArgs e)
		{
			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial) {
				Model.ShowPremiumFeatureDialog();
				return;
			}

			var dialog = new PDFApp.Dialogs.PageLabelsDialog();
			// The selection may be null when there is no thumbnail view.
			dialog.DataContext = new PageLabelsViewModel(Model, ThumbnailView?.SelectedPages);
			dialog.ShowDialog();
		}

		/// <summary>
		/// Page assembly requires a model, a document with pages, no running task and the
		/// AssembleDocument permission.
		/// </summary>
		void CanExecuteAssembleCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Model != null &&
						   !HasRunningTask &&
						   Model.Document != null &&
						   Model.Document.Pages != null &&
						   (Model.Document.Permissions & PDF.Permissions.AssembleDocument) != 0;
		}

		/// <summary>
		/// Clipboard pasting additionally requires an image on the clipboard.
		/// </summary>
		void CanExecuteClipboardCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = Model != null &&
						   !HasRunningTask &&
						   Model.Document != null &&
						   Model.Document.Pages != null &&
						   (Model.Document.Permissions & PDF.Permissions.AssembleDocument) != 0 &&
						   Clipboard.ContainsImage();
		}

		/// <summary>
		/// Page editing also needs at least one page.
		/// </summary>
		void CanExecutePagesEditingCommand(object sender, CanExecuteRoutedEventArgs e)
		{
			CanExecuteAssembleCommand(sender, e);

			if (e.CanExecute)
				e.CanExecute = Document.Pages.Count > 0;
		}

		void NotifyActiveAnnotationChanged()
		{
		}

		/// <summary>
		/// Rotates the selected pages, or the current page, by 90 degrees; the counterclockwise
		/// handler uses -90.
		/// </summary>
		private void OnRotateClockwise(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;

			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial) {
				Model.ShowPremiumFeatureDialog();
				return;
			}

			var ranges = GetRanges();
			Document.Pages.RotatePages(ranges, 90);
		}

		private void OnRotateCounterclockwise(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;

			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial) {
				Model.ShowPremiumFeatureDialog();
				return;
			}

			var ranges = GetRanges();
			Document.Pages.RotatePages(ranges, -90);
		}

		private void OnRotatePages(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;

			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial) {
				Model.ShowPremiumFeatureDialog();
				return;
			}

			var ranges = GetRanges();
			var viewModel = new RotatePagesViewModel(Model, ranges);
			var rotationDialog = new PDFApp.Dialogs.RotatePagesDialog() { DataContext = viewModel };
			rotationDialog.ShowDialog();
		}

		/// <summary>
		/// Thumbnail ranges are ordered and made zero-based, e.g. a selection from 5 to 3 becomes
		/// (2, 4); without thumbnails the current page, already zero-based, is used.
		/// </summary>
		private List<PageRange> GetRanges()
		{
			var ranges = new List<PageRange>();

			if (ThumbnailView?.SelectedPages != null)
			{
				foreach (var selectedPage in ThumbnailView.SelectedPages)
				{
					int pageFrom = Math.Min(selectedPage.PageFrom, selectedPage.PageTo) - 1;
					int pageTo = Math.Max(selectedPage.PageFrom, selectedPage.PageTo) - 1;
					ranges.Add(new PageRange(pageFrom, pageTo));
				}
			}
			else
			{
				ranges.Add(new PageRange(Model.CurrentPage, Model.CurrentPage));
			}

			return ranges;
		}

		/// <summary>
		/// When the command carries a parameter, it also needs the thumbnail view.
		/// </summary>
		private void CanRotatePages(object sender, CanExecuteRoutedEventArgs e)
		{
			CanExecutePagesEditingCommand(sender, e);

			if (e.CanExecute && e.Parameter != null)
			{
				e.CanExecute = ThumbnailView != null;
			}
		}

		private void StartManualNavigationInput(object obj)
		{
			// Starts typing a page number in the status bar, if both the bar and its navigation
			// part exist.
			PdfStatusBarControl?.OfficePageNavigation?.StartManualInput();
		}

		/// <summary>
		/// The progress dialog writes the pages to a temporary file, which is then opened; pages
		/// are deleted only after a successful extraction when asked, and any failure except
		/// cancellation shows a generic message.
		/// </summary>
		private async Task ExtractPagesAsync(IEnumerable<PageRange> pageRanges, bool deleteAfterExtraction)
		{
			try
			{
				var extractProgressViewModel = new ExtractPagesProgressViewModel(pageRanges, Document);
				var dialog = new ProgressDialog(extractProgressViewModel);
				dialog.ShowDialog();
				await dialog.GetOperationTask();
				Runner.OpenTemporaryFile(extractProgressViewModel.TempFilePath);

				if (deleteAfterExtraction)
				{
					DeletePages(pageRanges);
				}
			}
			catch (Exception e)
			{
				if (!(e is OperationCanceledException))
				{
					GaldeTix.Show(
						LocalizersRegistry.Localize("ExtractingPagesFailed"),
						EldaNix.ApplicationName,
						GaldeTixButton.OK,
						GaldeTixImage.Error);
				}
			}
		}

		private async void OnExtractPages(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;

			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial) {
				Model.ShowPremiumFeatureDialog();
				return;
			}

			DocumentView.CloseActiveEditor();

			// The default is the current page, one-based; an empty selection aborts, and ToList
			// fixes the ranges before the async work.
			var pageRanges = ThumbnailView?.SelectedPages ?? new List<PageRange> {new PageRange(Model.CurrentPage + 1)};
			var viewModel = new ExtractPagesViewModel(Model.Document, pageRanges);
			var extractPagesDialog = new PDFApp.Dialogs.ExtractPagesDialog() {DataContext = viewModel};

			if (extractPagesDialog.ShowDialog() == true)
			{
				if (viewModel.Selection == null || viewModel.Selection.Count() == 0)
				{
					return;
				}

				await ExtractPagesAsync(viewModel.Selection.ToList(), viewModel.DeleteAfterExtraction);
			}
		}

		/// <summary>
		/// The new bookmark becomes the first child, index 0, of the selected entry, which is null
		/// when nothing is selected.
		/// </summary>
		private void OnInsertChild(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			DocumentView.CloseActiveEditor();

			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial) {
				Model.ShowPremiumFeatureDialog();
				return;
			}

			var outline = Model.Document.Outline;
			var selectedItem = OutlineView?.BookmarksTree?.SelectedContainer;
			var editor = new PDFApp.Bookmarks.OutlineEditor(outline, OutlineView?.BookmarksTree);
			editor.InsertChild(selectedItem, 0);
		}

		/// <summary>
		/// The new bookmark is placed next to the selected entry under the same parent.
		/// </summary>
		private void OnInsertSibling(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			DocumentView.CloseActiveEditor();

			if (!BrivoVia.Instance.ApplicationMode.IsPremiumOrTrial) {
				Model.ShowPremiumFeatureDialog();
				return;
			}

			var outline = Model.Document.Outline;
			var selectedItem = OutlineView?.BookmarksTree?.SelectedContainer;
			var parentItem = selectedItem?.ParentItem;
			var editor = new PDFApp.Bookmarks.OutlineEditor(outline, OutlineView?.BookmarksTree);
			editor.InsertSibling(parentItem, selectedItem);
		}

		/// <summary>
		/// Places an attachment annotation; the file itself is chosen in AttachFile, triggered from
		/// OnAnnotationViewCreated.
		/// </summary>
		private void OnAttachFile(object sender, ExecutedRoutedEventArgs e)
		{
			InsertAnnotation<FileAttachmentAnnotation>(AnnotationInsertionFlags.AllResizeModes);
		}

		/// <summary>
		/// A cancelled file dialog, a cancelled copy or a failed copy deletes the freshly placed
		/// annotation; the insertion cursor is cleared once no insertion is pending.
		/// </summary>
		async private Task AttachFile(FileAttachmentView view)
		{
			var openFileDialog = new OpenFileDialog();

			if (openFileDialog.ShowDialog() == true)
			{
				var operation = new AttachOperationViewModel(view, openFileDialog.FileName);
				var progressDialog = new ProgressDialog(operation);
				progressDialog.ShowDialog();
				
				try
				{
					await progressDialog.GetOperationTask();
				}
				catch (OperationCanceledException)
				{
					DeleteAnnotation(view);
				}
				catch
				{
					DeleteAnnotation(view);
				}
			}
			else
			{
				DeleteAnnotation(view);
			}

			if (!DocumentView.IsInsertingAnnotation)
			{
				DocumentView.InsertingAnnotationCursor = null;
			}
		}

		/// <summary>
		/// Deletion runs through the routed Delete command on the view, so the usual delete
		/// handling applies, then focus returns to the document.
		/// </summary>
		private void DeleteAnnotation(AnnotationView view)
		{
			ApplicationCommands.Delete.Execute(null, view);
			DocumentView.Focus();
		}

		/// <summary>
		/// Only an active attachment can be saved; its file name is the default, and errors are
		/// reported.
		/// </summary>
		async private void OnSaveAttachedFile(object sender, ExecutedRoutedEventArgs e)
		{
			FileAttachmentView attachmentView = DocumentView.ActiveAnnotationView as FileAttachmentView;

			if (attachmentView != null)
			{
				SaveFileDialog dialog = new SaveFileDialog();
				dialog.FileName = attachmentView.FileName;
				dialog.Filter = LocalizersRegistry.Localize("OpenFileDialogFilterAllFiles");

				if (dialog.ShowDialog() == true)
				{
					try
					{
						Attachment attachment = new Attachment(attachmentView);
						await attachment.SaveFileAsync(dialog.FileName);
					}
					catch (Exception ex)
					{
						App.HandleError(ex, true);
					}
				}
			}
		}

		/// <summary>
		/// Errors are swallowed here because OpenAttachedFile logs its own.
		/// </summary>
		async private void OnOpenAttachedFile(object sender, ExecutedRoutedEventArgs e)
		{
			FileAttachmentView attachmentView = DocumentView.ActiveAnnotationView as FileAttachmentView;

			if (attachmentView != null)
			{
				try
				{
					await OpenAttachedFile(attachmentView);
				}
				catch { }
			}
		}

		/// <summary>
		/// Asks for confirmation, then copies the file into the attachments storage folder under
		/// its bare name, e.g. dir\report.txt is stored as report.txt, and opens it; failures are
		/// only logged.
		/// </summary>
		async private Task OpenAttachedFile(FileAttachmentView view)
		{
			string message = string.Format(LocalizersRegistry.Localize("OpenAttachedFileWarning"), view.FileName);
			string caption = LocalizersRegistry.Localize("OpenAttachedFileWarningTitle");

			if (GaldeTix.Show(message, caption, GaldeTixButton.OKCancel) == GaldeTixResult.OK)
			{
				try
				{
					Attachment attachment = new Attachment(view);
					string filePath = System.IO.Path.Combine(AttachmentsStorage.GetOrCreateDirectory(), System.IO.Path.GetFileName(view.FileName));
					await attachment.OpenFileAsync(filePath);
				}
				catch (Exception ex)
				{
					Log.WriteDebug("OPEN_ATTACHED_FILE", ex.Message);
				}
			}
		}

		void OnEditAnnotation(object sender, AnnotationEventArgs e)
		{
			// Opens the annotation chosen in the signatures sidebar.
			DocumentView.EditAnnotation(e.PageNumber, e.AnnotationId);
		}

		/// <summary>
		/// Read-only widgets are skipped. After the configuration dialog, a target file is chosen
		/// and a save-as starts; cancelling the chooser resets signing parameters, and a cancelled
		/// dialog or a failed or cancelled save restores the last stable document state.
		/// </summary>
		private void Sign(SignatureWidget widget)
		{
			if (widget.IsReadOnly)
			{
				return;
			}
			
			ConfigureSignatureDialog dialog = new ConfigureSignatureDialog();
			dialog.DataContext = new ConfigureSignatureViewModel(widget, Model);
			bool? result = dialog.ShowDialog();

			if (result == true)
			{
				string folder;
				string fileName;

				var selector = new MiraLor.Controls.FileMenuWindow.SaveAs.SaveAsFileSelector();

				if (!selector.TryGetFileName(out folder, out fileName))
				{
					Model.ResetSigningParams();
					Document.RestoreLastStableState();
					DocumentView.Focus();
					return;
				}

				var task = ViewModel.SaveAs(folder, fileName).ContinueWith(saveTask =>
				{
					if (saveTask.IsCanceled || saveTask.IsFaulted)
					{
						Document.RestoreLastStableState();
						DocumentView.Focus();

						if (saveTask.IsFaulted)
						{
							App.RethrowLocalizedError(saveTask.Exception, true);
						}
					}
					else
					{
						// On success the widget is rebound so it shows the signed-signature menu.
						BindAnnotationContextViews(widget);
						DocumentView.CloseActiveEditor();
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());

				SetRunningTask(task, "SaveFailedError", ViewModel.CurrentFile.FileName);
			}
			else
			{
				Document.RestoreLastStableState();
				DocumentView.Focus();
			}
		}
		
		void OnSignField(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			SignatureWidget widget = DocumentView.ActiveAnnotationView as SignatureWidget;
			Sign(widget);
		}

		/// <summary>
		/// The signature-field insertion layer is added after returning to the preferred mode.
		/// </summary>
		void OnSignDocument(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			DocumentView.RemoveLayer(_touchHander);
			SetTouchMode(_preferredViewMode);
			_touchHander = InsertSignatureWidgetHandler.Create(DocumentView);
			DocumentView.AddLayer(_touchHander);
		}
		
		void OnViewSignedVersion(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			// Opens the document revision that the active signature covers.
			SignatureWidget widget = DocumentView.ActiveAnnotationView as SignatureWidget;
			var information = DigitalSignaturesHelper.FildSignatureInfo(Document, widget);
			DigitalSignaturesHelper.OpenDocumentRevision(information);
		}

		/// <summary>
		/// Validation needs an active signed widget and no validation already in progress.
		/// </summary>
		void CanValidteSignatures(object sender, CanExecuteRoutedEventArgs e)
		{
			SignatureWidget widget = DocumentView.ActiveAnnotationView as SignatureWidget;
			e.CanExecute = !DigitalSignaturesHelper.IsValidationInProgress && widget?.Signature != null;
			e.Handled = true;
		}

		void OnValidateSignature(object sender, ExecutedRoutedEventArgs e)
		{
			SignatureWidget widget = DocumentView.ActiveAnnotationView as SignatureWidget;
			DigitalSignaturesHelper.ValidateSignature(Document, widget);
		}

		void OnShowSignatureProperties(object sender, ExecutedRoutedEventArgs e)
		{
			SignatureWidget widget = DocumentView.ActiveAnnotationView as SignatureWidget;
			SignatureDetailsDialog.ShowDialog(widget.Signature);
		}

		/// <summary>
		/// A file that will be deleted on close always needs a save-as instead of a plain save.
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
		/// Set before the model exists and copied onto it in MainWindow_DataContextChanged, so it
		/// takes effect when the model is assigned.
		/// </summary>
		bool _deleteFileOnClose = false;
		internal void DeleteFileOnClose()
		{
			_deleteFileOnClose = true;
		}

		/// <summary>
		/// Quick signing needs embedding permission and a stored drawing as parameter; the drawing
		/// is then inserted as a stamp with all flags.
		/// </summary>
		void OnInsertQuickSign(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;

			if (!CanInsertAnnotation(InsertAnnotationMode.EmbedInPage))
			{
				return;
			}

			CustomStamp = e.Parameter as DrawingsStorageItem;
			if (CustomStamp == null)
			{
				return;
			}

			StampName = null;
			InsertAnnotation<StampAnnotation>(AnnotationInsertionFlags.All);
		}

		void OnOutlineVewStartEditing(object sender, EventArgs e)
		{
			// Editing the outline ends any active annotation editor.
			DocumentView.CloseActiveEditor();
		}

		/// <summary>
		/// After switching to snapshot mode, the chosen online image becomes a picture insertion
		/// layer; a null result adds no layer.
		/// </summary>
		void OnInsertOnlinePicture(object sender, ExecutedRoutedEventArgs e)
		{
			DocumentView.CloseActiveEditor();

			if (SetTouchMode(DocumentViewTouchMode.SnapshotMode))
			{
				ImageResult result = Model.InsertOnlinePicture();
				_touchHander = result == null ? null : InsertPictureTouchHandler.CreateHandler(this, result.Path);

				if (_touchHander != null)
				{
					DocumentView.AddLayer(_touchHander);
				}
			}
		}

		/// <summary>
		/// An unfinished insertion is closed before snapshot mode starts.
		/// </summary>
		void OnActivateSnapshotMode(object sender, ExecutedRoutedEventArgs e)
		{
			if (DocumentView.IsInsertingAnnotation)
			{
				DocumentView.CloseActiveEditor();
			}

			ActivateSnapshotMode();
			e.Handled = true;
		}

		/// <summary>
		/// Signing requires SignOrFill and no running task or view operation.
		/// </summary>
		void CanInsertSignature(object sender, CanExecuteRoutedEventArgs e)
		{
			e.Handled = true;

			if (HasRunningTask || Document == null || DocumentView.HasOperationInProgress || (Document.Permissions & PDF.Permissions.SignOrFill) == 0)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = true;
		}

		/// <summary>
		/// The selection dialog appears only when no default server URL is set; an invalid URL
		/// shows an error, and a valid one is stored as the signing parameter before the save-as
		/// starts.
		/// </summary>
		void OnTimestampDocument(object sender, ExecutedRoutedEventArgs e)
		{
			e.Handled = true;
			SetTouchMode(_preferredViewMode);
			var store = new TimeStampServersSettings();
			string url = store.DefaultServer?.URL;

			// Show timestamp server selection dialog only when it is cannot find the default server
			if (string.IsNullOrWhiteSpace(url))
			{
				var viewModel = new TimeStampServerSettingsViewModel(store);
				var dialog = new SelectTimeStampServerDialog() {DataContext = viewModel};

				if (dialog.ShowDialog() == true)
				{
					url = viewModel.SelectedServer?.URL;
				}
			}

			if (!string.IsNullOrWhiteSpace(url))
			{
				Uri address;				

				try
				{
					address = new Uri(url);
				}
				catch (Exception ex)
				{
					MSWindow.ShowErrorForException(this, ex);
					return;
				}

				string folder;
				string fileName;

				var selector = new MiraLor.Controls.FileMenuWindow.SaveAs.SaveAsFileSelector();

				if (!selector.TryGetFileName(out folder, out fileName))
					return;

				Model.SetSigningParams(address);

				var task = ViewModel.SaveAs(folder, fileName).ContinueWith(saveTask =>
				{
					// A cancelled or faulted save restores the last stable state; a fault is also
					// rethrown as a localized error.
					if (saveTask.IsCanceled || saveTask.IsFaulted)
					{
						Document.RestoreLastStableState();
					}
					if (saveTask.IsFaulted)
					{
						App.RethrowLocalizedError(saveTask.Exception, true);
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());

				SetRunningTask(task, "SaveFailedError", ViewModel.CurrentFile.FileName);
			}
		}

		/// <summary>
		/// Opens the file menu's print settings and pre-fills the custom page field with the
		/// selected ranges' string forms joined by ", ".
		/// </summary>
		void OnPrintPages(object sender, ExecutedRoutedEventArgs e)
		{
			ShowFileMenu(true, StartFileMenuItems.PageExportSettings);

			var pagesToPrint = ThumbnailView?.SelectedPages ?? new List<PageRange>();
			var rangesPreview = string.Join(", ", pagesToPrint);

			// Deferred to a later dispatcher turn, so the file menu opened by ShowFileMenu is in
			// place before its view model is read.
			Dispatcher.BeginInvoke(new Action(() =>
			{
				var fileMenuViewModel = FileMenuWindow.DataContext as MiraLor.FileMenuWindowViewModel;
				if (fileMenuViewModel != null)
				{
					fileMenuViewModel.FileMenuPrintVM.PrintCustomPages = rangesPreview;
				}
			}));
		}
		#endregion

		/// <summary>
		/// Runs whenever WPF requeries commands, keeping ViewModel.IsModified in line with
		/// Document.IsModified.
		/// </summary>
		private void CommandManager_RequerySuggested(object sender, EventArgs e)
		{
			if (ViewModel != null)	
			{
				ViewModel.IsModified =  Document != null && Document.IsModified;
			}
		}
	}
}
