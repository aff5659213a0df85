/*
 * Hosts the mail message list, picking a wide Grid or narrow List layout from the control's width
 * and wiring the main command set to the mail list view model when loaded. The view-side commands
 * for next/previous message and copy re-check whether they can run on each current-item change and
 * each change to the list. A Reset of the list arms a one-shot scroll handler that scrolls back to
 * the current item and sets a flag, which the next layout pass uses to refocus the selected row.
 * Layout passes also reconfigure column sizing and reattach the anti-flicker behavior when the
 * layout type changes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using OfficeSuite.DragAndDrop.Wpf;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Core.DragAndDrop;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf;
using OfficeSuite.Organizer.Wpf.Behaviors;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.ViewModels;
using Prism.Commands;

namespace OfficeSuite.Mail.Wpf.Views
{
	/// <summary>
	/// Interaction logic for MailMessagesListView.xaml
	/// </summary>	
	public partial class MailMessagesListView2 : System.Windows.Controls.UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Bubbling routed event, raised only after messages have been placed on the clipboard, so
		/// ancestors can react to a finished copy.
		/// </summary>
		public static readonly RoutedEvent MessagesCopiedEvent = EventManager.RegisterRoutedEvent(
			nameof(MessagesCopied),
			RoutingStrategy.Bubble,
			typeof(RoutedEventHandler),
			typeof(MailMessagesListView2));

		public event RoutedEventHandler MessagesCopied
		{
			add => this.AddHandler(MessagesCopiedEvent, value);
			remove => this.RemoveHandler(MessagesCopiedEvent, value);
		}

		/// <summary>
		/// Read by the layout pass when it refocuses the selected item and reset to false after a
		/// pending refocus runs, so a forced keyboard focus applies to a single refocus.
		/// </summary>
		public static readonly DependencyProperty ForceFocusProperty =
			DependencyProperty.Register(
				nameof(MailMessagesListView2.ForceFocus),
				typeof(bool),
				typeof(MailMessagesListView2),
				new PropertyMetadata(false));

		/// <summary>
		/// Current layout, chosen from the control's width in the size handler.
		/// </summary>
		private ListViewType listViewType;

		/// <summary>
		/// Layout seen on the previous layout pass; a difference from ListViewType makes the layout
		/// handler rebuild column sizing once per change.
		/// </summary>
		private ListViewType lastListViewType;

		/// <summary>
		/// Parameterless constructor for XAML; resolves each dependency through the service locator
		/// and passes it to the main constructor.
		/// </summary>
		public MailMessagesListView2() : this(
			CommonServiceLocator.ServiceLocator.Current.GetInstance<ILogger>(),
			CommonServiceLocator.ServiceLocator.Current.GetInstance<IAsyncDataObjectFactory>(),
			CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Framework.Wpf.IClipboard>(),
			CommonServiceLocator.ServiceLocator.Current.GetInstance<ILayoutSettings>())
		{
		}

		/// <summary>
		/// Keeps the layout-settings binding referenced for the control's lifetime.
		/// </summary>
		private readonly List<IBinding> bindings = new List<IBinding>();

		public MailMessagesListView2(
			ILogger logger,
			IAsyncDataObjectFactory asyncDataObjectFactory,
			OfficeSuite.Framework.Wpf.IClipboard clipboard,
			ILayoutSettings layoutSettings)
		{
			this.logger = logger;
			this.asyncDataObjectFactory = asyncDataObjectFactory;
			Clipboard = clipboard;

			this.layoutSettings = layoutSettings;

			// Must run before the subscriptions below, because mailMessages is created by the XAML
			// load.
			this.InitializeComponent();

			((System.Collections.Specialized.INotifyCollectionChanged)this.mailMessages.Items).CollectionChanged += this.EmailListView_CollectionChanged;
			this.mailMessages.Items.CurrentChanged += this.Items_CurrentChanged;
			this.SizeChanged += this.EmailListView_SizeChanged;
			this.mailMessages.LayoutUpdated += this.MailMessages_LayoutUpdated;

			this.Loaded += EmailListView_Loaded;
			this.Unloaded += EmailListView_Unloaded;

			// Starts in List layout until the first width change picks a layout.
			this.ListViewType = ListViewType.List;

			this.SelectPrevMailCommand = new DelegateCommand(
				this.SelectPrevMailExecute, this.SelectPrevMailCanExecute);

			this.SelectNextMailCommand = new DelegateCommand(
				this.SelectNextMailExecute, this.SelectNextMailCanExecute);

			this.CopyMessagesCommand = new DelegateCommand(
				this.CopyMessagesExecute, this.CopyMessagesCanExecute);

			IsVisibleChanged += MailMessagesListView2_IsVisibleChanged;

			// One-way binding so MailLayoutType follows later changes in the layout settings.
			this.bindings.Add(this.layoutSettings
				.BindProperty(l => l.MailLayoutType)
				.ToProperty(this, s => s.MailLayoutType, Mode.OneWay));

			// The binding only carries later changes, so the current value is copied here once.
			this.MailLayoutType = this.layoutSettings.MailLayoutType;
		}

		private readonly ILogger logger;
		private readonly IAsyncDataObjectFactory asyncDataObjectFactory;
		private readonly ILayoutSettings layoutSettings;

		private void MailMessagesListView2_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Only on becoming visible; the focus call is queued on the dispatcher so it runs
			// after the current visibility change, and its task is handed to Forget with the
			// logger instead of being awaited.
			if ((bool)e.NewValue)
			{
				this.Dispatcher.InvokeAsync(
					() => this.mailMessages.FocusSelectedItem().Forget(this.logger),
					System.Windows.Threading.DispatcherPriority.Normal);
			}
		}

		/// <summary>
		/// False when the DataContext is not the mail list view model or it has no list model;
		/// folder lists flagged as Trash never allow copy, and every other case depends only on
		/// there being a selection.
		/// </summary>
		private bool CopyMessagesCanExecute()
		{
			bool result = false;

			if (this.DataContext is MainLayoutMailListViewModel2 viewModel &&
			    viewModel.ListViewModel != null)
			{
				if (viewModel.ListViewModel is FolderMailListViewModel2 folderModel)
				{
					result = !folderModel.FolderOptions.HasFlag(FolderOptions.Trash) &&
					         viewModel.Selection.HasSelectedItems;
				}
				else
				{
					result = viewModel.Selection.HasSelectedItems;
				}
			}

			return result;
		}

		private void CopyMessagesExecute()
		{
			// Expanding collapsed groups and selecting their items happens before MailItemInfo is
			// read, so the copied info reflects that widened selection.
			this.mailMessages.ExpandCollapsedGroupsInSelection();
			this.mailMessages.SelectGroupItems();

			MailItemsInfo mailMessagesInfo = this.mailMessages.MailItemInfo;

			try
			{
				// Any failure while building the data object or setting the clipboard is logged
				// and swallowed, and MessagesCopied is then not raised.
				AsyncDataObject asyncDataObject = this.asyncDataObjectFactory.Create(mailMessagesInfo);
				this.Clipboard.SetDataObject(asyncDataObject, false);
				RoutedEventArgs e = new RoutedEventArgs(MessagesCopiedEvent);
				this.RaiseEvent(e);
			}
			catch (Exception ex)
			{
				this.logger.LogError(ex);
			}
		}

		/// <summary>
		/// Undoes the subscription added in Loaded; Loaded can fire again after an unload, and
		/// without this the menu handler would be attached twice.
		/// </summary>
		private void EmailListView_Unloaded(object sender, RoutedEventArgs e)
		{
			ContextMenu ctx = GetContextMenu();
			if (ctx != null)
			{
				ctx.Loaded -= ContextMenu_Loaded;
			}
		}

		private bool SelectNextMailCanExecute()
		{
			// True only when a later row exists: with 5 rows and index 4 the test is 4 < 4, false;
			// an empty list gives -1 < -1, false; no selection in a non-empty list gives -1 <
			// Count - 1, true.
			return this.mailMessages.SelectedIndex < this.mailMessages.Items.Count - 1;
		}

		private void SelectNextMailExecute()
		{
			// Moves the current item of the Items view and then focuses the selected row so
			// keyboard navigation continues from it.
			this.mailMessages.Items.MoveCurrentToNext();
			this.FocusSelectedItem();
		}

		private bool SelectPrevMailCanExecute()
		{
			// True only when the selection is past the first row; no selection (-1) and the first
			// row (0) both give false.
			return this.mailMessages.SelectedIndex > 0;
		}

		private void SelectPrevMailExecute()
		{
			this.mailMessages.Items.MoveCurrentToPrevious();
			this.FocusSelectedItem();
		}

		/// <summary>
		/// Called on every current-item change and every collection change, since all three
		/// can-execute results depend on the selection or the row count.
		/// </summary>
		private void RaiseNavigationCommandsCanExecute()
		{
			this.SelectNextMailCommand.RaiseCanExecuteChanged();
			this.SelectPrevMailCommand.RaiseCanExecuteChanged();
			this.CopyMessagesCommand.RaiseCanExecuteChanged();
		}

		private void Items_CurrentChanged(object sender, EventArgs e)
		{
			RaiseNavigationCommandsCanExecute();
		}

		protected DelegateCommand SelectPrevMailCommand { get; set; }

		protected DelegateCommand SelectNextMailCommand { get; set; }

		protected DelegateCommand CopyMessagesCommand { get; set; }

		public IAsyncDataObjectFactory VirtualFileDataObjectFactory { get; set; }

		public OfficeSuite.Framework.Wpf.IClipboard Clipboard { get; set; }

		#region EmailListView Even Handlers

		/// <summary>
		/// Each load clears the composite bindings for this control and binds them again, so
		/// repeated Loaded events never stack duplicate bindings.
		/// </summary>
		private void EmailListView_Loaded(object sender, RoutedEventArgs e)
		{
			ChangeColumnReorderSeparatorBrush();

			var commands = this.GetCommands();
			if (commands != null)
			{
				var viewModel = this.DataContext as MainLayoutMailListViewModel2;

				CompositeCommandBindings.Clear(this);
				// Each binding pairs a shared command with a getter for the current command and
				// that command's present value; most targets come from the view model, while next,
				// previous and copy use this control's own commands.
				CompositeCommandBindings.Bind(this, commands.Send, () => viewModel.MailMessageSendCommand, viewModel.MailMessageSendCommand);
				CompositeCommandBindings.Bind(this, commands.Edit, () => viewModel.MailMessageEditCommand, viewModel.MailMessageEditCommand);
				CompositeCommandBindings.Bind(this, commands.Archive, () => viewModel.MailMessageArchivedCommand, viewModel.MailMessageArchivedCommand);
				CompositeCommandBindings.Bind(this, commands.SelectNextMail, () => this.SelectNextMailCommand, this.SelectNextMailCommand);
				CompositeCommandBindings.Bind(this, commands.SelectPrevMail, () => this.SelectPrevMailCommand, this.SelectPrevMailCommand);
				CompositeCommandBindings.Bind(this, commands.ToggleRead, () => viewModel.ToggleReadCommand, viewModel.ToggleReadCommand);
				CompositeCommandBindings.Bind(this, commands.MarkAsRead, () => viewModel.MarkAsReadCommand, viewModel.MarkAsReadCommand);
				CompositeCommandBindings.Bind(this, commands.MarkAsUnread, () => viewModel.MarkAsUnreadCommand, viewModel.MarkAsUnreadCommand);
				CompositeCommandBindings.Bind(this, commands.MarkReadAll, () => viewModel.MailMessageMarkReadAllCommand, viewModel.MailMessageMarkReadAllCommand);
				CompositeCommandBindings.Bind(this, commands.Reply, () => viewModel.MailMessageReplyCommand, viewModel.MailMessageReplyCommand);
				CompositeCommandBindings.Bind(this, commands.ReplyAll, () => viewModel.MailMessageReplyAllCommand, viewModel.MailMessageReplyAllCommand);
				CompositeCommandBindings.Bind(this, commands.Forward, () => viewModel.MailMessageForwardCommand, viewModel.MailMessageForwardCommand);
				CompositeCommandBindings.Bind(this, commands.ToggleFlag, () => viewModel.FlaggedChangedCommand, viewModel.FlaggedChangedCommand);
				CompositeCommandBindings.Bind(this, commands.Delete, () => viewModel.MailMessageDeleteCommand, viewModel.MailMessageDeleteCommand);
				CompositeCommandBindings.Bind(this, commands.PermanentDelete, () => viewModel.MailMessagePermanentDeleteCommand, viewModel.MailMessagePermanentDeleteCommand);
				CompositeCommandBindings.Bind(this, commands.MoveToJunk, () => viewModel.MailMessageMoveToJunkCommand, viewModel.MailMessageMoveToJunkCommand);
				CompositeCommandBindings.Bind(this, commands.MoveToInbox, () => viewModel.MailMessageMoveToInboxCommand, viewModel.MailMessageMoveToInboxCommand);
				CompositeCommandBindings.Bind(this, commands.MoveJunkToInbox, () => viewModel.MailMessageNotJunkCommand, viewModel.MailMessageNotJunkCommand);
				CompositeCommandBindings.Bind(this, commands.CopyMessages, () => this.CopyMessagesCommand, this.CopyMessagesCommand);
				CompositeCommandBindings.Bind(this, commands.SaveItems, () => viewModel.SaveMessagesCommand, viewModel.SaveMessagesCommand);
				CompositeCommandBindings.Bind(this, commands.Print, () => viewModel.PrintCommand, viewModel.PrintCommand);
			}

			ChangeColumnReorderSeparatorBrush();

			// Hooks the context menu so the Send command re-checks whether it can run each time
			// the menu loads.
			ContextMenu ctx = GetContextMenu();
			if (ctx != null)
			{
				ctx.Loaded += ContextMenu_Loaded;
			}
		}

		private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.DataContext is MainLayoutMailListViewModel2 viewModel)
			{
				viewModel.MailMessageSendCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Returns the ContextMenu of the first ListView found among this control's children, or
		/// null when no ListView is found or it has no menu.
		/// </summary>
		private ContextMenu GetContextMenu()
		{
			ContextMenu ctx = null;

			ListView listView = this.FindChildByType<ListView>();
			if (listView != null)
			{
				ctx = listView.ContextMenu;
			}

			return ctx;
		}

		/// <summary>
		/// The handler is attached to the drag indicator, not run immediately: each time the
		/// separator's visibility changes, its inner Border is painted black. Nothing happens if
		/// the header presenter or separator is not yet in the visual tree.
		/// </summary>
		private void ChangeColumnReorderSeparatorBrush()
		{
			// Change color of the separator for column reorder from white (on col. header background) to black 
			GridViewHeaderRowPresenter gvhrp = this.mailMessages.GetVisualChild<GridViewHeaderRowPresenter>();
			if (gvhrp != null)
			{
				System.Windows.Controls.Separator dragIndicator = gvhrp.GetVisualChild<Separator>();
				if (dragIndicator != null)
				{
					dragIndicator.IsVisibleChanged += (o, ev) =>
						{
							Border bd = dragIndicator.GetVisualChild<Border>();
							if (bd != null)
							{
								bd.Background = System.Windows.Media.Brushes.Black;
							}
						};
				}
			}
		}

		public ListViewType ListViewType
		{
			get => this.listViewType;
			set
			{
				// Raises PropertyChanged only on a real change, so the size handler can set the
				// same value on every resize without extra notifications.
				if (this.listViewType != value)
				{
					this.listViewType = value;
					this.NotifyPropertyChanged();
				}
			}
		}

		/// <summary>
		/// Set by the one-shot scroll handler after a list Reset and consumed by the next layout
		/// pass, because focusing is only reliable once layout has settled.
		/// </summary>
		private bool mustUpdateFocus;

		private void MailMessages_LayoutUpdated(object sender, EventArgs e)
		{
			// Pending refocus runs once; ForceFocus is cleared with the flag so later refocuses
			// fall back to the non-forced default.
			if (this.mustUpdateFocus)
			{
				this.FocusSelectedItem(ForceFocus);
				this.mustUpdateFocus = false;
				this.ForceFocus = false;
			}

			if (this.lastListViewType != this.ListViewType)
			{
				var layoutManager = ListViewLayoutManagerBehavior.GetGridViewLayoutManager(this.mailMessages);
				if (layoutManager != null)
				{
					// Grid columns need recalculation after the switch; column recalculation on
					// resize is enabled only while in Grid layout.
					if (this.ListViewType == ListViewType.Grid)
					{
						// Condition required to do layout recalculation
						// since in Compact View layout is always the same
						// on size changed.
						layoutManager.Reload();
					}
					ListViewLayoutManagerBehavior.SetRecalculateColumnsOnResize(this.mailMessages, this.ListViewType == ListViewType.Grid);
				}

				// The anti-flicker behavior is detached and attached again so it binds to the list
				// as it is after the layout change.
				var pfosb = Interaction.GetBehaviors(this.mailMessages).FirstOrDefault(i => i.GetType() == typeof(PreventFlickeringOnScrollBehavior));
				if (pfosb != null)
				{
					pfosb.Detach();
					pfosb.Attach(this.mailMessages);
				}

				this.FocusSelectedItem(ForceFocus);
			}

			// Recorded on every pass so the layout-type block above runs once per change rather
			// than on every layout update.
			this.lastListViewType = this.ListViewType;
		}

		private void EmailListView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Only width changes count; 610 or more selects Grid and anything below selects List,
			// e.g. 610 gives Grid and 609.5 gives List.
			if (e.WidthChanged)
			{
				if (e.NewSize.Width >= 610)
				{
					this.ListViewType = ListViewType.Grid;
				}
				else if (e.NewSize.Width < 610)
				{
					this.ListViewType = ListViewType.List;
				}
			}
		}

		private void EmailListView_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Only a Reset (a batch replacement of the rows) triggers the scroll restore; other
			// changes only re-check the commands below.
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
			{
				// Get the ViewportHeight and ScrollOwner of the ListView after the batch update is complete
				// and scroll the current item into view
				VirtualizingStackPanel itemsHost = (VirtualizingStackPanel)typeof(ItemsControl).InvokeMember(
					"_itemsHost",
					BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
					null,
					this.mailMessages,
					null);

				// Needs a current item (CurrentPosition of zero or more) and a realized panel;
				// otherwise nothing is scrolled.
				if (this.mailMessages.Items.SourceCollection is ICollectionView view &&
				    itemsHost != null && view.CurrentPosition >= 0)
				{
					ScrollViewer scrollViewer = itemsHost.ScrollOwner;
					if (scrollViewer != null)
					{
						ScrollChangedEventHandler scrollChangedHandler = null;
						// One-shot handler: it removes itself on the first scroll change, then
						// re-reads the items panel at that moment instead of reusing the one
						// captured earlier.
						scrollChangedHandler = (s, ev) =>
							{
								scrollViewer.ScrollChanged -= scrollChangedHandler;
								VirtualizingStackPanel itemsHostLocal = (VirtualizingStackPanel)typeof(ItemsControl).InvokeMember(
									"_itemsHost",
									BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField,
									null,
									this.mailMessages,
									null);
								// Offset is CurrentPosition minus (ViewportHeight - 1), floored at
								// 0: CurrentPosition 50 with ViewportHeight 20 gives 31, and
								// CurrentPosition 5 gives a negative value, so 0.
								itemsHostLocal.SetVerticalOffset(
									Math.Max(
										view.CurrentPosition - (itemsHostLocal.ViewportHeight - 1),
										0));

								// Force LayoutUpdated to put focus on selected item
								mustUpdateFocus = true;
							};

						scrollViewer.ScrollChanged += scrollChangedHandler;
					}
				}
			}

			RaiseNavigationCommandsCanExecute();
		}

		#endregion

		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Notifies that a property has been changed.
		/// </summary>
		private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion

		#region EmailMessages Event Handlers

		/// <summary>
		/// Casts the DataContext of MailMessagesListView directly, so a DataContext of another type
		/// throws InvalidCastException.
		/// </summary>
		private MainLayoutMailListViewModel2 EmailListViewModel => (MainLayoutMailListViewModel2)this.MailMessagesListView.DataContext;

		/// <summary>
		/// Sorts the messages by the clicked column.
		/// </summary>
		/// <param name="sender">Represents an instance of the object that sends the event.</param>
		/// <param name="e">Contains event data of a routed event.</param>
		private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
		{
			var headerClicked = e.OriginalSource as GridViewColumnHeader;
			// Padding headers (the filler past the last column) are ignored, and nothing is sorted
			// while SortByCommand cannot run.
			if (headerClicked != null && headerClicked.Role != GridViewColumnHeaderRole.Padding &&
				((ICommand)this.EmailListViewModel.SortByCommand).CanExecute(null))
			{
				if (this.TryGetMessageSort(headerClicked.Column.HeaderTemplate, out SortType sort))
				{
					// Sorting may be reversed on a repeat click; the text columns From, To and
					// Subject default to ascending and every other column to descending.
					this.EmailListViewModel.SortByCommand.Execute(new SortParams
					{
						SortType = sort,
						CanReverse = true,
						DefaultDirection = sort == SortType.From ||
										   sort == SortType.To ||
										   sort == SortType.Subject
										   ? SortDirection.Ascending
										   : SortDirection.Descending,
					});
				}
			}
		}

		/// <summary>
		/// Matches the header template by reference against this control's resources; sort starts
		/// as DateReceived and stays so when no template matches, and then the method returns
		/// false.
		/// </summary>
		private bool TryGetMessageSort(DataTemplate columnHeaderTemplate, out SortType sort)
		{
			var result = true;

			sort = SortType.DateReceived;
			if (columnHeaderTemplate == this.Resources["FromHeaderTemplate"])
			{
				sort = SortType.From;
			}
			else if (columnHeaderTemplate == this.Resources["ToHeaderTemplate"])
			{
				sort = SortType.To;
			}
			else if (columnHeaderTemplate == this.Resources["SubjectHeaderTemplate"])
			{
				sort = SortType.Subject;
			}
			else if (columnHeaderTemplate == this.Resources["DateHeaderTemplate"])
			{
				if (this.EmailListViewModel?.ListViewModel is FolderMailListViewModel2 folderMailListViewModel)
				{
					// Folders sort by the received date, as other lists do (the folder options
					// hold no month view).
					sort = SortType.DateReceived;
				}
				else
				{
					sort = SortType.DateReceived;
				}
			}
			else if (columnHeaderTemplate == this.Resources["AttachmentHeaderTemplate"])
			{
				sort = SortType.HasAttachments;
			}
			else if (columnHeaderTemplate == this.Resources["DraftHeaderTemplate"])
			{
				sort = SortType.IsDraft;
			}
			else if (columnHeaderTemplate == this.Resources["SizeHeaderTemplate"])
			{
				sort = SortType.Size;
			}
			else if (columnHeaderTemplate == this.Resources["ImportanceHeaderTemplate"])
			{
				sort = SortType.Importance;
			}
			else
			{
				result = false;
			}

			return result;
		}

		#endregion

		/// <summary>
		/// Focuses the selected row without awaiting; the returned task is passed to Forget along
		/// with the logger.
		/// </summary>
		public void FocusSelectedItem(bool forceKeyboardFocus = true) => this.mailMessages.FocusSelectedItem(forceKeyboardFocus).Forget(this.logger);

		/// <summary>Gets or sets the ForceFocus property. This dependency property 
		/// indicates if focus should be forced on selected item.</summary>
		public bool ForceFocus
		{
			get => (bool)this.GetValue(ForceFocusProperty);
			set => this.SetValue(ForceFocusProperty, value);
		}

		private void mailMessages_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			// The menu is suppressed when the click is not inside a row or the row holds a group
			// header.
			var originalSource = e.OriginalSource as DependencyObject;
			var parentListViewItem = originalSource?.FindParent<ListViewItem>();
			if (parentListViewItem == null || (parentListViewItem.DataContext as VirtualItem)?.IsGroup() == true)
			{
				e.Handled = true;
			}
			// A held Ctrl key shows the extra download-and-save menu entry; otherwise it is
			// collapsed.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				downloadAndSave.Visibility = Visibility.Visible;
			}
			else
			{
				downloadAndSave.Visibility = Visibility.Collapsed;
			}
			// Runs even when the menu is suppressed, so every bound command re-checks whether it
			// can run.
			this.RaiseCanExecuteChanged();
		}

		public void RaiseCanExecuteChanged()
		{
			// Only bindings whose command is a DelegateCommand are refreshed; other command types
			// are skipped.
			foreach (CompositeCommandBindings.CommandBinding commandBinding in this.GetCommandBindings())
			{
				(commandBinding.Command as DelegateCommand)?.RaiseCanExecuteChanged();
			}

			var commands = this.GetCommands();
			if (commands != null)
			{
				// Paste is not among the composite bindings, so it is refreshed separately.
				commands.RaisePasteCommandCanExecuteChanged();
			}
		}

		public void SelectAllMailMessages()
		{
			this.mailMessages.SelectAll();
		}

		private void SearchBarView_AdvansedSearchPopupClosed(object sender, EventArgs e)
		{
			this.FocusSelectedItem();
		}

		private MailLayoutType mailLayoutType;

		/// <summary>
		/// Kept in step with the layout settings by the one-way binding set up in the constructor;
		/// changes raise PropertyChanged.
		/// </summary>
		public MailLayoutType MailLayoutType
		{
			get => this.mailLayoutType;
			set
			{
				if (this.mailLayoutType != value)
				{
					this.mailLayoutType = value;
					this.NotifyPropertyChanged();
				}
			}
		}
	}
}
