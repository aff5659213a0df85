/*
 * Creates and releases the page views a container asks for and keeps a map from each live view to
 * its page index. It also holds a text selection as an anchor and a caret cursor. The container's
 * pointer calls go through a visual-tree hit test, then SetCaretPosition, then UpdateSelection,
 * which sets the cursors on every live view. Search iterator moves feed into the same path through
 * SelectCurrentSearchResult. In finger mode, handle positions are pushed to TextSelectionManager.
 * The constructor subscribes to the page collection and loaded pages, and Dispose detaches those
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using PDF;

using Point = System.Windows.Point;

namespace PDF.Controls
{
	using Point = System.Windows.Point;
	using Rect = System.Windows.Rect;
	/// <summary>
	/// <see cref="PagesContainer"/> requests pages via a pages provider
	/// </summary>
	class PagesProvider: IPagesProvider, IDisposable
	{
		#region Text selection

		/// <summary>
		/// To enhance user experience, the container adjusts how the text selection
		/// is handled, depending on how the selection was initiated.
		/// </summary>
		private TextSelectionMode mTextSelectionMode;

		/// <summary>
		/// All positions (both coordinates and offets) are relative
		/// to a point of the whole text; the point is kind of long
		/// caret extending from the top of the first page to the bottom
		/// of the last page.
		/// </summary>
		class TextCursorInfo
		{
			/// <summary>
			/// Page index in the collection, the same numbering used as values in
			/// mPageView2NumberMap.
			/// </summary>
			public int Page;
			/// <summary>
			/// Character offset in the page text; UpdateSelection clamps it to the page's
			/// ContentLength and writes it back.
			/// </summary>
			public int Offset;
			/// <summary>
			/// Caret top and bottom points in page coordinates, filled by TryGetCaretPosition and
			/// converted with DevicePoint to place the text handles.
			/// </summary>
			public PDF.Point Top;
			public PDF.Point Bottom;

			/// <summary>
			/// Swaps this cursor position with another.
			/// </summary> 
			public void Swap(TextCursorInfo other)
			{
				// Swaps field by field instead of swapping references, so mAnchor and mCaret keep
				// their object identity.
				int page = Page;
				Page = other.Page;
				other.Page = page;

				int offset = Offset;
				Offset = other.Offset;
				other.Offset = offset;

				PDF.Point pos = Top;
				Top = other.Top;
				other.Top = pos;

				pos = Bottom;
				Bottom = other.Bottom;
				other.Bottom = pos;
			}
		}

		/// <summary>
		/// Position of the anchor.
		/// </summary>
		private TextCursorInfo mAnchor = new TextCursorInfo();

		/// <summary>
		/// Position of the caret; actually positions of both cursors'
		/// start points differ by at most one character. Thus, in mouse mode,
		/// the cursor will be drawn std::min(mAnchorOffset, mCaretOffset) characters
		/// lower than caret point, so that an optical illusion persists:
		/// if the user wants to expand selection, she expands it into desired
		/// direction; if the user wants to shrink it, she shrinks it into
		/// the opposite direction.
		/// </summary>
		private TextCursorInfo mCaret = new TextCursorInfo();

		/// <summary>
		/// Cursor pages.
		/// </summary>
		public int CaretPage { get { return mCaret.Page; } }
		public int CaretOffset { get { return mCaret.Offset; } }

		/// <summary>
		/// The anchor may lie before or after the caret, so callers order the two with Math.Min and
		/// Math.Max.
		/// </summary>
		public int AnchorPage { get { return mAnchor.Page; } }
		public int AnchorOffset { get { return mAnchor.Offset; } }


		/// <summary>
		/// Returns the view's page.
		/// </summary> 
		internal int GetPageNumber(PagePresentationView view)
		{
			// Throws KeyNotFoundException for a view not created by CreatePageView or already
			// passed to ReleasePageView.
			return mPageView2NumberMap[view];
		}
		#endregion

		#region IPagesProvider implementation

		/// <summary>
		/// Holds each view from CreatePageView until ReleasePageView; the settings setters and the
		/// selection and search updates loop over its keys.
		/// </summary>
		Dictionary<PagePresentationView, int> mPageView2NumberMap = new Dictionary<PagePresentationView, int>();

		/// <summary>
		/// pages may be null; in that case nothing is subscribed and SearchResultsIterator stays
		/// null.
		/// </summary>
		public PagesProvider(PDF.Controls.Collections.PagesCollection pages)
		{
			this.Pages = pages;
			if (pages != null)
			{
				pages.CollectionChanged += OnPagesChanged;
				SearchResultsIterator = new SearchResultsIterator(pages);
				SearchResultsIterator.PositionChanged += OnCurrentSearchResultChanged;
				// Only pages already loaded get a SizeChanged handler here; pages that arrive
				// later are subscribed in OnPagesChanged on Add or Replace.
				for (int i = 0; i < pages.Count; i++)
				{
					if (pages.IsLoaded(i))
					{
						var page = pages[i];
						if (page != null)
						{
							page.SizeChanged += OnPageSizeChanged;
						}
					}
				}
			}
		}

		/// <summary>
		/// Forwards any page's size change as a provider event that carries no page information.
		/// </summary>
		void OnPageSizeChanged(object sender, object e)
		{
			if (PageSizeChanged != null)
				PageSizeChanged(this, EventArgs.Empty);
		}
		#region IDisposable Members

		/// <summary>
		/// Mirrors the constructor's subscriptions and also detaches every live view from its page;
		/// Pages is set to null, so PagesCount then returns 0.
		/// </summary>
		public void Dispose()
		{
			if (Pages != null)
			{
				Pages.CollectionChanged -= OnPagesChanged;
				SearchResultsIterator.PositionChanged -= OnCurrentSearchResultChanged;
				for (int i = 0; i < Pages.Count; i++)
				{
					if (Pages.IsLoaded(i))
					{
						var page = Pages[i];
						if (page != null)
						{
							page.SizeChanged -= OnPageSizeChanged;
						}
					}
				}

				// Views stay in the map; only their Page and layout handler are cleared.
				foreach (PagePresentationView view in mPageView2NumberMap.Keys)
				{
					if (view.Page != null)
						view.Page.LayoutInvalidated -= OnPageLayoutInvalidated;
					view.Page = null;
				}
			}

			Pages = null;
		}
		#endregion

		public Thickness PageBorderThickness { get; set; }

		public Brush PageBorderBrush { get; set; }

		private void OnCurrentSearchResultChanged(object sender, EventArgs e)
		{
			SelectCurrentSearchResult();
		}

		public int PagesCount { get { return Pages != null ? Pages.Count : 0; } }

		internal PDF.Controls.Collections.PagesCollection Pages { get; private set; }

		public event EventHandler PageSizeChanged;

		public event EventHandler PagesCountChanged;

		public event EventHandler<PagePresentationViewEventArgs> PageViewAdd;
		public event EventHandler<PagePresentationViewEventArgs> PageViewRemove;

		public event EventHandler SelectionChanged;

	

		/// <summary>
		/// Returns size of given page.
		/// </summary>
		public Size? PageSize(int index)
		{
			// Returns null when the collection yields a null page at that index.
			var page = Pages[index];
			
			if (page!=null)
			 return new Size(page.ContentWidth, page.ContentHeight);
			return null;
		}

		/// <summary>
		/// Destroys user interface object encapsulating page.
		/// </summary>
		public void ReleasePageView(UIElement pageView)
		{
			
			// The layout handler is removed before PageViewRemove is raised, and the map entry is
			// removed last, so PageViewRemove handlers can still call GetPageNumber.
			PagePresentationView view = (PagePresentationView)pageView;
			if (view.Page != null)
			{
				view.Page.LayoutInvalidated -= OnPageLayoutInvalidated;
				view.Page = null;
			}

			if (PageViewRemove != null)
				PageViewRemove(this, new PagePresentationViewEventArgs(view));

			mPageView2NumberMap.Remove(view);
		}

		/// <summary>
		/// Creates user interface object encapsulating page.
		/// </summary>
		public UIElement CreatePageView(int page)
		{
			// Order matters: settings are applied first, then the map entry is added so
			// PageViewAdd handlers can call GetPageNumber. Next the page is assigned and hooked,
			// and UpdateSelection runs last because it needs both Page and the map entry.
			PageEditorView view = new PageEditorView();
			view.TabIndex = page;
			view.BorderBrush = PageBorderBrush;
			view.BorderThickness = PageBorderThickness;
			view.SnapsToDevicePixels = true;
			view.EditingMode = ContentEditingMode;
			view.IsReadOnly = ReadOnly;
			view.AnnotationsMode = AnnotationsMode;
			// Applies the current search, so a view created after a search already shows its
			// highlights.
			view.HighlightText(SearchResultsIterator.SearchedText, SearchResultsIterator.SearchFlags);
			view.IdentifyURIs = IdentifyURIs;

			mPageView2NumberMap.Add(view, page);

			if (PageViewAdd != null)
				PageViewAdd(this, new PagePresentationViewEventArgs(view));
			
			view.Page = Pages[page];
			if (view.Page != null)
				view.Page.LayoutInvalidated += OnPageLayoutInvalidated;
			UpdateSelection(view);

			return view;
		}

		/// <summary>
		/// Refreshes only the first view whose Page is the sender; a page with no live view is
		/// ignored.
		/// </summary>
		void OnPageLayoutInvalidated(object sender, object args)
		{
			foreach (var keyValuePair in mPageView2NumberMap)
			{
				if (keyValuePair.Key.Page == sender as Page)
				{
					UpdateSelection(keyValuePair.Key);
					return;
				}
			}
		}

		void OnPagesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Replace swaps SizeChanged handlers, raises PageSizeChanged for each new page, and
			// rebinds every live view to the page now at its number.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
			{
				for (int i = 0; i < e.OldItems.Count; i++)
				{
					var page = (Page)e.OldItems[i];
					if (page != null)
					{
						page.SizeChanged -= OnPageSizeChanged;
					}
				}
				for (int i = 0; i < e.NewItems.Count; i++)
				{
					var page = (Page)e.NewItems[i];
					if (page != null)
					{
						// The index is absolute: with NewStartingIndex 4 and two new items, events
						// carry indices 4 and 5.
						if (PageSizeChanged != null)
							PageSizeChanged(this, new PDF.Controls.Events.PageEventArgs(i + e.NewStartingIndex, null));
						((Page)e.NewItems[i]).SizeChanged += OnPageSizeChanged;
					}
				}

				// Every live view is rebound through GetPage, not only the views at the replaced
				// indices.
				foreach (PagePresentationView pageView in mPageView2NumberMap.Keys)
				{
					var number = mPageView2NumberMap[pageView];
					if (pageView.Page != null)
						pageView.Page.LayoutInvalidated -= OnPageLayoutInvalidated;
					pageView.Page = Pages.GetPage(number);
					if (pageView.Page != null)
						pageView.Page.LayoutInvalidated += OnPageLayoutInvalidated;
				}
			}
			else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
			{
				for (int i = 0; i < e.NewItems.Count; i++)
				{
					var page = ((Page)e.NewItems[i]);
					if (page != null)
					{
						page.SizeChanged += OnPageSizeChanged;
					}
				}
				// Adding or removing pages shifts page numbers, so the selection collapses to page
				// 0, offset 0 and the handles are hidden before the count change is raised.
				SetCaretPosition(0, 0, false);
				if (PagesCountChanged != null)
					PagesCountChanged(this, EventArgs.Empty);
			}
			else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
			{
				for (int i = 0; i < e.OldItems.Count; i++)
				{
					var page = ((Page)e.OldItems[i]);
					if (page != null)
					{
						page.SizeChanged -= OnPageSizeChanged;
					}
				}
				SetCaretPosition(0, 0, false);
				if (PagesCountChanged != null)
					PagesCountChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Walks up from the hit element to the nearest PagePresentationView below the container,
		/// then asks it for a text offset at the translated point. Returns null with offset 0 when
		/// text selection is disabled, the point is not over a page view, or the view reports no
		/// offset.
		/// </summary>
		private PagePresentationView GetCaretPageAndOffset(PagesContainer container, Point point, bool approximate, out int offset)
		{
			PagePresentationView view = null;
			for (var element = container.InputHitTest(point) as DependencyObject; element != null && element != container; element = VisualTreeHelper.GetParent(element))
			{
				view = element as PagePresentationView;
				if (view != null)
					break;
			}
			if (IsTextSelectionEnabled && view != null && view.GetTextOffset(container.TranslatePoint(point, view), approximate, out offset))
				return view;

			offset = 0;
			return null;
		}

		/// <summary>
		/// When a link is found at the point, the selection also collapses to that offset in mouse
		/// mode, which hides the handles.
		/// </summary>
		public string GetLinkUri(PagesContainer container, Point point)
		{
			int offset;
			var pageView = GetCaretPageAndOffset(container, point, false, out offset);
			var uri = pageView?.GetUri(offset);
			if (uri != null)
			{
				mTextSelectionMode = TextSelectionMode.Mouse;
				SetCaretPosition(container, pageView, offset, false);
			}

			return uri;
		}

		/// <summary>
		/// Returns true whenever the point lies over page text, even if no boundary is found.
		/// Otherwise it collapses the selection to page 0, offset 0 and returns false.
		/// </summary>
		public bool SelectText(PagesContainer container, TextSelectionMode mode, Point point, int clickCount)
		{
			mTextSelectionMode = mode;

			int offset;
			PagePresentationView pageView = GetCaretPageAndOffset(container, point, false, out offset);
			PageRichText pageText = pageView?.Page?.GetText();
			if (pageText != null)
			{
				int pageNumber = GetPageNumber(pageView);
				switch (clickCount)
				{
					// A zero click count changes nothing but the stored mode.
					case 0:
						return false;
					case 1:
						if (mode == TextSelectionMode.Finger)
						{
							// Get word boundaries

							int start, length;
							if (pageText.GetWordBoundaries(offset, out start, out length))
							{
								SetCaretPosition(container, pageView, start, false);
								// The second call keeps the anchor, so a word at offset 10 with
								// length 5 selects 10 to 15 with the caret at 15.
								SetCaretPosition(container, pageView, start + length, true);
							}
							else
							{
								// If no word is found, a finger tap falls back to a plain
								// mouse-mode caret.
								mTextSelectionMode = TextSelectionMode.Mouse;
								SetCaretPosition(container, pageView, offset, false);
							}
						}
						else
						{
							SetCaretPosition(container, pageView, offset, false);
						}
						break;
					case 2:
						// A finger double tap inside the current selection leaves the selection
						// unchanged.
						if (mode != TextSelectionMode.Finger || !IsPartOfSelection(pageNumber, offset))
						{
							// Get word boundaries

							int start, length;
							if (pageText.GetWordBoundaries(offset, out start, out length))
							{
								SetCaretPosition(container, pageView, start, false);
								SetCaretPosition(container, pageView, start + length, true);
							}
						}
						break;

					case 3:
					// Three or more clicks select the whole paragraph.
					default:
						// Get paragraph boundaries

						int pstart, plength;
						if (pageText.GetParagraphBoundaries(offset, out pstart, out plength))
						{
							SetCaretPosition(container, pageView, pstart, false);
							SetCaretPosition(container, pageView, pstart + plength, true);
						}
						break;
				}
				return true;
			}
			else
			{
				SetCaretPosition(0, 0, false);
				return false;
			}
		}

		/// <summary>
		/// Used while dragging: the hit test is approximate, only the caret moves, the anchor stays
		/// put, and points off any page are ignored.
		/// </summary>
		public void MoveCaret(PagesContainer container, Point point)
		{
			int offset;
			PagePresentationView pageView = GetCaretPageAndOffset(container, point, true, out offset);
			if (pageView != null)
				SetCaretPosition(container, pageView, offset, true);
		}

		/// <summary>
		/// Ranges are half-open: a range with Offset 20 and Length 4 matches offsets 20 to 23 only.
		/// </summary>
		public TextHitTestResult TextHitTest(PagesContainer container, Point point)
		{
			int offset;
			PagePresentationView pageView = GetCaretPageAndOffset(container, point, false, out offset);
			if (pageView != null)
			{
				if (pageView.UriRanges != null)
				{
					foreach (ContentRange uriOffsetAndLength in pageView.UriRanges)
					{
						if (offset >= uriOffsetAndLength.Offset && offset < uriOffsetAndLength.Offset + uriOffsetAndLength.Length)
						{
							return TextHitTestResult.Uri;
						}
					}
				}
				return TextHitTestResult.Text;
			}
			else
			{
				return TextHitTestResult.None;
			}
		}

		/// <summary>
		/// Position 0 is the first handle. Swapping makes the pressed handle the caret, which
		/// MoveCaret then drags, and TextSelectionManager swaps its handles to match. Other
		/// positions do nothing.
		/// </summary>
		public void TextHandlePressed(int position)
		{
			if (position == 0)
			{
				// Caret -> Anchor
				mCaret.Swap(mAnchor);
				TextSelectionManager.SwapHandles();
			}
		}

		/// <summary>
		/// In finger mode the handles stay open. The caret's Top and Bottom, refreshed by
		/// UpdateSelection inside the inner call, are mapped to container coordinates to place the
		/// second handle. When the anchor also moved, the first handle is placed at the same spot.
		/// </summary>
		private void SetCaretPosition(PagesContainer container, PagePresentationView pageView, int offset, bool keepAnchorPosition)
		{
			bool showCaret = (mTextSelectionMode == TextSelectionMode.Finger);
			SetCaretPosition(GetPageNumber(pageView), offset, keepAnchorPosition, !showCaret);
			if (showCaret)
			{
				// Show caret as a text handle

				Point top = pageView.TranslatePoint(pageView.DevicePoint(mCaret.Top), container);
				Point bottom = pageView.TranslatePoint(pageView.DevicePoint(mCaret.Bottom), container);
				TextSelectionManager.SetSecondHandlePosition(container, top, bottom);

				if (!keepAnchorPosition)
				{
					TextSelectionManager.SetFirstHandlePosition(container, top, bottom);
				}
			}
		}

        /// <summary>
        /// Always closes the text handles and resets the mode to Mouse.
        /// </summary>
        internal void SetCaretPosition(int page, int offset, bool keepAnchorPosition)
		{
			SetCaretPosition(page, offset, keepAnchorPosition, true);
		}

		private void SetCaretPosition(int page, int offset, bool keepAnchorPosition, bool closeTextHandles)
		{
			// Any cursor move clears the flag; SelectCurrentSearchResult sets it again after its
			// own calls.
			IsCurrentSearchResultSelected = false;
			mCaret.Page = page;
			mCaret.Offset = offset;
			// Unless kept, the anchor collapses onto the caret. A call with false followed by one
			// with true therefore sets a range.
			if (!keepAnchorPosition)
			{
				mAnchor.Page = CaretPage;
				mAnchor.Offset = CaretOffset;
			}

			if (closeTextHandles)
			{
				mTextSelectionMode = TextSelectionMode.Mouse;
				TextSelectionManager.HideTextHandles();
			}
			UpdateSelection();
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Each view works out its own part of the selection, so first and last are not needed
		/// here.
		/// </summary>
		private void UpdateSelection()
		{
			int first = Math.Min(AnchorPage, CaretPage);
			int last = Math.Max(AnchorPage, CaretPage);
			
			foreach (var keyValuePair in mPageView2NumberMap)
			{
				var pageView = keyValuePair.Key;
				UpdateSelection(pageView);
			}
		}

		/// <summary>
		/// Exceptions from GetCaretPosition are caught and both points are set to the origin;
		/// callers ignore the return value.
		/// </summary>
		private static bool TryGetCaretPosition(PageRichText text, int offset, bool atLineEnd, out PDF.Point top, out PDF.Point bottom)
		{
			try
			{
				text.GetCaretPosition(offset, atLineEnd, out top, out bottom);
				return true;
			}
			catch
			{
				top = bottom = new PDF.Point(0, 0);
				return false;
			}
		}

		bool mIsTextSelectionEnabled = false;
		bool mReadOnly = false;
		bool mIdentifyURIs = false;

		/// <summary>
		/// Updates caret cursor for given page presentation view.
		/// </summary>
		private void UpdateSelection(PagePresentationView view)
		{
			PageRichText text = view.Page?.GetText();
			if (text == null)
				return;

			int textContentLength = text.ContentLength;
			int firstPage = Math.Min(AnchorPage, CaretPage);
			int lastPage = Math.Max(AnchorPage, CaretPage);
			int viewPage = GetPageNumber(view);

			// With the anchor on page 2 and the caret on page 5, pages 2 to 5 intersect the
			// selection and page 1 does not.
			var intersectWithSelection = (viewPage >= firstPage && viewPage <= lastPage) && textContentLength != 0;

			if (!intersectWithSelection)
			{
				view.SetCursor(0, false);
				return;
			}

			// If selection, located entirely within one page,
			// set cursor using both offsets.

			if (firstPage == lastPage)
			{
				// For example, an anchor offset of 120 on a page with length 100 becomes 100.
				mAnchor.Offset = Math.Min(AnchorOffset, textContentLength);
				mCaret.Offset = Math.Min(CaretOffset, textContentLength);

				view.SetCursor(AnchorOffset, false);
				view.SetCursor(CaretOffset, true);

				if(text.ContentLength > 0)
				{
					TryGetCaretPosition(text, AnchorOffset, true, out mAnchor.Top, out mAnchor.Bottom);
					TryGetCaretPosition(text, CaretOffset, true, out mCaret.Top, out mCaret.Bottom);
				}
			}
			// For selection, extending over multiple pages,
			// set cursor using one offset:
			//  * from caret position to page's end,
			//  * from page's start to anchor position,
			//  * from page's start to page's end.

			else if (viewPage == firstPage) // anchor page <= caret page
			{
				// On the first page, the selection runs from the anchor or caret to the page end;
				// when the caret is here, the two cursor ends are reversed.
				if (firstPage == AnchorPage)
				{
					mAnchor.Offset = Math.Min(AnchorOffset, text.ContentLength);
                    
                    view.SetCursor(AnchorOffset, false);

					TryGetCaretPosition(text, AnchorOffset, true, out mAnchor.Top, out mAnchor.Bottom);
					view.SetCursor(textContentLength, true);
				}
				else
				{
					mCaret.Offset = Math.Min(CaretOffset, text.ContentLength);

					view.SetCursor(textContentLength, false);
					view.SetCursor(mCaret.Offset, true);

					TryGetCaretPosition(text, mCaret.Offset, true, out mCaret.Top, out mCaret.Bottom);
				}
			}
			else if (viewPage == lastPage) // anchor page <= caret page
			{
				// On the last page, the selection runs from the page start to the anchor or caret.
				if (lastPage == AnchorPage)
				{
					mAnchor.Offset = Math.Min(AnchorOffset, text.ContentLength);

                    view.SetCursor(AnchorOffset, false);

					TryGetCaretPosition(text, AnchorOffset, true, out mAnchor.Top, out mAnchor.Bottom);
					view.SetCursor(0, true);
				}
				else
				{
					mCaret.Offset = Math.Min(CaretOffset, text.ContentLength);
	
					view.SetCursor(0, false);
					view.SetCursor(CaretOffset, true);

					TryGetCaretPosition(text, CaretOffset, true, out mCaret.Top, out mCaret.Bottom);
				}
			}
			else
			{
				// Pages strictly between the first and last are fully selected.
				view.SetCursor(0, false);
				view.SetCursor(textContentLength, true);
			}
		}

		#endregion

		#region Text searching

		/// <summary>
		/// Sets iterator to proceed with given parameters.
		/// Updates text highlights.
		/// </summary> 
		internal void UpdateSerachResults(string searchedText, SearchFlags searchFlags, int currentPage)
		{
			// The running search is cancelled before the reset. Each live view is then
			// re-highlighted, and the current result, if any, is selected.
			SearchResultsIterator.Cancel();
			SearchResultsIterator.Reset(currentPage, searchedText, searchFlags);
			foreach (var keyValuePair in mPageView2NumberMap)
			{
				var view = keyValuePair.Key;
				view.HighlightText(searchedText, searchFlags);
			}
			SelectCurrentSearchResult();
		}

		/// <summary>
		/// Selects currently found search result.
		/// Sets text cursors to its boundaries.
		/// </summary>
		private void SelectCurrentSearchResult()
		{
			// With no current match the cursors are left alone, yet the flag is still set.
			if (SearchResultsIterator.CurrentResult < 0 ||
				SearchResultsIterator.CurrentResult >= SearchResultsIterator.CurrentPageMatches.Count)
			{
				IsCurrentSearchResultSelected = true;
				return;
			}
			ContentRange match = SearchResultsIterator.CurrentPageMatches[SearchResultsIterator.CurrentResult];

			// Anchor at the match start, caret at the match end, on the iterator's current page.
			SetCaretPosition(SearchResultsIterator.CurrentPage, match.Offset, false);
			SetCaretPosition(SearchResultsIterator.CurrentPage, match.Offset + match.Length, true);

			IsCurrentSearchResultSelected = true;
		}

		/// <summary>
		/// Gets or sets iterator, which manages search results.
		/// </summary>
		public SearchResultsIterator SearchResultsIterator { get; private set; }

		public string SearchedText { get { return SearchResultsIterator?.SearchedText; } }
		/// <summary>
		/// Unlike SearchedText, this dereferences the iterator without a null check.
		/// </summary>
		public SearchFlags SearchFlags { get { return SearchResultsIterator.SearchFlags; } }

		public bool IsCurrentSearchResultSelected { get; private set; }

		#endregion

		/// <summary>
		/// This setter and those of IdentifyURIs, ContentEditingMode and ReadOnly return early on
		/// an unchanged value. Otherwise they push the value to each live view, cast to
		/// PageEditorView, which CreatePageView always creates.
		/// </summary>
		public AnnotationsMode AnnotationsMode
		{
			get { return mAnnotationsMode; }
			set
			{
				if (mAnnotationsMode == value)
					return;
				mAnnotationsMode = value;
				
				foreach (var pageView in mPageView2NumberMap.Keys)
					((PageEditorView)pageView).AnnotationsMode = value;
			}
		}

		public bool IdentifyURIs
		{
			get { return mIdentifyURIs; }
			set
			{
				if (mIdentifyURIs == value)
					return;
				mIdentifyURIs = value;

				foreach (var pageView in mPageView2NumberMap.Keys)
					((PageEditorView)pageView).IdentifyURIs = value;
			}
		}

		private PageContentEditingMode mEditingMode = PageContentEditingMode.None;
		private AnnotationsMode mAnnotationsMode;
		private Size mContainerSize;

		public PageContentEditingMode ContentEditingMode
		{
			get
			{
				return mEditingMode;
			}
			set
			{
				if (mEditingMode == value)
					return;
				// Editing and text selection exclude each other. The two setters call one another,
				// and the recursion stops because each returns on an unchanged value.
				if (value != PageContentEditingMode.None)
					IsTextSelectionEnabled = false;

				mEditingMode = value;

				foreach (var pageView in mPageView2NumberMap.Keys)
					((PageEditorView)pageView).EditingMode = value;
			}
		}

		public bool ReadOnly
		{
			get { return mReadOnly; }
			set
			{
				if (ReadOnly == value)
					return;

				mReadOnly = value;

				foreach (var pageView in mPageView2NumberMap.Keys)
					((PageEditorView)pageView).IsReadOnly = value;
			}
		}

		/// <summary>
		/// Sets flag, which determines, if user can select text.
		/// </summary>
		public bool IsTextSelectionEnabled
		{
			get { return mIsTextSelectionEnabled; }
			set
			{
				if (mIsTextSelectionEnabled == value)
					return;
				if (value)
					ContentEditingMode = PageContentEditingMode.None;

				mIsTextSelectionEnabled = value;
				// Toggling collapses the selection to the start of the caret's page and hides the
				// handles.
				SetCaretPosition(CaretPage, 0, false);
			}
		}

		/// <summary>
		/// Each handle this container owns is repositioned in finger mode from its page's view. A
		/// handle whose page has no live view, or any owned handle outside finger mode, is hidden.
		/// Every view receives the container's visible rectangle in its own coordinates.
		/// </summary>
		public void OnViewportChanged(PagesContainer container)
		{
			var mustUpdateSecondHandle = TextSelectionManager.SecondHandleOwner == container;
			var mustUpdateFirstHandle = TextSelectionManager.FirstHandleOwner == container;

			// Update pages
			foreach (var keyValuePair in mPageView2NumberMap)
			{
				var pageView = keyValuePair.Key;
				int number = keyValuePair.Value;

				if (mTextSelectionMode == TextSelectionMode.Finger)
				{
					// Update handles
					if (number == mCaret.Page && mustUpdateSecondHandle)
					{
						Point top = pageView.TranslatePoint(pageView.DevicePoint(mCaret.Top), container);
						Point bottom = pageView.TranslatePoint(pageView.DevicePoint(mCaret.Bottom), container);
						TextSelectionManager.SetSecondHandlePosition(container, top, bottom);
						mustUpdateSecondHandle = false;
					}

					if (number == mAnchor.Page && mustUpdateFirstHandle)
					{
						Point top = pageView.TranslatePoint(pageView.DevicePoint(mAnchor.Top), container);
						Point bottom = pageView.TranslatePoint(pageView.DevicePoint(mAnchor.Bottom), container);
						TextSelectionManager.SetFirstHandlePosition(container, top, bottom);
						mustUpdateFirstHandle = false;
					}
				}
				// Update viewport
				var origin = container.TranslatePoint(new Point(0, 0), pageView);
				pageView.Viewport = new Rect(origin, container.RenderSize);
			}

			if (mustUpdateFirstHandle)
				TextSelectionManager.HideFirstHandle();

			if (mustUpdateSecondHandle)
				TextSelectionManager.HideSecondHandle();

			mContainerSize = container.RenderSize;
		}

		/// <summary>
		/// Returns true if a given point with page and offset belong to the current text selection
		/// </summary>
		private bool IsPartOfSelection(int page, int offset)
		{
			int first = Math.Min(AnchorPage, CaretPage);
			int last = Math.Max(AnchorPage, CaretPage);

			if (page < first || page > last)
				return false;

			int from, to;
			if (first == last)
			{
				from = Math.Min(AnchorOffset, CaretOffset);
				to = Math.Max(AnchorOffset, CaretOffset);

				return offset >= from && offset <= to;
			}
			else
			{
				if (CaretPage > AnchorPage)
				{
					from = AnchorOffset;
					to = CaretOffset;
				}
				else
				{
					from = CaretOffset;
					to = AnchorOffset;
				}

				if (page == first && offset < from)
					return false;

				if (page == last && offset > to)
					return false;
			}

			return true;
		}
	}
}
