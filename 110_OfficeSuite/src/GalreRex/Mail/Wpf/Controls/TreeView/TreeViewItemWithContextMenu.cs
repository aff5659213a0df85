/*
 * Tree item that opens shared ContextMenu resources itself instead of relying on default WPF menu
 * handling. A normal right-click shows the tree menu for every node except account roots. A
 * right-button drag-and-drop instead opens a separate menu carrying the drop data. Both menus are
 * looked up by resource key and reused. Each opening attaches a one-shot Closed handler that
 * removes itself, so handlers do not pile up across openings.
 */
using System.Windows;
using System.Windows.Controls;

using GalreRex.Controls.Wpf.SharpTreeView;
using GalreRex.Framework.Wpf;
using GalreRex.Mail.Common.DataTransfer;

namespace GalreRex.Mail.Wpf.Controls.TreeView {
    public class TreeViewItemWithContextMenu : SharpTreeViewItem {
        public TreeViewItemWithContextMenu() {
           

        }
        
        protected override void OnContextMenuOpening(ContextMenuEventArgs e) {
            // When the request comes from inside an EditTextBox, nothing here runs and the event
            // stays unhandled.
            var editTextBox = (e.OriginalSource as DependencyObject)?.FindParent<EditTextBox>();

            // открылся лишний контекст меню для узла Аккаунт
            if (editTextBox == null) {
                // Account root nodes get no menu. The method returns without setting Handled.
                if (((Node as AccountItemNode)?.ViewModel as AccountRootViewModel) != null) {
                    return;
                }

                var contextMenu = TryFindResource("SharpTreeViewContextMenu") as System.Windows.Controls.ContextMenu;
                if (contextMenu != null) {
                    contextMenu.PlacementTarget = this;
                    ContextMenu                 = contextMenu;

                    // The handler starts as null so the lambda can refer to itself when it
                    // unsubscribes.
                    RoutedEventHandler contextMenuClosedEventHandler = null;
                    contextMenuClosedEventHandler = (sender, ev) => {
                        contextMenu.Closed -= contextMenuClosedEventHandler;
                        if (sender is System.Windows.Controls.ContextMenu changedContextMenu) {
                            contextMenu.IsOpen = false;
                            // ContextMenu is cleared only if it still refers to the menu that
                            // closed. If it was assigned something else in the meantime, that
                            // newer value is kept.
                            if (ContextMenu == changedContextMenu) {
                                contextMenu.PlacementTarget = null;
                                ContextMenu                 = null;
                            }
                        }
                    };

                    contextMenu.Closed += contextMenuClosedEventHandler;

                    (Node as AccountItemNode)?.RaiseCanExecuteChanged();
                    contextMenu.IsOpen = true;

                    // Handled stops the default context-menu processing from opening the menu a
                    // second time.
                    e.Handled = true;
                }
            }
        }

        protected override void OnDrop(DragEventArgs e) {
            // The check is for exact equality, so a right-button drag with a modifier key held
            // falls through to the base drop.
            if (ParentTreeView.DragEnterKeyStates == DragDropKeyStates.RightMouseButton) {
                var contextMenu = TryFindResource("SharpTreeViewRightButtonDragContextMenu") as System.Windows.Controls.ContextMenu;
                if (contextMenu != null) {
                    var destTreeView = Node as AccountItemNode;
                    // If the node is not an AccountItemNode or the menu resource is missing, the
                    // drop is dropped silently and the base drop is not called.
                    if (destTreeView != null) {
                        // The drop data is read now, while the DragEventArgs is still valid. It is
                        // kept in the menu's Tag until the menu closes.
                        var mailFolders = destTreeView.GetMailMessageDropData(e);
                        RoutedEventHandler contextMenuClosedEventHandler = null;
                        contextMenuClosedEventHandler = (s, rev) => {
                            contextMenu.Closed -= contextMenuClosedEventHandler;
                            contextMenu.Tag = null;
                            // The preview highlight is cleared only when the menu closes, so the
                            // target stays marked while the user chooses.
                            IsPreviewOver = false;
                            contextMenu.PlacementTarget = null;
                        };
                        
                        contextMenu.Closed += contextMenuClosedEventHandler;
                        contextMenu.Tag = mailFolders;
                        contextMenu.PlacementTarget = this;
                        contextMenu.IsOpen = true;
                    }
                }
            }
            else {
                // Left-button drops, and any other key state, use the normal drop behaviour.
                base.OnDrop(e);
            }
        }
    }
}
