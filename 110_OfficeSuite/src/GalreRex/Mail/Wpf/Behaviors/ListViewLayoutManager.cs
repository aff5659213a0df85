using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GalreRex.Mail.Wpf.Behaviors
{
    /// <summary>
    /// Maintain ListView columns widths when resize a window or any its parent
    /// Support the followings:
    /// - User manual resize of resizable columns
    /// - Automatically resize the resizable columns on the right side of a column the user resizes
    /// Remarks:
    /// Users can manually drag column header which changes the columns widths. Therefore we read the actual widths each time we resize.
    /// </summary>
    public class ListViewLayoutManager
    {
        /// <summary>
        /// The list view is held for the manager's whole life; only the visual-tree hooks are
        /// attached and detached on Loaded and Unloaded.
        /// </summary>
        private ListView listView;
        private ScrollViewer scrollViewer;
        private FrameworkElement container;
        /// <summary>
        /// Tolerance in device-independent pixels: a gap or a viewport change no larger than this
        /// counts as zero, so tiny layout differences don't start another resize.
        /// </summary>
        private const double zeroWidthRange = 0.1;
        private const int layoutRoundingThreshold = 1;

        /// <summary>
        /// Set only after the first sizing in Load, so width changes made during initial sizing are
        /// not treated as user resizes.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Re-entrancy guard: setting Column.Width inside ResizeColumns raises
        /// GridColumnWidthChanged again, which would otherwise recurse.
        /// </summary>
        private bool resizing = false;
        private bool initialized = false;

        /// <summary>
        /// Applied to the ScrollViewer found in RegisterEvents; the horizontal bar is always
        /// disabled there.
        /// </summary>
        private ScrollBarVisibility verticalScrollBarVisibility = ScrollBarVisibility.Auto;

        public ListViewLayoutManager(ListView listView)
        {
            this.listView = listView;
            this.listView.Loaded += ListViewLoaded;
            this.listView.Unloaded += ListViewUnloaded;
        }

        /// <summary>
        /// Loaded can fire more than once, for example after the list is re-parented. Unloading
        /// first keeps each handler registered once.
        /// </summary>
        private void ListViewLoaded(object sender, RoutedEventArgs e)
        {
            Unload();
            Load();
        }

        private void ListViewUnloaded(object sender, RoutedEventArgs e)
        {
            Unload();
        }

        /// <summary>
        /// Use after the template or the columns change so the hooks are attached to the new thumbs
        /// and viewer.
        /// </summary>
        public void Reload()
        {
            Unload();
            Load();
        }

        private void Load()
        {
            // Must run before ResizeColumns, because it is what sets container, and ResizeColumns
            // reads container.ActualWidth.
            RegisterEvents(this.listView);
            InitColumns();
            // Passing null means "no user column": all resizable columns share the gap between the
            // container width and the column total.
            ResizeColumns(null/* for initial sizing */);
            loaded = true;
        }

        public void Unload()
        {
            if (loaded)
            {
                UnregisterEvents(this.listView);
                // Cleared so the next RegisterEvents picks up whichever ScrollViewer and Grid the
                // current template contains.
                this.scrollViewer = null;
                this.container = null;
                loaded = false;
            }
        }

        public Boolean Enabled { get; set; }

        /// <summary>
        /// Init the width of columns
        /// </summary>
        private void InitColumns()
        {
            // Columns marked as neither fixed nor resizable keep whatever width they already have.
            GridView gridview = this.listView.View as GridView;
            if (gridview != null && gridview.Columns.Count > 0)
            {
                foreach (GridViewColumn column in gridview.Columns)
                {
                    if (FixedColumn.IsFixedColumn(column))
                    {
                        column.Width = FixedColumn.GetWidth(column);
                    }
                    else if (ResizeableColumn.IsResizableColumn(column))
                    {
                        column.Width = ResizeableColumn.GetWidth(column);
                    }
                }
            }
        }

        /// <summary>
        /// Register events
        /// </summary>
        /// <param name="start"></param>
        private void RegisterEvents(DependencyObject start)
        {
            // A depth-first walk of the whole subtree. The first ScrollViewer and the first Grid
            // found are kept; later ones are ignored.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(start); i++)
            {
                Visual child = VisualTreeHelper.GetChild(start, i) as Visual;
                if (child is Thumb)
                {
                    GridViewColumn column = FindParentColumn(child);
                    if (column != null)
                    {
                        Thumb thumb = child as Thumb;
                        // Fixed columns get a thumb that ignores the mouse, so the user cannot
                        // drag them at all.
                        if (FixedColumn.IsFixedColumn(column))
                        {
                            thumb.IsHitTestVisible = false;
                        }
                        else
                        {
                            thumb.PreviewMouseMove += ThumbPreviewMouseMove;
                            thumb.PreviewMouseLeftButtonDown += ThumbPreviewMouseLeftButtonDown;

                            // GridViewColumn has no width-changed event, so the property
                            // descriptor is the only way to observe Width.
                            DependencyPropertyDescriptor propertyDescriptor = DependencyPropertyDescriptor.
                                        FromProperty(GridViewColumn.WidthProperty, typeof(GridViewColumn));
                            propertyDescriptor.AddValueChanged(
                                    column,
                                    GridColumnWidthChanged);
                        }
                    }
                }
                else if (scrollViewer == null && child is ScrollViewer)
                {
                    scrollViewer = child as ScrollViewer;
                    scrollViewer.ScrollChanged += ScrollViewerScrollChanged;

                    // Columns are always fitted to the visible width, so horizontal scrolling is
                    // turned off.
                    this.scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    this.scrollViewer.VerticalScrollBarVisibility = verticalScrollBarVisibility;
                }
                else if (container == null && child is Grid)
                {
                    container = child as Grid;
                }

                RegisterEvents(child);
            }
        }

        /// <summary>
        /// Unregister events
        /// </summary>
        /// <param name="start"></param>
        private void UnregisterEvents(DependencyObject start)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(start); i++)
            {
                Visual child = VisualTreeHelper.GetChild(start, i) as Visual;
                if (child is Thumb)
                {
                    GridViewColumn column = FindParentColumn(child);
                    if (column != null)
                    {
                        Thumb thumb = child as Thumb;
                        if (FixedColumn.IsFixedColumn(column))
                        {
                            // Restores hit testing that RegisterEvents turned off, so the thumb
                            // works if the column stops being fixed.
                            thumb.IsHitTestVisible = true;
                        }
                        else
                        {
                            thumb.PreviewMouseMove -= ThumbPreviewMouseMove;
                            thumb.PreviewMouseLeftButtonDown -= ThumbPreviewMouseLeftButtonDown;

                            DependencyPropertyDescriptor propertyDescriptor = DependencyPropertyDescriptor.
                                FromProperty(GridViewColumn.WidthProperty, typeof(GridViewColumn));
                            propertyDescriptor.RemoveValueChanged(
                                    column,
                                    GridColumnWidthChanged);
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
        /// Find the parent column from an element in the sub tree.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private GridViewColumn FindParentColumn(DependencyObject element)
        {
            // Walks up from a thumb to its header. Returns null when the element is not inside a
            // column header.
            while (element != null)
            {
                GridViewColumnHeader item = element as GridViewColumnHeader;
                if (item != null)
                {
                    return item.Column;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>
        /// Find column header
        /// </summary>
        /// <param name="start"></param>
        /// <param name="gridViewColumn"></param>
        /// <returns></returns>
        private GridViewColumnHeader FindColumnHeader(DependencyObject start, GridViewColumn gridViewColumn)
        {
            // Depth-first search below start. Returns the first header bound to the given column,
            // or null.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(start); i++)
            {
                Visual child = VisualTreeHelper.GetChild(start, i) as Visual;
                if (child is GridViewColumnHeader)
                {
                    GridViewColumnHeader gridViewColumnHeader = child as GridViewColumnHeader;
                    if (gridViewColumnHeader.Column == gridViewColumn)
                    {
                        return gridViewColumnHeader;
                    }
                }

                GridViewColumnHeader columnHeader = FindColumnHeader(
                    child,
                    gridViewColumn);
                if (columnHeader != null)
                {
                    return columnHeader;
                }
            }
            return null;
        }

        /// <summary>
        /// preview mouse move
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThumbPreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// preview mouse left button down
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThumbPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Thumb thumb = sender as Thumb;
            GridViewColumn column = FindParentColumn(thumb);
            // Second guard for fixed columns, in case a press reaches a thumb that is still
            // hit-testable.
            if (FixedColumn.IsFixedColumn(column))
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Calculate the width of all columns including fixed columns
        /// </summary>
        /// <returns></returns>
        private double CalculateTotalColumnsWidth()
        {
            GridView gridView = this.listView.View as GridView;
            double width = 0;
            if (gridView != null && gridView.Columns.Count > 0)
            {
                foreach (GridViewColumn column in gridView.Columns)
                {
                    // Uses ActualWidth rather than Width, because the user may have dragged a
                    // header since Width was last set.
                    width += column.ActualWidth;
                }
            }

            return width;
        }

        /// <summary>
        /// callback function when user resize a column.
        /// </summary>
        /// <param name="gridViewColumn"></param>
        /// <remarks>
        /// The resizable columns on the right of the column which user is resizing are adjusted to take extra space (if any) or shrink to give space to that column.
        /// Algorithm:
        /// requiredSize = container width - total width of columns
        /// Indicator = requiredSize / number of the columns on it's right.
        /// Set the width of those columns to (their_current_width + Indicator), but not smaller than their minimum width.
        /// If there is no such column or none of them can shrink, the resizing column itself takes the required size.
        ///</remarks>
        private void OnColumnResize(GridViewColumn gridViewColumn)
        {
            // Nested calls made while a resize is already running are dropped, not queued.
            if (resizing == false)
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
        /// Resize columns when it is user resizing or initialization or the listview or any parent is resizing.
        /// </summary>
        /// <param name="columnResizing"></param>
        /// <remarks>
        /// The loop stops after a limited number of passes or when the remaining size is within zeroWidthRange.
        /// When shrinking, a column never gets smaller than its minimum width.
        /// </remarks>
        private void ResizeColumns(GridViewColumn columnResizing)
        {
            GridView gridView = this.listView.View as GridView;
            if (gridView != null && gridView.Columns.Count > 0)
            {
                // For user resizing
                if (columnResizing != null)
                {
                    // The column being dragged is first held at its own minimum width before the
                    // others are adjusted.
                    double minWidth = ResizeableColumn.GetMinWidth(columnResizing);
                    if (columnResizing.ActualWidth < minWidth)
                    {
                        columnResizing.Width = minWidth;
                    }
                }
                double totalColumnsWidth = CalculateTotalColumnsWidth();
                int count = 0;
                // Positive means free space to hand out; negative means the columns overflow the
                // container by that much.
                double remainingSize = container.ActualWidth - totalColumnsWidth;
                IEnumerable<GridViewColumn> remainingColumns = GetColumnsForResizeOnTheRightSide(columnResizing);
                // Passes are capped at 30, because clamping to minimum widths can leave a
                // remainder that never reaches zero.
                while (count++ < 30 && Math.Abs(remainingSize) > zeroWidthRange)
                {
                    // Growing is always allowed. Shrinking is allowed only while some column on
                    // the right is still above its minimum width.
                    if (remainingColumns.Count() > 0 && (HasAvailableSize(remainingColumns) || remainingSize > 0))
                    {
                        // Example: a 500 px container holding 470 px of columns gives a remainder
                        // of 30; with two columns on the right, each grows by 15.
                        double chunkSize = remainingSize / remainingColumns.Count();

                        foreach (GridViewColumn column in remainingColumns)
                        {
                            double width = column.ActualWidth + chunkSize;
                            double minWidth = ResizeableColumn.GetMinWidth(column);
                            // Clamping can leave part of a negative remainder unused; the next
                            // pass re-measures it and spreads it again.
                            if (width < minWidth)
                            {
                                width = minWidth;
                            }
                            column.Width = width;
                        }
                    }
                    else
                    {
                        // No column on the right can take the change, so the dragged column
                        // absorbs it. A remainder of -20 makes it 20 px narrower. During initial
                        // or window sizing no column is dragged, so nothing changes here.
                        if (columnResizing != null)
                        {
                            columnResizing.Width = columnResizing.ActualWidth + remainingSize;
                        }
                    }
                    // Re-measured from ActualWidth, so the next pass sees the widths layout
                    // actually produced.
                    totalColumnsWidth = CalculateTotalColumnsWidth();
                    remainingSize = container.ActualWidth - totalColumnsWidth;
                }
            }
        }

        /// <summary>
        /// Indicate that the columns has available size for resizing
        /// </summary>
        /// <param name="columns"></param>
        /// <returns></returns>
        private bool HasAvailableSize(IEnumerable<GridViewColumn> columns)
        {
            bool isSuccessful = false;
            foreach (GridViewColumn column in columns)
            {
                // Only resizable columns count. Fixed or unmarked columns are never shrunk here.
                if (ResizeableColumn.IsResizableColumn(column))
                {
                    if (column.ActualWidth > ResizeableColumn.GetMinWidth(column))
                    {
                        isSuccessful = true;
                        break;
                    }
                }
            }

            return isSuccessful;
        }

        /// <summary>
        /// Get list of resizable columns which are on the right side of the column which user is resizing.
        /// When no column is given, all resizable columns are returned.
        /// </summary>
        /// <param name="columnUserResize"></param>
        /// <returns></returns>
        private IEnumerable<GridViewColumn> GetColumnsForResizeOnTheRightSide(GridViewColumn columnUserResize)
        {
            List<GridViewColumn> collectedColumns = new List<GridViewColumn>();
            bool horizontalOffset = false;
            GridView gridView = this.listView.View as GridView;
            if (gridView != null && gridView.Columns.Count > 0)
            {
                // With no dragged column, collection starts at the first column. Otherwise it
                // starts just after the dragged column, which is itself never included.
                horizontalOffset = (columnUserResize == null ? true : false);
                for (int i = 0; i < gridView.Columns.Count; i++)
                {
                    GridViewColumn column = gridView.Columns[i];
                    if (horizontalOffset && ResizeableColumn.IsResizableColumn(column))
                    {
                        collectedColumns.Add(column);
                    }
                    if (columnUserResize == column)
                    {
                        horizontalOffset = true;
                    }
                }
            }

            return collectedColumns;
        }

        /// <summary>
        /// Callback when width of a column is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GridColumnWidthChanged(object sender, EventArgs e)
        {
            // Ignores width changes while Load is still doing the initial sizing.
            if (loaded)
            {
                GridViewColumn column = sender as GridViewColumn;
                if (!FixedColumn.IsFixedColumn(column))
                {
                    OnColumnResize(column);
                }
            }
        }

        /// <summary>
        /// callback when the viewport of the listview changed (e.g. the listview or its parent is resized, or the vertical scroll bar appears or disappears).
        /// Thus we have to resize the columns.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Reacts only when the viewport width changes, for example on a resize or when the
            // vertical bar appears. Plain scrolling is ignored. Also does nothing unless Enabled
            // is set.
            if (this.Enabled && this.loaded && Math.Abs(e.ViewportWidthChange - 0) > zeroWidthRange)
            {
                OnColumnResize(null);
            }
        }
    }
}
