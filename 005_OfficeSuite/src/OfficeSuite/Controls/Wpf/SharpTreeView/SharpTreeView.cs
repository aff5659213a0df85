using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace OfficeSuite.Controls.Wpf.SharpTreeView
{
    /// <summary>
    /// A tree shown as a flat list: the visible nodes under Root (Root itself when ShowRoot) are the
    /// items of a ListView, each in a SharpTreeViewItem whose SharpTreeNodeView indents it.
    /// </summary>
    public class SharpTreeView : ListView
    {
        public enum DropPlace
        {
            Before,
            Inside,
            After
        }

        public class DropTarget
        {
            public SharpTreeViewItem Item { get; set; }
            public DropPlace Place { get; set; }
            public SharpTreeNode Node { get; set; }
            public int Index { get; set; }
            public DragDropEffects Effect { get; set; }
        }

        public static readonly DependencyProperty RootProperty = DependencyProperty.Register(
            nameof(Root), typeof(SharpTreeNode), typeof(SharpTreeView), new PropertyMetadata(null, OnTreeShapeChanged));

        public static readonly DependencyProperty ShowRootProperty = DependencyProperty.Register(
            nameof(ShowRoot), typeof(bool), typeof(SharpTreeView), new PropertyMetadata(true, OnTreeShapeChanged));

        public static readonly DependencyProperty ShowRootExpanderProperty = DependencyProperty.Register(
            nameof(ShowRootExpander), typeof(bool), typeof(SharpTreeView), new PropertyMetadata(false));

        private readonly ObservableCollection<SharpTreeNode> flatNodes = new ObservableCollection<SharpTreeNode>();

        public SharpTreeView()
        {
            ItemsSource = flatNodes;
            AllowDrop = true;
        }

        public SharpTreeNode Root
        {
            get => (SharpTreeNode)GetValue(RootProperty);
            set => SetValue(RootProperty, value);
        }

        public bool ShowRoot
        {
            get => (bool)GetValue(ShowRootProperty);
            set => SetValue(ShowRootProperty, value);
        }

        public bool ShowRootExpander
        {
            get => (bool)GetValue(ShowRootExpanderProperty);
            set => SetValue(ShowRootExpanderProperty, value);
        }

        /// <summary>While true, pressing and moving over an item does not start a drag.</summary>
        public bool PreventDrag { get; set; }

        /// <summary>Raised when a drag enters one of the items, and when it leaves it.</summary>
        public event DragOverItemHandler DragEnterItem;

        public event DragOverItemHandler DragLeaveItem;

        internal void OnDragEnterItem(SharpTreeViewItem item) => DragEnterItem?.Invoke(this, new DragOverItemEventArgs(item));

        internal void OnDragLeaveItem(SharpTreeViewItem item) => DragLeaveItem?.Invoke(this, new DragOverItemEventArgs(item));

        /// <summary>The keys and buttons held when the current drag entered the tree.</summary>
        public DragDropKeyStates DragEnterKeyStates { get; private set; }

        private static void OnTreeShapeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var treeView = (SharpTreeView)d;
            if (e.Property == RootProperty)
            {
                if (e.OldValue is SharpTreeNode oldRoot)
                    oldRoot.TreeChanged -= treeView.Root_TreeChanged;
                if (e.NewValue is SharpTreeNode newRoot)
                    newRoot.TreeChanged += treeView.Root_TreeChanged;
            }
            treeView.Flatten();
        }

        private void Root_TreeChanged(object sender, System.EventArgs e) => Flatten();

        /// <summary>
        /// Brings the list of visible nodes up to date: the rows that leave are removed and the new ones
        /// inserted, so a selected row that stays is never unselected (the selection, bound to a data source,
        /// would pass through null).
        /// </summary>
        private void Flatten()
        {
            var visible = new List<SharpTreeNode>();
            if (Root != null)
            {
                if (ShowRoot)
                    AddVisible(Root, visible);
                else
                {
                    Root.EnsureLazyChildren();
                    foreach (var child in Root.Children)
                        AddVisible(child, visible);
                }
            }
            if (visible.SequenceEqual(flatNodes))
                return;
            for (int i = flatNodes.Count - 1; i >= 0; i--)
                if (!visible.Contains(flatNodes[i]))
                    flatNodes.RemoveAt(i);
            for (int i = 0; i < visible.Count; i++)
            {
                int index = flatNodes.IndexOf(visible[i]);
                if (index < 0)
                    flatNodes.Insert(i, visible[i]);
                else if (index != i)
                    flatNodes.Move(index, i);
            }
        }

        private static void AddVisible(SharpTreeNode node, List<SharpTreeNode> visible)
        {
            visible.Add(node);
            if (node.IsExpanded)
                foreach (var child in node.Children)
                    AddVisible(child, visible);
        }

        protected override DependencyObject GetContainerForItemOverride() => new SharpTreeViewItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is SharpTreeViewItem;

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is SharpTreeViewItem container)
            {
                container.ParentTreeView = this;
                if (container.ContentTemplate == null && ItemTemplate == null && ItemTemplateSelector == null)
                    container.ContentTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(SharpTreeNodeView)) };
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            foreach (SharpTreeNode node in e.RemovedItems.OfType<SharpTreeNode>())
                node.IsSelected = false;
            foreach (SharpTreeNode node in e.AddedItems.OfType<SharpTreeNode>())
                node.IsSelected = true;
            base.OnSelectionChanged(e);
        }

        /// <summary>The selected nodes that have no selected ancestor.</summary>
        public IEnumerable<SharpTreeNode> GetTopLevelSelection()
        {
            var selection = SelectedItems.OfType<SharpTreeNode>().ToList();
            return selection.Where(node => !Ancestors(node).Any(selection.Contains));
        }

        private static IEnumerable<SharpTreeNode> Ancestors(SharpTreeNode node)
        {
            for (var parent = node.Parent; parent != null; parent = parent.Parent)
                yield return parent;
        }

        /// <summary>Expands the ancestors of the node, then selects, shows and focuses it.</summary>
        public void FocusNode(SharpTreeNode node)
        {
            foreach (var ancestor in Ancestors(node).Reverse())
                ancestor.IsExpanded = true;
            SelectedItem = node;
            ScrollIntoView(node);
            (ItemContainerGenerator.ContainerFromItem(node) as UIElement)?.Focus();
        }

        /// <summary>The item container under a point given relative to this tree view, or null.</summary>
        public SharpTreeViewItem GetItemContainerAt(Point point)
        {
            var hit = InputHitTest(point) as DependencyObject;
            while (hit != null && !(hit is SharpTreeViewItem))
                hit = VisualTreeHelper.GetParent(hit);
            return hit as SharpTreeViewItem;
        }

        /// <summary>By default a node takes a drop inside it, at the end of its children, when it accepts it.</summary>
        public virtual List<DropTarget> GetDropTargets(SharpTreeViewItem item, DragEventArgs e)
        {
            var node = item?.Node;
            if (node == null)
                return null;
            int index = node.Children.Count;
            var effect = node.GetDropEffect(e, index);
            if (effect == DragDropEffects.None)
                return null;
            return new List<DropTarget> { new DropTarget { Item = item, Node = node, Place = DropPlace.Inside, Index = index, Effect = effect } };
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            DragEnterKeyStates = e.KeyStates;
            base.OnDragEnter(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            var node = SelectedItem as SharpTreeNode;
            if (node != null && !node.IsEditing)
            {
                switch (e.Key)
                {
                    case Key.Left when node.IsExpanded:
                        node.IsExpanded = false;
                        e.Handled = true;
                        return;
                    case Key.Right when !node.IsExpanded && node.HasChildren:
                        node.IsExpanded = true;
                        e.Handled = true;
                        return;
                    case Key.F2 when node.IsEditable:
                        node.IsEditing = true;
                        e.Handled = true;
                        return;
                    case Key.C when Keyboard.Modifiers == ModifierKeys.Control:
                        var copied = GetTopLevelSelection().ToArray();
                        if (node.CanCopy(copied))
                            node.Copy(copied);
                        e.Handled = true;
                        return;
                    case Key.V when Keyboard.Modifiers == ModifierKeys.Control:
                        var data = Clipboard.GetDataObject();
                        if (data != null && node.CanPaste(data, DragDropKeyStates.None))
                            node.Paste(data);
                        e.Handled = true;
                        return;
                    case Key.Delete:
                        var nodes = GetTopLevelSelection().ToArray();
                        if (node.CanDelete(nodes))
                            node.Delete(nodes);
                        e.Handled = true;
                        return;
                }
            }
            base.OnKeyDown(e);
        }
    }
}
