/*
 * Adds thread expand and collapse rules on top of OrganizerListView2's virtualized selection.
 * Mouse, key and view-model events all lead either to ExpandThreadAndSelectFirstMessage or to a
 * direct IsExpanded toggle. They share four pieces of state: the last auto-expanded thread, the
 * row under the last right-button press, a flag set in the preview of a left press, and
 * selectionContext.LastProcessedItem, which each path updates so that MailViewContextChanging
 * skips an item already handled. Expanding a thread through ExpandThreadAndSelectFirstMessage
 * collapses the thread it expanded before. Through IMailItemInfoSource the view also reports the
 * selected messages together with their folder flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.DataVirtualization;
using OfficeSuite.Mail.Wpf.Events;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using System.Windows;
using System.Windows.Input;
using CommonServiceLocator;
using QuareFen;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Mail.Wpf.Controls.MailListView
{
    public class MailListView2 : OrganizerListView2, IMailItemInfoSource
    {
        /// <summary>
        /// Thread most recently expanded by ExpandThreadAndSelectFirstMessage, or the manager's
        /// first expanded thread after a reset; this is the thread that gets collapsed when another
        /// one opens.
        /// </summary>
        VirtualItem lastAutoExpandedVirtualItem;
        /// <summary>
        /// Row under the last right-button press. Any left press, key press or reset clears it, and
        /// while it is set MailViewContextChanging leaves that row's expansion alone, so a right
        /// click does not toggle a thread.
        /// </summary>
        VirtualItem rightClickedVirtualItem;
        /// <summary>
        /// True when the preview left press landed on the row that was already SelectedItem; no
        /// selection change will follow, so the bubbling handler must toggle the thread itself.
        /// </summary>
        bool clickWillNOTTriggerSelectionChange;
        MailListViewSelectionContext selectionContext = new MailListViewSelectionContext();

        public MailListView2()
        {
            Loaded += MailListView2_Loaded;
            PreviewKeyDown += MailListView2_PreviewKeyDown;
            ((INotifyCollectionChanged)Items).CollectionChanged += MailListView2_CollectionChanged;
            // Registered with handledEventsToo, so these handlers still run after the list item
            // has marked the button press handled.
            AddHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(MailListView2_MouseLeftButtonDown), true);
            AddHandler(MouseRightButtonDownEvent, new RoutedEventHandler(MailListView2_MouseRightButtonDown), true);
            // The preview tunnels before the bubbling MouseLeftButtonDown, so the flag reflects
            // the selection as it was before the press changes it.
            PreviewMouseLeftButtonDown += MailListView2_PreviewMouseLeftButtonDown;
        }


        private void MailListView2_MouseRightButtonDown(object sender, RoutedEventArgs e)
        {
            rightClickedVirtualItem = GetSourceDataContext(e.OriginalSource) as VirtualItem;
        }

        /// <summary>
        /// Returns the DataContext of a FrameworkElement or FrameworkContentElement hit by the
        /// mouse, and null for any other source.
        /// </summary>
        object GetSourceDataContext(object obj)
        {
            if (obj is FrameworkElement element)
            {
                return element.DataContext;
            }
            if (obj is FrameworkContentElement freamworElement)
            {
                return freamworElement.DataContext;
            }
            return null;
        }
        
        void ExpandThreadAndSelectFirstMessage(VirtualItem virtualItem)
        {
           
            // Recorded first, so that a later MailViewContextChanging for this same header is
            // ignored instead of toggling it again.
            selectionContext.LastProcessedItem = virtualItem;

            var lastExpandedItem = lastAutoExpandedVirtualItem;

            lastAutoExpandedVirtualItem = virtualItem;


            virtualItem.IsExpanded = true;

            if (Selection.IsSingleSelection)
            {
                // With a single selection, the selection moves from the header to the row below
                // it. For example, a header at View index 4 selects Items[5] in place of Items[4].
                // The anchor and focus then follow asynchronously, and their errors are discarded.
                var selectedVirtualItemIdx = GetIndexOf(virtualItem);
                MakeSelection(itemsToAddToSelection: [Items[selectedVirtualItemIdx + 1]], [Items[selectedVirtualItemIdx]]);
                SetAnchorItemAsync(selectedVirtualItemIdx).Forget(ErrorHandler.DoNothing);
                FocusSelectedItem(true).Forget(ErrorHandler.DoNothing);

            }

            // Before the previously auto-expanded thread is collapsed, its selected child rows are
            // removed from the selection, so no message of the collapsed thread stays selected.
            if (lastExpandedItem != null && lastExpandedItem != virtualItem && lastExpandedItem.IsExpanded)
            {
                var manager = VirtualItemsSource as ThreadedVirtualCollectionViewManager<IMailMessageSummaryLight>;
                if (manager != null)
                {
                    var children = manager.GetThreadChildren(lastExpandedItem).Where(x => Selection.Contains(x));
                    MakeSelection([], children);
                }

                lastExpandedItem.IsExpanded = false;
            }
        }

        int GetIndexOf(VirtualItem virtualItem)
        {
            // Stays -1 when the source is not an IVirtualCollectionViewManager; otherwise it is
            // whatever the View's IndexOf returns.
            int idx = -1;

            if (VirtualItemsSource is IVirtualCollectionViewManager manager)
            {
                idx = manager.View.IndexOf(virtualItem);
            }

            return idx;

        }

        /// <summary>
        /// Checks both Ctrl keys and both Shift keys; while any of them is held, the auto-expand
        /// logic stays out of the way of multi-selection.
        /// </summary>
        bool AreShiftOrControlKeysPressed()
        {
            return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) ||
                     Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }


        void MailListView2_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            clickWillNOTTriggerSelectionChange = false;
            if (GetSourceDataContext(e.OriginalSource) is VirtualItem virtualItem)
            {
                if (SelectedItem == virtualItem)
                {
                    clickWillNOTTriggerSelectionChange = true;
                }
            }
        }
      
        void MailListView2_MouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // The right-click marker is read and cleared on every left press, so it only affects
            // the first left click after a right click.
            VirtualItem rightClickedItem = rightClickedVirtualItem;
            rightClickedVirtualItem = null;
            if (GetSourceDataContext(e.OriginalSource) is VirtualItem virtualItem)
            {

                // A left click on the row that was just right-clicked: the right click skipped the
                // usual collapse, so any other auto-expanded thread is collapsed now.
                if (rightClickedItem == virtualItem && lastAutoExpandedVirtualItem != null && lastAutoExpandedVirtualItem != virtualItem)
                {
                    lastAutoExpandedVirtualItem.IsExpanded = false;
                }

                // Only a plain click on an already selected thread of more than one message is
                // toggled here; a click that changes the selection is handled by
                // MailViewContextChanging instead.
                if (!AreShiftOrControlKeysPressed() && CanExpand(virtualItem) && clickWillNOTTriggerSelectionChange)
                {
                    clickWillNOTTriggerSelectionChange = false;

                    if (virtualItem.IsExpanded)
                    {
                        virtualItem.IsExpanded = false;
                        selectionContext.LastProcessedItem = virtualItem;
                    }
                    else if (CanExpand(virtualItem))
                    {
                        ExpandThreadAndSelectFirstMessage(virtualItem);
                    }
                }
            }

        }

        void MailListView2_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // After a reset, tracking is rebuilt from the manager: the first expanded thread (null
            // if there is none) becomes the auto-expanded one, and the right-click marker is
            // dropped.
            if (e.Action == NotifyCollectionChangedAction.Reset && VirtualItemsSource is ThreadedVirtualCollectionViewManager<IMailMessageSummaryLight> manager)
            {
                var expandedItems = manager.ExpandedThreads;

                lastAutoExpandedVirtualItem = expandedItems.FirstOrDefault();
                rightClickedVirtualItem = null;
            }
        }

        bool CanExpand(VirtualItem virtualItem)
        {
            // True only for thread rows whose MessageCount is above 1; a null item, non-thread
            // data or a null count all give false through the lifted comparison.
            return (virtualItem?.Data as MailThreadListItemViewModel)?.MessageCount > 1;
        }
        void MailListView2_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Any key press clears the right-click marker.
            rightClickedVirtualItem = null;
            if (!AreShiftOrControlKeysPressed())
            {
                if (e.OriginalSource is FrameworkElement senderElement)
                {
                    if (senderElement.DataContext is VirtualItem virtualItem)
                    {
                        if (e.Key == Key.Left && virtualItem != null)
                        {
                            // Left on an expanded thread collapses it and returns with the key
                            // still unhandled.
                            if (virtualItem.IsExpanded)
                            {
                                virtualItem.IsExpanded = false;
                                selectionContext.LastProcessedItem = virtualItem;
                                return;
                            }
                            else if (VirtualItemsSource is ThreadedVirtualCollectionViewManager<IMailMessageSummaryLight> manager)
                            {

                                var firstExpandedVirtualItem = manager.ExpandedThreads.FirstOrDefault();
                                if (firstExpandedVirtualItem != null)
                                {
                                    // Left on a level-2 row, while the manager reports an expanded
                                    // thread, collapses the first expanded thread and consumes the
                                    // key; on any other row it returns with the key unhandled.
                                    if (virtualItem.Level == 2)
                                    {
                                        firstExpandedVirtualItem.IsExpanded = false;
                                        selectionContext.LastProcessedItem = firstExpandedVirtualItem;
                                        e.Handled = true;
                                    }
                                    return;
                                }

                            }
                        }
                        else if (e.Key == Key.Right && CanExpand(virtualItem) && !virtualItem.IsExpanded)
                        {
                            // Right on a collapsed multi-message thread expands it and selects its
                            // first message, and leaves the key unhandled.
                            ExpandThreadAndSelectFirstMessage(virtualItem);
                        }
                    }
                }
            }

        }
        void MailListView2_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext must be a MainLayoutMailListViewModel2 when Loaded fires, because the
            // direct cast throws otherwise. Removing the handler before adding it keeps repeated
            // Loaded events from subscribing twice.
            var mailListViewModel = (MainLayoutMailListViewModel2)DataContext;
            mailListViewModel.MailViewContextChanging -= MailListView2_MailViewContextChanging;
            mailListViewModel.MailViewContextChanging += MailListView2_MailViewContextChanging;
        }

        void MailListView2_MailViewContextChanging(object sender, MailViewContextChangingEventArgs e)
        {
            // An item equal to LastProcessedItem was already handled by a click, key or expansion
            // path and is ignored; any other item becomes the new LastProcessedItem.
            if (selectionContext.LastProcessedItem != e.VirtualItem)
            {

                selectionContext.LastProcessedItem = e.VirtualItem;

                // Auto-expansion applies only to plain single selections of a row other than the
                // one just right-clicked.
                if (!AreShiftOrControlKeysPressed() && Selection?.IsSingleSelection == true && e.VirtualItem != rightClickedVirtualItem)
                {
                    var lastAutoExpandedItem = lastAutoExpandedVirtualItem;
                    var selectedVirtualItem = e.VirtualItem;
                    // Selecting an expanded thread collapses it. Selecting a collapsed thread
                    // expands it, moves the selection to its first message and sets Cancel on this
                    // event.
                    if ((selectedVirtualItem.Data as MailThreadListItemViewModel)?.MessageCount > 1)
                    {
                        if (selectedVirtualItem.IsExpanded)
                        {
                            selectedVirtualItem.IsExpanded = false;
                        }
                        else if (CanExpand(selectedVirtualItem) && !selectedVirtualItem.IsExpanded)
                        {
                            ExpandThreadAndSelectFirstMessage(selectedVirtualItem);
                            e.Cancel = true;
                            FocusSelectedItem(true).Forget(ErrorHandler.DoNothing);
                        }
                    }
                    // Selecting anything but a message row collapses the thread that was
                    // auto-expanded before this event, if that thread differs from the selected
                    // row.
                    if (!(selectedVirtualItem.Data is MailMessageListItemViewModel) && lastAutoExpandedItem != null && lastAutoExpandedItem != selectedVirtualItem)
                    {
                        lastAutoExpandedItem.IsExpanded = false;
                    }
                }
            }
        }


        public MailItemsInfo MailItemInfo
        {
            get
            {
                return GetSelectedMailItemInfo();
            }
        }

        /// <summary>
        /// Flattens the selection snapshot's values and has the source, which must implement
        /// IMailMessageSource, turn them into message view models. Each message whose folder is
        /// found adds its account id, message id, folder id and folder flags. A null Selection
        /// gives an empty result.
        /// </summary>
        public MailItemsInfo GetSelectedMailItemInfo()
        {
            var mailItemInfo = new MailItemsInfo();
            var mailApplication = ServiceLocator.Current.GetInstance<IMailApplication>();

            // Folder lookups are stored under an AccountItem key built from the account and folder
            // id. A null result is stored as well, and messages whose folder comes back null are
            // skipped.
            Dictionary<OfficeSuite.Organizer.Common.Data.AccountItem, Folder> foldersToUse = new Dictionary<OfficeSuite.Organizer.Common.Data.AccountItem, Folder>();

            if (Selection != null)
            {
                foreach (var mailItem in ((IMailMessageSource)VirtualItemsSource).GetMailMessageListItemViewModels(Selection.SelectedItemsSnapshot.SelectMany(i => i.Value)))
                {
                    var accountFolderId = new OfficeSuite.Organizer.Common.Data.AccountItem(mailItem.AccountItem.Account, (int)mailItem.FolderId);
                    Folder folder = null;

                    if (!foldersToUse.ContainsKey(accountFolderId))
                    {
                        folder = mailApplication.GetAccount<IMailAccount>(mailItem.AccountItem.Account)?.Folders.GetFolder(mailItem.FolderId);
                        foldersToUse.Add(accountFolderId, folder);
                    }
                    else
                    {
                        folder = foldersToUse[accountFolderId];
                    }

                    if (folder != null)
                    {
                        var mailMessagesInfo = new MailMessagesInfo
                        {
                            AccountId = mailItem.AccountItem.Account.Id,
                            MessageId = (ulong)mailItem.AccountItem.Id,
                            FolderId = mailItem.FolderId,
                            FolderFlags = folder.FolderFlags
                        };
                        mailItemInfo.MessagesInfo.Add(mailMessagesInfo);
                    }
                }
            }

            return mailItemInfo;
        }

        protected override void OnItemsAddedToSelection(IList addedItems, VirtualItem currentlyFocusedItem, VirtualItem lastFocusedItem, bool shouldUnselectGroups, HashSet<VirtualItem> itemsToUnselect, HashSet<VirtualItem> itemsToSelect)
        {

            base.OnItemsAddedToSelection(addedItems, currentlyFocusedItem, lastFocusedItem, shouldUnselectGroups, itemsToUnselect, itemsToSelect);
            // Runs only while Shift is held, for range selection. The previously focused expanded
            // level-1 header is dropped once focus moves to a different row. Each newly added
            // expanded level-1 header other than the focused row is dropped too. Every dropped
            // header is removed from Selection and recorded in itemsToUnselect.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (lastFocusedItem != null && currentlyFocusedItem != null && lastFocusedItem.Level == 1 && lastFocusedItem.IsExpanded && lastFocusedItem.ListItemId != currentlyFocusedItem.ListItemId)
                {
                    Selection.Remove(lastFocusedItem);
                    itemsToUnselect.Add(lastFocusedItem);
                }
                // check if all the items are level 1 are expanded => we need to unselect them so that their childs get focused instead

                var virtualItems = addedItems.OfType<VirtualItem>();

                foreach (var virtualItem in virtualItems)
                {
                    if (virtualItem.Level == 1 && virtualItem.IsExpanded)
                    {
                        if (virtualItem.ListItemId != currentlyFocusedItem?.ListItemId)
                        {
                            Selection.Remove(virtualItem);
                            itemsToUnselect.Add(virtualItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This class is used to detect only user selection changes and not the automatically ones 
        /// </summary>
        class MailListViewSelectionContext
        {
            public VirtualItem LastProcessedItem { get; set; }
        }
    }
}
