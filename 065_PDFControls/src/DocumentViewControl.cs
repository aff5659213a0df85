using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PDF.Controls.Collections;

namespace PDF.Controls
{
	/// <summary>
	/// The control that shows a PagedDocument: which page is current, the scale of its content,
	/// how pages are laid out and scrolled. It draws no page itself: page content comes from the
	/// PDF wrapper, whose engine here is the plain stand-in (stubs/PDFEngine), so pages show blank.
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
			new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault | FrameworkPropertyMetadataOptions.AffectsMeasure, null, CoerceContentScale));

		public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(
			nameof(Columns), typeof(int), typeof(DocumentView), new FrameworkPropertyMetadata(1, FrameworkPropertyMetadataOptions.AffectsMeasure));

		public static readonly DependencyProperty TouchModeProperty = DependencyProperty.Register(
			nameof(TouchMode), typeof(bool), typeof(DocumentView), new PropertyMetadata(false));

		public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
			nameof(IsReadOnly), typeof(bool), typeof(DocumentView), new PropertyMetadata(false));

		public static readonly DependencyProperty InteractionModeProperty = DependencyProperty.Register(
			nameof(InteractionMode), typeof(DocumentViewInteractionMode), typeof(DocumentView), new PropertyMetadata(DocumentViewInteractionMode.Scroll));

		public static readonly DependencyProperty PageScrollModeProperty = DependencyProperty.Register(
			nameof(PageScrollMode), typeof(PageScrollMode), typeof(DocumentView), new PropertyMetadata(PageScrollMode.Disabled));

		public event EventHandler CurrentPageChanged;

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

		public double MinContentScale { get; set; } = 0.1;

		public double MaxContentScale { get; set; } = 64.0;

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

		/// <summary>Makes page the current page; the engine is told which page is in view.</summary>
		public void GoToPage(int page, bool scrollToTop)
		{
			CurrentPage = page;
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
			if (e.OldValue is PagedDocument oldDocument)
				oldDocument.Pages.CollectionChanged -= view.OnPagesChanged;
			if (e.NewValue is PagedDocument newDocument)
				newDocument.Pages.CollectionChanged += view.OnPagesChanged;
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
			view.CurrentPageChanged?.Invoke(view, EventArgs.Empty);
		}

		private static object CoerceContentScale(DependencyObject d, object value)
		{
			var view = (DocumentView)d;
			return Math.Max(view.MinContentScale, Math.Min(view.MaxContentScale, (double)value));
		}
	}

}
