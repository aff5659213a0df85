/*
 * Draws a grid of strings directly in OnRender and scrolls it through IScrollInfo in whole column
 * and row steps, not pixels. Cells holds the text. When Cells or CellMargins change, row heights
 * are measured from line counts and column widths from the longest line, then written into
 * RowSizes and into the Column objects in Headers. The offsets _xPos and _yPos are the first
 * column and row index painted. Each render rebuilds VisibleColumns and raises
 * VisibleColumnsChanged so listeners can follow what is on screen. ChangeHeaders swaps header
 * lists and subscribes to their selection and skip flags to trigger repaints.
 */
using Spreadsheet.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace Spreadsheet.Controls
{
    public class OwnerDrawnTableView : Control, IScrollInfo
    {
        public delegate void VisibleColumnsChangedHandler(object sender);
        /// <summary>
        /// Raised after every render and after headers are replaced, with the control as sender.
        /// </summary>
        public event VisibleColumnsChangedHandler VisibleColumnsChanged;

        void OnVisibleColumnschanged(object sender)
        {
            VisibleColumnsChanged?.Invoke(sender);
        }

        private ScrollViewer _owner;
        /// <summary>
        /// Index of the first row drawn, not a pixel offset.
        /// </summary>
        private int _yPos;
        /// <summary>
        /// Index of the first column drawn, not a pixel offset.
        /// </summary>
        private int _xPos;
        List<Column> _columns;
        public List<Column> Headers { 
            get => _columns; 
            set 
            { 
                _columns = value;
                // The extent depends on the column list, so the owning ScrollViewer must query it
                // again.
                _owner?.InvalidateScrollInfo();
            }
        }
        List<int> _rows;
        public List<int> RowSizes { 
            get => _rows;
            set 
            { 
                _rows = value;
                _owner?.InvalidateScrollInfo();
            }
        }

        /// <summary>
        /// Rebuilt on each render, from the first scrolled column up to and including the first one
        /// that crosses the right edge.
        /// </summary>
        private List<Column> _visible_columns = new List<Column>();
        public List<Column> VisibleColumns
        {
            get => _visible_columns;
        }

        public static readonly DependencyProperty CellsProperty = DependencyProperty.Register(
            nameof(Cells), typeof(List<List<string>>), typeof(OwnerDrawnTableView), new FrameworkPropertyMetadata(null, CellsPropertyChanged));
        /// <summary>
        /// Shares the Cells callback, so changing the margins remeasures every row and column.
        /// </summary>
        public static readonly DependencyProperty CellMarginsProperty = DependencyProperty.Register(
            nameof(CellMargins), typeof(Thickness), typeof(OwnerDrawnTableView), new FrameworkPropertyMetadata(new Thickness(0), CellsPropertyChanged));

        public double ExtentWidth
        {
            get
            {
                int count = _columns?.Count ?? 0;
                double w = 0.0;
                for (int c = 0; c < count; c++)
                {
                    w += _columns[c].Width;
                }
                // The extent is counted in columns. With 5 columns totalling 600 wide in a
                // 400-wide control this returns 5. Any table that fits returns 1, so there is
                // nothing to scroll. With the viewport fixed at 1, ChangeScroll keeps the offset
                // between 0 and count-1.
                return w > ActualWidth ? count : 1;
            }
        }
        public double ExtentHeight
        {
            get
            {
                int count = _rows?.Count ?? 0;
                double h = 0.0;
                for (int c = 0; c < count; c++)
                {
                    h += _rows[c] ;
                }
                // Same rule for rows: if the height sum exceeds the control, this gives the row
                // count, otherwise 1.
                return h > ActualHeight ? count : 1;
            }
        }
        /// <summary>
        /// Viewports of one unit pair with the index-based extents, so offsets are column and row
        /// indices.
        /// </summary>
        public double ViewportWidth => 1;
        public double ViewportHeight => 1;
        public double HorizontalOffset => _xPos;
        public double VerticalOffset => _yPos;
        public bool CanVerticallyScroll { get; set; } = true;
        public bool CanHorizontallyScroll { get; set; } = true;

        public List<List<string>> Cells
        {
            get { return (List<List<string>>)GetValue(CellsProperty); }
            set { SetValue(CellsProperty, value); }
        }

        public Thickness CellMargins
        {
            get { return (Thickness)GetValue(CellMarginsProperty); }
            set { SetValue(CellMarginsProperty, value); }
        }

        public ScrollViewer ScrollOwner { 
            get => _owner; 
            set 
            {
                _owner = value;
                _owner?.InvalidateScrollInfo();
            }
        }

        public OwnerDrawnTableView()
        {
            // Resizing can change whether content overflows, which changes ExtentWidth and
            // ExtentHeight.
            SizeChanged += OnSizeChanged;
        }

        public void LineDown()
        {
            ChangeScroll(0, 1);
        }

        public void LineLeft()
        {
            ChangeScroll(-1, 0);
        }

        public void LineRight()
        {
            ChangeScroll(1, 0);
        }

        public void LineUp()
        {
            ChangeScroll(0, -1);
        }

        public Rect MakeVisible(System.Windows.Media.Visual visual, Rect rectangle)
        {
            return rectangle;
        }

        public void MouseWheelDown()
        {
            ChangeScroll(0, 1);
        }

        public void MouseWheelLeft()
        {
            ChangeScroll(-1, 0);
        }

        public void MouseWheelRight()
        {
            ChangeScroll(1, 0);
        }

        public void MouseWheelUp()
        {
            ChangeScroll(0, -1);
        }

        public void PageDown()
        {
            // A page is a fixed 10 rows or columns, not the number that fit on screen.
            ChangeScroll(0, 10);
        }

        public void PageLeft()
        {
            ChangeScroll(-10, 0);
        }

        public void PageRight()
        {
            ChangeScroll(10, 0);
        }

        public void PageUp()
        {
            ChangeScroll(0, -10);
        }

        public void SetHorizontalOffset(double offset)
        {
            // Scrollbar values arrive as doubles. They are truncated to an int index and floored
            // at zero.
            _xPos = (int)Math.Max(0, offset);
            InvalidateVisual();
            ScrollOwner?.InvalidateScrollInfo();
        }

        public void SetVerticalOffset(double offset)
        {
            _yPos = (int)Math.Max(0, offset);
            InvalidateVisual();
            ScrollOwner?.InvalidateScrollInfo();
        }

        public void CalcRowSizes()
        {
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            ScrollOwner?.InvalidateScrollInfo();
        }

        protected override void OnRender(DrawingContext dc)
        {
            var typeface = new Typeface(this.FontFamily.Source);
            // The outer clip keeps columns and rows that run past the edges from painting outside
            // the control. It is popped at the end of the method.
            dc.PushClip(new RectangleGeometry(new Rect(0, 0, ActualWidth, ActualHeight)));
            var dp = new Point(0, 0);
            _visible_columns.Clear();
            // Comparing an int with a null count yields false, so nothing is drawn when no headers
            // are set. The row loop below works the same way.
            for (int c = _xPos; c < _columns?.Count; c++)
            {
                _visible_columns.Add(_columns[c]);
                if (_columns[c].IsSelected)
                {
                    // Selected columns get a full-height background drawn before their text, at
                    // least as wide as the two horizontal margins.
                    dc.DrawRectangle(Application.Current.Resources["ItemSelectedBorderBrush"] as SolidColorBrush, null,
                        new Rect(dp.X, dp.Y, Math.Max(CellMargins.Right + CellMargins.Left, _columns[c].Width), ActualHeight));
                }
                for (int r = _yPos; r < _rows?.Count; r++)
                {
                    // Ragged or null rows and empty strings are skipped, but the row's height
                    // still advances the drawing position.
                    if (Cells.Count > r && Cells[r] != null && Cells[r].Count > c  && !String.IsNullOrEmpty(Cells[r][c]))
                    {
                        // The text box is the cell inset by CellMargins. It collapses to zero
                        // size, not a negative size, when the margins exceed the cell.
                        Rect _cellrect = new Rect(
                            dp.X + CellMargins.Left,
                            dp.Y + CellMargins.Top,
                            Math.Max(0, _columns[c].Width - CellMargins.Right - CellMargins.Left),
                            Math.Max(0, _rows[r] - CellMargins.Bottom - CellMargins.Top));
                        var formattedText = new FormattedText(
                            Cells[r][c],
                            CultureInfo.CurrentCulture,
                            FlowDirection.LeftToRight,
                            typeface,
                            FontSize,
                            _columns[c].IsSkipped?Application.Current.Resources["ImportTextDataSkippedColumnTextBrush"] as SolidColorBrush:Foreground,
                            QuareFen.Wpf.Utils.UIHelper.GetCurrentDPI() / 96);
                        formattedText.TextAlignment = (FlowDirection == FlowDirection.LeftToRight) ? TextAlignment.Left : TextAlignment.Right;
                        // The per-cell clip stops long text from spilling into neighbouring cells.
                        // The clip and the transform are popped in reverse order.
                        dc.PushClip(new RectangleGeometry(_cellrect));
                        //it seems the formatedText does not adjust when right-to-left, so we have to work around with transformation
                        var t = new MatrixTransform((FlowDirection == FlowDirection.LeftToRight)?1:-1, 0, 0, 1, _cellrect.Left, _cellrect.Top);
                        // Moves the origin to the inset cell corner so the text is drawn at (0,0).
                        // X is negated in right-to-left flow.
                        dc.PushTransform(t);
                        dc.DrawText(formattedText, new Point(0, 0));
                        dc.Pop();
                        dc.Pop();
                    }
                    // The row advance happens for empty cells too, so blank cells keep their
                    // height.
                    dp.Y +=  _rows[r];
                    // The row that crosses the bottom edge is still drawn, clipped, and later rows
                    // are not visited.
                    if (dp.Y > ActualHeight)
                        break;
                }
                dp.X += _columns[c].Width;
                // Each column restarts at the top because painting goes column by column.
                dp.Y = 0;
                if (dp.X > ActualWidth)
                    break;
            }
            dc.Pop();
            // Fires on every paint, even when the visible set is unchanged.
            OnVisibleColumnschanged(this);
        }

        internal void ChangeHeaders(List<Column> list)
        {
            // Detach from the old list first so its columns no longer trigger repaints of this
            // control.
            if (Headers!=null)
            {
                foreach (var header in Headers)
                {
                    header.PropertyChanged -= HeaderPropertyChanged;
                }
            }
            Headers = list;
            if (Headers!=null)
            {
                foreach (var header in Headers)
                {
                    header.PropertyChanged += HeaderPropertyChanged;
                }
            }
            // Stays empty until the next render refills it, but listeners are told now.
            VisibleColumns.Clear();
            OnVisibleColumnschanged(this);
            // Widths come from the current Cells. With no Cells this returns without touching the
            // header widths.
            AutoCalcColSizes();
        }

        private void HeaderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the selection and skip flags affect painting here. Width changes made by
            // AutoCalcColSizes do not repaint through this handler.
            if (e.PropertyName == nameof(Column.IsSelected) || e.PropertyName==nameof(Column.IsSkipped))
                InvalidateVisual();
        }

        /// <summary>
        /// Moves by whole indices, 1 per line and 10 per page, clamped at zero and at the last column or row.
        /// </summary>
        private void ChangeScroll(int dx, int dy)
        {
            _xPos += dx;
            // The clamp uses the index-based extent. With 5 overflowing columns, PageRight from 0
            // gives 10, which is clamped to 4. When the content fits, the extent is 1, so _xPos
            // stays 0.
            _xPos = Math.Max(0, Math.Min(_xPos, (int)ExtentWidth - 1));
            _yPos += dy;
            _yPos = Math.Max(0, Math.Min(_yPos, (int)ExtentHeight - 1));
            ScrollOwner?.InvalidateScrollInfo();
            InvalidateVisual();
        }

        /// <summary>
        /// A row's height is its tallest cell in text lines, times a measured line height, plus the
        /// top and bottom margins.
        /// </summary>
        public void AutoCalcRowSizes()
        {
            if (Cells == null)
            {
                // With no data the row list is emptied, so ExtentHeight becomes 1 and no rows
                // render.
                _rows = new List<int>();
                return;
            }
            var typeface = new Typeface(this.FontFamily.Source);
            // Measuring a sample string gives the height of one text line in this font and size.
            var dims = new FormattedText("Aj", CultureInfo.CurrentCulture, FlowDirection.LeftToRight, 
                typeface, FontSize,Foreground, QuareFen.Wpf.Utils.UIHelper.GetCurrentDPI() / 96);
            int onerowheight = (int)Math.Round(dims.Height);
            _rows = new List<int>();
            foreach (var row in Cells)
            {
                int height = 0;
                foreach (var cell in row ?? Enumerable.Empty<string>())
                {
                    int this_height = 1;
                    for (int i= 0; i<cell.Length;i++)
                    {
                        if (cell[i] == '\n')
                            this_height++;
                    }
                    height = Math.Max(height, this_height * onerowheight);
                }
                // Example: a tallest cell of 2 lines at 16 per line with margins of 2 and 2 gives
                // 36. Any cell, even an empty one, counts as one line. A null row, or a row with
                // no cells, gets only the margins.
                _rows.Add((int) (height + CellMargins.Top + CellMargins.Bottom));
            }
            // Only the scroll info is refreshed here; repainting is left to the caller.
            _owner?.InvalidateScrollInfo();
        }

        public void AutoCalcColSizes()
        {
            if (Cells == null || Headers == null)
                return;
            var typeface = new Typeface(this.FontFamily.Source);
            // find widest (wides?) cell by non-newline char counts, keep index of cell and count
            var maxlines = new List<Tuple<int,int>>();
            for (int r=0; r<Cells.Count; r++)
            {
                List<string> row = Cells[r];
                if (row != null)
                {
                    for (int c=0; c<row.Count;c++)
                    {
                        int rowmax = 0;
                        int rowcount = 0;
                        string cell = row[c];
                        // Finds the longest line in characters. For "ab\ncde" the counts are 2 and
                        // then 4: after a newline the count restarts at 0, then the newline itself
                        // is counted.
                        for (int chi = 0; chi<cell.Length;chi++)
                        {
                            if (cell[chi] == '\n')
                            {
                                rowmax = Math.Max(rowmax, rowcount);
                                rowcount = 0;
                            }
                            rowcount++;
                        }
                        rowmax = Math.Max(rowmax, rowcount);
                        // Columns are discovered in order as c grows. The entry for column c is
                        // created by the first row long enough to reach it, storing that row with
                        // a length of 0.
                        if (maxlines.Count == c)
                        {
                            maxlines.Add(new Tuple<int, int>(r, 0));
                        }
                        // Strict less-than keeps the first row on ties. A column whose cells are
                        // all empty keeps its first entry and measures the first row that has that cell.
                        if (maxlines[c].Item2 < rowmax)
                        {
                            maxlines[c] = new Tuple<int, int>(r, rowmax);
                        }
                    }
                }
            }
            //measure text widths for fields cont the widest and determine how wide shpuld the column be
            for (int i =0; i<maxlines.Count;i++)
            {
                // The whole cell is measured, every line of it. FormattedText reports the width of
                // its widest line, so the character count only chooses which cell to measure.
                var formattedText = new FormattedText(
                    Cells[maxlines[i].Item1][i],
                    CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    typeface,
                    FontSize,
                    Foreground,
                    QuareFen.Wpf.Utils.UIHelper.GetCurrentDPI()/96);
                // Columns beyond the header list are measured but get no width assigned.
                if (i < Headers.Count)
                    Headers[i].Width = formattedText.Width+CellMargins.Left+CellMargins.Right;
            }
            _owner?.InvalidateScrollInfo();
        }
        private void OnCellsChanged()
        {
            // Rows and columns are remeasured from scratch on every Cells or margin change. Scroll
            // info and painting are then refreshed.
            AutoCalcRowSizes();
            AutoCalcColSizes();
            _owner?.InvalidateScrollInfo();
            InvalidateVisual();
        }
        private static void CellsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OwnerDrawnTableView).OnCellsChanged();
        }
    }
}
