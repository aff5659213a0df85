/*
 * Renders a page as a grid of bitmap tiles that follows a scrolling viewport. PageViewport keeps
 * rows of PageFragment tiles, each a Bitmap placed at a pixel offset within the page rendered at a
 * given pixel size. SetRect removes tiles that left the viewport, adds grid-aligned tiles to cover
 * it, and starts loading the first unloaded tile. A PageFragment loads through
 * Page.LoadBitmapAsync with a transform that shifts the page so its offset lands at the bitmap
 * origin. On the first read after that load, it turns its pixels into a WPF BitmapSource. Loads
 * run one at a time: Busy blocks SetRect and LoadFragments while one is pending, and
 * FragmentLoaded fires after each one ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PDF.Controls
{
    using Rect = System.Windows.Rect;
    /// <summary>
    /// One tile, at pixel offset dx, dy within a page rendered at page_width × page_height pixels,
    /// with its own Bitmap sized by the constructor. mTask is set while a load is pending and
    /// cleared by that load's continuation. loaded is set only when a load ends without fault or
    /// cancellation.
    /// </summary>
    public class PageFragment
    {
        private BitmapSource mImageSource;

        private int dx;
        private int dy;
        private int page_width;
        private int page_height;

        private bool dirty;
        private Bitmap mBitmap;
        private bool loaded;
        private System.Threading.Tasks.Task<PageFragment> mTask;

        static private int mDisplayDpi;

        static PageFragment()
        {
            // Reads the non-public static SystemParameters.Dpi property by reflection. The value
            // is used as both the X and Y resolution of every tile's BitmapSource and as the scale
            // in BmpFloor and BmpCeiling.
            mDisplayDpi = (int)typeof(System.Windows.SystemParameters).GetProperty("Dpi", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null, null);
        }

        public PageFragment(int bitmapWidth, int bitmapHeight, int dx, int dy, int pageWidth, int pageHeight)
        {
            this.dx = dx;
            this.dy = dy;
            this.page_width = pageWidth;
            this.page_height = pageHeight;

            mBitmap = new Bitmap(bitmapWidth, bitmapHeight);
        }

        public BitmapSource ImageSource
        {
            get {
                // While a load is running the bitmap may still be written, so no image is offered.
                if (mTask != null)
                    return null;

                // On the first read after a load, wraps the locked Bgra32 buffer (4 bytes per
                // pixel, stride Width*4) into a BitmapSource. It then calls ReleasePixels, pairing
                // the LockPixels call made in LoadAsync.
                if (Bitmap.Pixels != System.IntPtr.Zero)
                {
                    mImageSource = BitmapSource.Create(Bitmap.Width, Bitmap.Height,
                        DisplayDpi, DisplayDpi, PixelFormats.Bgra32, null,
                        Bitmap.Pixels, Bitmap.Height * Bitmap.Width * 4, Bitmap.Width * 4);
                    
                    Bitmap.ReleasePixels();
                }
                return mImageSource;
            }
        }

        static public int DisplayDpi => mDisplayDpi;
    
        /// <summary>
        /// Snaps a length in 96-dpi units down to the device pixel grid. Example: at 144 dpi the
        /// scale is 1.5, so 10.5 becomes 15.75 pixels, floors to 15 and returns 10.
        /// </summary>
        public static double BmpFloor(double v)
        {
            double scale = DisplayDpi / 96.0;
            return Math.Floor(v * scale) / scale;
        }

        /// <summary>
        /// Same as BmpFloor but rounds up: at 144 dpi, 10.5 becomes 15.75, ceils to 16 pixels and
        /// returns about 10.667.
        /// </summary>
        public static double BmpCeiling(double v)
        {
            double scale = DisplayDpi / 96.0;
            return Math.Ceiling(v * scale) / scale;
        }

        public Bitmap Bitmap { get { return mBitmap; } }
        public int PageWidth { get { return page_width; } }
        public int PageHeight { get { return page_height; } }
        public int X { get { return dx; } }
        public int Y { get { return dy; } }
        public void SetDirty() { dirty = true; }
        public bool IsDirty { get { return dirty; } }
        public bool IsLoaded { get { return loaded; } }
        public void SetLoaded() { loaded = true; }
        public System.Threading.Tasks.Task Task { get { return mTask; } }

        public System.Threading.Tasks.Task<PageFragment> LoadAsync(Page page, LoadContentFlags flags, System.Threading.CancellationToken cancellationToken)
        {
            // A fragment runs only one load at a time, so a second call while mTask is set throws.
            if (mTask != null)
                throw new Exception("In use");
            mImageSource = null;
            // The negative offset shifts the page, scaled to PageWidth × PageHeight, so the tile's
            // top-left pixel (X, Y) maps to the bitmap origin.
            Matrix ctm = page.MakeTransformMappingContentToRect(-this.X, -this.Y, this.PageWidth, this.PageHeight);

            // Load asynchronously
            Bitmap.LockPixels();
            // The continuation runs on the caller's synchronization context, so LoadAsync must be
            // called on a thread that has one. mTask is cleared first, which unblocks ImageSource
            // and any later LoadAsync.
            mTask = page.LoadBitmapAsync(ctm, this.Bitmap, flags, cancellationToken).ContinueWith<PageFragment>(task =>
            {
                mTask = null;
                // The token is checked as well, so a cancel that arrives after the bitmap load
                // itself finished still leaves the tile unloaded.
                if (!task.IsFaulted && !task.IsCanceled && !cancellationToken.IsCancellationRequested)
                    SetLoaded();
                // A cancelled load leaves the fragment unloaded, and the returned task ends
                // cancelled.
                cancellationToken.ThrowIfCancellationRequested();
                return this;
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            return mTask;
        }

        /// <summary>
        /// If the fragment is collected with a load still pending, the finalizer blocks until that
        /// task ends and ignores any exception it raised.
        /// </summary>
        ~PageFragment()
        {
            var tt = mTask;
            if (tt != null)
            {
                try
                {
                    System.Diagnostics.Trace.WriteLine("Waiting task...");
                    tt.Wait();
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        /// <summary>
        /// Starts function on the default thread-pool scheduler, passing the token so that a cancel
        /// before the task starts keeps it from running.
        /// </summary>
        static System.Threading.Tasks.Task<TResult> Run<TResult>(Func<TResult> function, System.Threading.CancellationToken cancellationToken)
        {
            return System.Threading.Tasks.Task.Factory.StartNew(function, cancellationToken, System.Threading.Tasks.TaskCreationOptions.None, System.Threading.Tasks.TaskScheduler.Default);
        }

        public void Draw(System.Windows.Media.DrawingContext context, Rect destination, Brush background)
        {
            // Draws nothing while loading or when no image exists; this read of ImageSource also
            // performs the first conversion after a load.
            if (ImageSource == null)
                return;
            if (background != null)
                context.DrawRectangle(background, null, destination);
            context.DrawImage(ImageSource, destination);
        }
    }

    /// <summary>
    /// Tile grid for one page: mRows holds rows from top to bottom, and each row holds its
    /// fragments from left to right. Coordinates are pixels of the page rendered at PageWidth ×
    /// PageHeight, and new rows copy the columns of their neighbour.
    /// </summary>
    public class PageViewport
    { 
        /// <summary>
        /// Edge of a full tile in pixels. Tiles start on multiples of it, and only tiles clipped at
        /// the page's right or bottom edge are smaller.
        /// </summary>
        public static int TileSize = 1024;

        protected PagePresentation mPresentation;
        protected List<List<PageFragment>> mRows = new List<List<PageFragment>>();
        /// <summary>
        /// Loads still pending; Busy is true while any task is present.
        /// </summary>
        private List<System.Threading.Tasks.Task> mTasks = new List<System.Threading.Tasks.Task>();
        /// <summary>
        /// Raised on the synchronization context after each fragment load ends, whether it
        /// succeeded, failed or was cancelled.
        /// </summary>
        public System.EventHandler FragmentLoaded;

        public PageViewport(PagePresentation presentation)
        {
            this.mPresentation = presentation;
        }

        public int PageWidth {
            get {
                // Gives the render width the tiles were made for, taken from the first fragment,
                // or 0 when there are no tiles.
                if (mRows.Count > 0)
                {
                    var row = mRows.ElementAt(0);
                    if (row.Count > 0)
                        return row.ElementAt(0).PageWidth;
                }
                return 0;
            }
        }

        public int PageHeight {
            get {
                if (mRows.Count > 0)
                {
                    var row = mRows.ElementAt(0);
                    if (row.Count > 0)
                        return row.ElementAt(0).PageHeight;
                }
                return 0;
            }
        }

        private Page Page { get { return mPresentation.Page; } }

        public bool Busy { get { return mTasks.Count > 0; } }

        public void SetRect(System.Windows.Int32Rect viewport, int pageWidth, int pageHeight, System.Threading.CancellationToken cancellationToken)
        {
            // Requests are ignored while a load runs, so tiles are never removed or replaced
            // mid-load.
            if (Busy)
                return;
            if (mRows.Count > 0)
            {
                var row = mRows.ElementAt(0);
                if(row.Count>0)
                    {
                    var fragment = row.ElementAt(0);
                    // A different render size invalidates every tile, so the grid starts over.
                    if (fragment.PageHeight != pageHeight || fragment.PageWidth != pageWidth)
                        // Viewport has been resized.
                        mRows = new List<List<PageFragment>>();
                }
            }
            int r = 0;
            while(r < mRows.Count)
            {
                bool drop = false;
                var row = mRows.ElementAt(r);
                int c = 0;
                while(c < row.Count)
                {
                    var z = row.ElementAt(c);
                    // A row's fragments share one Y, so the first tile found wholly above or below
                    // the viewport drops the whole row. The tests are strict, so a tile that only
                    // touches the viewport edge stays.
                    if (z.Y > viewport.Y + viewport.Height || z.Y + z.Bitmap.Height < viewport.Y)
                    {
                        drop = true;
                        break;
                    }
                    // Tiles wholly left or right of the viewport are removed; c advances only when
                    // a tile stays.
                    if (z.X > viewport.X + viewport.Width || z.X + z.Bitmap.Width < viewport.X)
                        row.Remove(z);
                    else
                        ++c;
                }
                if (drop || row.Count == 0)
                    mRows.Remove(row);
                else
                    ++r;
            }
            // InsertColumns seeds an empty row from the viewport, so at least one row must exist.
            if(mRows.Count == 0)
                mRows.Add(new List<PageFragment>());
            // Columns come first because InsertRows copies the column layout of the top and bottom
            // rows, so those rows must already span the viewport.
            InsertColumns(viewport, pageWidth, pageHeight);
            InsertRows(viewport, pageWidth, pageHeight);

            LoadFragments(cancellationToken);
        }

        protected void LoadFragments(System.Threading.CancellationToken cancellationToken)
        {
            // Scans row by row and starts only the first unloaded fragment, so tiles load top-left
            // first, at most one per call.
            if (Busy)
                return;
            foreach(var row in mRows)
                foreach(var f in row)
                    if (!f.IsLoaded)
                    {
                        LoadFragment(f, cancellationToken);
                        return;
                    }
        }

        protected void InsertColumns(System.Windows.Int32Rect viewport, int pageWidth, int pageHeight)
        {
            // A zero-height page gets no tiles, which leaves the seed row empty and makes
            // InsertRows return early.
            if (pageHeight == 0)
                return;
            int x0 = viewport.X;
            if (x0 < 0)
                x0 = 0;
            int x1 = viewport.X + viewport.Width;
            if (x1 > pageWidth)
                x1 = pageWidth;
 
            int y0 = viewport.Y;
            if (y0 < 0)
                y0 = 0;

            for (int row = 0; row < mRows.Count; ++row)
            {
                var rowFragments = mRows.ElementAt(row);
                // An empty row starts at the viewport's left and top edges rounded down to the
                // tile grid, e.g. X 1500 becomes 1024.
                int firstX = (x0 / TileSize) * TileSize;
                int lastX = firstX;
                int firstY = (y0 / TileSize) * TileSize;
                if (rowFragments.Count != 0)
                {
                    firstX = rowFragments.ElementAt(0).X;
                    lastX = rowFragments.ElementAt(rowFragments.Count - 1).X + rowFragments.ElementAt(rowFragments.Count - 1).Bitmap.Width;
                    firstY = rowFragments.ElementAt(0).Y;
                }

                // A row is a full tile high unless that would pass the page bottom; for example,
                // firstY 2048 on a 2500-pixel page gives 452.
                int fragmentHeight = TileSize;
                if (firstY + fragmentHeight > pageHeight)
                    fragmentHeight = pageHeight - firstY;

                // Prepends full tiles leftward until the row reaches x0. firstX stays on the tile
                // grid and x0 is at least 0, so it never goes negative.
                while (firstX > x0)
                {
                    int fragmentWidth = TileSize;
                    firstX -= fragmentWidth;
                    mPresentation.CollectGarbage();
                    PageFragment newFragment = new PageFragment(fragmentWidth, fragmentHeight, firstX, firstY, pageWidth, pageHeight);
                    rowFragments.Insert(0, newFragment);
                }

                // Appends tiles rightward, clipping the last one to the page edge. Example: with
                // pageWidth 2000, lastX 1024 and x1 2000, one tile 976 wide is added and the row
                // ends at 2000.
                while (lastX < x1)
                {
                    int fragmentWidth = TileSize;
                    if (lastX + fragmentWidth > pageWidth)
                        fragmentWidth = pageWidth - lastX;
                    mPresentation.CollectGarbage();
                    PageFragment newFragment = new PageFragment(fragmentWidth, fragmentHeight, lastX, firstY, pageWidth, pageHeight);
                    rowFragments.Add(newFragment);
                    lastX += fragmentWidth;
                }
            }
        }

        protected void InsertRows(System.Windows.Int32Rect viewport, int pageWidth, int pageHeight)
        {
            int y0 = viewport.Y;
            if (y0 < 0)
                y0 = 0;
            int y1 = viewport.Y + viewport.Height;
            if (y1 > pageHeight)
                y1 = pageHeight;

            // Rows are extended from row 0's layout; an empty row 0 means no columns were placed,
            // so no rows are added.
            var rowFragments = mRows.ElementAt(0);
            if (rowFragments.Count == 0)
                return;

            int firstY = rowFragments.ElementAt(0).Y;
            // Adds full-height rows above the grid, each copying the top row's columns at Y -
            // TileSize, until the grid reaches y0.
            while (firstY > y0)
            {
                int y = TileSize;
                List<PageFragment> newFragments = new List<PageFragment>();
                for (int i = 0; i < rowFragments.Count; ++i)
                {
                    var fragment = rowFragments.ElementAt(i);
                    mPresentation.CollectGarbage();
                    PageFragment newFragment = new PageFragment(fragment.Bitmap.Width, y, fragment.X, fragment.Y - y, fragment.PageWidth, fragment.PageHeight);
                    newFragments.Add(newFragment);
                }
                mRows.Insert(0, newFragments);
                rowFragments = newFragments;
                firstY -= y;
            }

            rowFragments = mRows.ElementAt(mRows.Count - 1);
            // Finds the bottom edge of the grid from the last row's first tile.
            int lastY = rowFragments.ElementAt(0).Y + rowFragments.ElementAt(0).Bitmap.Height;
            while (lastY < y1)
            {
                int y = TileSize;
                // The last row is clipped to the page bottom: lastY 2048 on a 2500-pixel page
                // gives a row 452 high, which makes lastY 2500 and ends the loop.
                if (lastY + y > pageHeight)
                    y = pageHeight - lastY;

                List<PageFragment> newFragments = new List<PageFragment>();
                for (int i = 0; i < rowFragments.Count; ++i)
                {
                    var fragment = rowFragments.ElementAt(i);
                    mPresentation.CollectGarbage();
                    PageFragment newFragment = new PageFragment(fragment.Bitmap.Width, y, fragment.X, fragment.Y + fragment.Bitmap.Height, fragment.PageWidth, fragment.PageHeight);
                    newFragments.Add(newFragment);
                }
                mRows.Add(newFragments);
                rowFragments = newFragments;
                lastY += y;
            }
        }

        /// <summary>
        /// Maps each tile from render pixels onto a page drawn at (x, y) with size pageWidth ×
        /// pageHeight. Example: a tile at X 1024 of a 2048-pixel render, drawn 500 wide, lands at u
        /// = 250 with width 1024·500/2048 = 250.
        /// </summary>
        public void Draw(DrawingContext context, double x, double y, double pageWidth, double pageHeight)
        {
            for (int r = 0; r < mRows.Count; ++r)
            {
                var row = mRows.ElementAt(r);
                for (int i = 0; i < row.Count; ++i)
                {
                    var fragment = row.ElementAt(i);
                    double u = fragment.X * pageWidth / fragment.PageWidth;
                    double v = fragment.Y * pageHeight / fragment.PageHeight;
                    double w = fragment.Bitmap.Width * pageWidth / fragment.PageWidth;
                    double h = fragment.Bitmap.Height * pageHeight / fragment.PageHeight;
                    // Unloaded tiles are skipped and leave their area undrawn.
                    if (fragment.IsLoaded)
                    {
                        var destination = new Rect(x + u, y + v, w, h);
                        fragment.Draw(context, destination, Brushes.White);
                    }
                }
            }
        }

        private System.Threading.Tasks.Task LoadFragment(PageFragment fragment, System.Threading.CancellationToken cancellationToken)
        {
            // The task is kept in mTasks so that Busy blocks other changes until the continuation
            // removes it. That continuation runs on the synchronization context for any outcome
            // and then raises FragmentLoaded.
            var task = fragment.LoadAsync(Page, LoadContentFlags.LCF_Page | LoadContentFlags.LCF_Annots, cancellationToken);
            mTasks.Add(task);
            return task.ContinueWith(t =>
            {
                mTasks.Remove(t);
                FragmentLoaded?.Invoke(this, EventArgs.Empty);
            }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void Clear()
        {
            // Drops all tiles; pending loads keep running and still remove themselves from mTasks
            // and raise FragmentLoaded.
            mRows = new List<List<PageFragment>>();
        }

        static void DumpException(Exception e)
        {
            var sb = new StringBuilder();
            // Walks the exception and its InnerException chain, taking each message from
            // Error.Description of its Code when the exception is an Error.
            while (e != null)
            {
                string msg = e.Message;
                if (e is Error)
                    msg = Error.Description((e as Error).Code);
                e = e.InnerException;
                sb.Append(" ");
            } 
        }
    }
}
