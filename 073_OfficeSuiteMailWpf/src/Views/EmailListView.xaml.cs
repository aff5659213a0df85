/*
 * Code-behind for the mail list, which adapts the message list to its width and wires keyboard and
 * window commands to the message view model. The width decides between the narrow and wide
 * layouts, and each layout change is applied on the next LayoutUpdated, which also refocuses the
 * selected row. Loaded binds the window-level commands to view-model commands and to this view's
 * navigation and copy commands, and registers a context-menu hook that Unloaded removes. When the
 * item collection resets, a one-shot ScrollChanged handler scrolls the current item back into view
 * and sets mustUpdateFocus for the next layout pass. Column header clicks map header templates to
 * sort types and run the view model's sort command.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using CommonServiceLocator;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Prism.Commands;
using OfficeSuite.Organizer.Wpf.Behaviors;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;

namespace OfficeSuite.Mail.Wpf.Views
{
    public partial class EmailListView : UserControlBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Receives exceptions from copying and from the fire-and-forget focus task.
        /// </summary>
        private ILogger logger;
        /// <summary>
        /// Builds the clipboard data object from the selected messages' info in
        /// CopyMessagesExecute.
        /// </summary>
        private readonly IAsyncDataObjectFactory asyncDataObjectFactory;

        protected DelegateCommand SelectPrevMailCommand { get; set; }
        protected DelegateCommand SelectNextMailCommand { get; set; }
        public IAsyncDataObjectFactory VirtualFileDataObjectFactory { get; set; }
        /// <summary>
        /// Clipboard used by CopyMessagesExecute; it is settable and is not assigned in this class.
        /// </summary>
        public IClipboard Clipboard { get; set; }

        /// <summary>
        /// Parameterless constructor for XAML, which resolves both dependencies from the service
        /// locator.
        /// </summary>
        public EmailListView() : 
            this(ServiceLocator.Current.GetInstance<ILogger>(),
            ServiceLocator.Current.GetInstance<IAsyncDataObjectFactory>())
        {
        }

        public EmailListView(ILogger logger, IAsyncDataObjectFactory asyncDataObjectFactory)
        {
            this.logger = logger;
            this.asyncDataObjectFactory = asyncDataObjectFactory;
            // InitializeComponent must run first because it creates mailMessages, whose events are
            // subscribed below.
            InitializeComponent();

            ((INotifyCollectionChanged)mailMessages.Items).CollectionChanged += EmailListView_CollectionChanged;
            mailMessages.Items.CurrentChanged += Items_CurrentChanged;
            SizeChanged += EmailListView_SizeChanged;
            mailMessages.LayoutUpdated += MailMessages_LayoutUpdated;
            Loaded += EmailListView_Loaded;
            Unloaded += EmailListView_Unloaded;

            // Starts narrow; the first SizeChanged with a width change then picks the actual
            // layout.
            ListViewType = ListViewType.NarrowListView;

            SelectPrevMailCommand = new DelegateCommand(SelectPrevMailExecute, SelectPrevMailCanExecute);
            SelectNextMailCommand = new DelegateCommand(SelectNextMailExecute, SelectNextMailCanExecute);
            CopyMessagesCommand = new DelegateCommand(CopyMessagesExecute, CopyMessagesCanExecute);
        }

        /// <summary>
        /// Copy is disabled for folders flagged HasLocalMessages even with a selection, and for
        /// every other list view it depends only on whether messages are selected. It returns false
        /// when DataContext is not the expected view model or has no list view model.
        /// </summary>
        private bool CopyMessagesCanExecute()
        {
            var result = false;
            if (DataContext is MainLayoutMailListViewModel viewModel && viewModel.ListViewModel != null)
            {
                if (viewModel.ListViewModel is FolderMailListViewModel folderVM)
                {
                    result = !folderVM.FolderOptions.HasFlag(FolderOptions.HasLocalMessages) &&
                             folderVM.SelectionInfo.HasSelectedMailMessages;
                }
                else
                {
                    result = viewModel.ListViewModel.SelectionInfo.HasSelectedMailMessages;
                }
            }

            return result;
        }

        /// <summary>
        /// Bubbling event raised after the data object has been put on the clipboard, so containers
        /// can react to a completed copy.
        /// </summary>
        public static readonly RoutedEvent MessagesCopiedEvent = EventManager.RegisterRoutedEvent(
            "MessagesCopied", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(EmailListView));

        /// <summary>
        /// The two selection steps run before GetSelectedMessagesInfo so that whatever they change
        /// in the selection is included in the copied data. If creating the data object or setting
        /// the clipboard throws, the exception is logged and MessagesCopied is not raised.
        /// </summary>
        private void CopyMessagesExecute()
        {
            mailMessages.ExpandCollapsedGroupsInSelection();
            mailMessages.SelectGroupItems();
            var selectedItems = mailMessages.GetSelectedMessagesInfo();
            try
            {
                var dataObject = asyncDataObjectFactory.Create(selectedItems);
                // The false argument asks the clipboard not to keep the data after the application
                // exits.
                Clipboard.SetDataObject(dataObject, false);
                var args = new RoutedEventArgs(MessagesCopiedEvent);
                RaiseEvent(args);
            }
            catch (Exception ex)
            {
                logger.LogException(ex);
            }
        }

        /// <summary>
        /// Pairs with the subscription in EmailListView_Loaded so repeated load and unload cycles
        /// do not stack ContextMenu_Loaded handlers.
        /// </summary>
        private void EmailListView_Unloaded(object sender, RoutedEventArgs e)
        {
            var menu = GetRadContextMenu();
            if (menu != null)
            {
                menu.Loaded -= ContextMenu_Loaded;
            }
        }

        /// <summary>
        /// False on the last row and on an empty list, where SelectedIndex -1 is not below Count -
        /// 1 = -1. With three items and nothing selected, -1 &lt; 2 holds, so moving to the next
        /// item is allowed.
        /// </summary>
        private bool SelectNextMailCanExecute()
        {
            return mailMessages.SelectedIndex < mailMessages.Items.Count - 1;
        }

        private void SelectNextMailExecute()
        {
            // Moves the collection view's current item; the resulting CurrentChanged re-evaluates
            // the navigation and copy commands.
            mailMessages.Items.MoveCurrentToNext();
            FocusSelectedItem();
        }

        /// <summary>
        /// True only when a row after the first is selected, so index 0 and no selection (-1) both
        /// disable it.
        /// </summary>
        private bool SelectPrevMailCanExecute()
        {
            return mailMessages.SelectedIndex > 0;
        }

        private void SelectPrevMailExecute()
        {
            mailMessages.Items.MoveCurrentToPrevious();
            FocusSelectedItem();
        }

        /// <summary>
        /// Any change of current item can change whether next, previous and copy are possible, so
        /// all three are asked to re-query CanExecute.
        /// </summary>
        private void Items_CurrentChanged(object sender, EventArgs e)
        {
            SelectNextMailCommand.RaiseCanExecuteChanged();
            SelectPrevMailCommand.RaiseCanExecuteChanged();
            CopyMessagesCommand.RaiseCanExecuteChanged();
        }

        protected DelegateCommand CopyMessagesCommand { get; set; }

        /// <summary>
        /// Bindings are rebuilt on every Loaded, and CompositeCommandBindings.Clear runs first to
        /// drop this view's earlier bindings.
        /// </summary>
        private void EmailListView_Loaded(object sender, RoutedEventArgs e)
        {
            ChangeColumnReorderSeparatorBrush();

            var windowCommands = WindowCommandsProvider.GetCommands(this);
            if (windowCommands != null)
            {
                // The lambdas below capture this local, so a DataContext replaced later is only
                // picked up on the next Loaded.
                var viewModel = this.DataContext as MainLayoutMailListViewModel;
                CompositeCommandBindings.Clear(this);
                CompositeCommandBindings.Bind(this, 
                    () => windowCommands.Send, () => viewModel.MailMessageSendCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.Edit, () => viewModel.MailMessageEditCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.Archive, () => viewModel.MailMessageArchivedCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.SelectNextMail, () => SelectNextMailCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.SelectPrevMail, () => SelectPrevMailCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.ToggleRead, () => viewModel.ToggleReadCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.MarkAsRead, () => viewModel.MarkAsReadCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.MarkAsUnread, () => viewModel.MarkAsUnreadCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.MarkReadAll, () => viewModel.MailMessageMarkReadAllCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.Reply, () => viewModel.MailMessageReplyCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.ReplyAll, () => viewModel.MailMessageReplyAllCommand);
                CompositeCommandBindings.Bind(this,
                        () => windowCommands.Forward, () => viewModel.MailMessageForwardCommand);
                CompositeCommandBindings.Bind(this,
                        () => windowCommands.ToggleFlag, () => viewModel.FlaggedChangedCommand);
                CompositeCommandBindings.Bind(this,
                        () => windowCommands.Delete, () => viewModel.MailMessageDeleteCommand);
                CompositeCommandBindings.Bind(this,
                        () => windowCommands.PermanentDelete, () => viewModel.MailMessagePermanentDeleteCommand);
                CompositeCommandBindings.Bind(this,
                        () => windowCommands.MoveToJunk, () => viewModel.MailMessageMoveToJunkCommand);
                CompositeCommandBindings.Bind(this,
                        () => windowCommands.MoveToInbox, () => viewModel.MailMessageMoveToInboxCommand);
                CompositeCommandBindings.Bind(this,
                        () => windowCommands.MoveJunkToInbox, () => viewModel.MailMessageNotJunkCommand);
                CompositeCommandBindings.Bind(this,
                    () => windowCommands.CopyMessages, () => CopyMessagesCommand);
                CompositeCommandBindings.Bind(this, 
                        () => windowCommands.SaveItems, () => viewModel.SaveMessagesCommand);
                CompositeCommandBindings.Bind(this,
                        () => windowCommands.Print, () => viewModel.PrintCommand);
            }
            // Runs again after the command bindings, when the header presenter may exist if it did
            // not on the first call.
            ChangeColumnReorderSeparatorBrush();

            var menu = GetRadContextMenu();
            if (menu != null)
            {
                menu.Loaded += ContextMenu_Loaded;
            }
        }

        /// <summary>
        /// Refreshes the Send command's CanExecute each time the context menu loads, so its menu
        /// entry reflects the current state.
        /// </summary>
        private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as MainLayoutMailListViewModel;
            viewModel?.MailMessageSendCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Returns null when no ListView child is found or when it has no RadContextMenu attached.
        /// </summary>
        private RadContextMenu GetRadContextMenu()
        {
            RadContextMenu menu = null;
            var listViewControl = DependencyObjectExtensions.FindChildByType<ListView>(this);
            if (listViewControl != null)
            {
                menu = RadContextMenu.GetContextMenu(listViewControl);
            }
            return menu;
        }

        /// <summary>
        /// Finds the separator shown while dragging a column header and, whenever its visibility
        /// changes, paints its inner Border black. If the header presenter or separator is not in
        /// the visual tree yet, nothing is hooked up.
        /// </summary>
        private void ChangeColumnReorderSeparatorBrush()
        {
            var hearderRowPresenter = mailMessages.GetVisualChild<GridViewHeaderRowPresenter>();

            if (hearderRowPresenter != null)
            {
                var dragIndicator = hearderRowPresenter.GetVisualChild<Separator>();

                if (dragIndicator != null)
                {
                    dragIndicator.IsVisibleChanged += (a, b) =>
                    {
                        var border = dragIndicator.GetVisualChild<Border>();
                        if (border != null)
                        {
                            border.Background = Brushes.Black;
                        }
                    };
                }
            }
        }

        /// <summary>
        /// Backing field for ListViewType; the setter raises PropertyChanged only when the value
        /// actually changes.
        /// </summary>
        private ListViewType listViewType;
        public ListViewType ListViewType
        {
            get
            {
                return listViewType;
            }
            set
            {
                if (listViewType != value)
                {
                    listViewType = value;
                    NotifyPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Layout type seen on the previous LayoutUpdated, used to apply a layout switch exactly
        /// once.
        /// </summary>
        private ListViewType lastListViewType;
        /// <summary>
        /// Set by the scroll handler after a collection reset and consumed on the next
        /// LayoutUpdated.
        /// </summary>
        private bool mustUpdateFocus;

        /// <summary>
        /// Layout changes are applied here rather than in the setter so they act on the regenerated
        /// layout. A pending focus request is served first and then both mustUpdateFocus and
        /// ForceFocus are reset, so each is honoured for one layout pass.
        /// </summary>
        private void MailMessages_LayoutUpdated(object sender, EventArgs e)
        {
            if (mustUpdateFocus)
            {
                FocusSelectedItem(ForceFocus);
                mustUpdateFocus = false;
                ForceFocus = false;
            }

            if (lastListViewType != ListViewType)
            {
                var listViewLayoutManager = ListViewLayoutManagerBehavior.GetGridViewLayoutManager(mailMessages);
                if (listViewLayoutManager != null)
                {
                    // Only the wide layout reloads the column layout and recalculates columns on
                    // resize; the narrow layout turns resize recalculation off.
                    if (ListViewType == ListViewType.WideListView)
                    {
                        listViewLayoutManager.Reload();
                    }
                    ListViewLayoutManagerBehavior.SetRecalculateColumnsOnResize(mailMessages, ListViewType == ListViewType.WideListView);
                }

                // The anti-flicker behavior is detached and attached again so it hooks into the
                // list as it is after the layout switch.
                var behavior = Interaction.GetBehaviors(mailMessages)
                    .FirstOrDefault(i => i.GetType() == typeof(PreventFlickeringOnScrollBehavior));
                if (behavior != null)
                {
                    behavior.Detach();
                    behavior.Attach(mailMessages);
                }

                FocusSelectedItem(ForceFocus);
            }

            // Recorded on every pass, so the block above runs only on the first layout after
            // ListViewType changes.
            lastListViewType = ListViewType;
        }

        /// <summary>
        /// Width of 610 or more selects the wide layout, anything less the narrow one; for example
        /// 700 gives WideListView and 500 gives NarrowListView. Height-only changes are ignored.
        /// </summary>
        private void EmailListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            const int restriction = 610;
            if (e.WidthChanged)
            {
                if (e.NewSize.Width >= restriction)
                {
                    ListViewType = ListViewType.WideListView;
                }
                else if (e.NewSize.Width < restriction)
                {
                    ListViewType = ListViewType.NarrowListView;
                }
            }
        }

        /// <summary>
        /// After a reset, scrolling is deferred to the next ScrollChanged so the offset is set once
        /// the panel has rebuilt its items. A move only refocuses the selected row.
        /// </summary>
        private void EmailListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reads the non-public ItemsControl field named "_itemsHost" by reflection; the
                // cast assumes the items panel is a VirtualizingStackPanel.
                VirtualizingStackPanel itemsHost =
                    (VirtualizingStackPanel)typeof(ItemsControl).InvokeMember(
                        "_itemsHost",
                        BindingFlags.Instance | BindingFlags.GetField | BindingFlags.NonPublic,
                        null,
                        mailMessages,
                        null);

                // Scroll restoration is set up only when the source is a collection view with a
                // current item; position -1 means none.
                if (mailMessages.Items.SourceCollection is ICollectionView dataSource && dataSource.CurrentPosition >= 0)
                {
                    var scrollOwner = itemsHost?.ScrollOwner;
                    if (scrollOwner != null)
                    {
                        ScrollChangedEventHandler scrollChangedHandler = null;
                        // One-shot handler that unsubscribes itself first, so later scrolls are
                        // not changed. The items host is read again because the reset may have
                        // replaced the panel captured earlier.
                        scrollChangedHandler = (s, ev) =>
                        {
                            scrollOwner.ScrollChanged -= scrollChangedHandler;
                            var currentItemsHost =
                                (VirtualizingStackPanel) typeof(ItemsControl).InvokeMember("_itemsHost",
                                                      BindingFlags.Instance | BindingFlags.NonPublic |
                                                      BindingFlags.GetField, null, mailMessages, null);
                            // Offset is CurrentPosition - (ViewportHeight - 1), clamped at 0,
                            // which puts the current item near the bottom of the viewport. For
                            // position 50 and a viewport of 10 this gives 41; for position 3 it
                            // gives 0.
                            currentItemsHost.SetVerticalOffset(Math.Max(dataSource.CurrentPosition - (currentItemsHost.ViewportHeight - 1), 0.0));
                            mustUpdateFocus = true;
                        };

                        scrollOwner.ScrollChanged += scrollChangedHandler;
                    }
                }
                // A reset can change whether anything is selected, so copy availability is
                // re-queried.
                CopyMessagesCommand.RaiseCanExecuteChanged();
            }
            else if (e.Action == NotifyCollectionChangedAction.Move)
            {
                FocusSelectedItem();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The explicit cast of MailMessagesListView's DataContext throws if it is not a
        /// MainLayoutMailListViewModel.
        /// </summary>
        private MainLayoutMailListViewModel EmailListViewModel
        {
            get { return (MainLayoutMailListViewModel)MailMessagesListView.DataContext; }
        }

        /// <summary>
        /// Clicks on the padding header, or while sorting cannot run, do nothing. Sender, recipient
        /// and subject default to ascending and all other sorts to descending, and CanReverse lets
        /// a repeated click flip the direction.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            var gridViewColumnHeader = e.OriginalSource as GridViewColumnHeader;
            if (gridViewColumnHeader != null)
            {
                var role = gridViewColumnHeader.Role;
                if (role != GridViewColumnHeaderRole.Padding && EmailListViewModel.SortByCommand.CanExecute(null))
                {
                    var headerTemplate = gridViewColumnHeader.Column.HeaderTemplate;
                    SortType sortType;
                    if (this.TryGetMessageSort(headerTemplate, out sortType))
                    {
                        var ascendingByDefault = sortType == SortType.SortMsgBySender || sortType == SortType.SortMsgByRecipient || sortType == SortType.SortMsgBySubject;
                        EmailListViewModel.SortByCommand.Execute(new SortParams
                        {
                            SortType = sortType, 
                            CanReverse = true, 
                            DefaultDirection = ascendingByDefault ? SortDirection.Ascending : SortDirection.Descending
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Matches the column's header template by reference against this view's resources. Returns
        /// false for an unknown template, leaving sort at SortMsgByDate.
        /// </summary>
        private bool TryGetMessageSort(DataTemplate columnHeaderTemplate, out SortType sort)
        {
            var exists = true;
            sort = SortType.SortMsgByDate;
            if (columnHeaderTemplate == this.Resources["TitleHeaderTemplate"])
            {
                var folderVM = EmailListViewModel?.ListViewModel as FolderMailListViewModel;
                if (folderVM != null)
                {
                    // In folders with FromDirectionValid the title column sorts by sender,
                    // otherwise by recipient; list views that are not folder views always use
                    // sender.
                    sort = folderVM.FolderOptions.HasFlag(FolderOptions.FromDirectionValid) ? SortType.SortMsgBySender : SortType.SortMsgByRecipient;
                }
                else
                {
                    sort = SortType.SortMsgBySender;
                }
            }
            else if (columnHeaderTemplate == this.Resources["SubjectHeaderTemplate"])
            {
                sort = SortType.SortMsgBySubject;
            }
            else if (columnHeaderTemplate == this.Resources["DateHeaderTemplate"])
            {
                var folderVM = EmailListViewModel?.ListViewModel as FolderMailListViewModel;
                if (folderVM != null)
                {
                    // The same flag picks the date sort for folders with FromDirectionValid and
                    // the sent-date sort for the rest; list views that are not folder views always
                    // use the date sort.
                    sort = folderVM.FolderOptions.HasFlag(FolderOptions.FromDirectionValid) ? 
                        SortType.SortMsgByDate : SortType.SortMsgBySentDate;
                }
                else
                {
                    sort = SortType.SortMsgByDate;
                }
            }
            else if (columnHeaderTemplate == this.Resources["AttachmentHeaderTemplate"])
            {
                sort = SortType.SortMsgByHasAttachments;
            }
            else if (columnHeaderTemplate == this.Resources["DraftHeaderTemplate"])
            {
                sort = SortType.SortMsgByIsDraft;
            }
            else if (columnHeaderTemplate == this.Resources["SizeHeaderTemplate"])
            {
                sort = SortType.SortMsgBySize;
            }
            else if (columnHeaderTemplate == this.Resources["ImportanceHeaderTemplate"])
            {
                sort = SortType.SortMsgByImportance;
            }
            else
            {
                exists = false;
            }

            return exists;
        }

        /// <summary>
        /// The focus task is handed to Forget with the logger instead of being awaited, so callers
        /// return at once and failures are logged.
        /// </summary>
        public void FocusSelectedItem(bool forceKeyboardFocus = true)
        {
            mailMessages.FocusSelectedItem(forceKeyboardFocus).Forget(logger);
        }

        /// <summary>
        /// Whether the next layout-driven refocus forces keyboard focus; MailMessages_LayoutUpdated
        /// resets it to false after use.
        /// </summary>
        public bool ForceFocus
        {
            get { return (bool)GetValue(ForceFocusProperty); }
            set { SetValue(ForceFocusProperty, value); }
        }

        public static readonly DependencyProperty ForceFocusProperty =
            DependencyProperty.Register("ForceFocus", typeof(bool), typeof(EmailListView), new PropertyMetadata(false));

        /// <summary>
        /// Marks the event handled when the click was not on a row or was on a group row. Holding
        /// either Ctrl key shows the downloadAndSave entry, and every bound command is then
        /// re-queried so menu items show current availability.
        /// </summary>
        private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
        {
            var item = (sender as RadContextMenu)?.GetClickedElement<ListViewItem>();
            if (item == null || (item.DataContext as MailMessageSummaryViewModel)?.IsGroup == true)
            {
                e.Handled = true;
            }

            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                downloadAndSave.Visibility = Visibility.Visible;
            }
            else
            {
                downloadAndSave.Visibility = Visibility.Collapsed;
            }

            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Only bindings whose command is a DelegateCommand can be refreshed; other command types
        /// are skipped.
        /// </summary>
        private void RaiseCanExecuteChanged()
        {
            foreach (var binding in CompositeCommandBindings.GetCommandBindings(this))
            {
                (binding.Command as DelegateCommand)?.RaiseCanExecuteChanged();
            }
        }

        public void SelectAllMailMessages()
        {
            mailMessages.SelectAll();
        }

        /// <summary>
        /// Returns focus to the selected message after the advanced search popup closes.
        /// </summary>
        private void SearchBarView_AdvansedSearchPopupClosed(object sender, EventArgs e)
        {
            this.FocusSelectedItem();
        }
    }
}
