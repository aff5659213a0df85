/*
 * Holds, unchanged after construction, the hovered tree item with its command, the TreeView,
 * header element and item container, plus its selection state and depth.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Spreadsheet.Behaviours
{
    public sealed class HoverActionContext
    {
        public HoverActionContext(
            object item,
            ICommand command,
            TreeView treeView,
            FrameworkElement headerElement,
            TreeViewItem treeViewItem,
            bool isSelected,
            int depth)
        {
            Item = item;
            Command = command;
            TreeView = treeView;
            HeaderElement = headerElement;
            TreeViewItem = treeViewItem;
            IsSelected = isSelected;
            Depth = depth;
        }

        public object Item { get; }

        public ICommand Command { get; }

        public TreeView TreeView { get; }

        public FrameworkElement HeaderElement { get; }

        public TreeViewItem TreeViewItem { get; }

        public bool IsSelected { get; }

        /// <summary>
        /// Depth is stored as it is passed in, with no range check.
        /// </summary>
        public int Depth { get; }
    }
}
