/*
 * Shows a contacts list that switches between a List and a Grid layout by width, keeps the
 * selected item scrolled into view and focused, and wires window-level commands to local and view
 * model commands. The constructor subscribes to the item collection, current-item, size, layout
 * and visibility events, and Loaded then binds the window commands through
 * CompositeCommandBindings. A width change sets ListViewType, and the next LayoutUpdated sees it
 * differ from lastListViewType, so it reloads or stops column recalculation and re-attaches the
 * flicker behavior. A Reset of the items arms a one-shot scroll handler that repositions the
 * viewport and sets mustUpdateFocus, which the next LayoutUpdated consumes to focus the selection.
 * Opening an entry sends contacts and groups to their own editor window services.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Controls.ListView;
using OfficeSuite.Contacts.Wpf.Extensions;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Behaviors;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Extensions;
using System;
using CommonServiceLocator;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using Prism.Commands;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;
using DispatcherPriority = System.Windows.Threading.DispatcherPriority;

namespace OfficeSuite.Contacts.Wpf.Views.MainLayout
{
    /// <summary>
    /// Interaction logic for ContactsListSectionView.xaml
    /// </summary>
    public partial class ContactsListSectionView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to false; LayoutUpdated passes it to FocusSelectedItem and then sets it back to
        /// false after a pending focus is handled.
        /// </summary>
        public static readonly DependencyProperty ForceFocusProperty = DependencyProperty.Register("ForceFocus", typeof(bool), typeof(ContactsListSectionView), new PropertyMetadata(false));

        /// <summary>
        /// Injected services: the logger receives exceptions from OpenEntry and from
        /// fire-and-forget focus tasks; the window services open editors and creators.
        /// </summary>
        private readonly OfficeSuite.Framework.ILogger logger;
        private readonly IContactWindowService contactWindowService;
        private readonly IGroupWindowService groupWindowService;
        private readonly IContactsApplication contactsApplication;

        /// <summary>
        /// Current layout; lastListViewType holds the value seen at the previous LayoutUpdated, and
        /// a mismatch between them is how a layout switch is detected.
        /// </summary>
        private ListViewType listViewType;
        private ListViewType lastListViewType;
        /// <summary>
        /// Set by the one-shot scroll handler after a Reset and cleared by the next LayoutUpdated
        /// once focus has been applied.
        /// </summary>
        private bool mustUpdateFocus;
        /// <summary>
        /// Ensures the ItemsPresenter measure is invalidated only the first time the control
        /// becomes visible.
        /// </summary>
        private bool initialInvalidation;

        /// <summary>
        /// Lets the control be created without arguments by resolving each dependency from
        /// ServiceLocator.Current.
        /// </summary>
        public ContactsListSectionView()
            : this(ServiceLocator.Current.GetInstance<OfficeSuite.Framework.ILogger>(),
                  ServiceLocator.Current.GetInstance<IClipboard>(),
                  ServiceLocator.Current.GetInstance<IContactWindowService>(),
                  ServiceLocator.Current.GetInstance<IGroupWindowService>(),
                  ServiceLocator.Current.GetInstance<ILayoutSettings>(),
                  ServiceLocator.Current.GetInstance<IContactsApplication>())
        {
        }

        public ContactsListSectionView(OfficeSuite.Framework.ILogger logger,
          IClipboard clipboard,
          IContactWindowService contactWindowService,
          IGroupWindowService groupWindowService,
          ILayoutSettings layoutSettings,
          IContactsApplication contactsApplication)
        {
            this.logger = logger;
            Clipboard = clipboard;
            this.contactWindowService = contactWindowService;
            this.groupWindowService = groupWindowService;
            this.contactsApplication = contactsApplication;

            // Must run before the subscriptions below, because contactsListView is created by the
            // XAML it loads.
            InitializeComponent();

            ((INotifyCollectionChanged)contactsListView.Items).CollectionChanged += ContactsListView_CollectionChanged;
            contactsListView.Items.CurrentChanged += Items_CurrentChanged;
            SizeChanged += EmailListView_SizeChanged;
            contactsListView.LayoutUpdated += ContactsListView_LayoutUpdated;
            Loaded += ContactsListSectionView_Loaded;

            // Starts in List; EmailListView_SizeChanged switches to Grid once the width reaches
            // the threshold.
            ListViewType = ListViewType.List;

            // Both CanExecute checks read SelectedIndex, so they are re-raised from CurrentChanged
            // and CollectionChanged.
            SelectPrevContactCommand = new DelegateCommand(SelectPrevContactExecute, SelectPrevContactCanExecute);
            SelectNextContactCommand = new DelegateCommand(SelectNextContactExecute, SelectNextContactCanExecute);

            // OpenCommand works on the item passed as its parameter; OpenSelectedItemCommand uses
            // the view model's single selected item.
            OpenCommand = new DelegateCommand<VirtualItem>(OpenEntry, CanOpenEntry);
            OpenSelectedItemCommand = new DelegateCommand(OpenSelectedItemEntry, CanOpenSelectedItemEntry);

            IsVisibleChanged += ContactsListSectionView_IsVisibleChanged;

            // A delete asks first; a new meeting with the selected contacts opens the event creator.
            InteractionTriggers.Follow<ContactsListLayoutViewModel>(this,
                (viewModel => viewModel.ConfirmDeleteContactInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo }),
                (viewModel => viewModel.CreateMeeting, InteractionTriggers.CreateEventAction()));
        }

        private void ContactsListSectionView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only acts when the control becomes visible, not when it is hidden.
            if ((bool)e.NewValue)
            {
                if (!this.initialInvalidation)
                {
                    this.initialInvalidation = true;
                    var items = contactsListView.FindChildByType<ItemsPresenter>();
                    items.InvalidateMeasure();
                }

                // Queued on the dispatcher at Normal priority so focusing runs after the current
                // work, including the measure pass invalidated above.
                Dispatcher.InvokeAsync(() =>
                {
                    contactsListView.FocusSelectedItem(true).Forget(logger);
                }, DispatcherPriority.Normal);
            }
        }

        #region Properties

        /// <summary>
        /// Open command
        /// </summary>
        public DelegateCommand<VirtualItem> OpenCommand { get; }
        public DelegateCommand OpenSelectedItemCommand { get; }
        protected DelegateCommand SelectPrevContactCommand { get; set; }
        protected DelegateCommand SelectNextContactCommand { get; set; }

        public IClipboard Clipboard { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Raise Command.SelectNextContact CanExecute event
        /// </summary>
        /// <returns>True if next contact exists</returns>
        private bool SelectNextContactCanExecute()
        {
            // True while a later item exists: with 5 items, index 3 gives 3 < 4 (true) and index 4
            // gives false; with an empty list, -1 < -1 is false.
            return contactsListView.SelectedIndex < contactsListView.Items.Count - 1;
        }

        /// <summary>
        /// Handle Command.SelectNextContact Execute event
        /// </summary>
        private void SelectNextContactExecute()
        {
            // Moves the view's current item; the resulting CurrentChanged re-raises both
            // navigation CanExecute checks.
            contactsListView.Items.MoveCurrentToNext();

            FocusSelectedItem();
        }

        /// <summary>
        /// Raise Command.SelectPrevContact CanExecute event
        /// </summary>
        /// <returns>True if previous contact exists</returns>
        private bool SelectPrevContactCanExecute()
        {
            // False when nothing is selected (-1) or the first item is selected (0).
            return contactsListView.SelectedIndex > 0;
        }

        /// <summary>
        /// Handle Command.SelectPrevContact Execute event
        /// </summary>
        private void SelectPrevContactExecute()
        {
            contactsListView.Items.MoveCurrentToPrevious();

            FocusSelectedItem();
        }

        /// <summary>
        /// Raises CanExecute state for next/previous contact command
        /// </summary>
        private void RaiseNavigationCommandCanExecute()
        {
            SelectNextContactCommand.RaiseCanExecuteChanged();
            SelectPrevContactCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Handle Items.CurrentChanged event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event argument</param>
        private void Items_CurrentChanged(object sender, EventArgs e)
        {
            RaiseNavigationCommandCanExecute();
        }

        /// <summary>
        /// Handle Loaded event
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event argument</param>
        private void ContactsListSectionView_Loaded(object sender, RoutedEventArgs e)
        {
            // Called both before and after the command binding below; each call that finds the
            // drag separator adds another visibility handler to it.
            ChangeColumnReorderSeparatorBrush();

            // When no window commands are provided, neither the selection subscription nor any
            // command binding is made.
            var commands = WindowCommandsProvider.GetCommands(this);
            if (commands != null)
            {
                // Requires DataContext to be a ContactsListLayoutViewModel by the time Loaded
                // fires.
                ContactsListLayoutViewModel viewModel = (ContactsListLayoutViewModel)DataContext;
                // Removing before adding keeps a single handler when Loaded fires again after the
                // control is reloaded.
                viewModel.Selection.SelectionChanged -= OnSelectionChanged;
                viewModel.Selection.SelectionChanged += OnSelectionChanged;

                // Clears bindings from an earlier Loaded so window commands aren't bound twice.
                CompositeCommandBindings.Clear(this);

                // Each line routes a window-level command to this view's command or to one of the
                // view model's commands.
                CompositeCommandBindings.Bind(this, commands.SelectPrevContactItem, () => SelectPrevContactCommand, SelectPrevContactCommand);
                CompositeCommandBindings.Bind(this, commands.SelectNextContactItem, () => SelectNextContactCommand, SelectNextContactCommand);
                CompositeCommandBindings.Bind(this, commands.OpenSelectedContactItem, () => OpenSelectedItemCommand, OpenSelectedItemCommand);
                CompositeCommandBindings.Bind(this, commands.CreateMessageWithSelectedContactItems, () => viewModel.NewMessageCommand, viewModel.NewMessageCommand);
                CompositeCommandBindings.Bind(this, commands.CreateMeetingWithSelectedContactItems, () => viewModel.NewMeetingCommand, viewModel.NewMeetingCommand);
                CompositeCommandBindings.Bind(this, commands.DeleteSelectedContactItems, () => viewModel.DeleteCommand, viewModel.DeleteCommand);
            }

            ChangeColumnReorderSeparatorBrush();
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Opening the selected item depends on the selection being a single item, so its
            // CanExecute is re-raised on every selection change.
            this.OpenSelectedItemCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Changes reorder separator color so it can be visible at drag move
        /// </summary>
        private void ChangeColumnReorderSeparatorBrush()
        {
            // Finds the GridView header row presenter; when none is in the visual tree, nothing is
            // changed.
            var headerRowPresenter = contactsListView.GetVisualChild<GridViewHeaderRowPresenter>();
            if (headerRowPresenter != null)
            {
                var dragIndicator = headerRowPresenter.GetVisualChild<Separator>();
                if (dragIndicator != null)
                {
                    // Each time the drag separator's visibility changes, its inner Border is
                    // painted black so it shows during a column drag.
                    dragIndicator.IsVisibleChanged += (a, c) =>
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

        #endregion

        #region Protected methods

        /// <summary>
        /// GridView used for display
        /// </summary>
        public ListViewType ListViewType
        {
            get
            {
                return this.listViewType;
            }

            set
            {
                // Raises PropertyChanged only on a real change, so repeated assignments of the
                // same layout are silent.
                if (this.listViewType != value)
                {
                    this.listViewType = value;
                    this.NotifyPropertyChanged();
                }
            }
        }

        private void ContactsListView_LayoutUpdated(object sender, EventArgs e)
        {
            // Consumes a focus request left by the post-Reset scroll handler, focusing once and
            // then clearing the flag and ForceFocus.
            if (this.mustUpdateFocus)
            {
                this.FocusSelectedItem(ForceFocus);
                this.mustUpdateFocus = false;
                ForceFocus = false;
            }

            // Runs only on the first layout pass after ListViewType changed.
            if (this.lastListViewType != ListViewType)
            {
                var layoutManager = ListViewLayoutManagerBehavior.GetGridViewLayoutManager(this.contactsListView);
                if (layoutManager != null)
                {
                    // Only Grid reloads the layout manager, and only Grid has columns
                    // recalculated on resize. List turns recalculation off.
                    if (ListViewType == ListViewType.Grid)
                    {
                        layoutManager.Reload();
                    }

                    ListViewLayoutManagerBehavior.SetRecalculateColumnsOnResize(this.contactsListView, ListViewType == ListViewType.Grid);
                }

                // Finds the PreventFlickeringOnScrollBehavior by its exact type, then detaches and
                // re-attaches it so it hooks into the list after the layout switch.
                var behavior = Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(this.contactsListView).FirstOrDefault(i => i.GetType() == typeof(PreventFlickeringOnScrollBehavior));
                if (behavior != null)
                {
                    behavior.Detach();
                    behavior.Attach(this.contactsListView);
                }
                this.FocusSelectedItem(this.ForceFocus);
            }
            // Recorded after every pass so the switch branch runs once per change.
            this.lastListViewType = ListViewType;
        }

        private void EmailListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Only width changes can switch the layout; height-only resizes are ignored.
            if (e.WidthChanged)
            {
                // Widths of 610 or more select Grid and narrower widths select List. The setter
                // notifies only on a real change, so resizing within one range raises nothing.
                if (e.NewSize.Width >= 610)
                {
                    ListViewType = ListViewType.Grid;
                }
                else if (e.NewSize.Width < 610)
                {
                    ListViewType = ListViewType.List;
                }
            }
        }

        private void ContactsListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only a full Reset of the items repositions the scroll; every action still re-raises
            // the navigation commands below.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reads ItemsControl's non-public _itemsHost field through reflection to reach the
                // VirtualizingStackPanel that hosts the items.
                var itemsHost = (VirtualizingStackPanel)typeof(ItemsControl).InvokeMember("_itemsHost", BindingFlags.Instance | BindingFlags.GetField | BindingFlags.NonPublic, null, contactsListView, null);
                var dataSource = contactsListView.Items.SourceCollection as System.ComponentModel.ICollectionView;

                // Only proceeds when the source is an ICollectionView with a current item
                // (CurrentPosition of 0 or more) and the panel was found.
                if (dataSource != null && itemsHost != null && dataSource.CurrentPosition >= 0)
                {
                    var scrollOwner = itemsHost.ScrollOwner;
                    if (scrollOwner != null)
                    {
                        // Declared before assignment so the lambda can unsubscribe itself.
                        ScrollChangedEventHandler scrollChangedHandler = null;
                        scrollChangedHandler = (s, ev) =>
                        {
                            // Unsubscribes first so the handler runs on only the first
                            // ScrollChanged after the Reset.
                            scrollOwner.ScrollChanged -= scrollChangedHandler;
                            var stackPanel = (VirtualizingStackPanel)typeof(ItemsControl).InvokeMember("_itemsHost", BindingFlags.Instance | BindingFlags.GetField | BindingFlags.NonPublic, null, this.contactsListView, null);
                            // Places the current item on the last visible row: CurrentPosition 50
                            // with ViewportHeight 10 gives 50 - 9 = 41; position 3 gives a
                            // negative value, clamped to 0.
                            stackPanel.SetVerticalOffset(Math.Max(dataSource.CurrentPosition - (stackPanel.ViewportHeight - 1), 0));

                            // The focus itself is deferred to the next LayoutUpdated, after the
                            // new offset has been laid out.
                            this.mustUpdateFocus = true;
                        };

                        scrollOwner.ScrollChanged += scrollChangedHandler;
                    }
                }
            }

            RaiseNavigationCommandCanExecute();
        }

        #endregion

        #region INotifyPropertyChanged impl

        /// <summary>
        /// Fires when property changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify when property is changed
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // CallerMemberName supplies the calling property's name, such as "ListViewType" from
            // its setter.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Reads the DataContext of the ContactsListSection element rather than this control's own
        /// DataContext.
        /// </summary>
        private ContactsListLayoutViewModel ViewModel => (ContactsListLayoutViewModel)ContactsListSection.DataContext;

        /// <summary>
        /// Focuses selected item in listview
        /// </summary>
        public void FocusSelectedItem(bool forceKeyboardFocus = true)
        {
            // The returned task isn't awaited; Forget is given the logger.
            contactsListView.FocusSelectedItem(forceKeyboardFocus).Forget(logger);
        }

        /// <summary>
        /// Really forcing mouse to scroll to new selected item if it's needed 
        /// </summary>
        public bool ForceFocus
        {
            get => (bool)GetValue(ForceFocusProperty);
            set => SetValue(ForceFocusProperty, value);
        }

        #region Context Menu

        private void ContextMenu_OnOpening(object sender, ContextMenuEventArgs e)
        {
            // Walks up from the clicked element to its ListViewItem; the menu is suppressed when
            // the click isn't on an item or is on a group row.
            var item = (e.OriginalSource as DependencyObject)?.FindParent<ListViewItem>();
            if (item == null || (item.DataContext is VirtualItem virtualItem && virtualItem.IsGroup()))
            {
                e.Handled = true;
            }

            // Refreshes every bound command so menu items reflect the current selection when the
            // menu opens.
            RaiseCanExecuteChanged();
        }

        #endregion

        private void RaiseCanExecuteChanged()
        {
            // Only commands deriving from DelegateCommandBase are refreshed; other bound commands
            // are skipped.
            var commandBindings = CompositeCommandBindings.GetCommandBindings(this);
            foreach (var command in commandBindings)
            {
                (command.Command as DelegateCommandBase)?.RaiseCanExecuteChanged();
            }
        }

        #region SelectAllContactItems
        /// <summary>
        /// Select all items in the ListBox
        /// </summary>
        public void SelectAllContactItems()
        {
            this.contactsListView.SelectAll();
        }

        private void SearchBarView_AdvansedSearchPopupClosed(object sender, EventArgs e)
        {
            // Returns focus to the selected item once the advanced search popup closes.
            this.FocusSelectedItem();
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Contacts open the contact editor and groups open the group editor, each with the account
        /// from ListItemId; other data opens nothing, and exceptions are logged without being
        /// rethrown.
        /// </summary>
        protected void OpenEntry(VirtualItem currentSelection)
        {
            try
            {
                if (currentSelection.Data is ContactLightViewModel contact)
                {
                    this.contactWindowService.ShowEditorWindow(contact.Id, currentSelection.ListItemId.Account);
                }
                else if (currentSelection.Data is GroupLightViewModel group)
                {
                    this.groupWindowService.ShowEditorWindow(group.Id, currentSelection.ListItemId.Account);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex);
            }
        }

        protected bool CanOpenEntry(VirtualItem currentSelection)
        {
            // Requires an item and a single selection; after that, only contacts can be refused.
            bool canOpen = currentSelection != null && this.ViewModel.Selection.IsSingleSelection;

            if (canOpen)
            {
                if (currentSelection.Data is ContactLightViewModel contact)
                {
                    // When the contact's account is found, the result becomes its folder's
                    // CanManipulate; when it isn't found, the contact stays openable.
                    IContactsAccount account = this.contactsApplication.GetAccount<IContactsAccount>(contact.Account);
                    if (account != null)
                    {
                        canOpen = account.Folders.GetFolder(contact.FolderId).CanManipulate();
                    }
                }
            }

            return canOpen;
        }

        protected void OpenSelectedItemEntry()
        {
            OpenEntry(this.ViewModel.Selection.SelectedItem);
        }

        protected bool CanOpenSelectedItemEntry()
        {
            // Requires at least one selected item and a single selection.
            return this.ViewModel.Selection.HasSelectedItems && this.ViewModel.Selection.IsSingleSelection;
        }
        #endregion

        private void StackPanel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Reacts only to a left double click while the list shows no items but folders exist.
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left && e.ClickCount == 2 && this.ViewModel.Count == 0 && this.ViewModel.FoldersCount > 0)
            {
                // The creator opens only when the last selected folder is a
                // ContactsFolderViewModel that allows creating contacts.
                if ((this.ViewModel.LastSelectedFolder as Controls.TreeView.ContactsFolderViewModel)?.CanCreateContacts == true)
                {
                    if (this.ViewModel.LastSelectedFolder == null)
                    {
                        this.contactWindowService.ShowCreatorWindow();
                    }
                    else
                    {
                        // Opens the creator for the folder's Id and account.
                        this.contactWindowService.ShowCreatorWindow(this.ViewModel.LastSelectedFolder.Id, this.ViewModel.LastSelectedFolder.Account.Account);
                    }
                }
            }
        }

        private void ChangeAlphabetLanguage_Click(object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).ContextMenu.IsOpen = true;
        }

        private void AlphabetButton_Click(object sender, RoutedEventArgs e)
        {
            // Uses the first character of the button's TextBlock text as the letter to jump to.
            char letter = ((sender as Button).Content as TextBlock).Text[0];
            var itemsSource = (SortedVirtualCollectionView)this.contactsListView.ItemsSource;

            // Builds a probe item whose sort keys are the letter and an empty ListItemId, so the
            // binary search lands at that letter's position in the sorted view.
            var about = new ListItemId(null, 0);
            var tmLabelCompareObject = new VirtualItem(0, about, new IComparable[]
            {
                letter.ToString(), about
            }, null);
            int searchGroupIndex = itemsSource.BinarySearch(tmLabelCompareObject);
            if (searchGroupIndex < 0)
            {
                // A negative result is the bitwise complement of the insertion point: -4 becomes
                // 3, the first item sorting after the probe.
                searchGroupIndex = ~searchGroupIndex;
            }
            // A letter past every item clamps to the last index; with an empty collection this
            // gives -1, and nothing is scrolled or selected.
            if (searchGroupIndex >= itemsSource.Count)
            {
                searchGroupIndex = itemsSource.Count - 1;
            }
            if (searchGroupIndex != -1)
            {
                // Passes the item index as the vertical offset, then selects that item.
                this.contactsListView.GetScrollViewer().ScrollToVerticalOffset(searchGroupIndex);
                this.contactsListView.SelectedIndex = searchGroupIndex;
            }
        }
    }
}
