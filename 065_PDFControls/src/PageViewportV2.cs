/*
 * Displays one PDF page in a WPF control as a grid of 512-pixel bitmap tiles. The tiles sit over a
 * low-resolution preview of the whole page, and an optional foreground overlay is rendered for the
 * visible area only. The host zooms with SetContentSize and scrolls with SetContentOffset. These
 * calls, a render-size change and events from the bound page mark state stale and call
 * UpdateImages. UpdateImages runs one pass at a time, guarded by CancellationTokenSource: it
 * renders the preview, then the invalid visible tiles in rectangles through LoadTiles and
 * LoadFragments, then the overlay, and reschedules itself until IsContentValid holds. After a zoom
 * the previous tiles stay on the canvas, stretched, until a new batch of tiles is committed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace PDF.Controls
{
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;
    /// <summary>
    /// Relies on template parts named Preview, Canvas, Background and ForegroundContent, looked up
    /// in OnApplyTemplate; tile images and their backgrounds are added to that Canvas at run time.
    /// </summary>
    public class PageViewportV2 : Control
    {
        /// <summary>
        /// Changing Page runs OnPagePropertyChanged, which cancels any running pass, clears every
        /// image and moves the event subscriptions to the new page.
        /// </summary>
        public static readonly DependencyProperty PageProperty =
            DependencyProperty.Register(nameof(Page), typeof(PDF.Page), typeof(PageViewportV2), new PropertyMetadata(null, OnPagePropertyChanged));

        /// <summary>
        /// Tile edge in device pixels; a tile bitmap is at most this many pixels per side and is
        /// smaller only along the right and bottom edges of the page.
        /// </summary>
        private static int TilePixelLength => 512;
        /// <summary>
        /// Tile edge in device-independent units, used to place tiles on the canvas; at 192 dpi it
        /// is 256, so a 512-pixel bitmap fills it exactly.
        /// </summary>
        private static double TileLength => TilePixelLength * 96 / DisplayUtils.Dpi;

        /// <summary>
        /// Starts true so the first pass renders the preview; UpdateImages clears it before
        /// rendering, so a request that arrives during the render sets it again and causes a retry.
        /// </summary>
        public bool IsInvalidatePreviewRequested { get; private set; } = true;

        /// <summary>
        /// Posts the pass to the dispatcher instead of calling it directly, so a retry requested
        /// from inside UpdateImages runs only after that pass's finally block has cleared
        /// CancellationTokenSource; a direct call would hit the guard and return.
        /// </summary>
        private void InvokeUpdateImages()
        {
            if (Page == null)
            {
                return;
            }
            _ = Dispatcher.BeginInvoke(() => { UpdateImages(); });
        }

        /// <summary>
        /// Performs one refresh pass: preview, then tiles, then foreground overlay. Each await
        /// resumes on the UI thread, so the flags and tiles it touches are shared with the event
        /// handlers that run between steps. The pass ends by either rescheduling itself or raising
        /// ContentChange.
        /// </summary>
        private async Task UpdateImages()
        {
            // With a zero render size there is nothing visible to fill; a later
            // OnRenderSizeChanged calls this again.
            if (Page == null || RenderSize.Width == 0 || RenderSize.Height == 0)
            {
                return;
            }
            // A non-null source means a pass is already in flight; that pass checks IsContentValid
            // at its end and reschedules, so this request is not lost.
            if (CancellationTokenSource != null)
            {
                return;
            }

            CancellationTokenSource = new CancellationTokenSource();

            try
            {
                if (IsInvalidatePreviewRequested)
                {
                    IsInvalidatePreviewRequested = false;

                    // Renders the whole page into a fixed 500 by 500 pixel bitmap (origin 0,0,
                    // page size equal to the bitmap), cheap to produce and displayed at the
                    // content size set in SetContentSize.
                    int dim = 500;
                    var img = Preview;
                    var source = await LoadFragmentAsync(Page, 0, 0, dim, dim, dim, dim, PDF.LoadContentFlags.Background | PDF.LoadContentFlags.OptionalContents | PDF.LoadContentFlags.Annotations, CancellationTokenSource.Token);

                    img.Source = source;

                    // The flag was set again while the preview was rendering, so the result is
                    // already stale; the pass restarts before any tiles are rendered.
                    if (IsInvalidatePreviewRequested)
                    {
                        InvokeUpdateImages();
                        return;
                    }
                }

                // Pixel size of the whole page at the current zoom, for example 1200 by 1553
                // pixels; LoadFragments compares it again after rendering to detect a zoom during
                // the await.
                int contentPixelWidth = ContentPixelLength(mContentSize.Width);
                int contentPixelHeight = ContentPixelLength(mContentSize.Height);

                // False means a visible tile was missing, the page was unset, the content size
                // changed or the render was cancelled; another pass is queued.
                if (!await LoadTiles(contentPixelWidth, contentPixelHeight, CancellationTokenSource.Token))
                {
                    InvokeUpdateImages();
                    return;
                }

                if (IsInvalidateForegroundContentRequested)
                {
                    // When the page does not draw foreground contents the overlay is emptied, but
                    // the request flag is left set; IsContentValid ignores it in that case.
                    if (Page != null && Page.DrawForegroundContents)
                    {
                        IsInvalidateForegroundContentRequested = false;
                        var offset = ContentOffset;
                        var size = ContentSize;
                        // Renders only the viewport rectangle of the page: its origin is the
                        // scroll offset in pixels, its size is the render size in pixels, and the
                        // page is scaled to the full content pixel size.
                        var img = await LoadFragmentAsync(Page, 
                                    ContentPixelLength(offset.X), ContentPixelLength(offset.Y), ContentPixelLength(RenderSize.Width), ContentPixelLength(RenderSize.Height),
                                    contentPixelWidth, contentPixelHeight,
                                    PDF.LoadContentFlags.Foreground | PDF.LoadContentFlags.Annotations | PDF.LoadContentFlags.FormFields, 
                                    CancellationTokenSource.Token);

                        // The view was scrolled or zoomed while rendering, so the bitmap no longer
                        // matches the view; it is discarded and the overlay is requested again.
                        if (size != ContentSize || offset != ContentOffset)
                        {
                            IsInvalidateForegroundContentRequested = true;
                            InvokeUpdateImages();
                            return;
                        }

                        // Records the offset and size the overlay was rendered for, so
                        // LayoutForegroundContent can stretch and shift it after later zooms or
                        // scrolls.
                        ForegroundContentContentOffset = offset;
                        ForegroundContentContentSize = size;
                        ForegroundContent.Source = img;
                    }
                    else
                    {
                        ForegroundContent.Source = null;
                    }

                    LayoutForegroundContent();
                }
            }
            catch (OperationCanceledException)
            {
                // Cancelled by a page change; if the view still needs content, a new pass is
                // queued, because the pass started by the page change returned at the guard while
                // this one was still running.
                if (!IsContentValid)
                {
                    InvokeUpdateImages();
                    return;
                }
            }
            catch (Exception)
            {
                // Any other failure ends the pass without rescheduling; the next invalidation
                // starts a new one.
                return;
            }
            finally
            {
                // Clearing this before the IsContentValid check below is required, because that
                // property reports false while a source exists.
                CancellationTokenSource = null;
            }
            // Handlers that ran during the awaits may have invalidated content again; loop until
            // everything visible is current, then notify listeners once.
            if (!IsContentValid)
            {
                InvokeUpdateImages();
            }
            else
            {
                ContentChange?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Walks the visible tiles row by row and groups the ones with no image or marked invalid
        /// into rectangles, so each rectangle is rendered with one call to LoadFragments. Example:
        /// with a 2 by 2 visible grid whose tiles are all invalid, the bounds grow to rows 0 to 1
        /// and columns 0 to 1 and are flushed after the loop as LoadFragments(0, 0, 2, 2). Tiles
        /// still invalid afterwards are caught by the retry UpdateImages schedules. Returns false
        /// on a missing tile or a failed render.
        /// </summary>
        private async Task<bool> LoadTiles(int contentPixelWidth, int contentPixelHeight, CancellationToken cancellationToken)
        {

            int firstColumn = FirstVisibleColumn;
            int columns = VisibleColumnsCount;
            int firstRow = FirstVisibleRow;
            int rows = VisibleRowsCount;

            // Starts with empty bounds (first past the end, last before the start), so the final
            // flush runs only when at least one invalid tile was found.
            int firstModifiedRow = firstRow + rows;
            int firstModifiedColumn = firstColumn + columns;
            int lastModifiedRow = firstRow - 1;
            int lastModifiedColumn = firstColumn - 1;
            for (int row = firstRow; row < firstRow + rows; row++)
            {
                for (int column = firstColumn; column < firstColumn + columns; column++)
                {
                    var tile = GetTile(row, column);

                    // The tile set no longer matches the visible range, which happens when a
                    // scroll or resize ran during an earlier await; the caller retries.
                    if (tile == null)
                    {
                        return false;
                    }

                    if (tile.Image.Source == null || !tile.IsValid)
                    {
                        // An invalid tile to the left of the pending rectangle, on a later row,
                        // cannot extend it; the pending rectangle is rendered and a new one starts
                        // at this tile.
                        if (lastModifiedColumn > column && firstModifiedColumn > column)
                        {
                            if (!await LoadFragments(firstModifiedColumn, firstModifiedRow, lastModifiedColumn - firstModifiedColumn + 1, lastModifiedRow - firstModifiedRow + 1, contentPixelWidth, contentPixelHeight, cancellationToken))
                            {
                                return false;
                            }
                            firstModifiedColumn = column;
                            firstModifiedRow = row;
                        }
                        else
                        {
                            if (firstModifiedColumn > column) { firstModifiedColumn = column; }
                            if (firstModifiedRow > row) { firstModifiedRow = row; }
                        }
                        lastModifiedRow = row;
                        lastModifiedColumn = column;
                    }
                    else
                    {
                        // A valid tile inside the column span of a pending rectangle that reaches
                        // this row ends that rectangle. The rows up to this one are rendered, and
                        // the bounds are narrowed so that later flushes end left of this column.
                        if (lastModifiedRow >= row && lastModifiedColumn >= column && firstModifiedColumn < column)
                        {
                            if (!await LoadFragments(firstModifiedColumn, firstModifiedRow, lastModifiedColumn - firstModifiedColumn + 1, row - firstModifiedRow + 1, contentPixelWidth, contentPixelHeight, cancellationToken))
                            {
                                return false;
                            }

                            if (lastModifiedRow == row)
                            {
                                firstModifiedRow = row;
                            }
                            lastModifiedColumn = column - 1;

                        }
                    }
                }
            }

            // Renders the last pending rectangle; firstModifiedColumn stays at its initial
            // out-of-range value only when no tile needed loading.
            if (firstModifiedColumn < firstColumn + columns)
            {
                if (!await LoadFragments(firstModifiedColumn, firstModifiedRow, lastModifiedColumn - firstModifiedColumn + 1, lastModifiedRow - firstModifiedRow + 1, contentPixelWidth, contentPixelHeight, cancellationToken))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates the tile on first use and updates its image, background and position. A null
        /// source creates or resets a placeholder that is marked invalid and has its white
        /// background hidden, so the preview shows through until the tile is rendered.
        /// </summary>
        private void SetTile(int row, int column, BitmapSource src)
        {
            if (!mTiles.ContainsKey(row))
            {
                mTiles.Add(row, []);
            }
            if (!mTiles[row].ContainsKey(column))
            {
                mTiles[row].Add(column, new());
                // Adding the background before the image places the image above it in the Canvas
                // drawing order.
                Canvas.Children.Add(mTiles[row][column].Background);
                Canvas.Children.Add(mTiles[row][column].Image);
            }

            var tile = mTiles[row][column];
            // Edge tiles are shortened to the page: with a content width of 1200 and TileLength
            // 512, column 2 gets a background width of 1200 - 1024 = 176.
            if ((column + 1) * TileLength > mContentSize.Width)
            {
                tile.Background.Width = mContentSize.Width - column * TileLength;
            }
            if ((row + 1) * TileLength > mContentSize.Height)
            {
                tile.Background.Height = mContentSize.Height - row * TileLength;
            }
            tile.Image.Source = src;
            if (src != null)
            {
                tile.Background.Visibility = Visibility.Visible;
                tile.IsValid = true;
            }
            else
            {
                tile.Background.Visibility = Visibility.Collapsed;
                tile.IsValid = false;
            }
            // Positions are in content coordinates minus the scroll offset, so tile (1, 2) at
            // offset (100, 0) sits at (924, 512) when TileLength is 512.
            tile.SetPosition(column * TileLength - mContentOffset.X, row * TileLength - mContentOffset.Y);
        }

        /// <summary>
        /// Removes the tile's elements from the canvas, releases its bitmap and drops the row
        /// dictionary once it is empty, so GetTile returns null for it again.
        /// </summary>
        private void RemoveTile(int row, int column)
        {
            if (mTiles.ContainsKey(row) && mTiles[row].ContainsKey(column))
            {
                var tile = mTiles[row][column];
                Canvas.Children.Remove(tile.Background);
                Canvas.Children.Remove(tile.Image);
                tile.Image.Source = null;
                mTiles[row].Remove(column);
                if (mTiles[row].Count == 0)
                {
                    mTiles.Remove(row);
                }
            }
        }

        private Tile GetTile(int row, int column)
        {
            if (mTiles.ContainsKey(row) && mTiles[row].ContainsKey(column))
            {
                return mTiles[row][column];
            }
            return null;
        }
        /// <summary>
        /// Rebuilds the tile grid for the current viewport: tiles outside the view are removed,
        /// placeholders are made for newly visible cells, and every visible tile is moved for the
        /// current offset.
        /// </summary>
        private void CreateTiles()
        {
            ClearTiles(true);

            var firstRow = FirstVisibleRow;
            var rows = VisibleRowsCount;
            var firstColumn = FirstVisibleColumn;
            var columns = VisibleColumnsCount;

            for (int row = firstRow; row < firstRow + rows; row++)
            {
                for (int column = firstColumn; column < firstColumn + columns; column++)
                {
                    if (GetTile(row, column) == null)
                    {
                        SetTile(row, column, null);
                    }
                    mTiles[row][column].SetPosition(TileLength * column - mContentOffset.X, TileLength * row - mContentOffset.Y);
                }
            }
        }
        /// <summary>
        /// Removes all tiles, or only those outside the visible range. The enumeration restarts
        /// after each removal, because changing a Dictionary while iterating over it throws
        /// InvalidOperationException.
        /// </summary>
        private void ClearTiles(bool invisibleOnly)
        {
            bool removed;
            do
            {
                removed = false;
                foreach (var row in mTiles.Keys)
                {
                    foreach (var column in mTiles[row].Keys)
                    {
                        if (!invisibleOnly || !IsTileVisible(row, column))
                        {
                            RemoveTile(row, column);
                            removed = true;
                            break;
                        }
                    }
                    if (removed) { break; }
                }
            } while (removed);
        }
        /// <summary>
        /// A tile is visible when its row and column fall in the half-open visible ranges; a zero
        /// visible count makes every tile invisible.
        /// </summary>
        private bool IsTileVisible(int row, int column)
        {
            if (row < FirstVisibleRow)
            {
                return false;
            }
            if (row >= FirstVisibleRow + VisibleRowsCount)
            {
                return false;
            }
            if (column < FirstVisibleColumn)
            {
                return false;
            }
            if (column >= FirstVisibleColumn + VisibleColumnsCount)
            {
                return false;
            }
            return true;
        }
        private static void OnPagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewport = (PageViewportV2)d;
            // Cancels a pass rendering the old page; its CancellationTokenSource is cleared only
            // when that pass resumes, so the pass started below may return at the guard and rely
            // on the cancelled pass to reschedule.
            if (viewport.CancellationTokenSource != null)
            {
                viewport.CancellationTokenSource.Cancel();
            }

            viewport.ClearImages();

            // Detaches from the old page and its document, so their events no longer drive this
            // viewport.
            if (e.OldValue != null)
            {
                var page = (PDF.Page)e.OldValue;
                page.Document.RotationChanged -= viewport.OnDocumentRotationChanged;
                page.OptionalContentVisibilityChanged -= viewport.OnOptionalContnetVisibilityChanged;
                page.ContentChanged -= viewport.OnContentChanged;
                page.SizeChanged -= viewport.OnPageSizeChanged;
                page.AnnotationInserted -= viewport.OnAnnotationChanged;
                page.AnnotationRemoved -= viewport.OnAnnotationChanged;
                page.AnnotationChanged -= viewport.OnAnnotationChanged;
            }

            viewport.IsInvalidatePreviewRequested = true;

            if (viewport.Page != null)
            {
                viewport.Page.Document.RotationChanged += viewport.OnDocumentRotationChanged;
                viewport.Page.OptionalContentVisibilityChanged += viewport.OnOptionalContnetVisibilityChanged;
                viewport.Page.ContentChanged += viewport.OnContentChanged;
                viewport.Page.SizeChanged += viewport.OnPageSizeChanged;
                viewport.Page.AnnotationInserted += viewport.OnAnnotationChanged;
                viewport.Page.AnnotationRemoved += viewport.OnAnnotationChanged;
                viewport.Page.AnnotationChanged += viewport.OnAnnotationChanged;

                // Creates placeholders for the new page and starts a pass with the preview
                // requested.
                viewport.CreateTiles();
                viewport.InvalidateContent(true);
            }
        }
        /// <summary>
        /// A page size or rotation change alters the whole rendering, so tiles, preview and overlay
        /// are all requested again.
        /// </summary>
        private void OnPageSizeChanged(object sender, object e)
        {
            IsInvalidateForegroundContentRequested = true;
            InvalidateContent(true);
            return;
        }

        private void OnDocumentRotationChanged(object sender, object e)
        {
            IsInvalidateForegroundContentRequested = true;
            InvalidateContent(true);
        }

        private void OnAnnotationChanged(object sender, object e)
        {
            InvalidateAnnotations();
        }
        /// <summary>
        /// Background changes invalidate tiles and preview; foreground-only changes re-render just
        /// the overlay and leave the tiles as they are.
        /// </summary>
        private void OnContentChanged(object sender, PDF.PageContentChangedEventArgs e)
        {
            if (e.IsBackgroundChanged)
            {
                InvalidateContent(true);
            }
            if (e.IsForegroundElementChanged)
            {
                IsInvalidateForegroundContentRequested = true;
                UpdateImages();
            }
        }

        private void OnOptionalContnetVisibilityChanged(object sender, object e)
        {
            InvalidateContent(true);
        }

        /// <summary>
        /// Marks every existing tile stale without removing its image, so the old bitmaps stay
        /// visible until replacements are committed, then starts a pass.
        /// </summary>
        private void InvalidateContent(bool invalidatePreview)
        {
            foreach (var row in mTiles.Keys)
            {
                foreach (var column in mTiles[row].Keys)
                {
                    mTiles[row][column].IsValid = false;
                }
            }

            if (invalidatePreview)
            {
                IsInvalidatePreviewRequested = true;
            }
            UpdateImages();
        }
        /// <summary>
        /// Re-renders tiles only, keeping the current preview.
        /// </summary>
        public void InvalidateAnnotations()
        {
            InvalidateContent(false);
        }
        public PDF.Page Page
        {
            get
            {
                return (PDF.Page)GetValue(PageProperty);
            }
            set
            {
                SetValue(PageProperty, value);
            }
        }

        public Point ContentOffset
        {
            get
            {
                return mContentOffset;
            }
        }

        public Size ContentSize 
        {
            get 
            {
                return mContentSize; 
            }
        }
        /// <summary>
        /// Uses the same ceiling rounding as UpdateImages, so LoadFragments can compare them for
        /// equality to detect a zoom during rendering.
        /// </summary>
        public int ContentPixelWidth
        {
            get 
            {
                return ContentPixelLength(mContentSize.Width);
            }
        }
        public int ContentPixelHeight
        {
            get
            {
                return ContentPixelLength(mContentSize.Height);
            }
        }

        /// <summary>
        /// Rounds up so a partial last column counts: 1200 pixels gives (1200 + 511) / 512 = 3
        /// columns.
        /// </summary>
        private int ColumnsCount
        {
            get
            {
                return (ContentPixelLength(mContentSize.Width) + TilePixelLength - 1) / TilePixelLength;
            }
        }
        /// <summary>
        /// A negative offset (content placed right of the viewport's left edge) clamps to column 0.
        /// </summary>
        private int FirstVisibleColumn
        { 
            get
            {
                if (mContentOffset.X < 0)
                {
                    return 0;
                }
                return ContentPixelLength(mContentOffset.X) / TilePixelLength;
            }
        }
        /// <summary>
        /// The last visible column comes from the right edge and is clamped to the page. Example at
        /// 96 dpi: offset 600, width 800, content 2000 gives first 1, last 1400 / 512 = 2, so 2
        /// columns. A count of zero or less makes the tile loops run no times.
        /// </summary>
        private int VisibleColumnsCount
        {
            get
            {
                if (mContentOffset.X + ActualWidth < 0 || ColumnsCount == 0) { return 0; }

                int lastVisibleColumn = ContentPixelLength(mContentOffset.X + ActualWidth) / TilePixelLength;
                if (lastVisibleColumn >= ColumnsCount)
                {
                    lastVisibleColumn = ColumnsCount - 1;
                }
                return lastVisibleColumn - FirstVisibleColumn + 1;
            }
        }
        private int RowsCount
        {
            get
            {
                return (ContentPixelLength(mContentSize.Height) + TilePixelLength - 1) / TilePixelLength;
            }
        }
        private int FirstVisibleRow
        {
            get
            {
                if (mContentOffset.Y < 0)
                {
                    return 0;
                }

                return ContentPixelLength(mContentOffset.Y) / TilePixelLength;
            }
        }
        private int VisibleRowsCount
        {
            get
            {
                if (mContentOffset.Y + ActualHeight < 0 || RowsCount == 0)
                {
                    return 0;
                }

                var lastVisibleRow = ContentPixelLength(mContentOffset.Y + ActualHeight) / TilePixelLength;
                if (lastVisibleRow >= RowsCount)
                {
                    lastVisibleRow = RowsCount - 1;
                }

                return lastVisibleRow - FirstVisibleRow + 1;
            }
        }

        /// <summary>
        /// Applies a zoom. The current tiles are kept as scaled tiles (only if none are held yet,
        /// so the set from before a run of zooms survives until new tiles are committed) and are
        /// replaced by empty placeholders for the new size. The preview and overlay are stretched
        /// to the new size, and a pass is started.
        /// </summary>
        public void SetContentSize(double width, double height)
        {
            if (width == mContentSize.Width && height == mContentSize.Height)
            {
                return;
            }

            var tiles = new Dictionary<int, Dictionary<int, Tile>>();
            if (mScaledTiles == null)
            {
                mScaledTiles = mTiles;
                mScaledTilesContentSize = ContentSize;
                mScaledTilesContentOffset = ContentOffset;
            }
            // The old tiles stay on the canvas under mScaledTiles; LoadFragments removes them
            // through ClearScaledTiles once fresh tiles are rendered.
            mTiles = tiles;

            mContentSize.Width = width;
            mContentSize.Height = height;

            this.Preview.Width = mContentSize.Width;
            this.Preview.Height = mContentSize.Height;

            BackgroundElement.Width = mContentSize.Width;
            BackgroundElement.Height = mContentSize.Height;

            var firstRow = FirstVisibleRow;
            var rows = VisibleRowsCount;
            var firstColumn = FirstVisibleColumn;
            var columns = VisibleColumnsCount;
            for (int row = firstRow; row < firstRow + rows; row++)
            {
                for (int column = firstColumn; column < firstColumn + columns; column++)
                {
                    SetTile(row, column, null);
                }
            }

            IsInvalidateForegroundContentRequested = true;
            LayoutForegroundContent();
            LayoutScaledTiles();
            UpdateImages();
        }
        /// <summary>
        /// Applies a scroll: preview and background move by the negated offset, the tile grid is
        /// rebuilt for the new visible range, and a pass is started.
        /// </summary>
        public void SetContentOffset(double x, double y)
        {
            if (mContentOffset.X == x && mContentOffset.Y == y)
            {
                return;
            }

            mContentOffset.X = x;
            mContentOffset.Y = y;

            Canvas.SetLeft(Preview, -mContentOffset.X);
            Canvas.SetTop(Preview, -mContentOffset.Y);

            Canvas.SetLeft(BackgroundElement, -mContentOffset.X);
            Canvas.SetTop(BackgroundElement, -mContentOffset.Y);

            CreateTiles();

            IsInvalidateForegroundContentRequested = true;
            LayoutForegroundContent();
            LayoutScaledTiles();
            UpdateImages();
        }
        /// <summary>
        /// True only when every visible tile exists, has an image and is marked valid, no preview
        /// or needed overlay is pending, and no pass is running. UpdateImages reschedules itself
        /// until this holds.
        /// </summary>
        public bool IsContentValid
        {
            get
            {
                var firstRow = FirstVisibleRow;
                var rows = VisibleRowsCount;
                var firstColumn = FirstVisibleColumn;
                var columns = VisibleColumnsCount;
                for (int row = 0; row < rows; row++)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        var tile = GetTile(firstRow + row, firstColumn + column);
                        if (tile == null)
                        {
                            return false;
                        }
                        else if (tile.Image.Source == null)
                        {
                            return false;
                        }
                        else if (!tile.IsValid)
                        {
                            return false;
                        }
                    }
                }

                // A pending overlay request counts only when the page draws foreground contents,
                // because UpdateImages leaves the flag set when it does not.
                if ((Page?.DrawForegroundContents ?? false) && IsInvalidateForegroundContentRequested)
                    return false;

                if (IsInvalidatePreviewRequested)
                    return false;

                if (CancellationTokenSource != null)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Raised when a pass finishes with all content valid, and also when ClearImages empties
        /// the view.
        /// </summary>
        public event EventHandler ContentChange;

        private Image Preview { get; set; }
        private FrameworkElement BackgroundElement { get; set; }
        private Canvas Canvas { get; set; }
        private Rect mPageRect = Rect.Empty;

        private Image ForegroundContent { get; set; }
        /// <summary>
        /// Content offset and size at the time the overlay was rendered, the reference for scaling
        /// it later.
        /// </summary>
        private Point ForegroundContentContentOffset { get; set; }
        private Size ForegroundContentContentSize { get; set; }

        /// <summary>
        /// Renders a fragment of the page into a new bitmap. The page is scaled to pageWidth by
        /// pageHeight pixels and shifted by the negated fragment origin, so the fragment's top-left
        /// corner lands at pixel (0, 0). Uses the asynchronous API on Windows 10 and later (with
        /// cancellation) and a synchronous render on the thread pool otherwise.
        /// </summary>
        public static async Task<BitmapSource> LoadFragmentAsync(PDF.Page page, int fragmentOriginX, int fragmentOriginY, int fragmentWidth, int fragmentHeight, int pageWidth, int pageHeight, PDF.LoadContentFlags flags, CancellationToken cancellationToken)
        {
            var dpiX = DisplayUtils.Dpi;
            var dpiY = DisplayUtils.Dpi;

            PDF.Bitmap bitmap = new PDF.Bitmap(fragmentWidth, fragmentHeight);

            PDF.Matrix t = page.MakeTransformMappingContentToRect(-fragmentOriginX, -fragmentOriginY, pageWidth, pageHeight);
            if (OperatingSystem.IsWindowsVersionAtLeast(10, 0, 10240, 0))
            {
                await page.LoadBitmapAsync(t, bitmap, flags).AsTask(cancellationToken);
            }
            else
            {
                await Task.Run(() => { page.LoadBitmap(t, bitmap, flags); });
            }

            // Copies the pixels as 32-bit BGRA: a buffer of width × height × 4 bytes with a stride
            // of width × 4.
            return BitmapSource.Create(bitmap.Width, bitmap.Height, dpiX, dpiY, PixelFormats.Bgra32, null, bitmap.Pixels, bitmap.Width * bitmap.Height * 4, bitmap.Width * 4);
        }

        /// <summary>
        /// Renders a rectangle of tiles as one bitmap, cuts it into tile-sized slices and commits
        /// them to the tiles. Returns false, leaving tiles to a later pass, when the page is unset,
        /// the render is cancelled, the zoom changed meanwhile or a tile was invalidated during
        /// rendering.
        /// </summary>
        private async Task<bool> LoadFragments(int firstColumn, int firstRow, int columns, int rows, int pageWidth, int pageHeight, CancellationToken cancellationToken)
        {
            if (Page == null) { return false; }

            for (int row = firstRow; row < firstRow + rows; row++)
            {
                for (int column = firstColumn; column < firstColumn + columns; column++)
                {
                    var tile = GetTile(row, column);
                    tile.IsValid = true;
                }
            }

            // The bitmap is trimmed at the page edge: with pageWidth 1200, column 2 alone gives
            // 1024 + 512 > 1200, so the width becomes 176.
            int bmpWidth = columns * TilePixelLength;
            if (firstColumn * TilePixelLength + bmpWidth > pageWidth)
            {
                bmpWidth = pageWidth - firstColumn * TilePixelLength;
            }

            int bmpHeight = rows * TilePixelLength;
            if (firstRow * TilePixelLength + bmpHeight > pageHeight)
            {
                bmpHeight = pageHeight - firstRow * TilePixelLength;
            }

            var dpiX = DisplayUtils.Dpi;
            var dpiY = DisplayUtils.Dpi;

            // Slices are queued in the same row-major order the commit loop walks, so each dequeue
            // matches its tile.
            Queue<BitmapSource> sources = new();

            var bmp = new PDF.Bitmap(bmpWidth, bmpHeight);
            PDF.Matrix t = Page.MakeTransformMappingContentToRect(-firstColumn * TilePixelLength, -firstRow * TilePixelLength, pageWidth, pageHeight);
            try
            {
                if (OperatingSystem.IsWindowsVersionAtLeast(10, 0, 10240, 0))
                {
                    var operation = Page.LoadBitmapAsync(t, bmp, PDF.LoadContentFlags.Background | PDF.LoadContentFlags.OptionalContents | PDF.LoadContentFlags.AnnotHidden | PDF.LoadContentFlags.AnnotForms).AsTask(cancellationToken);
                    await operation;

                }
                else
                {
                    // Page is read here, on the UI thread; the synchronous render runs on the pool.
                    PDF.Page page = Page;
                    await Task.Run(() => { page.LoadBitmap(t, bmp, PDF.LoadContentFlags.Background | PDF.LoadContentFlags.OptionalContents | PDF.LoadContentFlags.AnnotHidden | PDF.LoadContentFlags.AnnotForms); });
                }

                // Slicing runs on the thread pool; each slice is a view into the shared bitmap at
                // its offset, with the full bitmap stride, sized to the bytes remaining from that
                // offset.
                await Task.Run(() =>
                {
                    int imgRow = 0;
                    for (int row = firstRow; row < rows + firstRow; row++)
                    {
                        int imgColumn = 0;
                        int imgHeight = Math.Min(TilePixelLength, bmpHeight - imgRow);
                        for (int column = firstColumn; column < columns + firstColumn; column++)
                        {
                            int imgWidth = Math.Min(bmpWidth - imgColumn, TilePixelLength);

                            var src = BitmapSource.Create(imgWidth, imgHeight, dpiX, dpiY, PixelFormats.Bgra32, null, IntPtr.Add(bmp.Pixels, (imgRow * bmpWidth + imgColumn) * 4), (bmpWidth * bmpHeight - (imgRow * bmpWidth + imgColumn)) * 4, bmpWidth * 4);
                            // Freezing lets a BitmapSource created on a pool thread be used by the
                            // UI thread.
                            src.Freeze();
                            sources.Enqueue(src);

                            imgColumn += imgWidth;
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        imgRow += imgHeight;
                    }
                }, cancellationToken);

                // A zoom during rendering makes these pixels the wrong scale; returning false lets
                // the caller retry at the new size.
                if (ContentPixelHeight != pageHeight || ContentPixelWidth != pageWidth)
                {
                    return false;
                }
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            if (cancellationToken.IsCancellationRequested)
            {
                return false;
            }
            // Fresh tiles now exist, so the stretched tiles kept from before a zoom are removed.
            ClearScaledTiles();

            for (int row = firstRow; row < rows + firstRow; row++)
            {
                for (int column = firstColumn; column < columns + firstColumn; column++)
                {
                    var src = sources.Dequeue();

                    var tile = GetTile(row, column);
                    // The tile was removed by a scroll or invalidated during rendering; the rest
                    // of the batch is dropped and left to the next pass.
                    if (tile == null || !tile.IsValid)
                    {
                        return false;
                    }
                    SetTile(row, column, src);
                }
            }

            return true;
        }
        /// <summary>
        /// Empties the preview, every tile, the overlay and the scaled tiles, then notifies
        /// listeners. The null checks cover calls made before the template is applied.
        /// </summary>
        private void ClearImages()
        {
            if (Preview != null)
            { 
                Preview.Source = null;
            }

            ClearTiles(false);

            if (ForegroundContent != null)
            {
                ForegroundContent.Source = null;
            }
            
            ClearScaledTiles();
            ContentChange?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Visible tiles indexed by row, then column; only cells in the current visible range are
        /// kept, apart from the short window after a zoom.
        /// </summary>
        private Dictionary<int, Dictionary<int, Tile>> mTiles = [];
        private Point mContentOffset = new(0, 0);
        private Size mContentSize = new(0, 0);

        /// <summary>
        /// Tiles from before the latest zoom, with the size and offset they were laid out for; null
        /// when there are none.
        /// </summary>
        private Dictionary<int, Dictionary<int, Tile>> mScaledTiles;
        private Size mScaledTilesContentSize;
        private Point mScaledTilesContentOffset;

        /// <summary>
        /// The template parts stay null until this runs, so code that uses them depends on the
        /// template having been applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            Preview = GetTemplateChild("Preview") as Image;
            Canvas = GetTemplateChild("Canvas") as Canvas;
            BackgroundElement = GetTemplateChild("Background") as FrameworkElement;
            ForegroundContent = GetTemplateChild("ForegroundContent") as Image;
        }

        static PageViewportV2()
        {
            // Makes the theme style keyed by this type supply the control's template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageViewportV2), new FrameworkPropertyMetadata(typeof(PageViewportV2)));

        }

        /// <summary>
        /// A resize changes the visible range, so tiles are rebuilt and the overlay, which covers
        /// only the viewport, is requested again.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            CreateTiles();
            IsInvalidateForegroundContentRequested = true;
            UpdateImages();
        }
        public bool IsInvalidateForegroundContentRequested { get; private set; } = true;
        /// <summary>
        /// Non-null exactly while an UpdateImages pass is running; used as the single-pass guard
        /// and as the handle for cancellation on a page change.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource { get; set; }

        /// <summary>
        /// A tile image over a white, tile-sized rectangle; IsValid false marks an image that must
        /// be rendered again.
        /// </summary>
        private class Tile
        {
            public Image Image { get; private set; }
            public Rectangle Background { get; private set; }
            public bool IsValid { get; set; }
            public Tile()
            {
                Image = new();
                Background = new Rectangle();
                Background.Fill = Brushes.White;
                Background.Width = TileLength;
                Background.Height = TileLength;
            }

            public void SetPosition(double left, double top)
            {
                Canvas.SetLeft(Image, left);
                Canvas.SetTop(Image, top);
                Canvas.SetLeft(Background, left);
                Canvas.SetTop(Background, top);
            }
        }

        /// <summary>
        /// Removes every scaled tile from the canvas and releases its bitmap, then drops the set so
        /// LayoutScaledTiles does nothing.
        /// </summary>
        private void ClearScaledTiles()
        {
            if (mScaledTiles == null)
            {
                return;
            }

            foreach (var row in mScaledTiles.Keys)
            {
                foreach (var column in mScaledTiles[row].Values)
                {
                    var tile = column;
                    Canvas.Children.Remove(tile.Background);
                    Canvas.Children.Remove(tile.Image);
                    tile.Image.Source = null;
                }
            }
            mScaledTiles = null;
        }

        /// <summary>
        /// Stretches and shifts the overlay from the content size and offset it was rendered for to
        /// the current ones. Example: rendered at width 1000 and offset 200, now width 1500 and
        /// offset 300, gives a scale of 1.5 and a left of -(300 - 200 × 1.5) = 0.
        /// </summary>
        private void LayoutForegroundContent()
        {
            if (ForegroundContent.Source == null)
            {
                ForegroundContent.Visibility = Visibility.Collapsed;
                return;
            }
            double scaleX = ContentSize.Width / ForegroundContentContentSize.Width;
            double scaleY = ContentSize.Height / ForegroundContentContentSize.Height;

            ForegroundContent.Visibility = Visibility.Visible;
            Canvas.SetLeft(ForegroundContent, -(ContentOffset.X - ForegroundContentContentOffset.X * scaleX));
            Canvas.SetTop(ForegroundContent, -(ContentOffset.Y - ForegroundContentContentOffset.Y * scaleY));
            ForegroundContent.Width = ForegroundContent.Source.Width * scaleX;
            ForegroundContent.Height = ForegroundContent.Source.Height * scaleY;
        }

        /// <summary>
        /// Stretches each old tile by the ratio of the current content size to the size it was
        /// rendered for, and places it at its scaled grid origin minus the current offset.
        /// </summary>
        private void LayoutScaledTiles()
        {
            if (mScaledTiles == null)
            {
                return;
            }

            double scaleX = ContentSize.Width / mScaledTilesContentSize.Width;
            double scaleY = ContentSize.Height / mScaledTilesContentSize.Height;

            foreach (var row in mScaledTiles.Keys)
            {
                foreach (var column in mScaledTiles[row].Keys)
                {
                    var tile = mScaledTiles[row][column];
                    if (tile.Image.Source != null)
                    {
                        tile.Image.Width = tile.Image.Source.Width * scaleX;
                        tile.Image.Height = tile.Image.Source.Height * scaleY;
                        tile.Background.Width = tile.Image.Width;
                        tile.Background.Height = tile.Image.Height;

                        tile.SetPosition(column * TileLength * scaleX - ContentOffset.X,
                            row * TileLength * scaleY - ContentOffset.Y);
                    }
                }
            }
        }

        /// <summary>
        /// Converts device-independent units to whole device pixels, rounding up: 100.2 at 96 dpi
        /// gives 101, and at 192 dpi gives 201.
        /// </summary>
        public static int ContentPixelLength(double length)
        {
            return (int)Math.Ceiling(length * DisplayUtils.Dpi / 96);
        }
    }
}
