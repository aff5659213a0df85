/*
 * Shows a PDF outline as a tree and turns bookmark activation into action events. Assigning
 * Outline rebuilds a collection of root item view models and binds it to treeView. Pressing Enter
 * on an item, or releasing the left mouse button over one, builds an action sequence from that
 * item's action and raises ExecuteAction once per action. A touch held longer than 0.7 seconds
 * only focuses the touched item, and arrow keys are marked handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Input;
using PDFCommon.ViewModels;
using System.Windows.Media;
using QuareFen.Wpf.Controls;

namespace PDFViewerApp.Views
{
    /// <summary>
    /// Interaction logic for OutlineView.xaml
    /// </summary>
    public partial class OutlineView : UserControl
    {
        public OutlineView()
        {
            InitializeComponent();
        }

        public PDF.Outline Outline
        {
            get { return (PDF.Outline)GetValue(OutlineProperty); }
            set { SetValue(OutlineProperty, value); }
        }
        /// <summary>
        /// The change callback runs on every assignment, including null, so the tree always
        /// reflects the current outline.
        /// </summary>
        public static readonly DependencyProperty OutlineProperty = DependencyProperty.Register(
            "Outline", typeof(PDF.Outline), typeof(OutlineView),
            new PropertyMetadata(null, OnOutlineChanged));
        /// <summary>
        /// Written on touch down and read on touch up to measure how long the press lasted.
        /// </summary>
        private DateTime touchDownTime;
        private ObservableCollection<OutlineItemViewModel> rootItems;
        public event EventHandler<PDF.Controls.Events.ActionEventArgs> ExecuteAction;

        private static void OnOutlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var outlineView = d as OutlineView;
            // Cleared first so that a null outline leaves ItemsSource null and the tree empty.
            outlineView.rootItems = null;
            var outline = e.NewValue as PDF.Outline;
            if (outline != null)
            {
                outlineView.rootItems = new ObservableCollection<OutlineItemViewModel>();
                foreach (PDF.Outline.Item item in outline)
                {
                    // Root items have no parent and get a callback that does nothing.
                    OutlineItemViewModel viewModel = new OutlineItemViewModel(null, item, x => { });
                    outlineView.rootItems.Add(viewModel);
                }
            }
            outlineView.treeView.ItemsSource = outlineView.rootItems;
        }

        private void ExecuteActionsOnEnter(object sender, KeyEventArgs e)
        {
            var clickedItem = e.OriginalSource as TreeViewItem;
            // Acts only when this handler's item is the key's original source, so a bubbled event
            // does not run an ancestor item's bookmark as well.
            if ((sender as TreeViewItem) == clickedItem && e.Key == Key.Enter)
            {
                e.Handled = true;
                ExecuteBookmarkActions(clickedItem);
            }
            // Arrow keys are marked handled whether or not Enter matched, so later handlers on the
            // route skip them.
            e.Handled |= e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down;
        }

        private void ExecuteBookmarkActions(TreeViewItem clickedItem)
        {
            var outlineItemViewModel = clickedItem?.DataContext as OutlineItemViewModel;
            // Nothing runs unless the bookmark has an action and ExecuteAction has a subscriber.
            if (outlineItemViewModel.Item.Action != null && this.ExecuteAction != null)
            {
                var actions = new PDF.ActionSequence(this.Outline.Document, outlineItemViewModel.Item.Action);
                // Actions are raised in sequence order, so a sequence of three gives three events
                // for indices 0, 1 and 2.
                for (int i = 0; i < actions.Count(); ++i)
                {
                    var action = actions.GetAction(i);
                    this.ExecuteAction.Invoke(this, new PDF.Controls.Events.ActionEventArgs(action));
                }
            }
        }

        private void TreeViewItem_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            touchDownTime = DateTime.Now;
        }

        private void TreeViewItem_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            // A 0.5 second press does nothing, while a 1 second press focuses the item.
            if ((DateTime.Now - touchDownTime).TotalSeconds > 0.7)
            {
                FocusTreeItemOnRightButtonUp(sender, e.OriginalSource);
            }
        }

        private void FocusTreeItemOnRightButtonUp(object sender, object originalSource)
        {
            var treeItem = sender as TreeViewItem;
            var clickedElement = originalSource as FrameworkElement;
            var hitTreeItem = clickedElement?.ParentOfType<TreeViewItem>();
            // Focus moves only when the nearest enclosing item of the touched element is this
            // handler's item.
            if (treeItem == hitTreeItem)
            {
                hitTreeItem?.Focus();
            }
        }

        private void TreeViewItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // The item is resolved from the original source, not from sender.
                var clickedItem = TryGetClickedItem(e);
                ExecuteBookmarkActions(clickedItem);
            }
        }

        private TreeViewItem TryGetClickedItem(InputEventArgs e)
        {
            DependencyObject dep = e.OriginalSource as DependencyObject;

            // iteratively traverse the visual tree upwards looking for the clicked item 
            // this will find the container even if the user clicks on the container's border and not its part
            while ((dep != null) && !(dep is TreeViewItem))
            {
                dep = VisualTreeHelper.GetParent(dep);
            }

            // Returns null when no TreeViewItem lies above the source.
            return dep as TreeViewItem;
        }
    }
}
