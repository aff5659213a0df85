/*
 * Keeps a GridView's columns filling the width of the ListView's content grid. On Loaded it walks
 * the visual tree to find the ScrollViewer, the first Grid and each header's resize Thumb, applies
 * starting widths from the FixedColumn and ResizeableColumn markers, and then shares out any
 * leftover width. Width changes of non-fixed columns, list size changes and viewport width changes
 * all lead to OnColumnResize. That method blocks re-entry while ResizeColumns spreads the gap over
 * resizable columns to the right of the changed one. Unload detaches the handlers so Load can run
 * again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Wpf.Behaviors;

public class ListViewLayoutManager
{
    private ListView listView;
    private ScrollViewer scrollViewer;
    /// <summary>
    /// First Grid found in the visual tree. Column widths are made to add up to its ActualWidth,
    /// and ResizeColumns does nothing while it is null.
    /// </summary>
    private FrameworkElement container;
    /// <summary>
    /// Gaps no larger than this, in device-independent units, count as zero. This ends the resize
    /// loop and filters out tiny viewport changes.
    /// </summary>
    private const double zeroWidthRange = 0.1;
    private const int layoutRoundingThreshold = 1;
    private bool loaded;
    /// <summary>
    /// Set while ResizeColumns runs, because each column.Width assignment raises
    /// GridColumnWidthChanged and would otherwise start a nested layout pass.
    /// </summary>
    private bool resizing;
    /// <summary>
    /// Captured on Loaded so rounding can use the horizontal scale factor of the display the list
    /// is shown on.
    /// </summary>
    private DpiScale dpiScale;

    public ListViewLayoutManager(ListView listView)
    {
        this.listView = listView;

        this.listView.Loaded += ListViewLoaded;
        this.listView.Unloaded += ListViewUnloaded;
        this.listView.SizeChanged += ListView_SizeChanged;
    }

    private void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Size changes are ignored until Load has finished, and also whenever
        // RecaculateColumnsOnResize is off. Passing null lets every resizable column be adjusted.
        if (RecaculateColumnsOnResize && loaded)
        {
            OnColumnResize(null);
        }
    }

    #region Methods

    private void ListViewLoaded(object sender, RoutedEventArgs e)
    {
        // The DPI is read before Load because InitColumns already rounds widths with it. Unload
        // runs first so a repeated Loaded does not attach the handlers twice.
        dpiScale = VisualTreeHelper.GetDpi(listView);

        Unload();
        Load();
    }

    private void ListViewUnloaded(object sender, RoutedEventArgs e)
    {
        Unload();
    }

    public void Reload()
    {
        Unload();
        Load();
    }

    private void Load()
    {
        RegisterEvents(listView);
        InitColumns();
        // RegisterEvents must run before this, since it is what finds the container that
        // ResizeColumns requires.
        ResizeColumns(null);

        // Set last so that width changes raised by InitColumns and ResizeColumns are skipped by
        // GridColumnWidthChanged during loading.
        loaded = true;
    }

    public void Unload()
    {
        if (loaded)
        {
            UnregisterEvents(listView);
            // Clearing these lets the next RegisterEvents pick up the ScrollViewer and Grid again,
            // since it only stores them while they are null.
            scrollViewer = null;
            container = null;

            loaded = false;
        }
    }

    public bool RecaculateColumnsOnResize { get; set; }

    private readonly ScrollBarVisibility verticalScrollBarVisibility = ScrollBarVisibility.Auto;

    private void InitColumns()
    {
        // A fixed marker wins over a resizable one when a column carries both. For a resizable
        // column, an explicit Width is kept, and the attached Width is used only when Width is NaN
        // (Auto).
        if (listView.View is GridView gridView && gridView.Columns.Count > 0)
        {
            foreach (var gridViewColumn in gridView.Columns)
            {
                if (FixedColumn.IsFixedColumn(gridViewColumn))
                {
                    double width = FixedColumn.GetWidth(gridViewColumn);
                    gridViewColumn.Width = RoundLayoutValueIfNecessary(width);
                }
                else if (ResizeableColumn.IsResizableColumn(gridViewColumn))
                {
                    double width = double.IsNaN(gridViewColumn.Width)
                        ? ResizeableColumn.GetWidth(gridViewColumn)
                        : gridViewColumn.Width;
                    gridViewColumn.Width = RoundLayoutValueIfNecessary(width);
                }
            }
        }
    }

    private double RoundLayoutValueIfNecessary(double value)
    {
        // Values pass through unchanged unless the ListView uses layout rounding. In that case
        // they go to LayoutUtil.RoundLayoutValue together with the horizontal DPI scale.
        if (!listView.UseLayoutRounding)
        {
            return value;
        }

        return LayoutUtil.RoundLayoutValue(value, dpiScale.DpiScaleX);
    }

    /// <summary>
    /// Depth-first walk over the whole visual tree. A Thumb under a column header is that column's
    /// resize grip. For a fixed column the grip stops receiving hit tests, so it cannot be dragged.
    /// For other columns, mouse handlers are attached and the column's Width is watched through a
    /// DependencyPropertyDescriptor. Only the first ScrollViewer and the first Grid are kept.
    /// </summary>
    private void RegisterEvents(DependencyObject start)
    {
        int count = VisualTreeHelper.GetChildrenCount(start);
        for (int i = 0; i < count; ++i)
        {
            var child = VisualTreeHelper.GetChild(start, i) as Visual;
            if (child is Thumb)
            {
                var column = FindParentColumn(child);
                if (column != null)
                {
                    var thumb = child as Thumb;
                    if (FixedColumn.IsFixedColumn(column))
                    {
                        thumb.IsHitTestVisible = false;
                    }
                    else
                    {
                        thumb.PreviewMouseMove += ThumbPreviewMouseMove;
                        thumb.PreviewMouseLeftButtonDown += ThumbPreviewMouseLeftButtonDown;
                        DependencyPropertyDescriptor
                            .FromProperty(GridViewColumn.WidthProperty, typeof(GridViewColumn))
                            .AddValueChanged(column, GridColumnWidthChanged);
                    }
                }
            }
            else if (scrollViewer == null && child is ScrollViewer)
            {
                scrollViewer = child as ScrollViewer;
                scrollViewer.ScrollChanged += ScrollViewerScrollChanged;

                // Horizontal scrolling is turned off, so the columns have to fit the viewport
                // width, which ResizeColumns works toward.
                scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                scrollViewer.VerticalScrollBarVisibility = verticalScrollBarVisibility;
            }
            else if (container == null && child is Grid)
            {
                container = child as Grid;
            }

            RegisterEvents(child);
        }
    }

    /// <summary>
    /// Mirrors RegisterEvents: it restores hit testing on fixed grips and removes the same handlers
    /// and value-changed callbacks. The scroll bar visibility settings are left as they are.
    /// </summary>
    private void UnregisterEvents(DependencyObject start)
    {
        int count = VisualTreeHelper.GetChildrenCount(start);
        for (int i = 0; i < count; ++i)
        {
            var child = VisualTreeHelper.GetChild(start, i) as Visual;
            if (child is Thumb)
            {
                var column = FindParentColumn(child);
                if (column != null)
                {
                    var thumb = child as Thumb;
                    if (FixedColumn.IsFixedColumn(column))
                    {
                        thumb.IsHitTestVisible = true;
                    }
                    else
                    {
                        thumb.PreviewMouseMove -= ThumbPreviewMouseMove;
                        thumb.PreviewMouseLeftButtonDown -= ThumbPreviewMouseLeftButtonDown;
                        DependencyPropertyDescriptor
                            .FromProperty(GridViewColumn.WidthProperty, typeof(GridViewColumn))
                            .RemoveValueChanged(column, GridColumnWidthChanged);
                    }
                }
            }
            else if (scrollViewer != null && child == scrollViewer)
            {
                scrollViewer.ScrollChanged -= ScrollViewerScrollChanged;
            }

            UnregisterEvents(child);
        }
    }

    /// <summary>
    /// Walks up visual parents to the nearest column header and returns that header's column, or
    /// null when the element is not under a header.
    /// </summary>
    private GridViewColumn FindParentColumn(DependencyObject element)
    {
        while (element != null)
        {
            var columnHeader = element as GridViewColumnHeader;
            if (columnHeader != null)
            {
                return columnHeader.Column;
            }

            element = VisualTreeHelper.GetParent(element);
        }

        return null;
    }

    /// <summary>
    /// Depth-first search for the header that shows the given column; returns null when none is
    /// found.
    /// </summary>
    private GridViewColumnHeader FindColumnHeader(DependencyObject start, GridViewColumn gridViewColumn)
    {
        int count = VisualTreeHelper.GetChildrenCount(start);
        for (int i = 0; i < count; ++i)
        {
            var child = VisualTreeHelper.GetChild(start, i) as Visual;
            if (child is GridViewColumnHeader)
            {
                var columnHeader = child as GridViewColumnHeader;
                if (columnHeader.Column == gridViewColumn)
                {
                    return columnHeader;
                }
            }

            var result = FindColumnHeader(child, gridViewColumn);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }


    private void ThumbPreviewMouseMove(object sender, MouseEventArgs e)
    {
    }

    /// <summary>
    /// Swallows the mouse-down on a grip whose column is fixed, so no drag can start from it.
    /// </summary>
    private void ThumbPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var thumb = sender as Thumb;
        if (FixedColumn.IsFixedColumn(FindParentColumn(thumb)))
        {
            e.Handled = true;
        }
    }

    /// <summary>
    /// Sums ActualWidth, the rendered width, so Auto columns count at their measured size. The
    /// result is 0 when there is no GridView or no columns.
    /// </summary>
    private double CalculateTotalColumnsWidth()
    {
        var gridView = listView.View as GridView;
        double totalWidth = 0;
        if (gridView != null && gridView.Columns.Count != 0)
        {
            foreach (var column in gridView.Columns)
            {
                totalWidth += column.ActualWidth;
            }
        }

        return totalWidth;
    }

    /// <summary>
    /// The finally block clears the flag even if a resize throws, so later resizes are not blocked
    /// for good.
    /// </summary>
    private void OnColumnResize(GridViewColumn gridViewColumn)
    {
        if (!resizing)
        {
            resizing = true;
            try
            {
                ResizeColumns(gridViewColumn);
            }
            finally
            {
                resizing = false;
            }
        }
    }

    /// <summary>
    /// First, a column the user resized is lifted back to its minimum if it fell below it. Then,
    /// for up to 30 passes, the code computes difference as container width minus total column
    /// width and splits it evenly over the resizable columns to the right of the resized one (all
    /// resizable columns when null). Growth is always shared out. Shrinking is shared out only
    /// while some of those columns are above their minimum. Otherwise the resized column itself
    /// absorbs the difference. The loop stops once the gap is within 0.1.
    /// </summary>
    private void ResizeColumns(GridViewColumn columnResizing)
    {
        var gridView = listView.View as GridView;
        if (gridView != null && gridView.Columns.Count != 0 && container != null)
        {
            if (columnResizing != null)
            {
                double minWidth = RoundLayoutValueIfNecessary(ResizeableColumn.GetMinWidth(columnResizing));
                if (columnResizing.ActualWidth < minWidth)
                {
                    columnResizing.Width = Math.Max(0, minWidth);
                }
            }

            double totalWidth = CalculateTotalColumnsWidth();
            int counter = 0;
            double difference = container.ActualWidth - totalWidth;
            var columns = GetColumnsForResizeOnTheRightSide(columnResizing);
            while (counter++ < 30 && Math.Abs(difference) > zeroWidthRange)
            {
                if (columns.Count() > 0 && (HasAvailableSize(columns) || difference > 0))
                {
                    // Example: with a container of 600, columns totalling 540 and three target
                    // columns, each gets +20. A column whose result would fall below its MinWidth
                    // is set to that minimum instead.
                    double proportion = difference / columns.Count();
                    foreach (var column in columns)
                    {
                        double desiredWidth = RoundLayoutValueIfNecessary(column.ActualWidth + proportion);
                        double minWidth = RoundLayoutValueIfNecessary(ResizeableColumn.GetMinWidth(column));
                        if (desiredWidth < minWidth)
                        {
                            desiredWidth = minWidth;
                        }

                        column.Width = Math.Max(0, desiredWidth);
                    }
                }
                else if (columnResizing != null)
                {
                    columnResizing.Width =
                        Math.Max(0, RoundLayoutValueIfNecessary(columnResizing.ActualWidth + difference));
                }

                totalWidth = CalculateTotalColumnsWidth();
                difference = container.ActualWidth - totalWidth;
            }
        }
    }

    /// <summary>
    /// True when at least one column is resizable and wider than its rounded minimum, meaning
    /// shrinking can still take width from somewhere.
    /// </summary>
    private bool HasAvailableSize(IEnumerable<GridViewColumn> columns)
    {
        bool available = false;
        foreach (var column in columns)
        {
            if (ResizeableColumn.IsResizableColumn(column) &&
                column.ActualWidth > RoundLayoutValueIfNecessary(ResizeableColumn.GetMinWidth(column)))
            {
                available = true;
                break;
            }
        }

        return available;
    }

    /// <summary>
    /// Returns the resizable columns after the given one, in display order and excluding it; with
    /// null, every resizable column qualifies. Example: for columns A, B, C, D with B resized, the
    /// result is C and D where they are resizable.
    /// </summary>
    private IEnumerable<GridViewColumn> GetColumnsForResizeOnTheRightSide(GridViewColumn columnUserResize)
    {
        var columnsToResize = new List<GridViewColumn>();
        bool found = false;
        var gridView = listView.View as GridView;
        if (gridView != null && gridView.Columns.Count != 0)
        {
            found = columnUserResize == null;
            for (int i = 0; i < gridView.Columns.Count; ++i)
            {
                var column = gridView.Columns[i];
                if (found)
                {
                    if (ResizeableColumn.IsResizableColumn(column))
                    {
                        columnsToResize.Add(column);
                    }
                }

                if (columnUserResize == column)
                {
                    found = true;
                }
            }
        }

        return columnsToResize;
    }

    private void GridColumnWidthChanged(object sender, EventArgs e)
    {
        // This fires for every Width change on a watched column, including the ones ResizeColumns
        // makes itself. It is ignored until Load finishes.
        if (loaded)
        {
            var column = sender as GridViewColumn;
            if (!FixedColumn.IsFixedColumn(column))
            {
                OnColumnResize(column);
            }
        }
    }

    private void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Only viewport width changes larger than 0.1 trigger a relayout, such as when the
        // vertical scroll bar appears or disappears.
        if (RecaculateColumnsOnResize && loaded && Math.Abs(e.ViewportWidthChange - 0) > zeroWidthRange)
        {
            OnColumnResize(null);
        }
    }

    #endregion
}
