/*
 * Gives tree rows two menu behaviours. A right click opens the menu supplied by the subclass,
 * unless it came from inside an EditTextBox. A drop made with the right mouse button opens the
 * SharpTreeViewRightButtonDragContextMenu resource instead of dropping. Both paths attach a
 * one-shot Closed handler that removes itself and clears what that opening set.
 */
using OfficeSuite.Controls.Wpf.SharpTreeView;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public abstract class ContextMenuSharpTreeViewItemBase : SharpTreeViewItem
    {
        protected abstract ContextMenu GetContextMenu();

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            var originSource = e.OriginalSource as DependencyObject;

            // Check whether it's the child of an editing item
            var editingItemParent = originSource?.FindParent<EditTextBox>(false);


            // Clicks inside the rename box skip the custom menu and fall through to default
            // handling.
            if (editingItemParent == null)
            {
                if (GetContextMenu() is ContextMenu contextMenu)
                {
                    contextMenu.PlacementTarget = this;

                    // The menu belongs to the row only while it is open; on close it is detached
                    // only if the row still holds this menu, so a menu set in the meantime is
                    // kept.
                    ContextMenu = contextMenu;

                    // Restore the normal context menu on "Closed"
                    RoutedEventHandler contextMenuClosedEventHandler = null;
                    contextMenuClosedEventHandler = (sender, ev) =>
                    {
                        // Unsubscribing first makes the handler run once per opening, so handlers
                        // do not pile up on the shared resource menu.
                        contextMenu.Closed -= contextMenuClosedEventHandler;
                        ContextMenu? localContext = sender as ContextMenu;
                        if (localContext != null)
                        {
                            contextMenu.IsOpen = false;
                            if (this.ContextMenu == localContext)
                            {
                                contextMenu.PlacementTarget = null;
                                ContextMenu = null;
                            }
                        }
                    };
                    contextMenu.Closed += contextMenuClosedEventHandler;

                    if (Node is AccountItemNode item)
                    {
                        // Refreshes command availability before the menu appears.
                        item.RaiseCanExecuteChanged();
                    }

                    // Open the context menu
                    contextMenu.IsOpen = true;

                    // Marked handled so WPF does not open a menu of its own as well.
                    e.Handled = true;
                }
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // The key state captured when the drag entered must equal RightMouseButton exactly, so
            // a right drag with a modifier such as Ctrl takes the normal drop path.
            if (ParentTreeView.DragEnterKeyStates == DragDropKeyStates.RightMouseButton)
            {
                if (this.TryFindResource("SharpTreeViewRightButtonDragContextMenu") is ContextMenu contextMenu)
                {
                    var parentTreeView = ParentTreeView;
                    if (Node is AccountItemNode accountItemNode)
                    {
                        // The drop data is kept in the menu's Tag while the menu is open and
                        // cleared when it closes.
                        var dropContext = accountItemNode.GetDropContext(e);
                        var dropData = dropContext.DropData;

                        RoutedEventHandler contextMenuClosedEventHandler = null;
                        contextMenuClosedEventHandler = (s, rev) =>
                        {
                            contextMenu.Closed -= contextMenuClosedEventHandler;
                            contextMenu.Tag = null;
                            IsPreviewOver = false;
                            contextMenu.PlacementTarget = null;
                        };
                        contextMenu.Closed += contextMenuClosedEventHandler;

                        contextMenu.Tag = dropData;
                        contextMenu.PlacementTarget = this;
                        contextMenu.IsOpen = true;
                    }
                }
                // A right-button drop never reaches base.OnDrop, even when the menu resource is
                // missing or the node is not an AccountItemNode.
                return;
            }
            base.OnDrop(e);
        }
    }
}
