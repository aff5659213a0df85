/*
 * Tree view items that build their context menu on demand, and that show a shared resource menu
 * when a right-button drag is dropped on them. On context-menu opening, a subclass supplies the
 * menu, which is attached to this item and opened. A one-shot Closed handler then detaches it
 * again. On drop, a right-button drag stores the drop data in that shared menu's Tag and opens it,
 * while any other drop goes to the base handler.
 */
using OfficeSuite.Controls.Wpf.SharpTreeView;
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public abstract class TreeViewItemWithContextMenu : SharpTreeViewItem
    {
        protected abstract ContextMenu GetContextMenu();

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // Clicks inside an EditTextBox are left unhandled, so the in-place editor is not
            // covered by the item's menu.
            if ((e.OriginalSource as DependencyObject)?.FindParent<EditTextBox>(false) == null)
            {
                var contextMenu = GetContextMenu();
                if (contextMenu != null)
                {
                    contextMenu.PlacementTarget = this;
                    ContextMenu = contextMenu;
                    // Declared as null first so the lambda can refer to itself and unsubscribe,
                    // which makes each handler run only once per opening.
                    RoutedEventHandler contextMenuClosedEventHandler = null;
                    contextMenuClosedEventHandler = (sender, ev) =>
                    {
                        contextMenu.Closed -= contextMenuClosedEventHandler;
                        if (sender is ContextMenu menu)
                        {
                            contextMenu.IsOpen = false;
                            // The menu is cleared only if this item still holds it, so a menu
                            // assigned by a later opening stays.
                            if (ContextMenu == menu)
                            {
                                contextMenu.PlacementTarget = null;
                                ContextMenu = null;
                            }
                        }
                    };
                    contextMenu.Closed += contextMenuClosedEventHandler;
                    (Node as AccountItemNode)?.RaiseCanExecuteChanged();
                    contextMenu.IsOpen = true;
                    // Marking the event handled stops WPF from opening the menu a second time.
                    e.Handled = true;
                }
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            if (ParentTreeView.DragEnterKeyStates == DragDropKeyStates.RightMouseButton)
            {
                if (TryFindResource("SharpTreeViewRightButtonDragContextMenu") is ContextMenu rightButtonDragContextMenu)
                {
                    if (Node is AccountItemNode accountItemNode)
                    {
                        // cache DropData.
                        var dropData = accountItemNode.GetDropContext(e).DropData;
                        RoutedEventHandler contextMenuClosedEventHandler = null;
                        contextMenuClosedEventHandler = (s, rev) =>
                        {
                            rightButtonDragContextMenu.Closed -= contextMenuClosedEventHandler;
                            // Tag and PlacementTarget are cleared so the shared resource menu
                            // keeps no item or drop data after closing.
                            rightButtonDragContextMenu.Tag = null;
                            IsPreviewOver = false;
                            rightButtonDragContextMenu.PlacementTarget = null;
                        };
                        rightButtonDragContextMenu.Closed += contextMenuClosedEventHandler;
                        // The menu carries this drop's data in its Tag until it closes.
                        rightButtonDragContextMenu.Tag = dropData;
                        rightButtonDragContextMenu.PlacementTarget = this;
                        rightButtonDragContextMenu.IsOpen = true;
                    }
                }
            }
            else
            {
                base.OnDrop(e);
            }
        }
    }
}
