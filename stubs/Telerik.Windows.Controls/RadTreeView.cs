// Stand-in for Telerik UI for WPF's tree view (see Controls.cs): a list of items that hold items, one of them selected;
// only the members the suite calls.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadTreeView : ItemsControl
    {
        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(RadTreeView));

        public RadTreeView()
        {
            AddHandler(RadTreeViewItem.SelectedEvent, new RoutedEventHandler(OnItemSelected));
        }

        /// <summary>The selected item (a RadTreeViewItem, at any depth); null for none.</summary>
        public object SelectedItem { get; private set; }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        private void OnItemSelected(object sender, RoutedEventArgs e)
        {
            var item = (RadTreeViewItem)e.OriginalSource;
            var removed = SelectedItem == null ? new object[0] : new[] { SelectedItem };
            if (SelectedItem is RadTreeViewItem previous && previous != item)
                previous.IsSelected = false;
            SelectedItem = item;
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent, removed, new object[] { item }));
        }
    }

    public class RadTreeViewItem : HeaderedItemsControl
    {
        internal static readonly RoutedEvent SelectedEvent = EventManager.RegisterRoutedEvent(
            "Selected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RadTreeViewItem));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(RadTreeViewItem), new PropertyMetadata(false, OnIsSelectedChanged));

        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(
            nameof(IsExpanded), typeof(bool), typeof(RadTreeViewItem), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                ((RadTreeViewItem)d).RaiseEvent(new RoutedEventArgs(SelectedEvent, d));
        }
    }
}
