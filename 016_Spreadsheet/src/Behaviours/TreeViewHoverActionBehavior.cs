/*
 * Shows a templated action next to a TreeView item's header, either for the row under the mouse
 * or, while keyboard focus is inside the tree, for the selected item. Turning IsEnabled on creates
 * or reuses one Controller per tree, stored in a private attached property. Changing any other
 * attached property makes that controller work out again what should be shown. Mouse moves are
 * batched through a short one-shot timer so only the latest position is hit-tested, while
 * mouse-leave, key and focus events are queued on the dispatcher so their checks run after the
 * input has settled. The controller finds the tree's scroll parts, adds one adorner to an adorner
 * layer, and passes it a context built from the header, its container, the selection state and the
 * nesting depth.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Spreadsheet.Behaviours;

/// <summary>
/// The change handlers act only when the target is a TreeView, so these properties have no effect
/// on any other element type.
/// </summary>
public static class TreeViewHoverActionBehavior
{
    /// <summary>
    /// Setting true attaches a controller to the tree, and setting false detaches it and discards
    /// it.
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
        "IsEnabled",
        typeof(bool),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(false, OnIsEnabledChanged));

    /// <summary>
    /// The command is only carried into each HoverActionContext. Nothing in this class invokes it.
    /// </summary>
    public static readonly DependencyProperty ActionCommandProperty = DependencyProperty.RegisterAttached(
        "ActionCommand",
        typeof(ICommand),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(null, OnBehaviorPropertyChanged));

    /// <summary>
    /// Used only when ActionTemplateSelector is null or returns null for the context. If both give
    /// nothing, the action is hidden.
    /// </summary>
    public static readonly DependencyProperty ActionTemplateProperty = DependencyProperty.RegisterAttached(
        "ActionTemplate",
        typeof(DataTemplate),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(null, OnBehaviorPropertyChanged));

    public static readonly DependencyProperty ActionTemplateSelectorProperty = DependencyProperty.RegisterAttached(
        "ActionTemplateSelector",
        typeof(DataTemplateSelector),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(null, OnBehaviorPropertyChanged));

    /// <summary>
    /// Called with the HoverActionContext and target type bool. Only a returned boxed true shows
    /// the action. With no converter set, every header qualifies.
    /// </summary>
    public static readonly DependencyProperty ActionVisibilityConverterProperty = DependencyProperty.RegisterAttached(
        "ActionVisibilityConverter",
        typeof(IValueConverter),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(null, OnBehaviorPropertyChanged));

    public static readonly DependencyProperty ActionVisibilityConverterParameterProperty = DependencyProperty.RegisterAttached(
        "ActionVisibilityConverterParameter",
        typeof(object),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(null, OnBehaviorPropertyChanged));

    /// <summary>
    /// Name of the element inside an item's template that counts as its header. The default
    /// "ItemHost" is also used by FindHeaderElement when an item has no owning TreeView.
    /// </summary>
    public static readonly DependencyProperty AnchorElementNameProperty = DependencyProperty.RegisterAttached(
        "AnchorElementName",
        typeof(string),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata("ItemHost", OnBehaviorPropertyChanged));

    /// <summary>
    /// This value, VerticalOffset and VerticalAlignmentMode reach the adorner through lambdas, so
    /// the adorner reads the current value each time instead of a copy made at creation.
    /// </summary>
    public static readonly DependencyProperty RightMarginProperty = DependencyProperty.RegisterAttached(
        "RightMargin",
        typeof(double),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(4.0, OnBehaviorPropertyChanged));

    public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.RegisterAttached(
        "VerticalOffset",
        typeof(double),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(0.0, OnBehaviorPropertyChanged));

    public static readonly DependencyProperty VerticalAlignmentModeProperty = DependencyProperty.RegisterAttached(
        "VerticalAlignmentMode",
        typeof(HoverActionVerticalAlignment),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(HoverActionVerticalAlignment.CenterOnHeader, OnBehaviorPropertyChanged));

    /// <summary>
    /// Holds the per-tree Controller so the static change handlers can find it. It is private, so
    /// only this class can set it.
    /// </summary>
    private static readonly DependencyProperty ControllerProperty = DependencyProperty.RegisterAttached(
        "Controller",
        typeof(Controller),
        typeof(TreeViewHoverActionBehavior),
        new PropertyMetadata(null));

    public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);
    public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

    public static ICommand GetActionCommand(DependencyObject obj) => (ICommand)obj.GetValue(ActionCommandProperty);
    public static void SetActionCommand(DependencyObject obj, ICommand value) => obj.SetValue(ActionCommandProperty, value);

    public static DataTemplate GetActionTemplate(DependencyObject obj) => (DataTemplate)obj.GetValue(ActionTemplateProperty);
    public static void SetActionTemplate(DependencyObject obj, DataTemplate value) => obj.SetValue(ActionTemplateProperty, value);

    public static DataTemplateSelector GetActionTemplateSelector(DependencyObject obj) => (DataTemplateSelector)obj.GetValue(ActionTemplateSelectorProperty);
    public static void SetActionTemplateSelector(DependencyObject obj, DataTemplateSelector value) => obj.SetValue(ActionTemplateSelectorProperty, value);

    public static IValueConverter GetActionVisibilityConverter(DependencyObject obj) => (IValueConverter)obj.GetValue(ActionVisibilityConverterProperty);
    public static void SetActionVisibilityConverter(DependencyObject obj, IValueConverter value) => obj.SetValue(ActionVisibilityConverterProperty, value);

    public static object GetActionVisibilityConverterParameter(DependencyObject obj) => obj.GetValue(ActionVisibilityConverterParameterProperty);
    public static void SetActionVisibilityConverterParameter(DependencyObject obj, object value) => obj.SetValue(ActionVisibilityConverterParameterProperty, value);

    public static string GetAnchorElementName(DependencyObject obj) => (string)obj.GetValue(AnchorElementNameProperty);
    public static void SetAnchorElementName(DependencyObject obj, string value) => obj.SetValue(AnchorElementNameProperty, value);

    public static double GetRightMargin(DependencyObject obj) => (double)obj.GetValue(RightMarginProperty);
    public static void SetRightMargin(DependencyObject obj, double value) => obj.SetValue(RightMarginProperty, value);

    public static double GetVerticalOffset(DependencyObject obj) => (double)obj.GetValue(VerticalOffsetProperty);
    public static void SetVerticalOffset(DependencyObject obj, double value) => obj.SetValue(VerticalOffsetProperty, value);

    public static HoverActionVerticalAlignment GetVerticalAlignmentMode(DependencyObject obj) => (HoverActionVerticalAlignment)obj.GetValue(VerticalAlignmentModeProperty);
    public static void SetVerticalAlignmentMode(DependencyObject obj, HoverActionVerticalAlignment value) => obj.SetValue(VerticalAlignmentModeProperty, value);

    /// <summary>
    /// Setting IsEnabled to true again reuses the stored controller. Attach removes each handler
    /// before adding it, so repeated enabling does not stack subscriptions.
    /// </summary>
    private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TreeView treeView)
        {
            return;
        }

        var controller = (Controller?)treeView.GetValue(ControllerProperty);
        if ((bool)e.NewValue)
        {
            controller ??= new Controller(treeView);
            treeView.SetValue(ControllerProperty, controller);
            controller.Attach();
        }
        else if (controller != null)
        {
            controller.Detach();
            treeView.ClearValue(ControllerProperty);
        }
    }

    /// <summary>
    /// Changes made before IsEnabled is true, or on a non-TreeView, are ignored. The new value is
    /// picked up later, because each getter is read when it is needed.
    /// </summary>
    private static void OnBehaviorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is TreeView treeView && treeView.GetValue(ControllerProperty) is Controller controller)
        {
            controller.RefreshState();
        }
    }

    /// <summary>
    /// Owns all per-tree state: the found scroll parts, the single adorner, the header currently
    /// shown, and the mouse-move throttle.
    /// </summary>
    private sealed class Controller
    {
        /// <summary>
        /// 16 ms is roughly one frame at 60 Hz, so at most about one hit test runs per frame
        /// however fast the mouse moves.
        /// </summary>
        private static readonly TimeSpan HoverUpdateInterval = TimeSpan.FromMilliseconds(16);
        private readonly TreeView _treeView;
        private readonly DispatcherTimer _hoverTimer;
        private ScrollViewer? _scrollViewer;
        private ScrollContentPresenter? _viewportPresenter;
        private HoverActionAdorner? _adorner;
        private FrameworkElement? _hoveredHeader;
        /// <summary>
        /// Overwritten by every mouse move and read only when the timer ticks, so only the last
        /// position in each interval is processed.
        /// </summary>
        private Point _pendingMousePosition;

        public Controller(TreeView treeView)
        {
            _treeView = treeView;
            _hoverTimer = new DispatcherTimer(DispatcherPriority.Input, _treeView.Dispatcher)
            {
                Interval = HoverUpdateInterval
            };
            _hoverTimer.Tick += OnHoverTimerTick;
        }

        /// <summary>
        /// If the tree is already loaded, Loaded will not fire again, so the scroll parts and the
        /// adorner are set up immediately.
        /// </summary>
        public void Attach()
        {
            _treeView.Loaded -= OnLoaded;
            _treeView.Loaded += OnLoaded;
            _treeView.Unloaded -= OnUnloaded;
            _treeView.Unloaded += OnUnloaded;
            _treeView.MouseMove -= OnMouseMove;
            _treeView.MouseMove += OnMouseMove;
            _treeView.MouseLeave -= OnMouseLeave;
            _treeView.MouseLeave += OnMouseLeave;
            _treeView.SizeChanged -= OnSizeChanged;
            _treeView.SizeChanged += OnSizeChanged;
            _treeView.SelectedItemChanged -= OnSelectedItemChanged;
            _treeView.SelectedItemChanged += OnSelectedItemChanged;
            _treeView.PreviewKeyDown -= OnPreviewKeyDown;
            _treeView.PreviewKeyDown += OnPreviewKeyDown;
            _treeView.GotKeyboardFocus -= OnGotKeyboardFocus;
            _treeView.GotKeyboardFocus += OnGotKeyboardFocus;
            _treeView.LostKeyboardFocus -= OnLostKeyboardFocus;
            _treeView.LostKeyboardFocus += OnLostKeyboardFocus;

            if (_treeView.IsLoaded)
            {
                EnsureTreeParts();
                EnsureAdorner();
            }
        }

        /// <summary>
        /// Unlike OnUnloaded, this also removes the tree event handlers. Stopping the timer
        /// prevents a pending tick from running after detaching.
        /// </summary>
        public void Detach()
        {
            _treeView.Loaded -= OnLoaded;
            _treeView.Unloaded -= OnUnloaded;
            _treeView.MouseMove -= OnMouseMove;
            _treeView.MouseLeave -= OnMouseLeave;
            _treeView.SizeChanged -= OnSizeChanged;
            _treeView.SelectedItemChanged -= OnSelectedItemChanged;
            _treeView.PreviewKeyDown -= OnPreviewKeyDown;
            _treeView.GotKeyboardFocus -= OnGotKeyboardFocus;
            _treeView.LostKeyboardFocus -= OnLostKeyboardFocus;

            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= OnScrollChanged;
            }

            ReleaseAdorner();
            _scrollViewer = null;
            _viewportPresenter = null;
            _hoveredHeader = null;
            _hoverTimer.Stop();
        }

        /// <summary>
        /// Chooses what to show in this order: the header under the mouse, then the last header if
        /// it is still displayed, then the selected item when the tree has keyboard focus, and
        /// otherwise nothing. Returns early when the tree is not in a presentation source.
        /// </summary>
        public void RefreshState()
        {
            if (PresentationSource.FromVisual(_treeView) == null)
            {
                return;
            }

            EnsureTreeParts();
            EnsureAdorner();
            var mousePosition = Mouse.GetPosition(_treeView);
            var header = FindHoveredHeader(mousePosition);
            if (header != null)
            {
                _hoveredHeader = header;
                TryShowHeader(header);
            }
            else if (_hoveredHeader != null && IsConnectedToTree(_hoveredHeader))
            {
                TryShowHeader(_hoveredHeader);
            }
            else if (IsTreeKeyboardActive())
            {
                ShowSelectedItemAction();
            }
            else
            {
                Hide();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            EnsureTreeParts();
            EnsureAdorner();
            RefreshState();
        }

        /// <summary>
        /// The tree event handlers stay subscribed, so the next Loaded finds the scroll parts again
        /// and adds a fresh adorner.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= OnScrollChanged;
            }

            Hide();
            ReleaseAdorner();
            _scrollViewer = null;
            _viewportPresenter = null;
            _hoverTimer.Stop();
        }

        /// <summary>
        /// Moves over the adorner's button are ignored, so the action stays on its current header
        /// while the pointer is over it. The timer only starts if it is not already running, so a
        /// burst of moves leads to one tick.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_adorner?.IsMouseOverButton == true)
            {
                return;
            }

            _pendingMousePosition = e.GetPosition(_treeView);
            if (!_hoverTimer.IsEnabled)
            {
                _hoverTimer.Start();
            }
        }

        /// <summary>
        /// The check is queued at Input priority, so HideIfPointerLeft runs after the current input
        /// event has finished, using the pointer and button state as they are then.
        /// </summary>
        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            _treeView.Dispatcher.BeginInvoke(new Action(HideIfPointerLeft), DispatcherPriority.Input);
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            _adorner?.Refresh();
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            _adorner?.Refresh();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ShowSelectedItemAction();
        }

        /// <summary>
        /// Queued so it runs after the key has been handled by the tree, reading the SelectedItem
        /// that the key produced.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            _treeView.Dispatcher.BeginInvoke(new Action(ShowSelectedItemAction), DispatcherPriority.Input);
        }

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ShowSelectedItemAction();
        }

        /// <summary>
        /// Focus may move to another element inside the tree, so the check waits until focus has
        /// settled. Only if focus has left the tree is the remembered header dropped and the state
        /// worked out again.
        /// </summary>
        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _treeView.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    if (!IsTreeKeyboardActive())
                    {
                        _hoveredHeader = null;
                        RefreshState();
                    }
                }),
                DispatcherPriority.Input);
        }

        /// <summary>
        /// Cached parts are reused while both are still displayed. Otherwise the first ScrollViewer
        /// and first ScrollContentPresenter found depth-first are taken. The scroll handler is
        /// removed from the old viewer first, and removed again before adding in case the same
        /// viewer is found.
        /// </summary>
        private void EnsureTreeParts()
        {
            if (_scrollViewer != null &&
                _viewportPresenter != null &&
                IsConnectedToTree(_scrollViewer) &&
                IsConnectedToTree(_viewportPresenter))
            {
                return;
            }

            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= OnScrollChanged;
            }

            _scrollViewer = FindVisualChild<ScrollViewer>(_treeView);
            _viewportPresenter = FindVisualChild<ScrollContentPresenter>(_treeView);
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= OnScrollChanged;
                _scrollViewer.ScrollChanged += OnScrollChanged;
            }
        }

        /// <summary>
        /// Needs the presenter to exist. An existing adorner on this tree is kept. If no adorner
        /// layer can be found yet, nothing is created, and a later call will try again.
        /// </summary>
        private void EnsureAdorner()
        {
            if (_viewportPresenter == null)
            {
                return;
            }

            if (_adorner != null)
            {
                if (_adorner.AdornedElement == _treeView)
                {
                    return;
                }

                ReleaseAdorner();
            }

            var layer = FindAdornerLayer();
            if (layer == null)
            {
                return;
            }

            // The callbacks give the adorner the viewport bounds, the right inset and the
            // placement settings as they are at each call.
            _adorner = new HoverActionAdorner(
                _treeView,
                GetViewportBounds,
                GetRightInset,
                () => GetRightMargin(_treeView),
                () => GetVerticalOffset(_treeView),
                () => GetVerticalAlignmentMode(_treeView));
            _adorner.ActionSurfaceMouseLeave += OnActionSurfaceMouseLeave;
            layer.Add(_adorner);
        }

        private AdornerLayer? FindAdornerLayer()
        {
            // Looks for an adorner layer starting at the tree, then the scroll viewer, then the
            // presenter, and takes the first one found.
            return AdornerLayer.GetAdornerLayer(_treeView)
                ?? (_scrollViewer != null ? AdornerLayer.GetAdornerLayer(_scrollViewer) : null)
                ?? AdornerLayer.GetAdornerLayer(_viewportPresenter);
        }

        /// <summary>
        /// Returns the presenter's area in tree coordinates. If the presenter is missing or no
        /// longer displayed, it falls back to the tree's full render size starting at (0,0).
        /// </summary>
        private Rect GetViewportBounds()
        {
            if (_viewportPresenter == null || !IsConnectedToTree(_viewportPresenter))
            {
                return new Rect(new Point(0, 0), _treeView.RenderSize);
            }

            var topLeft = _viewportPresenter.TranslatePoint(new Point(0, 0), _treeView);
            return new Rect(topLeft, _viewportPresenter.RenderSize);
        }

        private void ReleaseAdorner()
        {
            if (_adorner == null)
            {
                return;
            }

            _adorner.ActionSurfaceMouseLeave -= OnActionSurfaceMouseLeave;
            // The layer is taken from the adorner's visual parent rather than cached, because the
            // adorner may have been added to the viewer's or the presenter's layer.
            var layer = VisualTreeHelper.GetParent(_adorner) as AdornerLayer;
            layer?.Remove(_adorner);
            _adorner = null;
        }

        private void OnActionSurfaceMouseLeave(object? sender, EventArgs e)
        {
            _treeView.Dispatcher.BeginInvoke(new Action(HideIfPointerLeft), DispatcherPriority.Input);
        }

        /// <summary>
        /// Stopping the timer makes it one-shot. The next mouse move restarts it, so an idle mouse
        /// causes no ticks.
        /// </summary>
        private void OnHoverTimerTick(object? sender, EventArgs e)
        {
            _hoverTimer.Stop();
            ProcessMousePosition(_pendingMousePosition);
        }

        /// <summary>
        /// If the tree is no longer displayed, the action is hidden. If the pointer is on the
        /// action button, it is left as is. Otherwise the real pointer position is processed, which
        /// may still keep the current header when the pointer is within its row.
        /// </summary>
        private void HideIfPointerLeft()
        {
            if (PresentationSource.FromVisual(_treeView) == null)
            {
                Hide();
                return;
            }

            if (_adorner?.IsMouseOverButton == true)
            {
                return;
            }

            var mousePosition = Mouse.GetPosition(_treeView);
            ProcessMousePosition(mousePosition);
        }

        /// <summary>
        /// Does nothing unless keyboard focus is inside the tree. With no selection, or no realized
        /// container for the selected item, the action is hidden. If the container has no header
        /// element, the current state is left unchanged.
        /// </summary>
        private void ShowSelectedItemAction()
        {
            if (!IsTreeKeyboardActive())
            {
                return;
            }

            var selectedItem = _treeView.SelectedItem;
            if (selectedItem == null)
            {
                Hide();
                return;
            }

            var container = FindContainerForItem(_treeView, selectedItem);
            if (container == null)
            {
                Hide();
                return;
            }

            var header = FindHeaderElement(container);
            if (header == null)
            {
                return;
            }

            _hoveredHeader = header;
            EnsureAdorner();
            TryShowHeader(header);
        }

        /// <summary>
        /// The visibility converter is checked before the template is resolved, and either one
        /// failing hides the action. If no adorner exists yet, nothing is shown.
        /// </summary>
        private void TryShowHeader(FrameworkElement header)
        {
            var context = CreateActionContext(header);
            if (!ShouldShowForContext(context))
            {
                Hide();
                return;
            }

            var template = ResolveTemplate(context);
            if (template == null)
            {
                Hide();
                return;
            }

            _adorner?.Show(header, context, template);
        }

        /// <summary>
        /// When no header is under the pointer but the pointer is still within the current header's
        /// row band, only the placement is refreshed. Otherwise the action is hidden.
        /// </summary>
        private void ProcessMousePosition(Point mousePosition)
        {
            var header = FindHoveredHeader(mousePosition);
            if (header == null)
            {
                if (ShouldKeepCurrentHeader(mousePosition))
                {
                    _adorner?.Refresh();
                    return;
                }

                Hide();
                return;
            }

            _hoveredHeader = header;
            EnsureAdorner();
            TryShowHeader(header);
        }

        private void Hide()
        {
            _hoveredHeader = null;
            _adorner?.Hide();
        }

        /// <summary>
        /// Positions outside the tree's actual size return null. Walking up from the deepest hit
        /// element, a named anchor or the first TreeViewItem reached is returned, so a nested child
        /// row wins over its parent.
        /// </summary>
        private FrameworkElement? FindHoveredHeader(Point mousePosition)
        {
            if (mousePosition.X < 0 || mousePosition.Y < 0 ||
                mousePosition.X > _treeView.ActualWidth ||
                mousePosition.Y > _treeView.ActualHeight)
            {
                return null;
            }

            var anchorElementName = GetAnchorElementName(_treeView);
            var element = _treeView.InputHitTest(mousePosition) as DependencyObject;
            while (element != null)
            {
                if (element is FrameworkElement frameworkElement &&
                    frameworkElement.Name == anchorElementName)
                {
                    return frameworkElement;
                }

                if (element is TreeViewItem item)
                {
                    return FindHeaderElement(item);
                }

                element = GetParent(element);
            }

            return null;
        }

        /// <summary>
        /// The band spans the tree's full width and the header's height. Example: a header at y=40
        /// with height 20 in a 200-wide tree keeps (180,55), but not (180,65). A header that is no
        /// longer displayed is forgotten here.
        /// </summary>
        private bool ShouldKeepCurrentHeader(Point mousePosition)
        {
            if (_hoveredHeader == null)
            {
                return false;
            }

            if (!IsConnectedToTree(_hoveredHeader))
            {
                _hoveredHeader = null;
                return false;
            }

            var origin = _hoveredHeader.TranslatePoint(new Point(0, 0), _treeView);
            var bounds = new Rect(0, origin.Y, _treeView.ActualWidth, _hoveredHeader.ActualHeight);
            return bounds.Contains(mousePosition);
        }

        private double GetRightInset()
        {
            if (_viewportPresenter != null && IsConnectedToTree(_viewportPresenter))
            {
                return 0;
            }

            return _scrollViewer?.ComputedVerticalScrollBarVisibility == Visibility.Visible
                ? SystemParameters.VerticalScrollBarWidth
                : 0;
        }

        /// <summary>
        /// The item is the container's DataContext, falling back to the header's own DataContext.
        /// Without a container, IsSelected is false and the depth is 0.
        /// </summary>
        private HoverActionContext CreateActionContext(FrameworkElement header)
        {
            var container = FindAncestor<TreeViewItem>(header);
            var item = container?.DataContext ?? header.DataContext;
            return new HoverActionContext(
                item,
                GetActionCommand(_treeView),
                _treeView,
                header,
                container,
                container?.IsSelected ?? false,
                GetDepth(container));
        }

        private DataTemplate? ResolveTemplate(HoverActionContext context)
        {
            return GetActionTemplateSelector(_treeView)?.SelectTemplate(context, _treeView)
                ?? GetActionTemplate(_treeView);
        }

        private bool ShouldShowForContext(HoverActionContext context)
        {
            var converter = GetActionVisibilityConverter(_treeView);
            if (converter == null)
            {
                return true;
            }

            // The "is true" test means a null, false or non-bool result hides the action.
            return converter.Convert(
                context,
                typeof(bool),
                GetActionVisibilityConverterParameter(_treeView),
                CultureInfo.CurrentCulture) is true;
        }

        /// <summary>
        /// True when the focused element is the tree or has it among its visual or content
        /// ancestors. With no focused element, it returns false.
        /// </summary>
        private bool IsTreeKeyboardActive()
        {
            DependencyObject? focusedElement = Keyboard.FocusedElement as DependencyObject;
            while (focusedElement != null)
            {
                if (focusedElement == _treeView)
                {
                    return true;
                }

                focusedElement = GetParent(focusedElement);
            }

            return false;
        }
    }

    /// <summary>
    /// Depth-first, pre-order search that returns the first match, or null if nothing matches, for
    /// example before the template has been applied.
    /// </summary>
    private static T? FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
    {
        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T match)
            {
                return match;
            }

            var nested = FindVisualChild<T>(child);
            if (nested != null)
            {
                return nested;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds only realized containers. An item under a collapsed or virtualized parent has no
    /// container and yields null. The search recurses through each realized child container in
    /// turn.
    /// </summary>
    private static TreeViewItem? FindContainerForItem(ItemsControl parent, object item)
    {
        if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem container)
        {
            return container;
        }

        foreach (var childItem in parent.Items)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(childItem) is not TreeViewItem childContainer)
            {
                continue;
            }

            var nestedContainer = FindContainerForItem(childContainer, item);
            if (nestedContainer != null)
            {
                return nestedContainer;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches only the item's own subtree and skips nested TreeViewItems, so a parent never
    /// returns a child's anchor. If no anchor is found, it falls back to the template part named
    /// PART_Header.
    /// </summary>
    private static FrameworkElement? FindHeaderElement(TreeViewItem item)
    {
        var treeView = FindAncestor<TreeView>(item);
        var anchorElementName = treeView == null
            ? "ItemHost"
            : GetAnchorElementName(treeView);

        var anchorElement = FindNamedDescendant(item, anchorElementName, includeNestedTreeViewItems: false);
        if (anchorElement != null)
        {
            return anchorElement;
        }

        if (item.Template.FindName("PART_Header", item) is FrameworkElement header)
        {
            return header;
        }

        return null;
    }

    /// <summary>
    /// A child's name is checked before nested items are skipped, so a TreeViewItem that carries
    /// the name itself still matches.
    /// </summary>
    private static FrameworkElement? FindNamedDescendant(
        DependencyObject parent,
        string name,
        bool includeNestedTreeViewItems = true)
    {
        var count = VisualTreeHelper.GetChildrenCount(parent);
        for (var i = 0; i < count; i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is FrameworkElement frameworkElement && frameworkElement.Name == name)
            {
                return frameworkElement;
            }

            if (!includeNestedTreeViewItems && child is TreeViewItem)
            {
                continue;
            }

            var nested = FindNamedDescendant(child, name, includeNestedTreeViewItems);
            if (nested != null)
            {
                return nested;
            }
        }

        return null;
    }

    private static T? FindAncestor<T>(DependencyObject? child) where T : DependencyObject
    {
        while (child != null)
        {
            if (child is T match)
            {
                return match;
            }

            child = GetParent(child);
        }

        return null;
    }

    /// <summary>
    /// Being in a presentation source means the element is part of a displayed visual tree.
    /// Elements that were removed or unloaded fail this test.
    /// </summary>
    private static bool IsConnectedToTree(FrameworkElement element)
    {
        return PresentationSource.FromVisual(element) != null;
    }

    /// <summary>
    /// Counts the TreeViewItem ancestors: a top-level item gives 0, its child 1, and a grandchild
    /// 2.
    /// </summary>
    private static int GetDepth(TreeViewItem? item)
    {
        if (item == null)
        {
            return 0;
        }

        var depth = 0;
        var parent = GetParent(item);
        while (parent != null)
        {
            if (parent is TreeViewItem)
            {
                depth++;
            }

            parent = GetParent(parent);
        }

        return depth;
    }

    /// <summary>
    /// Visuals use their visual parent, and content elements such as text runs use their logical or
    /// content parent. Anything else returns null, which ends the callers' upward walks.
    /// </summary>
    private static DependencyObject? GetParent(DependencyObject child)
    {
        if (child is Visual or System.Windows.Media.Media3D.Visual3D)
        {
            return VisualTreeHelper.GetParent(child);
        }

        if (child is FrameworkContentElement frameworkContentElement)
        {
            return frameworkContentElement.Parent;
        }

        if (child is ContentElement contentElement)
        {
            return ContentOperations.GetParent(contentElement);
        }

        return null;
    }
}
