/*
 * Shows a PDF document's outline in a Telerik RadTreeView and lets the user open, rename, reorder,
 * insert and delete bookmarks. Assigning Outline makes it the tree's ItemsSource and attaches the
 * drag-drop handlers. During a drag, CanDrop decides whether the move is allowed; on drop, the
 * item is moved through the Outline and a new state is pushed on the document. Clicks, Enter and
 * the go-to command turn a bookmark's action into an ActionSequence and raise ExecuteAction once
 * per action. Single clicks wait 100 ms so that a double click, which starts renaming, does not
 * also run the bookmark, and a touch held longer than 0.7 s with no scroll or drag focuses the
 * item the same way a right-button release does.
 */
using MiraLor;
using MiraLor.Commands;
using New_PDF_SDK_.Dialogs;
using OfficeSuite.Localization;
using PDF;
using PDF.Controls;
using PDF.Controls.Events;
using PDFCommon.Bookmarks;
using PDFCommon.Bookmarks.Dialogs;
using PDFCommon.Bookmarks.ViewModels;
using PDFCommon.Dialogs;
using PDFCore;
using MiraLor.Extensions;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.TreeView;
using Telerik.Windows.DragDrop;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace PDFCommon.Views
{
    public partial class OutlineView : UserControl
    {
        public static readonly DependencyProperty OutlineProperty = DependencyProperty.Register(
            nameof(Outline),
            typeof(Outline),
            typeof(OutlineView),
            new PropertyMetadata(null, OnOutlineChanged));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly),
            typeof(bool),
            typeof(OutlineView),
            new PropertyMetadata(false, OnIsReadOnlyChanged));

        /// <summary>
        /// Set by an item's preview mouse-down when ClickCount is 2, read by treeView_ItemClick
        /// after its 100 ms delay, and cleared at the end of every ItemClick.
        /// </summary>
        private bool _isDoubleClicked;
        /// <summary>
        /// Set when a delayed ItemClick finds that a second press arrived. The next ItemClick that
        /// sees this flag only clears it, so neither click of a double click runs the bookmark's
        /// actions.
        /// </summary>
        private bool _wasDoubleClicked;
        /// <summary>
        /// Stamped on each touch down; touch up compares the elapsed time against 0.7 seconds.
        /// </summary>
        private DateTime touchDownTime;
        /// <summary>
        /// Set by any scroll change and cleared on every touch up, so a press that scrolled the
        /// tree is not taken as a long press.
        /// </summary>
        private bool scrolling;
        /// <summary>
        /// Set when OnInitDtag cancels a drag that started on an item in edit mode, and cleared on
        /// every touch up.
        /// </summary>
        private bool dragInitialized;

        /// <summary>
        /// Raised once for each action in the clicked bookmark's action sequence, in sequence
        /// order.
        /// </summary>
        public event EventHandler<ActionEventArgs> ExecuteAction;
        /// <summary>
        /// Raised before rename, delete, set-destination, actions and insert commands, and on a
        /// permitted double click, each time before any dialog opens.
        /// </summary>
        public event EventHandler StartEditing;

        public OutlineView()
        {
            this.InitializeComponent();
        }

        public Outline Outline
        {
            get => (Outline)this.GetValue(OutlineProperty);
            set => this.SetValue(OutlineProperty, value);
        }
        public bool IsReadOnly
        {
            get => (bool)this.GetValue(IsReadOnlyProperty);
            set => this.SetValue(IsReadOnlyProperty, value);
        }

        /// <summary>
        /// Checks only that an outline is bound as ItemsSource; a bound outline with no items still
        /// counts as not empty.
        /// </summary>
        public bool IsEmpty => treeView.ItemsSource == null;

        public RadTreeView BookmarksTree => this.treeView;

        /// <summary>
        /// Handlers are removed for the old outline before being added for the new one, so swapping
        /// outlines never subscribes twice. Setting null leaves the tree with no source and no drag
        /// handlers.
        /// </summary>
        private static void OnOutlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OutlineView outlineView = d as OutlineView;
            if (e.OldValue != null)
            {
                outlineView.UnsubscribeFromDragDropEvents();
            }
            outlineView.treeView.ItemsSource = outlineView.Outline;
            if (e.NewValue != null)
            {
                outlineView.SubscribeToDragDropEvents();
            }
        }

        /// <summary>
        /// Inside drops are always rejected; nesting uses BeginInsert instead. The sibling checks
        /// reject drops that would not change the order. For example, an item at index 3 dropped
        /// After its sibling at index 2, or Before its sibling at index 4, would land at index 3
        /// again.
        /// </summary>
        private static bool CanDrop(TreeViewDragDropOptions options)
        {
            if (options.DropPosition == Telerik.Windows.Controls.DropPosition.Inside)
            {
                return false;
            }
            Outline.Item dropTargetParent = null;
            if (options.DropTargetItem.ParentItem != null)
            {
                dropTargetParent = options.DropTargetItem.ParentItem.DataContext as Outline.Item;
            }
            Outline.Item dragSourceParent = null;
            if (options.DragSourceItem.ParentItem != null)
            {
                dragSourceParent = options.DragSourceItem.ParentItem.DataContext as Outline.Item;
            }
            Outline.Item dropTarget = options.DropTargetItem.DataContext as Outline.Item;
            Outline.Item item = options.DragSourceItem.DataContext as Outline.Item;

            // Reordering needs the document's ModifyOutlineItems permission; without it every drop
            // is refused.
            if (item.Outline.Document.Permissions.HasFlag(Permissions.ModifyOutlineItems) == false)
            {
                return false;
            }

            // Eliminate moving an item before or after its siblings.
            // The item isn't modified so we eliminate the command on order to avoid polluting the undo/redo stack.
            if (options.DropPosition == Telerik.Windows.Controls.DropPosition.After)
            {
                if (dragSourceParent == dropTargetParent && item.IndexInParent == dropTarget.IndexInParent + 1)
                {
                    return false;
                }
            }
            else if (options.DropPosition == Telerik.Windows.Controls.DropPosition.Before)
            {
                if (dragSourceParent == dropTargetParent && item.IndexInParent + 1 == dropTarget.IndexInParent)
                {
                    return false;
                }
            }
            else if (options.DropPosition == Telerik.Windows.Controls.DropPosition.BeginInsert)
            {
                // The dragged item is already the first child of the target, so inserting it at
                // the start would change nothing.
                if (dragSourceParent == dropTarget && item.IndexInParent == 0)
                {
                    return false;
                }
            }

            // Walks from the drop target up to the root. If the dragged item is on that path, the
            // drop would put the item inside its own subtree.
            for (var parent = options.DropTargetItem; parent != null; parent = parent.ParentItem)
            {
                dropTarget = parent.DataContext as Outline.Item;
                // Eliminate cycles from hierarchy, we cannot move an item before or after its parent.
                // The function ContainerFromItem method fails in this case, so we eliminate early.
                if (dropTarget == item)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// DropAction Copy marks a drop as accepted, and OnTreeViewDrop acts only when it sees
        /// Copy. The system effects still advertise Move, and every effect is cleared when the drop
        /// is refused or the view is read-only.
        /// </summary>
        private void OnTreeViewDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null)
            {
                return;
            }
            
            Telerik.Windows.Controls.TreeView.DropAction dropAction = Telerik.Windows.Controls.TreeView.DropAction.None;
            if (!IsReadOnly && CanDrop(options))
            {
                dropAction = Telerik.Windows.Controls.TreeView.DropAction.Copy;
                e.Effects = (e.Effects & ~(System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Link)) | System.Windows.DragDropEffects.Move;
            }
            else
            {
                e.Effects &= ~(System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move | System.Windows.DragDropEffects.Link);
            }

            // The options object is written only when the action actually changes.
            if (dropAction != options.DropAction)
            {
                options.DropAction = dropAction;
            }

            e.Handled = true;
        }

        /// <summary>
        /// The item is selected first because MoveSelectedItems moves the outline's current
        /// selection. After inserts at the target's index plus one: a target at index 2 puts the
        /// item at index 3 under the target's parent. BeginInsert makes the item the target's first
        /// child. Each move pushes a state with an empty PDF.Dictionary.
        /// </summary>
        private void OnTreeViewDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            TreeViewDragDropOptions options = DragDropPayloadManager.GetDataFromObject(e.Data, TreeViewDragDropOptions.Key) as TreeViewDragDropOptions;
            if (options == null)
            {
                return;
            }

            // Anything other than Copy means drag-over refused this drop or never accepted it.
            if (options.DropAction != Telerik.Windows.Controls.TreeView.DropAction.Copy)
            {
                return;
            }

            Outline.Item dropTargetParent = null;
            if (options.DropTargetItem.ParentItem != null)
            {
                dropTargetParent = options.DropTargetItem.ParentItem.DataContext as Outline.Item;
            }
            Outline.Item dropTarget = options.DropTargetItem.DataContext as Outline.Item;
            Outline.Item item = options.DragSourceItem.DataContext as Outline.Item;

            Outline.SelectItem(item);
            int index = dropTarget.IndexInParent;
            switch (options.DropPosition)
            {
                case Telerik.Windows.Controls.DropPosition.After:
                    Outline.MoveSelectedItems(dropTargetParent, ++index);
                    Outline.Document.PushState(new PDF.Dictionary());
                    break;
                case Telerik.Windows.Controls.DropPosition.Before:
                    Outline.MoveSelectedItems(dropTargetParent, index);
                    Outline.Document.PushState(new PDF.Dictionary());
                    break;
                case Telerik.Windows.Controls.DropPosition.BeginInsert:
                    Outline.MoveSelectedItems(dropTarget, 0);
                    Outline.Document.PushState(new PDF.Dictionary());
                    break;
            }

            FocusMovedItem(options.DropPosition, options.DropTargetItem, item);
            e.Handled = true;
        }

        /// <summary>
        /// The target is expanded so a newly inserted child gets a container. The lookup then waits
        /// until ApplicationIdle, after the tree has regenerated its containers. It searches the
        /// target, then the target's parent, then the tree root, because the moved item becomes a
        /// child for BeginInsert or a sibling for Before and After, at any depth.
        /// </summary>
        private void FocusMovedItem(Telerik.Windows.Controls.DropPosition dropPosition, RadTreeViewItem dropTargetItem, Outline.Item movedItem)
        {
            if (dropTargetItem != null)
            {
                dropTargetItem.IsExpanded = true;
                Dispatcher.BeginInvoke(
                        new System.Action(() =>
                        {
                            var movedItemContainer = dropTargetItem.ItemContainerGenerator
                                                         .ContainerFromItem(movedItem)
                                                         as RadTreeViewItem
                                                     ?? dropTargetItem.ParentItem?.ItemContainerGenerator
                                                         .ContainerFromItem(movedItem)
                                                         as RadTreeViewItem
                                                     ?? dropTargetItem.ParentTreeView?.ItemContainerGenerator
                                                         .ContainerFromItem(movedItem)
                                                         as RadTreeViewItem;
                            if (movedItemContainer != null)
                            {
                                movedItemContainer.Focus();
                            }
                        }), DispatcherPriority.ApplicationIdle);
            }
        }

        /// <summary>
        /// While the tree is editing, the feedback event is left unhandled; otherwise default
        /// cursors are used.
        /// </summary>
        private void OnTreeViewGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            if (treeView.IsEditing)
            {
                return;
            }
            
            e.UseDefaultCursors = true;
            e.Handled = true;
        }

        /// <summary>
        /// Removes the same four handlers that SubscribeToDragDropEvents adds, so both methods must
        /// be kept in step.
        /// </summary>
        private void UnsubscribeFromDragDropEvents()
        {
            DragDropManager.RemoveDragOverHandler(treeView, this.OnTreeViewDragOver);
            DragDropManager.RemoveDropHandler(treeView, this.OnTreeViewDrop);
            DragDropManager.RemoveGiveFeedbackHandler(treeView, this.OnTreeViewGiveFeedback);
            DragDropManager.RemoveDragInitializeHandler(treeView, this.OnInitDtag);
        }

        /// <summary>
        /// The true argument registers the handlers for events that are already handled as well.
        /// </summary>
        private void SubscribeToDragDropEvents()
        {
            DragDropManager.AddDropHandler(treeView, this.OnTreeViewDrop, true);
            DragDropManager.AddDragOverHandler(treeView, this.OnTreeViewDragOver, true);
            DragDropManager.AddGiveFeedbackHandler(treeView, this.OnTreeViewGiveFeedback, true);
            DragDropManager.AddDragInitializeHandler(treeView, this.OnInitDtag, true);
        }

        /// <summary>
        /// A drag started on an item in edit mode gets no data and no visual, so drag-over finds no
        /// TreeViewDragDropOptions and ignores it. The flag stops the following touch up from being
        /// read as a long press.
        /// </summary>
        private void OnInitDtag(object sender, DragInitializeEventArgs e)
        {
            if ((e.OriginalSource as RadTreeViewItem)?.IsInEditMode ?? false)
            {
                e.Data = null;
                e.DragVisual = null;
                dragInitialized = true;
            }
        }

        /// <summary>
        /// PreviewMouseDown tunnels through every ancestor item, so the press is recorded only by
        /// the item that directly contains the clicked element, and only when it is not being
        /// edited.
        /// </summary>
        private void RadTreeViewItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            RadTreeViewItem item = sender as RadTreeViewItem;
            RadTreeViewItem targetItem = (e.OriginalSource as FrameworkElement)?.ParentOfType<RadTreeViewItem>();

            if (item == targetItem && !item.IsInEditMode)
            {
                _isDoubleClicked = e.ClickCount == 2;
            }
        }

        /// <summary>
        /// The 100 ms delay gives a second press time to set _isDoubleClicked. A lone click runs
        /// the bookmark's actions. The first click of a double click arms _wasDoubleClicked, and
        /// the click after it only disarms it.
        /// </summary>
        private async void treeView_ItemClick(object sender, RadRoutedEventArgs e)
        {
            await Task.Delay(100);

            if (!_isDoubleClicked && !_wasDoubleClicked)
            {
                RadTreeViewItem clickedItem = e.OriginalSource as RadTreeViewItem;
                ExecuteBookamrkActions(clickedItem);
            }
            else if (_wasDoubleClicked)
            {
                _wasDoubleClicked = false;
            }
            else
            {
                _wasDoubleClicked = true;
            }

            _isDoubleClicked = false;
        }

        /// <summary>
        /// Editing needs an editable tree, a view that is not read-only, and the ModifyOutlineItems
        /// permission. StartEditing is raised even when the EldaNix check for "Bookmarks" then
        /// keeps the item out of edit mode.
        /// </summary>
        private void TreeView_ItemDoubleClick(object sender, RadRoutedEventArgs e)
        {
            if (this.treeView.IsEditable && !this.IsReadOnly
                && this.Outline.Document.Permissions.HasFlag(Permissions.ModifyOutlineItems))
            {
                this.NotifyStartEditing();

                if (!EldaNix.Current.FeatureIsLocked("Bookmarks"))
                {
                    RadTreeViewItem selectedItem = e.OriginalSource as RadTreeViewItem;

                    if (selectedItem != null)
                    {
                        selectedItem.IsInEditMode = true;
                    }
                }
            }
        }

        /// <summary>
        /// Records the document's current state through PushState, with an empty PDF.Dictionary as
        /// the argument.
        /// </summary>
        private void PushState(object sender, ExecutedRoutedEventArgs e)
        {
            Outline.Document.PushState(new PDF.Dictionary());
        }

        /// <summary>
        /// A state is pushed only when Outline.IsModified reports a change after the edit.
        /// </summary>
        private void TreeView_Edited(object sender, RadTreeViewItemEditedEventArgs e)
        {
            if (Outline.IsModified)
            {
                Outline.Document.PushState(new PDF.Dictionary());
            }
        }

        private void TreeViewItem_PreviewRightMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            FocusTreeItemOnRightButtonUp(sender, e.OriginalSource);
        }

        /// <summary>
        /// The edit is committed only when focus leaves both the item and its descendants, so
        /// moving into the item's own editor keeps it in edit mode. The event is always marked
        /// handled, which stops it reaching the handlers of ancestor items.
        /// </summary>
        private void TreeViewItem_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            RadTreeViewItem item = sender as RadTreeViewItem;
            if (item != null && item.IsInEditMode && !item.IsFocused
                && !(e.NewFocus is System.Windows.Media.Visual newFocus && item.IsAncestorOf(newFocus)))
            {
                item.CommitEdit();
            }
            e.Handled = true;
        }

        /// <summary>
        /// The context menu's DataContext is the Outline.Item. ContainerFromItemRecursive finds
        /// that item's container at any depth of the tree.
        /// </summary>
        private RadTreeViewItem GetAssociatedTreeItem(object radMenuItem)
        {
            var outlineItem = (radMenuItem as RadMenuItem)?.DataContext as Outline.Item;
            // we keep a separate hierarchy. We need to find our child in the treeView's hierarchy.
            return treeView.ContainerFromItemRecursive(outlineItem);
        }

        private void OnRenameBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            NotifyStartEditing();

            RadTreeViewItem selectedItem = GetAssociatedTreeItem(e.OriginalSource);
            if (selectedItem != null)
            {
                selectedItem.IsInEditMode = true;
            }
        }

        private void OnGoToBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            RadTreeViewItem selectedItem = GetAssociatedTreeItem(e.OriginalSource);
            if (selectedItem != null)
            {
                treeView.SelectedItem = selectedItem;
                ExecuteBookamrkActions(selectedItem);
            }
        }

        private void OnDeleteBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            NotifyStartEditing();

            // The item comes from the command source's DataContext, or from the selected container
            // when the source has none.
            var item = (e.OriginalSource as FrameworkElement).DataContext as Outline.Item ?? treeView.SelectedContainer?.Item as Outline.Item;
            if (item != null)
            {
                // Show dialog to confirm deletion.
                string caption = LocalizersRegistry.Localize("DeleteBookmarkDialogTitle");
                string prompt = string.Format(LocalizersRegistry.Localize("DeleteBookmarkPrompt"), item.Text);
                GaldeTixResult res = GaldeTix.Show(prompt, caption, GaldeTixButton.YesNo);
                // Nothing is deleted unless the answer is Yes.
                if (res != GaldeTixResult.Yes)
                {
                    return;
                }

                // Deletion uses the same select-then-act pattern as the drop handler, followed by
                // pushing a state.
                Outline.SelectItem(item);
                Outline.DeleteSelectedItems();
                Outline.Document.PushState(new PDF.Dictionary());
            }
        }

        /// <summary>
        /// The destination is changed only after the confirmation dialog returns true.
        /// OutlineEditor then works on the item's container in this tree.
        /// </summary>
        private void OnSetDestination(object sender, ExecutedRoutedEventArgs e)
        {
            NotifyStartEditing();

            DestinationConfirmDialog dialog = new DestinationConfirmDialog();
            bool? res = dialog.ShowDialog();

            if (res == true)
            {
                RadTreeViewItem selectedItem = GetAssociatedTreeItem(e.OriginalSource);

                OutlineEditor helper = new OutlineEditor(Outline, treeView);
                helper.ChangeAction(selectedItem);
            }
        }

        /// <summary>
        /// The view model gets the item and the document, and a state is pushed only when the
        /// dialog returns true.
        /// </summary>
        private void OnActions(object sender, ExecutedRoutedEventArgs e)
        {
            NotifyStartEditing();

            Outline.Item item = (Outline.Item)(e.OriginalSource as FrameworkElement).DataContext;
            BookmarkActionsDialog dialog = new BookmarkActionsDialog();
            dialog.DataContext = new BookmarkActionsViewModel(item, Outline.Document);

            bool? res = dialog.ShowDialog();

            if (res == true)
            {
                Outline.Document.PushState(new PDF.Dictionary());
            }
        }

        private void OnInsertSibling(object sender, ExecutedRoutedEventArgs e)
        {
            NotifyStartEditing();

            RadTreeViewItem selectedItem = GetAssociatedTreeItem(e.OriginalSource);
            // ParentItem is the new sibling's parent container; it is null for a top-level
            // bookmark.
            RadTreeViewItem parent = selectedItem.ParentItem;

            OutlineEditor helper = new OutlineEditor(Outline, treeView);
            helper.InsertSibling(parent, selectedItem);
        }

        private void OnInsertChild(object sender, ExecutedRoutedEventArgs e)
        {
            NotifyStartEditing();

            RadTreeViewItem selectedItem = GetAssociatedTreeItem(e.OriginalSource);

            OutlineEditor helper = new OutlineEditor(Outline, treeView);
            // The new child is inserted at index 0, as the first child of the selected item.
            helper.InsertChild(selectedItem, 0);
        }

        /// <summary>
        /// Editing commands are enabled only when the view is not read-only and the document grants
        /// ModifyOutlineItems.
        /// </summary>
        private void CanExeucteEditingCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsReadOnly && this.Outline.Document.Permissions.HasFlag(Permissions.ModifyOutlineItems);
            e.Handled = true;
        }

        /// <summary>
        /// Escape both cancels the tree item's edit and calls Outline.RevertChanges to undo changes
        /// in the outline.
        /// </summary>
        private void CancelEditing(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                RadTreeViewItem item = sender as RadTreeViewItem;
                if (item != null && item.IsInEditMode)
                {
                    item.CancelEdit();
                    Outline.RevertChanges();
                }
            }
        }

        /// <summary>
        /// KeyDown bubbles through ancestor items, so the sender and source check lets only the
        /// focused item run its actions on Enter. Arrow keys are marked handled at every level.
        /// </summary>
        private void ExecuteActionsOnEnter(object sender, KeyEventArgs e)
        {
            RadTreeViewItem tappedItem = e.OriginalSource as RadTreeViewItem;
            RadTreeViewItem currentItem = sender as RadTreeViewItem;

            if (currentItem == tappedItem && e.Key == Key.Enter)
            {
                e.Handled = true;
                ExecuteBookamrkActions(tappedItem);
            }

            e.Handled |= e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up || e.Key == Key.Down;
        }

        /// <summary>
        /// Does nothing when there is no item, the item has no action, or ExecuteAction has no
        /// subscribers. The sequence is built from the document and the item's action and raised
        /// from index 0 up to Count() minus 1.
        /// </summary>
        private void ExecuteBookamrkActions(RadTreeViewItem clickedItem)
        {
            if (clickedItem != null && ((Outline.Item)clickedItem.Item).Action != null)
            {
                if (ExecuteAction != null)
                {
                    ActionSequence sequence = new ActionSequence(Outline.Document, ((Outline.Item)clickedItem.Item).Action);
                    for (int i = 0; i < sequence.Count(); i++)
                    {
                        PDF.Action action = sequence.GetAction(i);
                        ExecuteAction.Invoke(this, new ActionEventArgs(action));
                    }
                }
            }
        }

        private void NotifyStartEditing()
        {
            this.StartEditing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// An open edit is committed before IsEditable changes, so no item is left in edit mode
        /// across the switch.
        /// </summary>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OutlineView view = (OutlineView)d;

            if (view.treeView.IsEditing)
            {
                view.treeView?.SelectedContainer.CommitEdit();
            }

            view.treeView.IsEditable = !view.IsReadOnly;
        }

        private void RadTreeViewItem_PreviewTouchDown(object sender, TouchEventArgs e)
        {
            touchDownTime = DateTime.Now;
        }

        /// <summary>
        /// A press held longer than 0.7 s, for example 0.9 s with no scroll, no cancelled drag and
        /// no edit in progress, focuses the item like a right-button release. Both flags are reset
        /// on every touch up.
        /// </summary>
        private void RadTreeViewItem_PreviewTouchUp(object sender, TouchEventArgs e)
        {
            if ((DateTime.Now - touchDownTime).TotalSeconds > 0.7
                && !scrolling
                && !dragInitialized
                && !((sender as RadTreeViewItem).IsInEditMode))
            {
                FocusTreeItemOnRightButtonUp(sender, e.OriginalSource);
            }

            scrolling = false;
            dragInitialized = false;
        }

        /// <summary>
        /// Focuses the item only when it is the one that directly contains the original source, so
        /// ancestor items receiving the same routed event do nothing.
        /// </summary>
        private void FocusTreeItemOnRightButtonUp(object sender, object originalSource)
        {
            RadTreeViewItem item = sender as RadTreeViewItem;
            RadTreeViewItem targetItem = (originalSource as FrameworkElement)?.ParentOfType<RadTreeViewItem>();

            if (item == targetItem && !item.IsInEditMode)
            {
                targetItem?.Focus();
            }
        }

        /// <summary>
        /// Every scroll change sets the flag; only a touch up clears it.
        /// </summary>
        private void TreeView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            scrolling = true;
        }
    }
}
