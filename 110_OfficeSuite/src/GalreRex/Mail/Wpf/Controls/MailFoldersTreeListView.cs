/*
 * Shows mail folders in a Telerik tree list and supports inline folder creation and renaming,
 * keyboard and double-click expansion, and dragging folders or mail messages onto folders. The
 * control does not save anything itself: committed edits and valid drops become the events
 * NewItemCreated, ItemRenamed, ItemMoved and DataDropped. The only tree changes it makes are
 * adding and removing the temporary child rows used for naming. Several fields connect the drag
 * handlers: DragEnter, DragLeave and OnDrop set dragLeft, dragKeyStates, lastRowDraggedOver and
 * draggedMessages. These are read later by the throttled auto-expand subscription and by the Move
 * and Copy commands of the right-drag menu. Creating a folder runs in order: a placeholder child
 * with Id 0 is added, scrolled into view and put into edit mode, then CellValidating screens the
 * name and CellEditEnded reports it and removes the placeholder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.ServiceLocation;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Wpf.Behaviors;
using GalreRex.Mail.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Events;
using GalreRex.Mail.Wpf.ViewModels;
using System.Reactive.Linq;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeListView;
using Telerik.Windows.DragDrop;
using GalreRex.Framework;
using MiraLor.Localization;

namespace GalreRex.Mail.Wpf.Controls
{
    /// <summary>
    /// Folder tree control that turns edits and drops into events for its host, built on the
    /// Telerik tree list.
    /// </summary>
    public class MailFoldersTreeListView : RadTreeListView
    {
        /// <summary>
        /// Raised after a placeholder row (Id 0) commits a name. It carries the parent and the
        /// typed name, and the placeholder is then removed from the parent.
        /// </summary>
        public event EventHandler<TreeViewItemCreatedEventArgs> NewItemCreated;
        /// <summary>
        /// Raised after an existing folder commits a different name. The item is removed from its
        /// parent's Items just before this is raised.
        /// </summary>
        public event EventHandler<TreeViewDataItemEventArgs> ItemRenamed;
        /// <summary>
        /// Raised when a folder is dropped on a valid target folder that has no child with the same
        /// Name.
        /// </summary>
        public event EventHandler<TreeViewDataItemMovedEventArgs> ItemMoved;
        /// <summary>
        /// Raised for message drops. A left-button drop raises it at once; a right-button drop
        /// raises it only after the user picks Move or Copy in the right-drag menu.
        /// </summary>
        public event EventHandler<DataItemsDroppedEventArgs> DataDropped;

        /// <summary>
        /// True once the pointer has left a row, the drop has happened, or the drag entered a spot
        /// that is not a row. The throttled auto-expand only expands a row while this is false.
        /// </summary>
        private bool dragLeft;
        /// <summary>
        /// Key states captured on DragEnter. OnDrop compares them with RightMouseButton to choose
        /// between the menu and a direct drop.
        /// </summary>
        private DragDropKeyStates dragKeyStates;
        /// <summary>
        /// Messages kept between a right-button drop and the user's menu choice. OnMove and OnCopy
        /// read them from here.
        /// </summary>
        private IList draggedMessages;

        /// <summary>
        /// Holds the throttled DragEnter subscription created in the constructor.
        /// </summary>
        private CompositeDisposable dragDelayDisposable = new CompositeDisposable();

        private IGlobalCommands globalCommands;

        /// <summary>
        /// MailFoldersTreeListView class default constructor
        /// </summary>
        public MailFoldersTreeListView()
        {
            // Editing lifecycle: validation rejects blank or invalid names, and edit end turns the
            // result into NewItemCreated or ItemRenamed events.
            CellValidating += MailFoldersTreeListView_CellValidating;
            CellValidated += MailFoldersTreeListView_CellValidated;
            CellEditEnded += MailFoldersTreeListView_CellEditEnded;
            DataLoaded += MailFoldersTreeListView_DataLoaded;

            RequestBringIntoView += MailFoldersTreeListView_RequestBringIntoView;

            DragEnter += MailFoldersTreeListView_DragEnter;
            DragLeave += MailFoldersTreeListView_DragLeave;
            PreparedCellForEdit += OnPreparedCellForEdit;

            KeyDown += OnKeyDown;

            // Registered with handledEventsToo set to true, so focus arriving on a cell is seen
            // even when an inner element has already marked the event handled.
            this.AddHandler(GotFocusEvent, new RoutedEventHandler(this.TreeViewItemGotFocus), true);

            LostKeyboardFocus += MailFoldersTreeListView_LostKeyboardFocus;
            SelectionChanged += MailFoldersTreeListView_SelectionChanged;
            ContextMenuOpening += MailFoldersTreeListView_ContextMenuOpening;
            Loaded += MailFoldersTreeListView_Loaded;

            dragOverExpandCancellationToken = new CancellationTokenSource();

            MouseDoubleClick += MailFoldersTreeListView_MouseDoubleClick;

            // Throttle emits only after 1000 ms pass with no further DragEnter. For example,
            // entering row A and then row B 300 ms later restarts the timer, so only B can expand,
            // 1000 ms after the last enter. ObserveOnDispatcher makes the expansion run on the UI
            // thread.
            dragDelayDisposable.Add(Observable.FromEventPattern<System.Windows.DragEventHandler, System.Windows.DragEventArgs>(
                h => DragEnter += h,
                h => DragEnter -= h)
                .Throttle(TimeSpan.FromMilliseconds(DragDelayToExpandTimeMs))
                .ObserveOnDispatcher()
                .Subscribe(evnt =>
                {
                    // Skips the expansion if the drag has since left the row, dropped, or entered
                    // an area outside any row.
                    if (dragLeft == false)
                    {
                        // OriginalSource may be the row itself or an element inside it, so the
                        // code falls back to walking up to the enclosing row.
                        var row = evnt.EventArgs.OriginalSource as TreeListViewRow ??
                        (evnt.EventArgs.OriginalSource as FrameworkElement).ParentOfType<TreeListViewRow>();

                        if (row != null)
                        {
                            row.IsExpanded = true;
                        }
                    }                  
                }));

            // The drag handlers are added with handledEventsToo set to true, so they still run
            // when child elements handle the routed drag events. The feedback handler is added
            // without it.
            DragDropManager.AddDragInitializeHandler(this, OnDragInitialize, true);
            DragDropManager.AddDropHandler(this, OnDrop, true);
            DragDropManager.AddDragDropCompletedHandler(this, OnDragDropCompleted, true);
            DragDropManager.AddDragOverHandler(this, OnDragOver, true);
            DragDropManager.AddGiveFeedbackHandler(this, OnGiveFeedBack);

            // The commands are stored in dependency properties so markup, such as the right-drag
            // menu, can bind to them.
            MoveCommand = new RelayCommand<TreeViewItemViewModelBase>(OnMove);
            CopyCommand = new RelayCommand<TreeViewItemViewModelBase>(OnCopy);
            RightDragPopupClosedCommand = new RelayCommand(OnRightDragClosed);

            KeyboardCommandProvider = new MailFoldersTreeListViewKeyboardCommandProvider(this);
        }

        private void OnPreparedCellForEdit(object sender, GridViewPreparingCellForEditEventArgs e)
        {
            var textBox = e.EditingElement as TextBox;
            if (textBox != null) 
            {
                textBox.ContextMenu = null;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // Numpad plus expands the selected item and numpad minus collapses it. Nothing happens
            // when no item is selected.
            if (SelectedItem != null)
            {
                if (keyEventArgs.Key == Key.Add)
                    ExpandHierarchyItem(SelectedItem);
                if (keyEventArgs.Key == Key.Subtract)
                    CollapseHierarchyItem(SelectedItem);
            }
        }


        private void TreeViewItemGotFocus(object sender, RoutedEventArgs e) 
        {
            // Focus moves the selection only to cells whose data item has a nonzero Id. A
            // placeholder folder (Id 0) does not become selected while it is being named.
            if (e.OriginalSource is GridViewCell cell)
            {
                var dataItem = cell.DataContext as ITreeViewDataItem;
                if (dataItem != null && dataItem.Id != 0)
                {
                    SelectedItem = cell.DataContext;
                }
            }
        }

        /// <summary>
        /// Walks up the visual parent chain recursively and returns the nearest ancestor of type T,
        /// not counting child itself. Returns null when the root is reached without a match.
        /// </summary>
        public T FindParent<T>(DependencyObject child)
            where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if(parentObject == null)
            {
                return null;
            }

            if(parentObject is T)
            {
                return parentObject as T;
            }

            return FindParent<T>(parentObject);
        }

        private void MailFoldersTreeListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click that lands inside the expander toggle button is left to the button
            // itself; any other double-click flips the row's expansion.
            if (FindParent<GridViewToggleButton>(e.OriginalSource as DependencyObject) == null)
            {
                // Uses SelectedItem if it is itself a row; otherwise uses the row that encloses
                // the clicked element.
                var row = SelectedItem as TreeListViewRow ??
            (e.OriginalSource as FrameworkElement).ParentOfType<TreeListViewRow>();

                if (row != null)
                {
                    row.IsExpanded = !row.IsExpanded;
                }
            }
        }

        private void OnRightDragClosed()
        {
            // Clears the drag highlight on the last row entered during the drag once the
            // right-drag menu closes. DragEnter records that row.
            VisualStateManager.GoToState(lastRowDraggedOver, "NotDragOver", true);
        }

        private TreeListViewRow lastRowDraggedOver;

        #region MoveCommand

        public RelayCommand<TreeViewItemViewModelBase> MoveCommand
        {
            get { return (RelayCommand<TreeViewItemViewModelBase>)GetValue(MoveCommandProperty); }
            set { SetValue(MoveCommandProperty, value); }
        }

        public RelayCommand<TreeViewItemViewModelBase> CopyCommand
        {
            get { return (RelayCommand<TreeViewItemViewModelBase>)GetValue(CopyCommandProperty); }
            set { SetValue(CopyCommandProperty, value); }
        }

        public RelayCommand RightDragPopupClosedCommand
        {
            get { return (RelayCommand)GetValue(RightDragPopupClosedCommandProperty); }
            set { SetValue(RightDragPopupClosedCommandProperty, value); }
        }

        public static readonly DependencyProperty MoveCommandProperty = DependencyProperty.Register("MoveCommandProperty", typeof(RelayCommand<TreeViewItemViewModelBase>), typeof(MailFoldersTreeListView), new PropertyMetadata(null));

        public static readonly DependencyProperty CopyCommandProperty = DependencyProperty.Register("CopyCommandProperty", typeof(RelayCommand<TreeViewItemViewModelBase>), typeof(MailFoldersTreeListView), new PropertyMetadata(null));

        public static readonly DependencyProperty RightDragPopupClosedCommandProperty = DependencyProperty.Register("RightDragPopupClosedCommand", typeof(RelayCommand), typeof(MailFoldersTreeListView), new PropertyMetadata(null));

        /// <summary>
        /// Copy choice from the right-drag menu: reports the stored messages with IsCopy set,
        /// targeting the folder passed by the menu binding.
        /// </summary>
        void OnCopy(TreeViewItemViewModelBase model)
        {
            DataDropped?.Invoke(this, new DataItemsDroppedEventArgs
            {
                Items = draggedMessages,
                DropTarget = model,
                IsCopy = true
            });
        }

        /// <summary>
        /// Move choice from the right-drag menu: the same report as OnCopy, but IsCopy is left at
        /// its default.
        /// </summary>
        void OnMove(TreeViewItemViewModelBase model)
        {
            DataDropped?.Invoke(this, new DataItemsDroppedEventArgs
            {
                Items = draggedMessages,
                DropTarget = model
            });
        }

        /// <summary>
        /// Menu that OnDrop opens at the drop point for right-button message drops. OnDrop sets its
        /// PlacementTarget to the destination row before opening it.
        /// </summary>
        public RadContextMenu RightDragContextMenu
        {
            get { return (RadContextMenu)GetValue(RightDragContextMenuProperty); }
            set { SetValue(RightDragContextMenuProperty, value); }
        }

        public static readonly DependencyProperty RightDragContextMenuProperty = DependencyProperty.Register("RightDragContextMenu", typeof(RadContextMenu), typeof(MailFoldersTreeListView), new PropertyMetadata(null));

        #endregion

        protected RelayCommand<TreeListViewRow> AddNewFolderCommand { get; set; }
        protected RelayCommand<TreeListViewRow> FolderRenameCommand { get; set; }

        private void MailFoldersTreeListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, for example when the control is reloaded. This guard
            // creates and registers the two commands only the first time.
            if (AddNewFolderCommand != null)
            {
                return;
            }

            AddNewFolderCommand = new RelayCommand<TreeListViewRow>(OnAddNewFolderExecuted, OnCanAddNewFolderExecuted);
            // Registers the commands with the hosting window's NewFolder and RenameFolder
            // commands, so window-level menus and shortcuts reach this control.
            CurrentWindowCommands.NewFolder.RegisterCommand(AddNewFolderCommand);

            FolderRenameCommand = new RelayCommand<TreeListViewRow>(OnFolderRenameExecuted, OnCanFolderRenameExecuted);
            CurrentWindowCommands.RenameFolder.RegisterCommand(FolderRenameCommand);
        }
        /// <summary>
        /// Renaming is allowed only when the row's data item is an ITreeViewDataItem whose
        /// IsEditable is true. A null row gives false.
        /// </summary>
        private bool OnCanFolderRenameExecuted(TreeListViewRow treeListViewRow)
        {
            var result = false;
            var dataItem = treeListViewRow?.DataContext as ITreeViewDataItem;
            if (dataItem != null)
            {
                result = dataItem.IsEditable;
            }
            return result;
        }

        private void OnFolderRenameExecuted(TreeListViewRow treeListViewRow)
        {
            StartEditing(treeListViewRow);
        }

        private void MailFoldersTreeListView_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            // CanAddNewFolder depends on whether the context menu is open and on the selection, so
            // its state is refreshed before the menu opens and whenever the selection changes.
            AddNewFolderCommand?.RaiseCanExecuteChanged();

        }

        private void MailFoldersTreeListView_SelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            AddNewFolderCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Resolves the command set attached to the hosting window through WindowCommandsBehavior.
        /// Returns null when the control is not inside a window.
        /// </summary>
        public IMainWindowCommands CurrentWindowCommands => Window.GetWindow(this) is Window
        ? WindowCommandsBehavior<IMainWindowCommands>.GetCommands(Window.GetWindow(this))
        : null;

        /// <summary>
        /// Picks the parent folder in this order: the explicit row, then the context menu's
        /// placement row if the menu is open, otherwise the selected item. Returns true only if
        /// that item can have children.
        /// </summary>
        private bool OnCanAddNewFolderExecuted(TreeListViewRow row)
        {
            ITreeViewDataItem dataItem = null;
            if (row == null)
            {
                // if the call is from the context menu
                if (ContextMenu != null && ContextMenu.IsOpen)
                {
                    row = ContextMenu.PlacementTarget as TreeListViewRow;
                    dataItem = row?.DataContext as ITreeViewDataItem;
                }
                else
                {
                    // non context menu call should use selected folder as parent
                    dataItem = SelectedItem as ITreeViewDataItem;
                }
            }
            else
            {
                dataItem = row.DataContext as ITreeViewDataItem;
            }
            return dataItem != null && dataItem.CanHaveChildren;
        }

        /// <summary>
        /// Resolves the parent the same way as the CanExecute check, then adds a placeholder child
        /// under it and starts editing its name.
        /// </summary>
        private void OnAddNewFolderExecuted(TreeListViewRow row)
        {
            ITreeViewDataItem dataItem = null;
            if (row == null)
            {
                // if the call is from the context menu
                if (ContextMenu != null && ContextMenu.IsOpen)
                {
                    row = ContextMenu.PlacementTarget as TreeListViewRow;
                    dataItem = row.DataContext as ITreeViewDataItem;
                }
                else
                {
                    // non context menu call should use selected folder as parent
                    dataItem = SelectedItem as ITreeViewDataItem;
                    // Finds the row for the selected item. If that row is not currently realized
                    // this gives null and no folder is added.
                    row = GetRowForItem(dataItem) as TreeListViewRow;
                }
            }
            else
            {
                dataItem = row.DataContext as ITreeViewDataItem;
            }
            if (row != null && dataItem != null)
            {
                // The parent must be a TreeViewItemViewModelBase so the placeholder can be added
                // to its Items collection.
                if (row.DataContext is TreeViewItemViewModelBase parentDataItem)
                {
                    // Expands the parent first so a row can be generated for the new child.
                    row.IsExpanded = true;

                    // CellEditEnded and CellValidating later treat this item as new while its Id
                    // is 0 (IsNewItem).
                    var newlyAddedDataItem = new TreeViewItemViewModel(parentDataItem);
                    parentDataItem.Items.Add(newlyAddedDataItem);
                    // Waits until the new item has been scrolled into view, then puts its row into
                    // edit mode. The name the user types then passes through CellValidating and
                    // CellEditEnded.
                    ScrollIntoViewAsync(newlyAddedDataItem, fe =>
                    {
                        if (ItemContainerGenerator.ContainerFromItem(newlyAddedDataItem) is TreeListViewRow rowItem)
                        {
                            StartEditing(rowItem);
                        }
                    });
                }
            }
        }

        public IGlobalCommands GlobalCommands
        {
            get
            {
                return globalCommands;
            }

            set
            {
                globalCommands = value;
            }
        }

        /// <summary>
        /// When keyboard focus leaves for somewhere outside any RadTreeListView, the pending cell
        /// edit is committed, or canceled if the commit fails. Focus moving to the context menu of
        /// a TextBox inside a RadTreeListView (the cell editor's own menu) is treated as staying
        /// inside, so editing continues.
        /// </summary>
        private void MailFoldersTreeListView_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var depObject = e.NewFocus as DependencyObject;
            bool IsContextMenuOpened = false;

            if (depObject is ContextMenu)
            {
                ContextMenu cm = depObject as ContextMenu;

                // The exact type comparison matches only TextBox itself, not subclasses of it.
                if (cm.PlacementTarget.GetType() == typeof(TextBox))
                {
                    TextBox tb = cm.PlacementTarget as TextBox;

                    if (tb != null)
                    {
                        var parentTreeListView = tb.ParentOfType<RadTreeListView>();

                        if (parentTreeListView != null)
                        {
                            IsContextMenuOpened = true;
                        }
                    }
                }
            }

            // Finds the nearest RadTreeListView ancestor of the element that gained focus, or null
            // when there is no such element.
            var p = depObject != null ? depObject.ParentOfType<RadTreeListView>() : null;

            if (p == null && !(depObject is RadTreeListView) && !IsContextMenuOpened)
            {
                // RADGRIDVIEW: this prevents cell edit mode to be exited when menu item of context menu is clicked
                if (!CommitEdit())
                {
                    CancelEdit();
                }
            }
        }

        private void MailFoldersTreeListView_DragLeave(object sender, System.Windows.DragEventArgs e)
        {
            // Marks the drag as gone so a pending throttled expansion is skipped, and removes the
            // highlight from the row being left.
            dragLeft = true;
            var row = e.OriginalSource as TreeListViewRow ??
                (e.OriginalSource as FrameworkElement).ParentOfType<TreeListViewRow>();
            if (row != null)
            {
                VisualStateManager.GoToState(row, "NotDragOver", true);
            }
        }

        /// <summary>
        /// Records the key states and highlights the row being entered. If the pointer is not over
        /// a row, dragLeft is set back to true so the throttled expansion does nothing.
        /// </summary>
        private void MailFoldersTreeListView_DragEnter(object sender, System.Windows.DragEventArgs e)
        {
            var row = e.OriginalSource as TreeListViewRow ??
                (e.OriginalSource as FrameworkElement).ParentOfType<TreeListViewRow>();
            dragLeft = false;
            dragKeyStates = e.KeyStates;

            if (row != null)
            {
                // Remembered so OnRightDragClosed can clear this row's highlight after the menu
                // closes.
                if (lastRowDraggedOver != row)
                    lastRowDraggedOver = row;

                VisualStateManager.GoToState(row, "DragOver", true);
                return;
            }
            dragLeft = true;
        }

        CancellationTokenSource dragOverExpandCancellationToken;

        /// <summary>
        /// How long, in ms, a drag must rest on a row before the row expands automatically.
        /// </summary>
        const int DragDelayToExpandTimeMs = 1000;

        /// <summary>
        /// When the request comes from the grid's scroll viewer, the horizontal offset is set again
        /// to its current value.
        /// </summary>
        private void MailFoldersTreeListView_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            if (e.OriginalSource is GridViewScrollViewer)
            {
                var scrollViewer = (e.OriginalSource as GridViewScrollViewer);
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset);
            }
        }

        /// <summary>
        /// Always shows the arrow cursor during drags over this control. Marking the event handled
        /// stops the default cursor feedback.
        /// </summary>
        private void OnGiveFeedBack(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            e.SetCursor(Cursors.Arrow);
            e.Handled = true;
        }

        /// <summary>
        /// Resolved from the service locator on every access.
        /// </summary>
        private ILocalization Localization => ServiceLocator.Current.GetInstance<ILocalization>();

        /// <summary>
        /// Reads the payload under the folder format and the message format. The message format is
        /// read twice, once as a list for several messages and once as a raw object for a single
        /// message. The effect is Move only when the pointer is over a row that IsValidDropTarget
        /// accepts; otherwise it is None. The event is marked handled only for recognized payloads.
        /// </summary>
        private void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            var folderDropData = DragDropPayloadManager.GetDataFromObject(e.Data, "FolderDragData") as TreeViewItemViewModelBase;
            var mailDropData = DragDropPayloadManager.GetDataFromObject(e.Data, "GongSolutions.Wpf.DragDrop") as IList;
            var mailMessage = DragDropPayloadManager.GetDataFromObject(e.Data, "GongSolutions.Wpf.DragDrop");

            var effects = DragDropEffects.None;

            if (folderDropData != null || mailMessage != null || mailDropData != null)
            {
                var row = e.OriginalSource as TreeListViewRow ??
                (e.OriginalSource as FrameworkElement).ParentOfType<TreeListViewRow>();

                if (row != null)
                {     

                    var item = row.Item as TreeViewItemViewModelBase;

                    // Picks the source in this order: folder, then message list, then single
                    // message. A list payload is also non-null as a raw object, so the list wins
                    // whenever one is present.
                    var sourceItem = folderDropData ?? mailDropData ?? mailMessage;
                    var validDrop = IsValidDropTarget(sourceItem, item);
                    if (validDrop)
                    {
                        effects = DragDropEffects.Move;
                    }
                }

                e.Handled = true;
            }

            e.Effects = effects;
        }

        private void OnDragDropCompleted(object sender, DragDropCompletedEventArgs e)
        {
        }

        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            // Set first so a pending throttled expansion does not fire after the drop.
            dragLeft = true;
            if (e.Data != null && e.AllowedEffects != DragDropEffects.None)
            {
                var folderDropData = DragDropPayloadManager.GetDataFromObject(e.Data, "FolderDragData") as TreeViewItemViewModelBase;
                var mailMessages = DragDropPayloadManager.GetDataFromObject(e.Data, "GongSolutions.Wpf.DragDrop") as IList;
                var mailMessage = DragDropPayloadManager.GetDataFromObject(e.Data, "GongSolutions.Wpf.DragDrop");

                if (folderDropData != null || mailMessage != null || mailMessages != null)
                {
                    var destinationRow = e.OriginalSource as TreeListViewRow ??
                    (e.OriginalSource as FrameworkElement).ParentOfType<TreeListViewRow>();

                    if (destinationRow != null)
                    {
                        var dropTarget = destinationRow.Item as TreeViewItemViewModelBase;

                        var draggedItem = folderDropData ?? mailMessages ?? mailMessage;
                        
                        // A folder drop expands the target folder at once, so the moved folder is
                        // visible under it.
                        if(draggedItem is TreeViewItemViewModelBase)
                        {
                            dropTarget.IsExpanded = true;
                        }

                        VisualStateManager.GoToState(destinationRow, "NotDragOver", true);

                        // Validation and the resulting events are queued on the dispatcher, so
                        // they run after this drop handler has returned.
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            if (IsValidDropTarget(draggedItem, dropTarget))
                            {
                                if (draggedItem is TreeViewItemViewModelBase)
                                {
                                    var droppedItem = (draggedItem as TreeViewItemViewModelBase);

                                    // If the dropping item doesn't have sibling with the same name.
                                    if (!dropTarget.Items.Any(item => item.Name == droppedItem.Name))
                                    {
                                        ItemMoved?.Invoke(this, new TreeViewDataItemMovedEventArgs
                                        {
                                            ItemMoved = droppedItem,
                                            NewParent = dropTarget
                                        });
                                    }
                                    else
                                    {
                                        new GaldeTixDialog().Show(Localization.Localize("OSM_FolderMoveFailedMessage"), Localization.Localize("OSM_DialogCaption"));
                                    }
                                }
                                else
                                {
                                    // we currently don't support ctrl-drop for copy
                                    if(dragKeyStates == DragDropKeyStates.RightMouseButton)
                                    {
                                        // A single message is wrapped in a one-element array, so
                                        // the Move and Copy handlers always receive a list.
                                        draggedMessages = mailMessages;
                                        if(draggedMessages == null)
                                        {
                                            draggedMessages = new object[] { mailMessage };
                                        }

                                        RightDragContextMenu.PlacementTarget = destinationRow;
                                        // A zero-size rectangle at the drop point within the row
                                        // makes the menu open where the item was released.
                                        RightDragContextMenu.PlacementRectangle = new Rect(e.GetPosition(destinationRow), new Size(0,0));
                                        RightDragContextMenu.IsOpen = true;
                                    }
                                    else
                                    {
                                        // Reported as a move, because IsCopy is not set. A single
                                        // message is wrapped in a one-element array just as for
                                        // the menu path.
                                        DataDropped?.Invoke(this, new DataItemsDroppedEventArgs
                                        {
                                            Items = mailMessages ?? new object[] { mailMessage },
                                            DropTarget = dropTarget
                                        });
                                    }
                                }
                            }
                        });
                    }
                }
            }

            // Marked handled in every case, even when the payload was not recognized.
            e.Handled = true;
        }

        /// <summary>
        /// Starts a folder drag from the row under the pointer. The payload holds only the row's
        /// item under the folder format, so OnDragOver and OnDrop see it as a folder drop. The drag
        /// visual uses the DraggedItemTemplate resource and sits 15 px to the right of the point
        /// where the drag began.
        /// </summary>
        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            var row = e.OriginalSource as TreeListViewRow ??
            (e.OriginalSource as FrameworkElement).ParentOfType<TreeListViewRow>();

            if (row != null)
            {

                var payload = DragDropPayloadManager.GeneratePayload(null);
                var item = row.Item as TreeViewItemViewModelBase;

                DragDropPayloadManager.SetData(payload, "FolderDragData", item);

                e.Data = payload;
                e.AllowedEffects = DragDropEffects.All;

                e.DragVisual = new DragVisual
                {
                    Content = item,
                    ContentTemplate = Resources["DraggedItemTemplate"] as DataTemplate
                };

                e.DragVisualOffset = new Point(e.RelativeStartPoint.X + 15, e.RelativeStartPoint.Y);
            }
        }

        /// <summary>
        /// Only TreeViewItemViewModel targets are accepted. The source can be a folder, a message
        /// list or a single message, and each is passed to the IDragDropManager from the service
        /// locator. For a list, only element 0 is checked, so a list of three messages is judged by
        /// its first one. Any other combination returns false.
        /// </summary>
        private bool IsValidDropTarget(object source, TreeViewItemViewModelBase target)
        {
            var targetMailAccount = target.MailAccount;
            var dragDropManager = ServiceLocator.Current.GetInstance<IDragDropManager>();

            // check whether dropping on valid folder based on the item dragged and the target folder
            if (target is TreeViewItemViewModel)
            {
                if (source is TreeViewItemViewModel)
                {
                    var sourceFolder = source as TreeViewItemViewModel;

                    return dragDropManager.IsValidDropTarget(sourceFolder, target as TreeViewItemViewModel);
                }
                else if (source is IList)
                {
                    var sourceMessage = (source as IList)[0] as MailMessageSummaryViewModel;

                    return dragDropManager.IsValidDropTarget(sourceMessage, target as TreeViewItemViewModel);
                }
                else if (source is MailMessageSummaryViewModel)
                {
                    var sourceMessage = source as MailMessageSummaryViewModel;

                    return dragDropManager.IsValidDropTarget(sourceMessage, target as TreeViewItemViewModel);
                }
            }

            return false;
        }

        /// <summary>
        /// Searches source's descendants depth-first for an item with target's Id. Once true, the
        /// flag is passed down and returned unchanged, so a match at any depth makes the whole call
        /// return true.
        /// </summary>
        private bool IsChildOfTarget(TreeViewItemViewModelBase source, TreeViewItemViewModelBase target, bool result)
        {
            foreach (var child in source.Items)
            {
                if (child.Id == target.Id)
                {
                    return true;
                }

                result = IsChildOfTarget(child, target, result);
            }
            return result;
        }

        private void MailFoldersTreeListView_DataLoaded(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// For a committed placeholder, raises NewItemCreated with the typed name and then removes
        /// the placeholder. For a committed rename of an existing folder, removes it from its
        /// parent and raises ItemRenamed. For a canceled placeholder, removes it at once. The
        /// commit-side work is queued on the dispatcher so it runs after this handler returns.
        /// </summary>
        private void MailFoldersTreeListView_CellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            var row = e?.Cell?.ParentRow as TreeListViewRow;
            var currentItem = row.Item as TreeViewItemViewModel;

            if (currentItem != null)
            {
                if (e.EditAction == GridViewEditAction.Commit)
                {
                    // Acts only while the item is still attached to its parent's Items collection.
                    if (currentItem?.Parent != null && currentItem.Parent.Items.Contains(currentItem))
                    {
                        if (IsNewItem(currentItem))
                        {
                            Dispatcher.InvokeAsync(() =>
                            {
                                NewItemCreated?.Invoke(this, new TreeViewItemCreatedEventArgs
                                {
                                    Parent = currentItem.Parent,
                                    Name = e.NewData as string
                                });

                                currentItem.Parent.Items.Remove(currentItem);
                            });
                        }
                        else
                        {
                            var oldValue = (string)e.OldData;
                            var newValue = (string)e.NewData;
                            // Uses an exact, case-sensitive comparison, so renaming "Inbox" to
                            // "inbox" counts as a change. An unchanged name does nothing.
                            if (oldValue != newValue)
                            {
                                Dispatcher.InvokeAsync(() =>
                                {
                                    currentItem.Parent.Items.Remove(currentItem);
                                    ItemRenamed?.Invoke(this, new TreeViewDataItemEventArgs
                                    {
                                        Item = currentItem
                                    });
                                });
                            }
                        }
                    }
                }
                else if (e.EditAction == GridViewEditAction.Cancel && IsNewItem(currentItem))
                {
                    if (currentItem?.Parent?.Items != null)
                    {
                        currentItem?.Parent?.Items.Remove(currentItem);
                    }
                }
            }
        }

        /// <summary>
        /// Shows any validation error message from the validated cell in a dialog.
        /// </summary>
        private void MailFoldersTreeListView_CellValidated(object sender, GridViewCellValidatedEventArgs e)
        {
            if (e.ValidationResult?.ErrorMessage != null)
            {
                new GaldeTixDialog().Show(e.ValidationResult.ErrorMessage, Localization.Localize("OSM_DialogCaption"));
            }
        }

        /// <summary>
        /// Cancels the edit rather than marking it invalid. A blank or whitespace name cancels and
        /// shows the invalid-name dialog. A name the parent rejects through IsValidChildName also
        /// cancels, but the duplicate-name dialog appears only when the new name differs from the
        /// old one ignoring case. So a rejected "work" replacing "Work" cancels silently.
        /// </summary>
        private void MailFoldersTreeListView_CellValidating(object sender, GridViewCellValidatingEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(e.NewValue?.ToString()))
            {
                base.CancelEdit();
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    ShowInvalidFolderNameDialog();
                });
            }
            else
            {
                var row = e?.Cell?.ParentRow as TreeListViewRow;
                var item = row?.Item as TreeViewItemViewModel;
                if (item?.Parent != null && !item.Parent.IsValidChildName(e.NewValue as string))
                {
                    base.CancelEdit();
                    if (!IsStringEqual(e.NewValue, e.OldValue))
                    {
                        Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            ShowDuplicateFolderNameErrorDialog();
                        });
                    }
                }
            }
        }

        private void ShowInvalidFolderNameDialog()
        {
            string message = Localization.Localize("OSM_InvalidFolderName");
            string title = Localization.Localize("OSM_DialogCaption");

            new GaldeTixDialog().Show(message, title);
        }

        /// <summary>
        /// Case-insensitive comparison using the invariant culture. Returns false if either value
        /// is not a string, so two nulls count as not equal.
        /// </summary>
        private bool IsStringEqual(object value1, object value2)
        {
            var newValueString = value1 as string;
            var oldValueString = value2 as string;

            if (newValueString == null || oldValueString == null)
            {
                return false;
            }

            return string.Equals(newValueString, oldValueString, StringComparison.InvariantCultureIgnoreCase);
        }

        private void ShowDuplicateFolderNameErrorDialog()
        {
            new GaldeTixDialog().Show(Localization.Localize("OSM_DuplicateFolderNameErrorMessage"), Localization.Localize("OSM_DuplicateFolderNameErrorTitle"));
        }

        /// <summary>
        /// Puts the first cell of the row into edit mode. A null row or a row without cells is
        /// ignored.
        /// </summary>
        private void StartEditing(TreeListViewRow treeListViewRow)
        {
            if (treeListViewRow != null && treeListViewRow.Cells.Any())
            {
                if (treeListViewRow.Cells[0] is GridViewCell cell)
                {
                    cell.IsInEditMode = true;
                }
            }
        }

        /// <summary>
        /// An Id of 0 marks a placeholder folder that has not been created yet.
        /// </summary>
        private bool IsNewItem(ITreeViewDataItem dataItem)
        {
            return dataItem.Id == 0;
        }
    }
}
