/*
 * Shows a PDF outline as a tree of bookmark view models and lets the user run, rename, insert,
 * delete, retarget and drag-reorder its entries. Setting Outline wraps each root item in an
 * OutlineItemViewModel and subscribes to the outline's CollectionChanged, so later changes reach
 * the tree through OutlineCollectionHelper. Editing state lives in lastEditing and oldText:
 * SetEditing or DoStartEditing starts an edit, and the text box keys, lost focus or a switch to
 * read-only end it. Drag and drop depends on event order: PreviewMouseDown records clickItem and
 * origPos, MouseMove starts the drag past the system threshold, DragOver records
 * lastDraggedOverViewModel and its indicator flags, and Drop reads them to call MoveSelectedItems.
 * Deletes, moves and accepted action edits are followed by Document.PushState so they enter the
 * undo chain.
 */
using QuareFen.Wpf.Controls;
using PDF;
using PDFCommon;
using PDFCommon.Bookmarks;
using PDFCommon.Bookmarks.Dialogs;
using PDFCommon.Bookmarks.ViewModels;
using PDFCommon.Dialogs;
using PDFCommon.Utils;
using PDFCommon.ViewModels;
using PDF.Controls.Events;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace PDFEditorApp.Views
{
    using MSApp = MiraLor.EldaNix;
    using Point = System.Windows.Point;
    using Rect = System.Windows.Rect;

    /// <summary>
    /// Interaction logic for OutlineView.xaml
    /// </summary>
    public partial class OutlineView : UserControl
    {
        /// <summary>
        /// Changes go to OnOutlineChanged, which rebuilds the root view models; the default null
        /// leaves the tree without an ItemsSource.
        /// </summary>
        public static readonly DependencyProperty OutlineProperty = DependencyProperty.Register(
            "Outline", typeof(PDF.Outline), typeof(OutlineView), new PropertyMetadata(null, OnOutlineChanged));

        /// <summary>
        /// Defaults to false; turning it on while an item is being edited restores that item's text
        /// through OnIsReadOnlyChanged.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(OutlineView), new PropertyMetadata(false, OnIsReadOnlyChanged));

        /// <summary>
        /// Bit mask tested against Document.EffectivePermissions; command enabling, DoStartEditing
        /// and starting a drag all require this bit to be set.
        /// </summary>
        private const long EditPermissionFlag = 0x8000000L;

        /// <summary>
        /// Set just before and cleared just after the DoDragDrop call, so MouseMove events raised
        /// while a drag is running do not start another one.
        /// </summary>
        bool dragInitialized;
        /// <summary>
        /// One view model per root outline item, in outline order; null when no outline is set,
        /// which is what IsEmpty reports.
        /// </summary>
        ObservableCollection<OutlineItemViewModel> rootItems;

        /// <summary>
        /// The item currently in edit mode, or null; every start and end of an edit goes through
        /// this field, so starting a new edit first takes the previous item out of edit mode.
        /// </summary>
        OutlineItemViewModel lastEditing;
        /// <summary>
        /// Text captured when the current edit began; Escape and the switch to read-only put it
        /// back.
        /// </summary>
        string oldText;
        /// <summary>
        /// TreeViewItem under the pointer at the last mouse down, or null on empty space; it is the
        /// item that DragOver and Drop treat as dragged.
        /// </summary>
        private TreeViewItem clickItem;
        /// <summary>
        /// Item under the pointer in the last DragOver whose between-items indicator may be
        /// showing; Drop reads its indicator flags to pick the target position.
        /// </summary>
        private OutlineItemViewModel lastDraggedOverViewModel;
        /// <summary>
        /// Pointer position relative to the window (GetPosition(null)) at mouse down, compared in
        /// MouseMove with the current position to apply the drag threshold.
        /// </summary>
        private Point origPos;
        /// <summary>
        /// Custom data format that carries the dragged view model's Guid Id, so DragOver accepts
        /// only data packed by this control.
        /// </summary>
        private const string c_dragDataName = "__MS_Outline_Data";

        /// <summary>
        /// Raised once for each action in a bookmark's action sequence, in sequence order, when the
        /// bookmark is activated.
        /// </summary>
        public event EventHandler<ActionEventArgs> ExecuteAction;

        /// <summary>
        /// Raised at the start of the rename, delete, destination, actions and insert commands,
        /// before any dialog opens or the outline changes.
        /// </summary>
        public event EventHandler StartEditing;


        public OutlineView()
        {
            InitializeComponent();
        }

        public PDF.Outline Outline
        {
            get
            {
                return (PDF.Outline)GetValue(OutlineProperty);
            }
            set
            {
                SetValue(OutlineProperty, value);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return (bool)GetValue(IsReadOnlyProperty);
            }
            set
            {
                SetValue(IsReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// True only when no outline is set; an outline with zero items still gets an empty,
        /// non-null collection and so is not empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return treeView.ItemsSource == null;
            }
        }

        public TreeView BookmarksTree { get => treeView; }

        /// <summary>
        /// Unsubscribes from the old outline first so its changes no longer reach this view, then
        /// wraps each root item with a null parent and the SetEditing callback.
        /// </summary>
        private static void OnOutlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OutlineView view = d as OutlineView;
            PDF.Outline newOutline = e.NewValue as PDF.Outline;
            if (e.OldValue is PDF.Outline oldOutline)
            {
                oldOutline.CollectionChanged -= view.OutlineCollectionChanged;
            }

            // Cleared before the rebuild so that setting a null outline leaves the tree with no
            // items.
            view.rootItems = null;
            if (newOutline != null)
            {
                view.rootItems = new ObservableCollection<OutlineItemViewModel>();
                newOutline.CollectionChanged += view.OutlineCollectionChanged;
                foreach (PDF.Outline.Item item in newOutline)
                {
                    var viewmodel = new OutlineItemViewModel(null, item, view.SetEditing);
                    view.rootItems.Add(viewmodel);
                }
            }
            view.treeView.ItemsSource = view.rootItems;
        }

        /// <summary>
        /// Passes null as the parent, matching the null parent given to the root view models,
        /// together with rootItems and the editing callback.
        /// </summary>
        private void OutlineCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OutlineCollectionHelper.HandleChangeEvent(e, null, this.rootItems, this.SetEditing);
        }

        /// <summary>
        /// Adds an undo step only when the outline reports IsModified, so a command that changed
        /// nothing leaves the undo chain alone.
        /// </summary>
        void PushState(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (Outline.IsModified)
            {
                Outline.Document.PushState();
            }
        }



        private void TreeViewItem_PreviewRightMouseButtonUp(object sender, MouseButtonEventArgs e)
        {
            FocusTreeItemOnRightButtonUp(sender, e.OriginalSource);
        }

        /// <summary>
        /// Commands raised from a tree item carry that TreeViewItem as OriginalSource, and its
        /// DataContext is the bookmark view model; any other source yields null.
        /// </summary>
        private OutlineItemViewModel GetAssociatedTreeItem(object menuItem)
        {
            return (menuItem as TreeViewItem)?.DataContext as OutlineItemViewModel;
        }

        /// <summary>
        /// StartEditing is raised even when the source is not a tree item; the old text is captured
        /// so Escape or read-only can restore it.
        /// </summary>
        void OnRenameBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            this.NotifyStartEditing();

            var viewModel = GetAssociatedTreeItem(e.OriginalSource);
            if (viewModel != null)
            {
                viewModel.IsEditing = true;
                oldText = viewModel.Text;
                lastEditing = viewModel;
            }
        }

        void OnGoToBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            var viewModel = GetAssociatedTreeItem(e.OriginalSource);
            if (viewModel != null)
            {
                this.ExecuteBookmarkActions(viewModel);
            }
        }

        /// <summary>
        /// Does nothing outside the PDF editor product; when the command source is not a tree item,
        /// the currently selected bookmark is deleted instead.
        /// </summary>
        void OnDeleteBookmark(object sender, ExecutedRoutedEventArgs e)
        {
            if (!MiraLor.Utils.Products.ProductIdentifier.IsPdfEditor)
            {
                return;
            }
            
            this.NotifyStartEditing();

            var viewModel = GetAssociatedTreeItem(e.OriginalSource);
            if (viewModel == null)
            {
                viewModel = this.BookmarksTree.SelectedItem as OutlineItemViewModel;
            }

            var item = viewModel?.Item;
            if (item != null)
            {
                // The prompt shows the bookmark text through the localized format string; it asks
                // for Yes or No.
                var result = MiraLor.GaldeTix.Show(
                    string.Format(OfficeSuite.Localization.LocalizersRegistry.Localize("DeleteBookmarkPrompt"), item.Text),
                    OfficeSuite.Localization.LocalizersRegistry.Localize("DeleteBookmarkDialogTitle"),
                    MiraLor.GaldeTixButton.YesNo);

                // Any answer other than Yes leaves the outline untouched and pushes no undo state.
                if (result != MiraLor.GaldeTixResult.Yes)
                {
                    return;
                }

                // Deletion works on the outline's selection, so the item is selected first to make
                // it the only target of DeleteSelectedItems.
                Outline.SelectItem(item);
                Outline.DeleteSelectedItems();

                Outline.Document.PushState();
            }
        }

        /// <summary>
        /// ShowDialog returns a nullable bool; GetValueOrDefault turns null into false, so only an
        /// explicit true retargets the bookmark through OutlineEditor.ChangeAction.
        /// </summary>
        void OnSetDestination(object sender, ExecutedRoutedEventArgs e)
        {
            this.NotifyStartEditing();

            var dialog = new DestinationConfirmDialog();
            bool result = dialog.ShowDialog().GetValueOrDefault();

            if (result)
            {
                var viewModel = GetAssociatedTreeItem(e.OriginalSource);
                var outlineEditor = new OutlineEditor(this.Outline);

                outlineEditor.ChangeAction(viewModel);
            }

        }

        /// <summary>
        /// The actions dialog edits the bookmark's actions against the document; an undo step is
        /// pushed only when the dialog returns true.
        /// </summary>
        void OnActions(object sender, ExecutedRoutedEventArgs e)
        {
            this.NotifyStartEditing();

            var viewModel = GetAssociatedTreeItem(e.OriginalSource);
            if (viewModel != null)
            {
                var dialog = new BookmarkActionsDialog()
                {
                    DataContext = new BookmarkActionsViewModel(viewModel.Item, this.Outline.Document)
                };
                bool result = dialog.ShowDialog().GetValueOrDefault();

                if (result)
                {
                    Outline.Document.PushState();
                }
            }

        }

        /// <summary>
        /// Adds a new bookmark under the same parent as the bookmark the command came from, next to
        /// it, through OutlineEditor.
        /// </summary>
        void OnInsertSibling(object sender, ExecutedRoutedEventArgs e)
        {
            this.NotifyStartEditing();

            var viewModel = GetAssociatedTreeItem(e.OriginalSource);
            var outlineEditor = new OutlineEditor(this.Outline);

            outlineEditor.InsertSibling(viewModel.Parent, viewModel);
        }

        /// <summary>
        /// Index 0 makes the new bookmark the first child of the source bookmark.
        /// </summary>
        void OnInsertChild(object sender, ExecutedRoutedEventArgs e)
        {
            this.NotifyStartEditing();

            var viewModel = GetAssociatedTreeItem(e.OriginalSource);
            var outlineEditor = new OutlineEditor(this.Outline);

            outlineEditor.InsertChild(viewModel, 0);
        }

        /// <summary>
        /// Editing commands are enabled only when the view is not read-only, the edit permission
        /// bit is set and the active document has no invalid pages; Handled stops the query from
        /// travelling further.
        /// </summary>
        private void CanExeucteEditingCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !this.IsReadOnly
                           && ((long)this.Outline.Document.EffectivePermissions & EditPermissionFlag) != 0L
                           && !PDFCommon.PDFApplication.ActivePdfDocumentViewModel.HasInvalidPages;

            e.Handled = true;
        }
        
        /// <summary>
        /// Handles F2 (start renaming), Enter (run the bookmark's actions) and the arrow keys. For
        /// F2, the item found from the original source must be the sender, so enclosing items that
        /// also receive the bubbling event do nothing.
        /// </summary>
        private void ExecuteActionsOnEnter(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                TreeViewItem upperTreeItem = TryGetClickedItem(e);

                if (upperTreeItem == null  || upperTreeItem != sender)
                {
                    return;
                }

                OutlineItemViewModel clickedViewModel = upperTreeItem.DataContext as OutlineItemViewModel;
                
                this.DoStartEditing(clickedViewModel);
                e.Handled = true;
            }
            if (e.Key == Key.Enter)
            {
                // Enter is marked handled before the actions run, so the key stops here.
                e.Handled = true;

                TreeViewItem clickedTreeItem = TryGetClickedItem(e);
                ExecuteBookmarkActions(clickedTreeItem.DataContext as OutlineItemViewModel);
                return;
            }

            // Arrow keys are reported as handled; for any other key Handled is set to false here.
            e.Handled = (e.Key == Key.Left) || (e.Key == Key.Right) || (e.Key == Key.Up) || (e.Key == Key.Down);
        }

        /// <summary>
        /// No edit starts when the view is read-only, the permission bit is missing, the
        /// "Bookmarks" feature is locked in MSApp.Current or the document has invalid pages;
        /// otherwise the previous edit is switched off and the new text is captured.
        /// </summary>
        private void DoStartEditing(OutlineItemViewModel itemViewModel)
        {
            if (IsReadOnly
                || (((long)this.Outline.Document.EffectivePermissions & EditPermissionFlag) 
                    != EditPermissionFlag)
                || MSApp.Current.FeatureIsLocked("Bookmarks")
                || PDFCommon.PDFApplication.ActivePdfDocumentViewModel.HasInvalidPages)
            {
                return;
            }
            if (lastEditing != null)
            {
                lastEditing.IsEditing = false;
            }
            itemViewModel.IsEditing = true;
            lastEditing = itemViewModel;
            oldText = itemViewModel.Text;
        }

        /// <summary>
        /// A null item, or one whose DataContext is not a bookmark view model, passes a null view
        /// model on.
        /// </summary>
        private void ExecuteBookmarkActions(TreeViewItem clickedItem)
        {
            OutlineItemViewModel clickedViewModel = clickedItem?.DataContext as OutlineItemViewModel;
            
            ExecuteBookmarkActions(clickedViewModel);
        }

        /// <summary>
        /// Nothing happens when the bookmark has no action or nobody listens to ExecuteAction. The
        /// action is expanded into an ActionSequence over the document; a sequence of three actions
        /// raises ExecuteAction three times, for indices 0, 1 and 2.
        /// </summary>
        private void ExecuteBookmarkActions(OutlineItemViewModel viewModel)
        {
            if (viewModel.Item.Action != null && ExecuteAction != null)
            {
                var action = viewModel.Item.Action;
                var sequence = new ActionSequence(this.Outline.Document, action);

                for (int i = 0; i < sequence.Count(); i++)
                {
                    var a = sequence.GetAction(i);
                    this.ExecuteAction(this, new ActionEventArgs(a));
                }
            }
        }

        private void NotifyStartEditing()
        {
            // The null-conditional call makes a missing subscriber harmless.
            this.StartEditing?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only a switch to read-only during an edit has an effect: the text captured at edit start
        /// is put back and edit mode ends without a call to CommitText.
        /// </summary>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OutlineView view = (OutlineView)d;

            if (view.IsReadOnly && view.lastEditing != null)
            {
                view.lastEditing.IsEditing = false;
                view.lastEditing.Text = view.oldText;
                view.lastEditing = null;
            }
        }


        /// <summary>
        /// The handler runs for each enclosing TreeViewItem as the event bubbles, so only the
        /// nearest TreeViewItem above the original source takes focus, and only when it is the
        /// sender.
        /// </summary>
        private void FocusTreeItemOnRightButtonUp(object sender, object originalSource)
        {
            var senderTreeItem = sender as TreeViewItem;
            var originalSourceElement = originalSource as FrameworkElement;
            var headerTreeItem = originalSource is FrameworkElement ? originalSourceElement.ParentOfType<TreeViewItem>() : null;

            if (senderTreeItem == headerTreeItem)
            {
                if (headerTreeItem != null)
                {
                    headerTreeItem.Focus();
                }
            }
        }

        /// <summary>
        /// Given to every view model as a callback; it ends any earlier edit before marking this
        /// item as editing and saving its text.
        /// </summary>
        public void SetEditing(OutlineItemViewModel viewModel)
        {
            if (lastEditing != null)
            {
                lastEditing.IsEditing = false;
            }
            viewModel.IsEditing = true;
            lastEditing = viewModel;
            oldText = viewModel.Text;
        }

        /// <summary>
        /// A left-button release on an item that is selected runs that item's bookmark actions.
        /// </summary>
        private void TreeViewItem_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                if (sender is TreeViewItem treeViewItem)
                {
                    if (treeViewItem.IsSelected)
                    {
                        ExecuteBookmarkActions(treeViewItem);
                    }
                }
            }
        }

        private void TreeViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var treeItem = TryGetClickedItem(e);

            // Marked handled before the checks, so the double click stops at the first item
            // whatever the outcome.
            e.Handled = true;

            // Editing starts only when the item under the pointer is the sender, so enclosing
            // items on the event route ignore it.
            if (treeItem == null || treeItem != sender)
            {
                return;
            }

            var viewModel = (sender as TreeViewItem).DataContext as OutlineItemViewModel;

            this.DoStartEditing(viewModel);
        }


        /// <summary>
        /// Walks up the visual tree from the original source and stops at the first TreeViewItem or
        /// ToggleButton; reaching a ToggleButton first returns null, so clicks on a toggle neither
        /// edit nor run actions.
        /// </summary>
        private TreeViewItem TryGetClickedItem(System.Windows.Input.InputEventArgs e)
        {
            DependencyObject dep = e.OriginalSource as DependencyObject;

            while (dep != null && !(dep is TreeViewItem) && !(dep is System.Windows.Controls.Primitives.ToggleButton))
            {
                dep = System.Windows.Media.VisualTreeHelper.GetParent(dep);
            }
            return dep as TreeViewItem;
        }

        /// <summary>
        /// Escape writes back the old text and Enter keeps the typed text; both commit, reselect
        /// the item and end the edit. lastEditing is cleared before focus moves to the tree, so the
        /// LostKeyboardFocus that follows finds null and does not commit a second time.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Committing the restored text writes the original title back to the bookmark.
                lastEditing.Text = oldText;
                lastEditing.CommitText();
                lastEditing.IsSelected = true;
                lastEditing.IsEditing = false;
                lastEditing = null;
                // give the focus back to the tree
                this.treeView.Focus();
                e.Handled = true;
            }
            if (e.Key == Key.Enter)
            {
                lastEditing.CommitText();
                lastEditing.IsEditing = false;
                lastEditing.IsSelected = true;
                lastEditing = null;
                // give the focus back to the tree
                this.treeView.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Leaving the text box any other way keeps and commits the typed text; it does nothing
        /// when a key handler has already ended the edit.
        /// </summary>
        private void TextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (lastEditing != null)
            {
                lastEditing.CommitText();
                lastEditing.IsEditing = false;
                lastEditing = null;
            }
        }


        /// <summary>
        /// A drag needs the permission bit, no invalid pages, the left button held, no drag already
        /// running, a selection, a recorded clickItem and no Ctrl or Shift key held.
        /// </summary>
        private void treeView_MouseMove(object sender, MouseEventArgs e)
        {
            if (((long)this.Outline.Document.EffectivePermissions & EditPermissionFlag) == 0L
                || PDFCommon.PDFApplication.ActivePdfDocumentViewModel.HasInvalidPages)
            {
                return;
            }
            if (e.LeftButton == MouseButtonState.Pressed && !dragInitialized)
            {
                if (treeView.SelectedItem != null && clickItem != null)
                {
                    if (!(Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)
                        || Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)))
                    {
                        Point curPos = e.GetPosition(null);
                        // The drag starts only once the pointer leaves the system minimum drag box
                        // around origPos; if both minimums are 4, moving 3 right and 2 down does
                        // nothing, while moving 5 right starts it.
                        if (Math.Abs(curPos.Y - origPos.Y) <= SystemParameters.MinimumVerticalDragDistance
                            && Math.Abs(curPos.X - origPos.X) <= SystemParameters.MinimumHorizontalDragDistance)
                        {
                            return;
                        }

                        // The item under the pointer now supplies the drag image from its header
                        // and the Id placed in the data object.
                        TreeViewItem parentItem = (e.OriginalSource as DependencyObject).FindParent<TreeViewItem>(false);
                        if (parentItem == null)
                        {
                            return;
                        }

                        var bitmap = MiraLor.Utils.DragAndDropManager.ConvertUIElementToImage(GetItemHeader(parentItem));
                        var viewModel = parentItem.DataContext as OutlineItemViewModel;
                        DataObject myDataObject = new DataObject(c_dragDataName, viewModel.Id);

                        dragInitialized = true;
                        MiraLor.Utils.DragAndDropManager.DoDragDrop(treeView, myDataObject, DragDropEffects.Move, bitmap);
                        dragInitialized = false;
                        // Hides any between-items line left from the last DragOver once the drag
                        // is over.
                        ResetDragIndicator();
                    }
                }
            }
        }

        /// <summary>
        /// Takes the Grid inside the Grid at the top of the item's visual tree and returns it only
        /// when it is named "HeaderRow"; any other template shape gives null.
        /// </summary>
        private static FrameworkElement GetItemHeader(TreeViewItem tvi)
        {
            Grid mainGrid = tvi.GetVisualChild<Grid>().GetVisualChild<Grid>();
            if (mainGrid.Name == "HeaderRow")
                return mainGrid;

            return null;
        }

        /// <summary>
        /// Clears the previous indicator and sets the effect to None first, so every early exit
        /// refuses the drop. Only a Guid payload is accepted, and hovering over the dragged item
        /// itself is refused; the dragged view model comes from clickItem.
        /// </summary>
        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            ResetDragIndicator();

            DataObject objData = e.Data as DataObject;
            e.Effects = DragDropEffects.None;

            var draggedData = objData.GetData(c_dragDataName);
            if (draggedData != null && draggedData is Guid)
            {
                Guid id = (Guid)draggedData;
                FrameworkElement element = e.OriginalSource as FrameworkElement;
                TreeViewItem enteredTreeItem = element.FindParent<TreeViewItem>(false);

                if (enteredTreeItem != null)
                {
                    if (enteredTreeItem.DataContext is OutlineItemViewModel enteredVievModel)
                    {
                        if (!enteredVievModel.Id.Equals(id))
                        {

                            Point mouseWithinItem = e.GetPosition(enteredTreeItem);
                            lastDraggedOverViewModel = enteredVievModel;
                            var dataContext = clickItem.DataContext as OutlineItemViewModel;

                            HandleDragOver(enteredTreeItem, enteredVievModel, dataContext, mouseWithinItem, e);
                        }
                    }
                }

            }

        }

        /// <summary>
        /// Hides the line on the remembered item and forgets it, so at most one item shows an
        /// indicator.
        /// </summary>
        private void ResetDragIndicator()
        {
            if (lastDraggedOverViewModel != null)
            {
                lastDraggedOverViewModel.IsDragBetweenIndicatorVisible = false;
                lastDraggedOverViewModel = null;
            }
        }

        /// <summary>
        /// Chooses Move or None for the hovered item: the top or bottom third of its header means
        /// dropping between items, the middle means dropping into it as first child.
        /// </summary>
        private void HandleDragOver(TreeViewItem enteredItem, OutlineItemViewModel enteredViewModel, OutlineItemViewModel draggedViewModel,  Point mousePointWithinItem, DragEventArgs e)
        {
            // We don't want to move an item into one of its descandants
            var currAncestor = enteredViewModel.Parent;
            while (currAncestor != null)
            {
                if (currAncestor == draggedViewModel)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }
                currAncestor = currAncestor.Parent;
            }

            var headerElem = GetItemHeader(enteredItem);

            // Header bounds are taken in this control's coordinates, but the third tests use only
            // their Height against the pointer Y measured within the item.
            Rect headerBounds = headerElem.TransformToVisual(this).TransformBounds(LayoutInformation.GetLayoutSlot(headerElem));
            bool topThird = IsTopThird(mousePointWithinItem.Y, headerBounds);
            bool bottomThird = IsBottomThird(mousePointWithinItem.Y, headerBounds);
            if (topThird || bottomThird)
            {
                enteredViewModel.IsDragBetweenIndicatorVisible = true;
                enteredViewModel.IsDragIndicatorTop = topThird;
            }

            // Dropping onto the item itself: an item that is already the first child of the entered item stays where it is.
            if (!enteredViewModel.IsDragBetweenIndicatorVisible)
            {
                if (enteredViewModel.Item == draggedViewModel.Parent?.Item
                              && draggedViewModel.Item.IndexInParent == 0)
                {
                    e.Effects = DragDropEffects.None;
                    return;
                }
            }

            // For siblings, the target index is computed as if the dragged item were already
            // removed. Dragged at index 2: bottom of index 1 gives 2, no move; top of index 3
            // gives 3, reduced to 2, no move; bottom of index 3 gives 4, reduced to 3, Move.
            if (enteredViewModel.IsDragBetweenIndicatorVisible)
            {
                if(enteredViewModel.Parent?.Item == draggedViewModel.Parent?.Item)
                {
                    var index = enteredViewModel.Item.IndexInParent;
                    if(enteredViewModel.IsDragIndicatorTop == false)
                    {
                        index++;
                    }
                    if(index > draggedViewModel.Item.IndexInParent)
                    {
                        index--;
                    }
                    if(draggedViewModel.Item.IndexInParent != index)
                    {
                        e.Effects = DragDropEffects.Move;
                        return;
                    }

                    e.Effects = DragDropEffects.None;
                    return;
                }
            }

            // Reached for the middle zone and for between-items drops under a different parent.
            e.Effects = DragDropEffects.Move;
        }

        /// <summary>
        /// With a header height of 30, y below 10 is the top third, y above 20 is the bottom third,
        /// and 10 to 20 is neither.
        /// </summary>
        private bool IsTopThird(double y, Rect rectOfEnteredItem)
        {
            double height = rectOfEnteredItem.Height / 3;
            return y < height;
        }

        private bool IsBottomThird(double y, Rect rectOfEnteredItem)
        {
            double height = rectOfEnteredItem.Height * 2 / 3;
            return y > height;
        }

        /// <summary>
        /// Moves the clickItem bookmark relative to the last hovered item: into it at index 0, or
        /// under its parent before or after it; a root target passes a null parent.
        /// </summary>
        private void treeView_Drop(object sender, DragEventArgs e)
        {
            OutlineItemViewModel selectedItem = (OutlineItemViewModel)clickItem?.DataContext;

            if (lastDraggedOverViewModel != null && selectedItem != null)
            {
                try
                {
                    Outline.SelectItem(selectedItem.Item);
                    if (lastDraggedOverViewModel.IsDragBetweenIndicatorVisible == false)
                    {
                        // The middle zone makes the dragged bookmark the first child of the
                        // target.
                        Outline.MoveSelectedItems(lastDraggedOverViewModel.Item, 0);

                        Outline.Document.PushState(); // the move is completed, push it to undo chain
                    }
                    else
                    {
                        if (lastDraggedOverViewModel.IsDragIndicatorTop)
                        {
                            var parent = lastDraggedOverViewModel.Parent?.Item;
                            var indexInParent = lastDraggedOverViewModel.Item.IndexInParent;
                            // Top indicator: the bookmark takes the target's index, so a target at
                            // index 3 gives position 3.
                            Outline.MoveSelectedItems(parent, indexInParent);

                            Outline.Document.PushState();
                        }
                        else
                        {
                            var parent = lastDraggedOverViewModel.Parent?.Item;
                            var indexInParent = lastDraggedOverViewModel.Item.IndexInParent;
                            // Bottom indicator: a target at index 3 gives position 4.
                            Outline.MoveSelectedItems(parent, indexInParent +1);

                            Outline.Document.PushState();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed move is reported through HandleError and no undo state is pushed;
                    // the exception does not leave the handler.
                    PDFCommon.PDFApplication.HandleError(ex, true);
                }

                e.Handled = true;
            }
            e.Handled = true;
        }

        #region Drag'n'drop in bookmarks


        private void treeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Runs for every mouse button and records the item under the pointer (null on empty
            // space) and the window-relative position used by the drag threshold.
            TreeViewItem treeItem = (e.OriginalSource as DependencyObject).FindParent<TreeViewItem>(false);
            clickItem = treeItem;
            origPos = e.GetPosition(null);
        }

        /// <summary>
        /// Used for cancel dragging action by pressing escape(the action before was that when you press escape node will be added to the treeview)
        /// </summary>
        private void treeView_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Escape cancels the drag; clearing clickItem also keeps MouseMove from starting a new
            // drag until the next mouse down.
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                this.clickItem = null;
            }
        }
        #endregion
    }
}
