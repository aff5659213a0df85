/*
 * Tree view that takes its root from a bindable data source and uses context-menu-aware rows, with
 * single selection. The first Loaded event attaches a keyboard-focus adorner to the items panel
 * and redraws it on scrolling. It also subscribes to the tree event stream for edit and create
 * requests and sets up a throttled drag hover that expands the hovered node. Unloading detaches
 * these and resets the loaded flag, so the next Loaded event sets them up again.
 */
using QuareFen;
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.Framework;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public partial class ContextMenuSharpTreeView : SharpTreeView
    {
        /// <summary>
        /// Subscription to TreeObservable, made in OnLoaded and disposed in OnUnloaded.
        /// </summary>
        private IDisposable treeEventSubscription;
        /// <summary>
        /// Makes repeated Loaded events run OnLoaded once; OnUnloaded clears it.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Keys that trigger the brief switch to multiple selection in PreviewKeyDown.
        /// </summary>
        private readonly Key[] navigationKeys =
        {
            Key.Up, Key.Down, Key.Left, Key.Right, Key.PageUp, Key.PageDown, Key.End, Key.Home
        };
        /// <summary>
        /// Holds the throttled drag-expand subscription; OnLoaded replaces it with a new instance
        /// because OnUnloaded disposes it.
        /// </summary>
        private CompositeDisposable dragDelayDisposable;
        /// <summary>
        /// Throttle passes an enter event on only after 1000 ms with no further DragEnterItem, so a
        /// node expands only when a drag rests on it that long.
        /// </summary>
        private const int DragDelayToExpandTimeMs = 1000;
        /// <summary>
        /// DragLeaveItem and a drop set this and DragEnterItem clears it; the throttled handler
        /// does nothing while it is set, so leaving or dropping cancels a pending expand.
        /// </summary>
        private bool dragLeft = false;
        /// <summary>
        /// Changing the value calls OnTreeViewDataSourcePropertyChanged, which takes the source's
        /// Root and loads its data.
        /// </summary>
        public static readonly DependencyProperty TreeViewDataSourceProperty = DependencyProperty.Register(nameof(TreeViewDataSource), typeof(ITreeViewDataSource), typeof(ContextMenuSharpTreeView), new PropertyMetadata(OnTreeViewDataSourcePropertyChanged));
        private TreeViewItemFocusAdorner focusAdorner;

        static ContextMenuSharpTreeView()
        {
            // Makes single selection the default mode for this control type.
            SelectionModeProperty.OverrideMetadata(typeof(ContextMenuSharpTreeView),
                new FrameworkPropertyMetadata(SelectionMode.Single));
        }

        /// <summary>
        /// With no observable, OnLoaded subscribes to nothing, so edit and create tree events are
        /// never handled.
        /// </summary>
        public ContextMenuSharpTreeView()
            : this(null)
        {
        }

        public ContextMenuSharpTreeView(IObservable<TreeEventArgs> treeObservable)
        {
            TreeObservable = treeObservable;
            dragDelayDisposable = new CompositeDisposable();
        }

        public ILogger Logger { get; set; }

        protected IObservable<TreeEventArgs> TreeObservable { get; set; }

        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the feedback handled keeps the window from shifting when touch panning
            // reaches the end of the list.
            e.Handled = true;
        }

        public ITreeViewDataSource TreeViewDataSource
        {
            get => (ITreeViewDataSource)GetValue(TreeViewDataSourceProperty);
            set => SetValue(TreeViewDataSourceProperty, value);
        }

        protected static void OnTreeViewDataSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ITreeViewDataSource newDataSource = e.NewValue as ITreeViewDataSource;
            ITreeViewDataSource oldDataSource = e.OldValue as ITreeViewDataSource;

            ((ContextMenuSharpTreeView)d).OnTreeViewDataSourcePropertyChanged(newDataSource, oldDataSource);
        }

        protected virtual void OnTreeViewDataSourcePropertyChanged(ITreeViewDataSource newDataSource, ITreeViewDataSource oldDataSource)
        {
            // A null new source leaves the current Root in place. Root is assigned before
            // LoadData, so anything LoadData adds lands in the tree already shown.
            if (newDataSource != null)
            {
                Root = newDataSource.Root;
                newDataSource.LoadData();
            }
        }

        protected virtual void OnTreeEvent(TreeEventArgs args)
        {
            // Each case acts only when Data is one of this tree's items, so other trees' events on
            // a shared stream are ignored; other event types do nothing.
            switch (args.EventType)
            {
                case TreeEventType.EditNode:
                    if (Items.Contains(args.Data))
                    {
                        OnNodeEditRequested(args.Data as SharpTreeNode);
                    }
                    break;
                case TreeEventType.BeginCreateNode:
                    if (Items.Contains(args.Data))
                    {
                        // The data source is in CreatingNewNode state between a BeginCreateNode
                        // and the matching EndCreateNode.
                        TreeViewDataSource.SetHostState(TreeViewHostState.CreatingNewNode);
                    }
                    break;

                case TreeEventType.EndCreateNode:
                    if (Items.Contains(args.Data))
                    {
                        TreeViewDataSource.SetHostState(TreeViewHostState.None);
                    }
                    break;
            }
        }

        /// <summary>
        /// Nothing awaits this async void method, so exceptions are caught and logged here.
        /// </summary>
        private async void OnNodeEditRequested(SharpTreeNode sharpTreeNode)
        {
            try
            {
                ScrollIntoView(sharpTreeNode);
                // Editing starts at Loaded priority, which the dispatcher runs after pending
                // layout and render work, so the row brought into view above is laid out first.
                await Application.Current.Dispatcher.InvokeAsync(() => { sharpTreeNode.IsEditing = true; }, System.Windows.Threading.DispatcherPriority.Loaded);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
        }

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.OriginalSource is ContextMenuSharpTreeViewItemBase && focusAdorner != null)
            {
                focusAdorner.FocusedElement = e.OriginalSource as ContextMenuSharpTreeViewItemBase;
                Dispatcher?.InvokeAsync(UpdateAdornerLayer);
            }
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.OriginalSource is ContextMenuSharpTreeViewItemBase && focusAdorner != null)
            {
                focusAdorner.FocusedElement = null;
                UpdateAdornerLayer();
            }
        }

        private void AccountItemsTreeView_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // A touch closes both tree context menus, where the resources exist.
            if (this.TryFindResource("SharpTreeViewRightButtonDragContextMenu") is ContextMenu contextMenu1)
            {
                contextMenu1.IsOpen = false;
            }
            if (this.TryFindResource("SharpTreeViewContextMenu") is ContextMenu contextMenu2)
            {
                contextMenu2.IsOpen = false;
            }
        }

        private void AccountItemsTreeView_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter selects the row that holds keyboard focus, if that element is a
                // ListViewItem.
                if (Keyboard.FocusedElement is ListViewItem focusedItem)
                {
                    focusedItem.IsSelected = true;
                }
            }

            if (navigationKeys.Contains(e.Key))
            {
                // In Multiple mode the navigation keys move keyboard focus without changing the
                // selection. The switch back is queued at Send, the highest dispatcher priority,
                // so Single returns before other queued work runs.
                SelectionMode = SelectionMode.Multiple;
                Application.Current.Dispatcher.InvokeAsync(() => { SelectionMode = SelectionMode.Single; },
                System.Windows.Threading.DispatcherPriority.Send);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Loaded += AccountItemsTreeView_Loaded;
            Unloaded += AccountItemsTreeView_Unloaded;

            // These two handlers keep dragLeft current for the throttled expand set up in
            // OnLoaded.
            DragEnterItem += (sender, args) => { dragLeft = false; };
            DragLeaveItem += (sender, args) => { dragLeft = true; };
        }

        private void AccountItemsTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            if (loaded == false)
            {
                loaded = true;
                OnLoaded();
            }
        }

        protected virtual void OnLoaded()
        {
            // The adorner goes on the first VirtualizingStackPanel found depth first; if the panel
            // has no adorner layer the adorner is created but not shown.
            var visualLayer = FindChild<VirtualizingStackPanel>(this);
            focusAdorner = new TreeViewItemFocusAdorner(visualLayer);
            AdornerLayer.GetAdornerLayer(visualLayer)?.Add(focusAdorner);
            // FindSimpleVisualChild follows only first children, so the ScrollViewer is found only
            // when it lies on that chain.
            ScrollViewer? elem = FindSimpleVisualChild<ScrollViewer>(this);

            if (elem != null)
            {
                elem.ScrollChanged += ViewerOnScrollChanged;
            }
            treeEventSubscription = TreeObservable?.Subscribe(OnTreeEvent);
            dragDelayDisposable = new CompositeDisposable();

            // SynchronizationContext.Current is captured while OnLoaded runs on the UI thread, so
            // IsExpanded is set on that thread after the throttle delay.
            dragDelayDisposable.Add(Observable.FromEventPattern<DragOverItemHandler, DragOverItemEventArgs>
                (h => DragEnterItem += h, h => DragEnterItem -= h)
                .Throttle(TimeSpan.FromMilliseconds(DragDelayToExpandTimeMs))
                .ObserveOn(SynchronizationContext.Current)
                .Subscribe(evnt =>
                {
                    if (dragLeft == false)
                    {
                        var args = evnt.EventArgs;
                        if (args?.DragOverItem != null)
                        {
                            // Example: a drag enters a node at 0 ms and no other item is entered,
                            // so the node expands at 1000 ms; entering another item at 600 ms
                            // restarts the wait for that item.
                            args.DragOverItem.Node.IsExpanded = true;
                        }
                    }
                }));
        }

        private void ViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateAdornerLayer();
        }

        private void UpdateAdornerLayer()
        {
            var visualLayer = FindChild<VirtualizingStackPanel>(this);

            if (visualLayer != null)
            {
                AdornerLayer.GetAdornerLayer(visualLayer)?.Update();
            }
        }

        private static T FindSimpleVisualChild<T>(DependencyObject element) where T : class
        {
            // Tests the element itself first, then descends through child index 0 only; it returns
            // null when the chain ends without a match.
            while (element != null)
            {
                if (element is T result)
                {
                    return result;
                }

                if (VisualTreeHelper.GetChildrenCount(element) > 0)
                {
                    element = VisualTreeHelper.GetChild(element, 0);
                }
                else
                {
                    element = null;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches depth first through every child but never tests the parent itself, unlike
        /// FindSimpleVisualChild.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent) where T : class
        {
            if (parent != null)
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    if (child is T result)
                    {
                        return result;
                    }

                    var foundChild = FindChild<T>(child);
                    if (foundChild != null)
                    {
                        return foundChild;
                    }
                }
            }

            return null;
        }

        private void AccountItemsTreeView_Unloaded(object sender, RoutedEventArgs e)
        {
            OnUnloaded();
        }

        protected virtual void OnUnloaded()
        {
            // Clearing the flag lets the next Loaded event run OnLoaded again and rebuild the
            // subscriptions and the adorner.
            loaded = false;
            treeEventSubscription?.Dispose();
            dragDelayDisposable?.Dispose();

            var visualLayer = FindChild<VirtualizingStackPanel>(this);

            if (visualLayer != null)
            {
                // Removes the adorner from the panel found now, which must be the panel it was
                // added to for the removal to take effect.
                AdornerLayer.GetAdornerLayer(visualLayer)?.Remove(focusAdorner);
            }

            ScrollViewer? elem = FindSimpleVisualChild<ScrollViewer>(this);

            if (elem != null)
            {
                elem.ScrollChanged -= ViewerOnScrollChanged;
            }
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            base.OnPreviewDrop(e);
            // Marks the drag as left after a drop, so a throttled expand still pending does not
            // open the target node.
            dragLeft = true;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated row is a ContextMenuSharpTreeViewItem, and items already of that
            // type are used as their own containers.
            return new ContextMenuSharpTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ContextMenuSharpTreeViewItem;
        }
    }
}
