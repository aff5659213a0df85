using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OfficeSuite.Controls.Wpf.SharpTreeView
{
    /// <summary>
    /// The container of one node in a SharpTreeView: starts a drag of the selection when the mouse
    /// moves with the left button held, and hands a drop to the targets the tree view gives.
    /// </summary>
    public class SharpTreeViewItem : ListViewItem
    {
        public static readonly DependencyProperty IsPreviewOverProperty = DependencyProperty.Register(
            nameof(IsPreviewOver), typeof(bool), typeof(SharpTreeViewItem), new PropertyMetadata(false));

        private Point? dragStart;

        public SharpTreeViewItem()
        {
            AllowDrop = true;
        }

        public SharpTreeNode Node => DataContext as SharpTreeNode;

        public SharpTreeView ParentTreeView { get; internal set; }

        /// <summary>True while a drag is over this item, so templates can mark the drop target.</summary>
        public bool IsPreviewOver
        {
            get => (bool)GetValue(IsPreviewOverProperty);
            set => SetValue(IsPreviewOverProperty, value);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(null);
            if (e.ClickCount == 2 && Node != null && Node.HasChildren)
                Node.IsExpanded = !Node.IsExpanded;
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragStart == null || e.LeftButton != MouseButtonState.Pressed || ParentTreeView == null || ParentTreeView.PreventDrag || Node == null)
                return;
            var delta = e.GetPosition(null) - dragStart.Value;
            if (System.Math.Abs(delta.X) >= SystemParameters.MinimumHorizontalDragDistance
                || System.Math.Abs(delta.Y) >= SystemParameters.MinimumVerticalDragDistance)
            {
                dragStart = null;
                var nodes = ParentTreeView.GetTopLevelSelection().ToArray();
                if (!nodes.Contains(Node))
                    nodes = new[] { Node };
                Node.StartDrag(this, nodes);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            dragStart = null;
            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);
            ParentTreeView?.OnDragEnterItem(this);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            var target = ParentTreeView?.GetDropTargets(this, e)?.FirstOrDefault();
            e.Effects = target == null ? DragDropEffects.None : target.Effect;
            IsPreviewOver = e.Effects != DragDropEffects.None;
            e.Handled = true;
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            IsPreviewOver = false;
            base.OnDragLeave(e);
            ParentTreeView?.OnDragLeaveItem(this);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            IsPreviewOver = false;
            var target = ParentTreeView?.GetDropTargets(this, e)?.FirstOrDefault();
            if (target != null)
            {
                e.Effects = target.Effect;
                if (e.Effects != DragDropEffects.None)
                    target.Node.Drop(e, target.Index);
            }
            e.Handled = true;
        }
    }
}
