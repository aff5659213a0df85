using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace OfficeSuite.Controls.Wpf.SharpTreeView
{
    /// <summary>
    /// The row of one node: indented by CalculateIndent, an expander for a node with children, a check
    /// box on a checkable node's IsChecked, and the node's Text, or an EditTextBox while the node is being edited.
    /// </summary>
    public class SharpTreeNodeView : Control
    {
        private readonly ToggleButton expander = new ToggleButton { Width = 16, Focusable = false, VerticalAlignment = VerticalAlignment.Center };
        private readonly CheckBox checkBox = new CheckBox { Focusable = false, VerticalAlignment = VerticalAlignment.Center };
        private readonly ContentPresenter text = new ContentPresenter { VerticalAlignment = VerticalAlignment.Center };
        private readonly DockPanel panel = new DockPanel();
        private EditTextBox editBox;

        public SharpTreeNodeView()
        {
            DockPanel.SetDock(expander, Dock.Left);
            DockPanel.SetDock(checkBox, Dock.Left);
            panel.Children.Add(expander);
            panel.Children.Add(checkBox);
            panel.Children.Add(text);
            AddVisualChild(panel);
            expander.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(SharpTreeNode.IsExpanded)) { Mode = BindingMode.TwoWay });
            checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(SharpTreeNode.IsChecked)) { Mode = BindingMode.TwoWay });
            text.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(SharpTreeNode.Text)));
            DataContextChanged += (s, e) => Refresh();
            Loaded += (s, e) => Refresh();
        }

        public SharpTreeNode Node => DataContext as SharpTreeNode;

        public SharpTreeView ParentTreeView
        {
            get
            {
                DependencyObject parent = this;
                while (parent != null && !(parent is SharpTreeView))
                    parent = VisualTreeHelper.GetParent(parent);
                return parent as SharpTreeView;
            }
        }

        /// <summary>Indent of the row: one step of 19 per level, one level less when the root is hidden.</summary>
        public virtual double CalculateIndent()
        {
            int levels = Node?.Level ?? 0;
            if (ParentTreeView != null && !ParentTreeView.ShowRoot)
                levels--;
            return System.Math.Max(0, levels * 19);
        }

        private void Refresh()
        {
            var node = Node;
            if (node == null)
                return;
            node.PropertyChanged -= Node_PropertyChanged;
            node.PropertyChanged += Node_PropertyChanged;
            panel.Margin = new Thickness(CalculateIndent(), 0, 0, 0);
            bool isRootRow = ParentTreeView?.Root == node;
            expander.Visibility = node.HasChildren && (!isRootRow || ParentTreeView.ShowRootExpander) ? Visibility.Visible : Visibility.Hidden;
            checkBox.Visibility = node.IsCheckable ? Visibility.Visible : Visibility.Collapsed;
            UpdateEditing(node);
        }

        private void Node_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender != Node)
            {
                ((SharpTreeNode)sender).PropertyChanged -= Node_PropertyChanged;
                return;
            }
            if (e.PropertyName == nameof(SharpTreeNode.IsEditing) || e.PropertyName == nameof(SharpTreeNode.HasChildren))
                Refresh();
        }

        private void UpdateEditing(SharpTreeNode node)
        {
            if (node.IsEditing && editBox == null)
            {
                editBox = new EditTextBox { Node = node, Text = node.LoadEditText() };
                panel.Children.Remove(text);
                panel.Children.Add(editBox);
                editBox.Loaded += (s, e) => { editBox?.Focus(); editBox?.SelectAll(); };
            }
            else if (!node.IsEditing && editBox != null)
            {
                panel.Children.Remove(editBox);
                panel.Children.Add(text);
                editBox = null;
            }
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => panel;

        protected override Size MeasureOverride(Size constraint)
        {
            panel.Measure(constraint);
            return panel.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            panel.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
