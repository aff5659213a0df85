using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PDF.Controls.Annotations;
using PDF.Controls.Collections;
using PDF.Controls.Editing;
using PDF.Controls.Events;

namespace PDF.Controls
{
	using Point = System.Windows.Point;
	using Rect = System.Windows.Rect;

	/// <summary>
	/// The control that shows a PagedDocument: which page is current, the scale of its content,
	/// how pages are laid out and scrolled. Its pages stand in a ScrollablePagesContainer, whose
	/// PagesProvider makes a page view (PageEditorView) for each page in view; page content comes
	/// from the PDF wrapper, whose engine here is the plain stand-in (stubs/PDFEngine).
	/// </summary>
	public class DocumentView : Control
	{
		public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(
			nameof(Document), typeof(PagedDocument), typeof(DocumentView), new PropertyMetadata(null, OnDocumentChanged));

		public static readonly DependencyProperty CurrentPageProperty = DependencyProperty.Register(
			nameof(CurrentPage), typeof(int), typeof(DocumentView),
			new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentPageChanged, CoerceCurrentPage));

		public static readonly DependencyProperty ContentScaleProperty = DependencyProperty.Register(
			nameof(ContentScale), typeof(double), typeof(DocumentView),
			new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsMeasure,
				(d, e) => ((DocumentView)d).mPagesContainer.ContentScale = (double)e.NewValue, CoerceContentScale));

		public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
			nameof(Columns), typeof(int), typeof(DocumentView), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsMeasure,
				(d, e) => ((DocumentView)d).mPagesContainer.Columns = (int)e.NewValue));

		public static readonly DependencyProperty TouchModeProperty = DependencyProperty.Register(
			nameof(TouchMode), typeof(bool), typeof(DocumentView), new PropertyMetadata(false));

		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
			nameof(IsReadOnly), typeof(bool), typeof(DocumentView), new PropertyMetadata(false, (d, e) => ((DocumentView)d).ApplyModes()));

		public static readonly DependencyProperty InteractionModeProperty = DependencyProperty.Register(
			nameof(InteractionMode), typeof(DocumentViewInteractionMode), typeof(DocumentView), new PropertyMetadata(DocumentViewInteractionMode.Scroll, (d, e) => ((DocumentView)d).ApplyModes()));

		public static readonly DependencyProperty PageScrollModeProperty = DependencyProperty.Register(
			nameof(PageScrollMode), typeof(PageScrollMode), typeof(DocumentView), new PropertyMetadata(PageScrollMode.Disabled,
				(d, e) => ((DocumentView)d).mPagesContainer.PageScrollMode = (PageScrollMode)e.NewValue));

		public event EventHandler CurrentPageChanged;

		/// <summary>An annotation view on the pages took the focus: its editor is open.</summary>
		public event AnnotationViewEventHandler AnnotationBeginEditing;

		/// <summary>The open annotation editor was closed (see CloseActiveEditor).</summary>
		public event AnnotationViewEventHandler AnnotationEndEditing;

		/// <summary>An annotation view on the pages was clicked.</summary>
		public event AnnotationViewEventHandler AnnotationClick;

		/// <summary>A page view made the view of one of its annotations.</summary>
		public event AnnotationViewEventHandler AnnotationViewCreated;

		/// <summary>The note of a markup annotation (its popout) is about to close.</summary>
		public event AnnotationViewEventHandler AnnotationPopoutClosing;

		/// <summary>The editor of the selected page content changed (see PageContentEditor).</summary>
		public event EventHandler<PageElementEditorChangedEventArgs> PageContentEditorChanged;

		/// <summary>The properties of a widget were asked for from its edit popout (see ShowWidgetEditPopout).</summary>
		public event AnnotationViewEventHandler AnnotationShowProperties;

		/// <summary>The selected text changed (see HasSelection).</summary>
		public event EventHandler SelectionChanged;

		/// <summary>A text selection was made while the pointer highlights what it selects.</summary>
		public event EventHandler HighlightSelectionChanged;

		/// <summary>
		/// The ends of the selected text, as page and character offset: the anchor, where it began,
		/// and the caret, where it ends. The pages' provider (PagesProvider) moves them with the pointer.
		/// </summary>
		internal int mAnchorPage, mAnchorOffset, mCaretPage, mCaretOffset;

		/// <summary>
		/// The layers: the pages' container, and over it the touch and insertion handlers (see
		/// AddLayer), stacked over the whole view; the container, the first that scrolls, takes the
		/// view's scrolling.
		/// </summary>
		private readonly LayersContainer mLayers = new LayersContainer();

		/// <summary>The pages, laid out and scrolled; its drag handler is the open annotation editor.</summary>
		private readonly ScrollablePagesContainer mPagesContainer = new ScrollablePagesContainer();

		/// <summary>The page views of the document's pages, its text selection and its search (null without a document).</summary>
		private PagesProvider mPagesProvider;

		/// <summary>The drag handler of the annotation being inserted (see InsertAnnotation).</summary>
		private AnnotationBoundingBoxEditor mInsertionEditor;

		/// <summary>
		/// The scroll viewer that holds the layers: the windows find it under the view and give it
		/// their middle-click scrolling and page indicator (PDFMainWindow.OnLoaded).
		/// </summary>
		private readonly ScrollViewer mScrollViewer;

		public DocumentView()
		{
			mLayers.Children.Add(mPagesContainer);
			mPagesContainer.Focusable = true;
			mPagesContainer.MinContentScale = 0.1;
			mPagesContainer.MaxContentScale = 64.0;
			mPagesContainer.CurrentPageChanged += (sender, e) => CurrentPage = mPagesContainer.CurrentPage;
			mPagesContainer.ContentScaleChanged += (sender, e) => ContentScale = mPagesContainer.ContentScale;
			mScrollViewer = new ScrollViewer { Content = mLayers, CanContentScroll = true, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto };
			AddVisualChild(mScrollViewer);
			AddLogicalChild(mScrollViewer);
			ApplyModes();
			// Each query is answered here, whatever the answer: the windows' bindings of these commands ask the view again.
			CommandBindings.Add(new CommandBinding(NavigationCommands.IncreaseZoom, (sender, e) => ContentScale *= ZoomStep,
				(sender, e) => { e.CanExecute = Document != null && ContentScale < MaxContentScale; e.Handled = true; }));
			CommandBindings.Add(new CommandBinding(NavigationCommands.DecreaseZoom, (sender, e) => ContentScale /= ZoomStep,
				(sender, e) => { e.CanExecute = Document != null && ContentScale > MinContentScale; e.Handled = true; }));
			CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseBack, (sender, e) => { mHistory.MoveBack(); ShowDestination(mHistory.Destination); },
				(sender, e) => { e.CanExecute = Document != null && mHistory.CanMoveBack; e.Handled = true; }));
			CommandBindings.Add(new CommandBinding(NavigationCommands.BrowseForward, (sender, e) => { mHistory.MoveForward(); ShowDestination(mHistory.Destination); },
				(sender, e) => { e.CanExecute = Document != null && mHistory.CanMoveForward; e.Handled = true; }));
			CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, async (sender, e) => await CopySelectedText(),
				(sender, e) => e.CanExecute = Document != null && HasSelection));
		}

		/// <summary>Puts the selected text (ExtractTextOperation over its ends) on the clipboard.</summary>
		private async Task CopySelectedText()
		{
			var operation = new ExtractTextOperation(Pages, mAnchorPage, mAnchorOffset, mCaretPage, mCaretOffset);
			await operation.Start();
			ClipboardSafe.SetText(operation.Text);
		}

		/// <summary>The factor of one zoom step (IncreaseZoom, DecreaseZoom), as the pages' own wheel zoom.</summary>
		private const double ZoomStep = 1.2;

		/// <summary>The destinations gone to (GoTo), for BrowseBack and BrowseForward; cleared with the document.</summary>
		private readonly NavigationHistory mHistory = new NavigationHistory();

		/// <summary>
		/// Hands the interaction mode and read-only state to the pages: text selection in SelectText,
		/// the content kinds to edit in the edit modes, form fields in EditForm, drag scrolling in
		/// Scroll.
		/// </summary>
		private void ApplyModes()
		{
			var mode = InteractionMode;
			mPagesContainer.IsTouchScrollEnabled = mode == DocumentViewInteractionMode.Scroll;
			if (mPagesProvider == null)
				return;
			mPagesProvider.ReadOnly = IsReadOnly;
			mPagesProvider.IsTextSelectionEnabled = mode == DocumentViewInteractionMode.SelectText;
			mPagesProvider.ContentEditingMode = mode == DocumentViewInteractionMode.EditContent ? PageContentEditingMode.AllContent
				: mode == DocumentViewInteractionMode.EditText ? PageContentEditingMode.Text
				: mode == DocumentViewInteractionMode.EditImages ? PageContentEditingMode.Image
				: mode == DocumentViewInteractionMode.EditPaths ? PageContentEditingMode.Path
				: PageContentEditingMode.None;
			mPagesProvider.AnnotationsMode = mode == DocumentViewInteractionMode.EditForm ? AnnotationsMode.EditForm
				: mPagesProvider.ContentEditingMode != PageContentEditingMode.None ? AnnotationsMode.None
				: AnnotationsMode.Annotate;
		}

		/// <summary>The annotation type of the wrapper's annotation class T (LineAnnotation: Line).</summary>
		internal static AnnotationType AnnotationTypeOf(Type type)
		{
			return (AnnotationType)Enum.Parse(typeof(AnnotationType), type.Name.Substring(0, type.Name.Length - "Annotation".Length), true);
		}

		/// <summary>A page view made the view of one of its annotations: its clicks are the view's AnnotationClick.</summary>
		internal void OnAnnotationViewCreated(AnnotationView view)
		{
			view.Click += (sender, e) => AnnotationClick?.Invoke(this, new AnnotationViewEventArgs((AnnotationView)sender));
			AnnotationViewCreated?.Invoke(this, new AnnotationViewEventArgs(view));
		}

		/// <summary>
		/// A press on a page while an annotation is inserted: the insertion editor starts its drag
		/// there (its first drag adds the annotation), before the pages' container takes the press.
		/// In text editing with AutomaticallyInsertText set, a press on a page inserts a text block
		/// there (InsertTextBlock, in TextStyleProvider's style); the engine's refusal is shown as the
		/// program's error, and the press goes on to the pages.
		/// </summary>
		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseLeftButtonDown(e);
			var pressed = e.GetPosition(this);
			if (AutomaticallyInsertText && InteractionMode == DocumentViewInteractionMode.EditText && CanInsertObjectAtPoint(pressed))
			{
				try
				{
					InsertTextBlock(pressed, null);
					e.Handled = true;
				}
				catch (Exception ex)
				{
					PDFCommon.PDFApplication.HandleError(ex, true);
				}
				return;
			}
			var editor = mInsertionEditor;
			if (editor == null || editor.IsDragging)
				return;
			var point = e.GetPosition(mPagesContainer);
			if (mPagesContainer.GetPageByPoint(point, out int page) && mPagesContainer.GetPageView(page) is PagePresentationView pageView
				&& editor.DragStart(pageView, mPagesContainer.TranslatePoint(point, pageView)))
			{
				editor.AnnotationView.DragStopped -= OnInsertedViewDragStopped;
				editor.AnnotationView.DragStopped += OnInsertedViewDragStopped;
			}
		}

		protected override int VisualChildrenCount => 1;

		protected override Visual GetVisualChild(int index) => mScrollViewer;

		protected override Size MeasureOverride(Size constraint)
		{
			mScrollViewer.Measure(constraint);
			return mScrollViewer.DesiredSize;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			mScrollViewer.Arrange(new Rect(arrangeBounds));
			return arrangeBounds;
		}

		/// <summary>Puts layer over the pages, above the layers already there.</summary>
		public void AddLayer(UIElement layer)
		{
			mLayers.Children.Add(layer);
		}

		public void RemoveLayer(UIElement layer)
		{
			mLayers.Children.Remove(layer);
		}

		/// <summary>The annotation view whose editor is open (the one that has the focus); null when none.</summary>
		public AnnotationView ActiveAnnotationView { get; private set; }

		/// <summary>Whether an annotation is being inserted (InsertAnnotation until CloseActiveEditor).</summary>
		public bool IsInsertingAnnotation => mInsertionEditor != null;

		/// <summary>The editor of the selected page content; null while no page element is selected.</summary>
		public PageElementEditor PageContentEditor { get; private set; }

		/// <summary>Whether a click on a page in text editing inserts a text block there.</summary>
		public bool AutomaticallyInsertText { get; set; }

		/// <summary>Gives the style of a new text block (see InsertTextBlock).</summary>
		public Func<RichTextStyle> TextStyleProvider { get; set; }

		/// <summary>
		/// Adds a text block, styled by style (TextStyleProvider's where null), to the content of
		/// the page under point, and makes its editor the page content editor.
		/// </summary>
		public PageElementEditor InsertTextBlock(Point point, RichTextStyle style)
		{
			CloseActiveEditor();
			style ??= TextStyleProvider?.Invoke();
			int page = -1;
			GetPageByPoint(point, ref page);
			var pageView = (PageEditorView)GetPageView(page);
			var at = pageView.UserPoint(TranslatePoint(point, pageView));
			var block = pageView.Layout.InsertTextBlock(at, style);
			pageView.Layout.SaveChanges();
			SetPageContentEditor(new TextBlockEditor(pageView, block, style) { EditingContent = true });
			return PageContentEditor;
		}

		private void SetPageContentEditor(PageElementEditor editor)
		{
			var previous = PageContentEditor;
			PageContentEditor = editor;
			PageContentEditorChanged?.Invoke(this, new PageElementEditorChangedEventArgs(previous, editor));
		}

		/// <summary>
		/// Starts the insertion of an annotation of type T: the pointer becomes cursor and the
		/// returned drag handler (free resizing, as for a new annotation) waits for the area. It
		/// closes, raising its Close event, with CloseActiveEditor.
		/// </summary>
		public AnnotationBoundingBoxEditor InsertAnnotation<T>(Cursor cursor, AnnotationInsertionFlags flags) where T : Annotation
		{
			CloseActiveEditor();
			mInsertionEditor = AnnotationBoundingBoxEditor.ForAnnotationType(typeof(T));
			mInsertionEditor.ResizeMode = ResizeMode.Free;
			mInsertionEditor.InsertedAnnotationType = typeof(T);
			mInsertionEditor.InsertionFlags = flags;
			mPagesContainer.DragHandler = mInsertionEditor;
			Cursor = cursor;
			return mInsertionEditor;
		}

		/// <summary>
		/// Adds an annotation of type T to the page under point (this view's) and gives its view
		/// there, for the caller to edit.
		/// </summary>
		public AnnotationView InsertAnnotation<T>(Point point) where T : Annotation
		{
			CloseActiveEditor();
			int page = -1;
			GetPageByPoint(point, ref page);
			var pageView = GetPageView(page);
			var at = pageView.UserPoint(TranslatePoint(point, pageView));
			var annotation = pageView.Page.AddAnnotation(AnnotationTypeOf(typeof(T)), at.X, at.Y, at.X, at.Y);
			pageView.Page.Serialize();
			return pageView.GetAnnotationView(annotation);
		}

		/// <summary>Pastes the markup annotation that the clipboard holds (see MarkupAnnotationView.ContentType) onto the page under point, and gives its view.</summary>
		public AnnotationView PasteAnnotation(Point point)
		{
			CloseActiveEditor();
			int page = -1;
			GetPageByPoint(point, ref page);
			var pageView = GetPageView(page);
			var at = pageView.UserPoint(TranslatePoint(point, pageView));
			var annotation = pageView.Page.PasteAnnotation((byte[])Clipboard.GetData(MarkupAnnotationView.ContentType), at.X, at.Y);
			pageView.Page.Serialize();
			return pageView.GetAnnotationView(annotation);
		}

		/// <summary>
		/// Adds a form field of type T, named after nameTemplate and set up by configure, with its
		/// widget on the page under point, and gives the widget's view.
		/// </summary>
		public WidgetView InsertWidget<T>(Point point, string nameTemplate, Action<T> configure) where T : FormField
		{
			var field = (T)Document.Document.Form.AddField<T>(nameTemplate);
			configure?.Invoke(field);
			return InsertWidget(point, field);
		}

		/// <summary>Adds a widget of field on the page under point, and gives its view.</summary>
		public WidgetView InsertWidget<T>(Point point, T field) where T : FormField
		{
			CloseActiveEditor();
			int page = -1;
			GetPageByPoint(point, ref page);
			var pageView = GetPageView(page);
			var at = pageView.UserPoint(TranslatePoint(point, pageView));
			var widget = pageView.Page.AddWidget(field, at.X, at.Y, at.X, at.Y);
			pageView.Page.Serialize();
			return pageView.GetAnnotationView(widget) as WidgetView;
		}

		/// <summary>Adds the picture of the file at path to the content of the page under point, scaled by scale.</summary>
		public Task InsertImage(Point point, string path, double scale)
		{
			return InsertImage(point, System.Windows.Media.Imaging.BitmapFrame.Create(new Uri(path)), scale);
		}

		/// <summary>Adds image to the content of the page under point, its top left corner there, scaled by scale.</summary>
		public async Task InsertImage(Point point, System.Windows.Media.Imaging.BitmapSource image, double scale)
		{
			await Task.Yield();
			int page = -1;
			GetPageByPoint(point, ref page);
			var pageView = GetPageView(page);
			var at = pageView.UserPoint(TranslatePoint(point, pageView));
			var id = new Packaging.PdfImageXObjectWriter(Document.Document) { BitmapSource = image }.Commit();
			var layout = pageView.Page.GetLayout(true);
			layout.InsertImage(at, id, scale);
			layout.SaveChanges();
		}

		/// <summary>Moves the view's annotation to rect (in this view's coordinates) on its page.</summary>
		public void SetAnnotationRect(AnnotationView view, Rect rect)
		{
			var pageView = view.PagePresentationView;
			pageView.SetAnnotationRect(view, new Rect(TranslatePoint(rect.TopLeft, pageView), rect.Size));
		}

		/// <summary>Whether some text is selected: the selection's two ends differ.</summary>
		public bool HasSelection => mAnchorPage != mCaretPage || mAnchorOffset != mCaretOffset;

		/// <summary>Whether the selected text runs over more than one page.</summary>
		public bool IsSelectionMultiPage => mAnchorPage != mCaretPage;

		/// <summary>
		/// Adds a link annotation over the selected text (on one page) and gives its view, which
		/// takes the focus.
		/// </summary>
		public AnnotationView AddLinkOnSelectedText()
		{
			var page = Pages[mCaretPage];
			int offset = Math.Min(mAnchorOffset, mCaretOffset);
			var quadrilaterals = page.GetText(true).Quadrilaterals(offset, Math.Max(mAnchorOffset, mCaretOffset) - offset);
			double left = double.MaxValue, bottom = double.MaxValue, right = double.MinValue, top = double.MinValue;
			foreach (var quad in quadrilaterals)
			{
				foreach (var corner in new[] { quad.Point1, quad.Point2, quad.Point3, quad.Point4 })
				{
					left = Math.Min(left, corner.X);
					bottom = Math.Min(bottom, corner.Y);
					right = Math.Max(right, corner.X);
					top = Math.Max(top, corner.Y);
				}
			}

			var link = page.AddAnnotation(AnnotationType.Link, left, bottom, right, top);
			page.Serialize();
			var view = GetPageView(mCaretPage).GetAnnotationView(link);
			view.Focus();
			return view;
		}

		/// <summary>Highlights the selected text in color, as author's annotations, page by page.</summary>
		public Task HighlightSelection(Color color, string author) => MarkupSelection<HighlightAnnotation>(color, author);

		public Task UnderlineSelection(Color color, string author) => MarkupSelection<UnderlineAnnotation>(color, author);

		public Task StrikeoutSelection(Color color, string author) => MarkupSelection<StrikeOutAnnotation>(color, author);

		private Task MarkupSelection<T>(Color color, string author) where T : TextMarkupAnnotation
		{
			return new TextMarkupOperation<T>(Pages, mAnchorPage, mAnchorOffset, mCaretPage, mCaretOffset) { Color = color, Author = author }.Start();
		}

		private string mSearchedText;
		private SearchFlags mSearchFlags;

		/// <summary>
		/// The search of SearchedText through the document's pages, from the current page; the find
		/// dialog steps through its matches, each selected (PagesProvider) and its page shown.
		/// </summary>
		public SearchResultsIterator SearchResultsIterator => mPagesProvider?.SearchResultsIterator;

		/// <summary>The text that the view searches for; null for none. A new text starts the search again at the current page.</summary>
		public string SearchedText
		{
			get { return mSearchedText; }
			set
			{
				mSearchedText = value;
				RestartSearch();
			}
		}

		/// <summary>How SearchedText matches (case, whole words); a change starts the search again.</summary>
		public SearchFlags SearchFlags
		{
			get { return mSearchFlags; }
			set
			{
				mSearchFlags = value;
				RestartSearch();
			}
		}

		private void RestartSearch()
		{
			if (mPagesProvider != null && Pages.Count > 0)
				mPagesProvider.UpdateSerachResults(mSearchedText, mSearchFlags, CurrentPage);
		}

		/// <summary>The search stepped to a match: its page comes into view.</summary>
		private void OnSearchPositionChanged(object sender, EventArgs e)
		{
			var iterator = (SearchResultsIterator)sender;
			if (iterator.CurrentResult >= 0 && iterator.CurrentResult < iterator.CurrentPageMatches.Count)
				GoToPage(iterator.CurrentPage, false);
		}

		/// <summary>The provider moved the ends of the selected text.</summary>
		private void OnProviderSelectionChanged(object sender, EventArgs e)
		{
			mAnchorPage = mPagesProvider.AnchorPage;
			mAnchorOffset = mPagesProvider.AnchorOffset;
			mCaretPage = mPagesProvider.CaretPage;
			mCaretOffset = mPagesProvider.CaretOffset;
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Shows the page that destination points at.</summary>
		public void GoTo(Destination destination)
		{
			mHistory.Push(destination);
			ShowDestination(destination);
		}

		private void ShowDestination(Destination destination)
		{
			GoToPage(destination.GetPage(Document.Document), true);
		}

		/// <summary>Ends the insertion under way and the editing of the active annotation view.</summary>
		public void CloseActiveEditor()
		{
			if (mInsertionEditor != null)
			{
				mInsertionEditor = null;
				Cursor = null;
				mPagesContainer.DragHandler = null;
			}

			CloseActiveAnnotationView();
		}

		private void CloseActiveAnnotationView()
		{
			var view = ActiveAnnotationView;
			if (view != null)
			{
				ActiveAnnotationView = null;
				if (mPagesContainer.DragHandler == view.DragHandler && mInsertionEditor == null)
					mPagesContainer.DragHandler = null;
				if (view.IsKeyboardFocusWithin)
					Focus();
				AnnotationEndEditing?.Invoke(this, new AnnotationViewEventArgs(view));
				// An inserted annotation is new until its first editing ends.
				view.IsNewAnnotation = false;
			}
		}

		/// <summary>
		/// The view's own editor (see AnnotationBoundingBoxEditor.ForAnnotationType), which the pages'
		/// container hands the drags on the view and its arrow keys move.
		/// </summary>
		private void GiveEditor(AnnotationView view)
		{
			var editor = AnnotationBoundingBoxEditor.ForAnnotationType(view.AnnotationType);
			editor.AnnotationView = view;
			view.DragHandler = editor;
			if (mInsertionEditor == null)
				mPagesContainer.DragHandler = editor;
		}

		/// <summary>
		/// The drag that drew the inserted annotation ended: an insertion of one annotation
		/// (PersistentContextMenu or JustOne) ends and the new annotation is edited with its own
		/// editor; otherwise the insertion editor waits for the next one. Free drawing goes on
		/// adding strokes to its annotation.
		/// </summary>
		private void OnInsertedViewDragStopped(object sender, EventArgs e)
		{
			var view = (AnnotationView)sender;
			view.DragStopped -= OnInsertedViewDragStopped;
			var editor = mInsertionEditor;
			if (editor == null || editor.AnnotationView != view || editor is FreeDrawEditor)
				return;
			if ((editor.InsertionFlags & (AnnotationInsertionFlags.PersistentContextMenu | AnnotationInsertionFlags.JustOne)) != 0)
			{
				mInsertionEditor = null;
				Cursor = null;
			}
			else
				editor.AnnotationView = null;
			GiveEditor(view);
		}

		/// <summary>Opens the editor of the annotation annotationId on page: its view takes the focus.</summary>
		public void EditAnnotation(int page, ObjectId annotationId)
		{
			var pageView = GetPageView(page);
			var annotation = pageView?.Page.AnnotationWithId(annotationId);
			if (annotation != null)
				pageView.GetAnnotationView(annotation)?.Focus();
		}

		protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnGotKeyboardFocus(e);
			var element = e.NewFocus as DependencyObject;
			while (element != null && element != this && element is not AnnotationView)
				element = VisualTreeHelper.GetParent(element);
			var view = element as AnnotationView;
			if (view == null)
			{
				// A press on the pages, off the annotations, ends the editing of the active one.
				if (e.NewFocus == mPagesContainer && mInsertionEditor == null)
					CloseActiveAnnotationView();
				return;
			}
			if (view == ActiveAnnotationView)
				return;
			var inserted = mInsertionEditor != null && mInsertionEditor.AnnotationView == view;
			if (inserted)
				CloseActiveAnnotationView();
			else
				CloseActiveEditor();
			ActiveAnnotationView = view;
			if (!inserted)
				GiveEditor(view);
			AnnotationBeginEditing?.Invoke(this, new AnnotationViewEventArgs(view));
		}

		/// <summary>Shows the widget's name panel below the widget, in its page's popout area.</summary>
		public void ShowWidgetEditPopout(WidgetEditView view)
		{
			var pageView = view.PagePresentationView;
			pageView.ClosePopout();
			var box = pageView.GetAnnotationRect(view.Annotation);
			var popout = new PopoutWidgetEditView(view);
			popout.ShowProperties += (sender, editView) => AnnotationShowProperties?.Invoke(this, new AnnotationViewEventArgs(editView));
			var popoutView = new PopoutView { Content = popout };
			Canvas.SetLeft(popoutView, box.Left);
			Canvas.SetTop(popoutView, box.Bottom);
			pageView.PopoutView = popoutView;
			pageView.Children.Add(popoutView);
		}

		/// <summary>Closes the name panel of the widget's view (its page's popout).</summary>
		public void CloseWidgetEditPopout(WidgetEditView view)
		{
			view.PagePresentationView.ClosePopout();
		}

		/// <summary>Closes the popout that a page of the view shows, if any.</summary>
		public void ClosePopout()
		{
			foreach (var pageView in PageViews)
				pageView.ClosePopout();
		}

		/// <summary>Shows popout (the annotation's note) over view's page, in the page's popout area.</summary>
		public void ShowPopout(MarkupAnnotationView view, UIElement popout)
		{
			var pageView = view.PagePresentationView;
			pageView.ClosePopout();
			var rect = pageView.PopoutRect;
			if (rect.IsEmpty || rect.Width <= 0 || rect.Height <= 0)
			{
				var box = pageView.GetAnnotationRect(view.Annotation);
				rect = new Rect(box.Right, box.Top, 200, 150);
				pageView.PopoutRect = rect;
			}

			var popoutView = new PopoutView { MarkupView = view, Content = popout, Width = rect.Width, Height = rect.Height };
			Canvas.SetLeft(popoutView, rect.X);
			Canvas.SetTop(popoutView, rect.Y);
			pageView.PopoutView = popoutView;
			pageView.Children.Add(popoutView);
		}

		/// <summary>The views of the pages that the view holds (the pages in and near view).</summary>
		private IEnumerable<PagePresentationView> PageViews => mPagesContainer.Children.OfType<PagePresentationView>();

		private PagePresentationView GetPageView(int page)
		{
			return mPagesContainer.GetPageView(page) as PagePresentationView;
		}

		/// <summary>Where page stands in this view; Rect.Empty when the view holds no view of it.</summary>
		public Rect GetPageRect(int page)
		{
			var pageView = GetPageView(page);
			return pageView == null ? Rect.Empty : pageView.TransformToAncestor(this).TransformBounds(new Rect(pageView.RenderSize));
		}

		/// <summary>The page under point (in this view); false, leaving page as it was, when none is.</summary>
		public bool GetPageByPoint(Point point, ref int page)
		{
			for (int i = 0; Pages != null && i < Pages.Count; i++)
			{
				if (GetPageRect(i).Contains(point))
				{
					page = i;
					return true;
				}
			}

			return false;
		}

		/// <summary>The page under point (in this view); null off the pages.</summary>
		public Page GetPage(Point point)
		{
			int page = -1;
			return GetPageByPoint(point, ref page) ? Pages[page] : null;
		}

		/// <summary>rect (in this view) in the user space of page: the box of its corners there.</summary>
		public PDF.Rect GetPdfRect(Rect rect, Page page)
		{
			var pageView = GetPageView(Pages.IndexOf(page));
			var lowerLeft = pageView.UserPoint(TranslatePoint(rect.BottomLeft, pageView));
			var upperRight = pageView.UserPoint(TranslatePoint(rect.TopRight, pageView));
			return new PDF.Rect(
				new PDF.Point(Math.Min(lowerLeft.X, upperRight.X), Math.Min(lowerLeft.Y, upperRight.Y)),
				new PDF.Point(Math.Max(lowerLeft.X, upperRight.X), Math.Max(lowerLeft.Y, upperRight.Y)));
		}

		/// <summary>The point of the page under point (this view's), in the page's own space; null off the pages.</summary>
		public Point? GetAutomationCoordinates(Point point)
		{
			int page = -1;
			if (!GetPageByPoint(point, ref page))
				return null;
			var pageView = GetPageView(page);
			var userPoint = pageView.UserPoint(TranslatePoint(point, pageView));
			return new Point(userPoint.X, userPoint.Y);
		}

		/// <summary>Whether a new object may go at point: the document can be edited and a page is there.</summary>
		public bool CanInsertObjectAtPoint(Point point)
		{
			int page = -1;
			return !IsReadOnly && GetPageByPoint(point, ref page);
		}

		/// <summary>Scales the content so that the current page fills the view's width.</summary>
		public void FitWidth()
		{
			ContentScale = FitPageWidthContentScale;
		}

		/// <summary>Scales the content so that the whole current page fits in the view.</summary>
		public void FitPage()
		{
			ContentScale = FitPageContentScale;
		}

		/// <summary>The content scale at which the current page fills the view's width (the current scale when no page is laid out).</summary>
		public double FitPageWidthContentScale
		{
			get
			{
				var rect = GetPageRect(CurrentPage);
				return !rect.IsEmpty && rect.Width > 0 ? ContentScale * ActualWidth / rect.Width : ContentScale;
			}
		}

		/// <summary>The content scale at which the whole current page fits in the view (the current scale when no page is laid out).</summary>
		public double FitPageContentScale
		{
			get
			{
				var rect = GetPageRect(CurrentPage);
				return !rect.IsEmpty && rect.Width > 0 && rect.Height > 0
					? ContentScale * Math.Min(ActualWidth / rect.Width, ActualHeight / rect.Height) : ContentScale;
			}
		}

		/// <summary>What the pointer does on the pages: scroll, select text, edit content or forms.</summary>
		public DocumentViewInteractionMode InteractionMode
		{
			get { return (DocumentViewInteractionMode)GetValue(InteractionModeProperty); }
			set { SetValue(InteractionModeProperty, value); }
		}

		/// <summary>Whether scrolling moves from page to page (one page or one row of pages in view) or runs on.</summary>
		public PageScrollMode PageScrollMode
		{
			get { return (PageScrollMode)GetValue(PageScrollModeProperty); }
			set { SetValue(PageScrollModeProperty, value); }
		}

		public PagedDocument Document
		{
			get { return (PagedDocument)GetValue(DocumentProperty); }
			set { SetValue(DocumentProperty, value); }
		}

		public PagesCollection Pages => Document?.Pages;

		/// <summary>Zero-based index of the page in view; kept within the document's pages.</summary>
		public int CurrentPage
		{
			get { return (int)GetValue(CurrentPageProperty); }
			set { SetValue(CurrentPageProperty, value); }
		}

		/// <summary>Device pixels per PDF point; kept between MinContentScale and MaxContentScale.</summary>
		public double ContentScale
		{
			get { return (double)GetValue(ContentScaleProperty); }
			set { SetValue(ContentScaleProperty, value); }
		}

		public double MinContentScale
		{
			get { return mPagesContainer.MinContentScale; }
			set { mPagesContainer.MinContentScale = value; }
		}

		public double MaxContentScale
		{
			get { return mPagesContainer.MaxContentScale; }
			set { mPagesContainer.MaxContentScale = value; }
		}

		public int Columns
		{
			get { return (int)GetValue(ColumnsProperty); }
			set { SetValue(ColumnsProperty, value); }
		}

		public bool TouchMode
		{
			get { return (bool)GetValue(TouchModeProperty); }
			set { SetValue(TouchModeProperty, value); }
		}

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		/// <summary>Makes page the current page and scrolls it into view; the engine is told which page is in view.</summary>
		public void GoToPage(int page, bool scrollToTop)
		{
			CurrentPage = page;
			mPagesContainer.GoTo(CurrentPage);
		}

		public void ScrollToPage(int page)
		{
			GoToPage(page, false);
		}

		/// <summary>Whether an operation over the document's pages (see DeleteAllAnnotations) is running.</summary>
		public bool HasOperationInProgress { get; private set; }

		/// <summary>Removes every markup annotation of the document, page by page.</summary>
		public async Task DeleteAllAnnotations()
		{
			HasOperationInProgress = true;
			try
			{
				await new DeleteAllAnnotationsOperation(Pages).Start();
			}
			finally
			{
				HasOperationInProgress = false;
			}
		}

		public void GoToNextPage(bool scrollToTop)
		{
			GoToPage(CurrentPage + 1, scrollToTop);
		}

		public void GoToPreviousPage(bool scrollToTop)
		{
			GoToPage(CurrentPage - 1, scrollToTop);
		}

		private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var view = (DocumentView)d;
			view.CloseActiveEditor();
			view.mHistory.Clear();
			if (e.OldValue is PagedDocument oldDocument)
				oldDocument.Pages.CollectionChanged -= view.OnPagesChanged;
			if (view.mPagesProvider != null)
			{
				view.mPagesProvider.SearchResultsIterator.Cancel();
				view.mPagesProvider.SearchResultsIterator.PositionChanged -= view.OnSearchPositionChanged;
				view.mPagesProvider.SelectionChanged -= view.OnProviderSelectionChanged;
				view.mPagesContainer.PagesProvider = null;
				view.mPagesProvider.Dispose();
				view.mPagesProvider = null;
			}
			if (e.NewValue is PagedDocument newDocument)
			{
				newDocument.Pages.CollectionChanged += view.OnPagesChanged;
				view.mPagesProvider = new PagesProvider(newDocument.Pages);
				view.mPagesProvider.PageViewAdd += (sender, args) => args.View.DocumentView = view;
				view.mPagesProvider.SelectionChanged += view.OnProviderSelectionChanged;
				view.mPagesProvider.SearchResultsIterator.PositionChanged += view.OnSearchPositionChanged;
				view.ApplyModes();
				view.mPagesContainer.PagesProvider = view.mPagesProvider;
			}
			view.mAnchorPage = view.mAnchorOffset = view.mCaretPage = view.mCaretOffset = 0;
			view.CoerceValue(CurrentPageProperty);
		}

		private void OnPagesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			CoerceValue(CurrentPageProperty);
		}

		private static object CoerceCurrentPage(DependencyObject d, object value)
		{
			var pages = ((DocumentView)d).Pages;
			int page = (int)value, count = pages == null ? 0 : pages.Count;
			if (count <= 0 || page < 0)
				return 0;
			return page >= count ? count - 1 : page;
		}

		private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var view = (DocumentView)d;
			var document = view.Document;
			if (document != null && document.Pages.Count > 0)
				document.Document.SetCurrentPage((int)e.NewValue);
			if (view.mPagesContainer.CurrentPage != (int)e.NewValue)
				view.mPagesContainer.GoTo((int)e.NewValue);
			view.CurrentPageChanged?.Invoke(view, EventArgs.Empty);
		}

		private static object CoerceContentScale(DependencyObject d, object value)
		{
			var view = (DocumentView)d;
			return Math.Max(view.MinContentScale, Math.Min(view.MaxContentScale, (double)value));
		}
	}

}
