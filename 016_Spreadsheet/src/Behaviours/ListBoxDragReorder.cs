/*
 * Lets the items of a ListBox be reordered by dragging any element marked with the IsDragHandle
 * attached property. Marking an element hooks its mouse handlers, and when it loads, its nearest
 * ListBox ancestor is registered once as a drop target with a DropState of its own. A press
 * records the start point and the handle's DataContext, and a move past the system drag distance
 * starts DoDragDrop with a DragInfo payload. While the pointer is over the list, DragOver scrolls
 * it and draws an insertion line as an adorner. Drop works out a slot from the item under the
 * pointer, moves the item in the list's backing IList and selects it. The brush, thickness, scroll
 * margin and step are inherited attached properties, and they are read from the ListBox.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Spreadsheet.Behaviours;

public static class ListBoxDragReorder
{
    /// <summary>
    /// Setting this to true on a FrameworkElement hooks its load and mouse handlers, and setting it
    /// to false unhooks them and drops any pending press. WPF calls the callback only when the
    /// value changes, so the handlers are never added twice.
    /// </summary>
    public static readonly DependencyProperty IsDragHandleProperty = DependencyProperty.RegisterAttached(
        "IsDragHandle", typeof(bool), typeof(ListBoxDragReorder),
        new PropertyMetadata(false, OnIsDragHandleChanged));

    /// <summary>
    /// Inherits is set so that a value placed on the ListBox or any ancestor reaches the ListBox,
    /// which is where it is read.
    /// </summary>
    public static readonly DependencyProperty DropIndicatorBrushProperty = DependencyProperty.RegisterAttached(
        "DropIndicatorBrush", typeof(Brush), typeof(ListBoxDragReorder),
        new FrameworkPropertyMetadata(Brushes.DodgerBlue, FrameworkPropertyMetadataOptions.Inherits));

    public static readonly DependencyProperty DropIndicatorThicknessProperty = DependencyProperty.RegisterAttached(
        "DropIndicatorThickness", typeof(double), typeof(ListBoxDragReorder),
        new FrameworkPropertyMetadata(3.0, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// This is the band, measured from the top and bottom of the ScrollViewer, inside which a drag
    /// scrolls the list. Negative values are treated as 0.
    /// </summary>
    public static readonly DependencyProperty AutoScrollMarginProperty = DependencyProperty.RegisterAttached(
        "AutoScrollMargin", typeof(double), typeof(ListBoxDragReorder),
        new FrameworkPropertyMetadata(28.0, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// This is how far VerticalOffset moves on each DragOver inside the margin. A value of 0 or
    /// less turns auto-scroll off.
    /// </summary>
    public static readonly DependencyProperty AutoScrollStepProperty = DependencyProperty.RegisterAttached(
        "AutoScrollStep", typeof(double), typeof(ListBoxDragReorder),
        new FrameworkPropertyMetadata(1.0, FrameworkPropertyMetadataOptions.Inherits));

    /// <summary>
    /// This is per handle: it is set on press and cleared on release, on unload and after a drag
    /// ends.
    /// </summary>
    private static readonly DependencyProperty DragStateProperty = DependencyProperty.RegisterAttached(
        "DragState", typeof(DragState), typeof(ListBoxDragReorder), new PropertyMetadata(null));

    /// <summary>
    /// This is per ListBox and holds the adorner currently shown, if there is one.
    /// </summary>
    private static readonly DependencyProperty DropStateProperty = DependencyProperty.RegisterAttached(
        "DropState", typeof(DropState), typeof(ListBoxDragReorder), new PropertyMetadata(null));

    /// <summary>
    /// Every row's handle runs Loaded, so this flag keeps the list's drag handlers from being added
    /// once per row.
    /// </summary>
    private static readonly DependencyProperty IsDropTargetRegisteredProperty = DependencyProperty.RegisterAttached(
        "IsDropTargetRegistered", typeof(bool), typeof(ListBoxDragReorder), new PropertyMetadata(false));

    public static bool GetIsDragHandle(DependencyObject element) => (bool)element.GetValue(IsDragHandleProperty);

    public static void SetIsDragHandle(DependencyObject element, bool value) =>
        element.SetValue(IsDragHandleProperty, value);

    public static Brush GetDropIndicatorBrush(DependencyObject element) =>
        (Brush)element.GetValue(DropIndicatorBrushProperty);

    public static void SetDropIndicatorBrush(DependencyObject element, Brush value) =>
        element.SetValue(DropIndicatorBrushProperty, value);

    public static double GetDropIndicatorThickness(DependencyObject element) =>
        (double)element.GetValue(DropIndicatorThicknessProperty);

    public static void SetDropIndicatorThickness(DependencyObject element, double value) =>
        element.SetValue(DropIndicatorThicknessProperty, value);

    public static double GetAutoScrollMargin(DependencyObject element) =>
        (double)element.GetValue(AutoScrollMarginProperty);

    public static void SetAutoScrollMargin(DependencyObject element, double value) =>
        element.SetValue(AutoScrollMarginProperty, value);

    public static double GetAutoScrollStep(DependencyObject element) => (double)element.GetValue(AutoScrollStepProperty);

    public static void SetAutoScrollStep(DependencyObject element, double value) =>
        element.SetValue(AutoScrollStepProperty, value);

    private static void OnIsDragHandleChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is not FrameworkElement dragHandle)
            return;

        if ((bool)e.NewValue)
        {
            dragHandle.Loaded += DragHandle_Loaded;
            dragHandle.Unloaded += DragHandle_Unloaded;
            dragHandle.PreviewMouseLeftButtonDown += DragHandle_PreviewMouseLeftButtonDown;
            dragHandle.PreviewMouseLeftButtonUp += DragHandle_PreviewMouseLeftButtonUp;
            dragHandle.PreviewMouseMove += DragHandle_PreviewMouseMove;
        }
        else
        {
            dragHandle.Loaded -= DragHandle_Loaded;
            dragHandle.Unloaded -= DragHandle_Unloaded;
            dragHandle.PreviewMouseLeftButtonDown -= DragHandle_PreviewMouseLeftButtonDown;
            dragHandle.PreviewMouseLeftButtonUp -= DragHandle_PreviewMouseLeftButtonUp;
            dragHandle.PreviewMouseMove -= DragHandle_PreviewMouseMove;
            dragHandle.ClearValue(DragStateProperty);
        }
    }

    /// <summary>
    /// Registration waits for Loaded because the handle's visual ListBox ancestor is only reachable
    /// once it is in the tree.
    /// </summary>
    private static void DragHandle_Loaded(object sender, RoutedEventArgs e)
    {
        if (sender is not DependencyObject dependencyObject)
            return;

        ListBox? listBox = FindAncestor<ListBox>(dependencyObject);
        if (listBox is null || (bool)listBox.GetValue(IsDropTargetRegisteredProperty))
            return;

        listBox.AllowDrop = true;
        listBox.DragLeave += ListBox_DragLeave;
        listBox.DragOver += ListBox_DragOver;
        listBox.Drop += ListBox_Drop;
        listBox.Unloaded += ListBox_Unloaded;
        listBox.SetValue(IsDropTargetRegisteredProperty, true);
        listBox.SetValue(DropStateProperty, new DropState());
    }

    private static void DragHandle_Unloaded(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement dragHandle)
            ClearDragState(dragHandle);
    }

    private static void DragHandle_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The event is not marked handled, so the press still reaches the ListBox and selects as
        // usual. Capture keeps the move and up events on the handle even after the pointer leaves
        // it.
        if (sender is not FrameworkElement dragHandle)
            return;

        dragHandle.SetValue(DragStateProperty, new DragState(e.GetPosition(null), dragHandle.DataContext));
        dragHandle.CaptureMouse();
    }

    private static void DragHandle_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (sender is FrameworkElement dragHandle)
            ClearDragState(dragHandle);
    }

    private static void DragHandle_PreviewMouseMove(object sender, MouseEventArgs e)
    {
        // A drag starts only while the button is held after a press on this handle, and only if
        // the handle is still bound to the same non-null item it had at the press.
        if (sender is not FrameworkElement dragHandle ||
            dragHandle.GetValue(DragStateProperty) is not DragState dragState ||
            e.LeftButton != MouseButtonState.Pressed ||
            dragState.Item is null ||
            dragHandle.DataContext != dragState.Item)
        {
            return;
        }

        Point mousePosition = e.GetPosition(null);
        Vector delta = dragState.StartPoint - mousePosition;
        // The drag waits until either axis passes the system minimum. If both minimums were 4, a
        // move of (3, 2) would stay a click, while (5, 0) would start a drag.
        if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance &&
            Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
        {
            return;
        }

        ListBox? listBox = FindAncestor<ListBox>(dragHandle);
        if (listBox is null)
        {
            ClearDragState(dragHandle);
            return;
        }

        // DoDragDrop blocks until the drop completes or is cancelled, and the ListBox handlers run
        // meanwhile. Afterwards the press state is cleared and capture is released.
        DragDrop.DoDragDrop(dragHandle, new DragInfo(listBox, dragState.Item), DragDropEffects.Move);
        ClearDragState(dragHandle);
    }

    private static void ListBox_DragOver(object sender, DragEventArgs e)
    {
        // Payloads from other lists or other sources are refused, so items only move within their
        // own list.
        if (sender is not ListBox listBox || !TryGetDragInfo(e, listBox, out _))
        {
            e.Effects = DragDropEffects.None;
            HideDropIndicator(sender as ListBox);
            e.Handled = true;
            return;
        }

        e.Effects = DragDropEffects.Move;
        AutoScroll(listBox, e.GetPosition(listBox));
        UpdateDropIndicator(listBox, e.GetPosition(listBox));
        e.Handled = true;
    }

    /// <summary>
    /// DragLeave also bubbles up from child elements the pointer leaves. The indicator is hidden
    /// only when the position lies outside the list's own bounds.
    /// </summary>
    private static void ListBox_DragLeave(object sender, DragEventArgs e)
    {
        if (sender is not ListBox listBox)
            return;

        Point position = e.GetPosition(listBox);
        if (position.X < 0 || position.Y < 0 || position.X >= listBox.ActualWidth || position.Y >= listBox.ActualHeight)
            HideDropIndicator(listBox);
    }

    private static void ListBox_Unloaded(object sender, RoutedEventArgs e)
    {
        // This undoes the registration and clears the flag, so the next handle Loaded registers
        // the list again.
        if (sender is not ListBox listBox)
            return;

        HideDropIndicator(listBox);
        listBox.DragLeave -= ListBox_DragLeave;
        listBox.DragOver -= ListBox_DragOver;
        listBox.Drop -= ListBox_Drop;
        listBox.Unloaded -= ListBox_Unloaded;
        listBox.ClearValue(IsDropTargetRegisteredProperty);
        listBox.ClearValue(DropStateProperty);
    }

    private static void ListBox_Drop(object sender, DragEventArgs e)
    {
        if (sender is not ListBox listBox || !TryGetDragInfo(e, listBox, out DragInfo? dragInfo) || dragInfo is null)
        {
            HideDropIndicator(sender as ListBox);
            return;
        }

        // The slot comes from the same hit test that positioned the indicator, so the item lands
        // where the line was drawn.
        int insertionIndex = GetInsertionIndex(listBox, e.GetPosition(listBox));
        MoveItem(listBox, dragInfo.Item, insertionIndex);
        listBox.SelectedItem = dragInfo.Item;
        listBox.ScrollIntoView(dragInfo.Item);
        HideDropIndicator(listBox);
        e.Handled = true;
    }

    /// <summary>
    /// This is true only when the payload is a DragInfo whose source is this same list. A missing
    /// payload gives null, which compares false.
    /// </summary>
    private static bool TryGetDragInfo(DragEventArgs e, ListBox targetListBox, out DragInfo? dragInfo)
    {
        dragInfo = e.Data.GetData(typeof(DragInfo)) as DragInfo;
        return dragInfo?.SourceListBox == targetListBox;
    }

    /// <summary>
    /// The result is a slot between items, counted in Items. With no target, for example an empty
    /// list, the item is appended at Count.
    /// </summary>
    private static int GetInsertionIndex(ListBox listBox, Point position)
    {
        DropTarget? target = GetDropTarget(listBox, position);
        if (target?.Item.DataContext is null)
            return listBox.Items.Count;

        int targetIndex = listBox.Items.IndexOf(target.Item.DataContext);
        return target.InsertAfter ? targetIndex + 1 : targetIndex;
    }

    /// <summary>
    /// The slot counts the gaps of the list before removal. When an item moves down, removing it
    /// first shifts the later slots up by one. For A,B,C,D with A dropped after C, the slot is 3
    /// and the target is 2, which gives B,C,A,D. Dropping A just below itself gives slot 1 and
    /// target 0, so nothing changes.
    /// </summary>
    private static void MoveItem(ListBox listBox, object item, int insertionIndex)
    {
        IList? itemsList = GetItemsList(listBox);
        if (itemsList is null)
            return;

        int oldIndex = itemsList.IndexOf(item);
        if (oldIndex < 0)
            return;

        insertionIndex = Math.Min(Math.Max(insertionIndex, 0), itemsList.Count);
        int targetIndex = insertionIndex > oldIndex ? insertionIndex - 1 : insertionIndex;
        if (oldIndex == targetIndex)
            return;

        itemsList.RemoveAt(oldIndex);
        itemsList.Insert(targetIndex, item);
    }

    private static IList? GetItemsList(ListBox listBox)
    {
        // When ItemsSource is set, only a resizable, writable IList is edited. Otherwise null is
        // returned and the drop leaves the order alone. Without ItemsSource, the Items collection
        // itself is edited.
        IList? itemsSource = listBox.ItemsSource as IList;
        if (listBox.ItemsSource is not null)
            return itemsSource is { IsFixedSize: false, IsReadOnly: false } ? itemsSource : null;
        return listBox.Items;
    }

    /// <summary>
    /// This uses the first ScrollViewer found depth-first in the template, and does nothing when
    /// there is nothing to scroll. With margin 28 and a viewport 300 high, y=10 scrolls up, y=290
    /// scrolls down, and y=150 does not scroll. The offset is clamped to the range from 0 to
    /// ScrollableHeight.
    /// </summary>
    private static void AutoScroll(ListBox listBox, Point listBoxPosition)
    {
        ScrollViewer? scrollViewer = FindDescendant<ScrollViewer>(listBox);
        if (scrollViewer is null || scrollViewer.ScrollableHeight <= 0)
            return;

        Point scrollViewerPosition = listBox.TranslatePoint(listBoxPosition, scrollViewer);
        double margin = Math.Max(0, GetAutoScrollMargin(listBox));
        double step = Math.Max(0, GetAutoScrollStep(listBox));
        if (step == 0)
            return;

        double viewportHeight = scrollViewer.ActualHeight;
        if (scrollViewerPosition.Y < margin)
        {
            scrollViewer.ScrollToVerticalOffset(Math.Max(0, scrollViewer.VerticalOffset - step));
        }
        else if (scrollViewerPosition.Y > viewportHeight - margin)
        {
            scrollViewer.ScrollToVerticalOffset(Math.Min(scrollViewer.ScrollableHeight, scrollViewer.VerticalOffset + step));
        }
    }

    /// <summary>
    /// The line is drawn on the item's ScrollContentPresenter, so it sits in viewport coordinates.
    /// An adorner already on that presenter is updated and redrawn. Otherwise the old one is
    /// removed and a new one is added. Nothing is shown when there is no AdornerLayer.
    /// </summary>
    private static void UpdateDropIndicator(ListBox listBox, Point position)
    {
        DropTarget? target = GetDropTarget(listBox, position);
        ListBoxItem? targetItem = target?.Item;
        ScrollContentPresenter? scrollContentPresenter = targetItem is null
            ? null
            : FindAncestor<ScrollContentPresenter>(targetItem);

        if (targetItem is null || scrollContentPresenter is null)
        {
            HideDropIndicator(listBox);
            return;
        }

        DropState dropState = GetOrCreateDropState(listBox);
        double y = GetDropIndicatorY(targetItem, scrollContentPresenter, target!.InsertAfter);

        if (dropState.Adorner?.AdornedElement == scrollContentPresenter)
        {
            dropState.Adorner.IndicatorBrush = GetDropIndicatorBrush(listBox);
            dropState.Adorner.IndicatorThickness = GetDropIndicatorThickness(listBox);
            dropState.Adorner.Y = y;
            dropState.Adorner.InvalidateVisual();
            return;
        }

        HideDropIndicator(listBox);
        AdornerLayer? adornerLayer = AdornerLayer.GetAdornerLayer(scrollContentPresenter);
        if (adornerLayer is null)
            return;

        dropState.Adorner = new InsertionAdorner(scrollContentPresenter)
        {
            IndicatorBrush = GetDropIndicatorBrush(listBox),
            IndicatorThickness = GetDropIndicatorThickness(listBox),
            Y = y
        };

        adornerLayer.Add(dropState.Adorner);
    }

    private static void HideDropIndicator(ListBox? listBox)
    {
        // The adorner is removed from the layer of its own adorned element, which can differ from
        // the list's current presenter.
        if (listBox?.GetValue(DropStateProperty) is not DropState dropState || dropState.Adorner is null)
            return;

        AdornerLayer.GetAdornerLayer(dropState.Adorner.AdornedElement)?.Remove(dropState.Adorner);
        dropState.Adorner = null;
    }

    /// <summary>
    /// Registration normally creates this state. This method covers a list whose state was cleared
    /// while a drag was still over it.
    /// </summary>
    private static DropState GetOrCreateDropState(ListBox listBox)
    {
        if (listBox.GetValue(DropStateProperty) is DropState dropState)
            return dropState;

        dropState = new DropState();
        listBox.SetValue(DropStateProperty, dropState);
        return dropState;
    }

    /// <summary>
    /// The hit element is walked up to its ListBoxItem. Empty space below the rows falls back to
    /// inserting after the last container. The result is null when the list is empty or that
    /// container is not generated.
    /// </summary>
    private static DropTarget? GetDropTarget(ListBox listBox, Point position)
    {
        DependencyObject? hitObject = listBox.InputHitTest(position) as DependencyObject;
        ListBoxItem? item = FindAncestor<ListBoxItem>(hitObject);

        if (item is not null)
            return new DropTarget(item, ShouldInsertAfter(item, listBox.TranslatePoint(position, item)));

        if (listBox.Items.Count == 0 ||
            listBox.ItemContainerGenerator.ContainerFromIndex(listBox.Items.Count - 1) is not ListBoxItem lastItem)
        {
            return null;
        }

        return new DropTarget(lastItem, true);
    }

    /// <summary>
    /// The upper half of an item means before and the lower half means after. For an item 20 high,
    /// y=12 inserts after, while y=10 inserts before because it is not greater than 10.
    /// </summary>
    private static bool ShouldInsertAfter(ListBoxItem item, Point itemPosition) => itemPosition.Y > item.ActualHeight / 2;

    /// <summary>
    /// The top or bottom edge of the item is mapped into presenter coordinates and clamped to its
    /// height, so a partly scrolled-off item puts the line at the viewport edge.
    /// </summary>
    private static double GetDropIndicatorY(ListBoxItem targetItem, ScrollContentPresenter scrollContentPresenter, bool showAfter)
    {
        double y = showAfter ? targetItem.ActualHeight : 0;
        Point point = targetItem.TransformToAncestor(scrollContentPresenter).Transform(new Point(0, y));
        return Math.Min(Math.Max(point.Y, 0), scrollContentPresenter.ActualHeight);
    }

    private static void ClearDragState(FrameworkElement dragHandle)
    {
        dragHandle.ClearValue(DragStateProperty);
        dragHandle.ReleaseMouseCapture();
    }

    /// <summary>
    /// The start element itself is tested first. A null start returns null.
    /// </summary>
    private static T? FindAncestor<T>(DependencyObject? current) where T : DependencyObject
    {
        while (current is not null)
        {
            if (current is T ancestor)
                return ancestor;

            current = VisualTreeHelper.GetParent(current);
        }

        return null;
    }

    /// <summary>
    /// The search is depth-first in visual child order and returns the first match.
    /// </summary>
    private static T? FindDescendant<T>(DependencyObject current) where T : DependencyObject
    {
        int childrenCount = VisualTreeHelper.GetChildrenCount(current);
        for (int i = 0; i < childrenCount; i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(current, i);
            if (child is T descendant)
                return descendant;

            T? nestedDescendant = FindDescendant<T>(child);
            if (nestedDescendant is not null)
                return nestedDescendant;
        }

        return null;
    }

    /// <summary>
    /// StartPoint is relative to the root, as GetPosition(null) gives it.
    /// </summary>
    private sealed record DragState(Point StartPoint, object? Item);

    /// <summary>
    /// DoDragDrop wraps this object in a data object, and TryGetDragInfo retrieves it by its type.
    /// </summary>
    private sealed record DragInfo(ListBox SourceListBox, object Item);

    private sealed record DropTarget(ListBoxItem Item, bool InsertAfter);

    private sealed class DropState
    {
        public InsertionAdorner? Adorner { get; set; }
    }

    /// <summary>
    /// The adorner is made not hit-testable so it does not take the mouse or drag input meant for
    /// the rows beneath it.
    /// </summary>
    private sealed class InsertionAdorner : Adorner
    {
        public InsertionAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public Brush IndicatorBrush { get; set; } = Brushes.DodgerBlue;

        public double IndicatorThickness { get; set; } = 3;

        public double Y { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The thickness is at least 1, and y is clamped so the whole stroke stays inside the
            // adorned height. With thickness 3 and height 100, y lies between 1.5 and 98.5. When
            // the height is smaller than the thickness, the line is drawn at half the thickness.
            double thickness = Math.Max(1, IndicatorThickness);
            double halfThickness = thickness / 2;
            double lowerBound = Math.Max(halfThickness, RenderSize.Height - halfThickness);
            double y = Math.Min(Math.Max(Y, halfThickness), lowerBound);
            drawingContext.DrawLine(new Pen(IndicatorBrush, thickness), new Point(0, y), new Point(RenderSize.Width, y));
        }
    }
}
