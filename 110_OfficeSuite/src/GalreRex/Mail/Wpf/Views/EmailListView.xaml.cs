/*
 * Code-behind for the mail message list. It switches between list and grid layouts based on width,
 * with the switch at 610. On load it binds window-level commands to the view model's commands and
 * to its own navigation and copy commands. After a reset of the item collection, it scrolls the
 * current message back into view. A later layout pass then focuses the selected row, using flags
 * shared between the collection, scroll and layout handlers. Clicks on grid column headers are
 * turned into sort requests for the view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using GalreRex.DragAndDrop.Wpf;
using GalreRex.DragAndDrop.Wpf.Renderers;
using GalreRex.Framework.Wpf;
using GalreRex.Mail.Common;
using GalreRex.Mail.Common.DataTransfer;
using GalreRex.Mail.Storage.Entities;
using GalreRex.Mail.Wpf.Behaviors;
using GalreRex.Mail.Wpf.Commands;
using GalreRex.Mail.Wpf.Controls;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Core.DragAndDrop;
using GalreRex.Mail.Wpf.Enums;
using GalreRex.Mail.Wpf.Models;
using GalreRex.Mail.Wpf.ViewModels;
using GalreRex.Mail.Wpf.Views.Controls;
using GalreRex.Storage.Enums;
using Telerik.Windows.Controls;

namespace GalreRex.Mail.Wpf.Views
{
	public partial class EmailListView : UserControlBase, INotifyPropertyChanged
	{
		/// <summary>
		/// Bubbling event raised by CopyMessagesExecute once the selection has been placed on the
		/// clipboard, so ancestors can react to the copy.
		/// </summary>
		public static readonly RoutedEvent MessagesCopiedEvent =
		EventManager.RegisterRoutedEvent("MessagesCopied", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
															typeof(EmailListView));

		/// <summary>
		/// Read and then reset by MailMessages_LayoutUpdated when a deferred focus is pending. It
		/// decides whether FocusSelectedItem takes keyboard focus unconditionally.
		/// </summary>
		public static readonly DependencyProperty ForceFocusProperty =
			DependencyProperty.Register("ForceFocus", typeof(bool), typeof(EmailListView), new PropertyMetadata(false));

		/// <summary>
		/// Created in the constructor and registered against the window-level commands in
		/// EmailListView_Loaded.
		/// </summary>
		protected RelayCommand SelectPrevMailCommand { get; set; }
		protected RelayCommand SelectNextMailCommand { get; set; }
		protected RelayCommand CopyMessagesCommand { get; set; }

		/// <summary>
		/// Current layout. Layout-manager and behavior work happens on the next layout pass, not in
		/// the setter.
		/// </summary>
		private ListViewType listViewType;
		/// <summary>
		/// Layout seen at the previous layout pass; a mismatch with ListViewType triggers the
		/// one-time switch work.
		/// </summary>
		private ListViewType lastListViewType;
		/// <summary>
		/// Set after the scroll position is restored on a reset; consumed, and cleared, by the next
		/// layout pass.
		/// </summary>
		private bool mustUpdateFocus;
		/// <summary>
		/// Custom clipboard format name under which selected message info is stored.
		/// </summary>
		private const string MailMessageListDataFormat = "MailMessageListData";

		public IAsyncDataObjectFactory VirtualFileDataObjectFactory { get; set; }

		public EmailListView()
		{
			InitializeComponent();
			((INotifyCollectionChanged)mailMessages.Items).CollectionChanged += EmailListView_CollectionChanged;
			mailMessages.Items.CurrentChanged += Items_CurrentChanged;
			SizeChanged += EmailListView_SizeChanged;
			mailMessages.LayoutUpdated += MailMessages_LayoutUpdated;
			Loaded += EmailListView_Loaded;
			Unloaded += EmailListView_Unloaded;

			// Starts in list layout; EmailListView_SizeChanged switches to grid once the width is
			// at least 610.
			ListViewType = ListViewType.List;

			SelectPrevMailCommand = new RelayCommand(SelectPrevMailExecute, SelectPrevMailCanExecute);
			SelectNextMailCommand = new RelayCommand(SelectNextMailExecute, SelectNextMailCanExecute);
			CopyMessagesCommand = new RelayCommand(CopyMessagesExecute, CopyMessagesCanExecute);
		}

		/// <summary>
		/// Enabled only when the view model has a current folder that is not local and at least one
		/// message is selected. It is re-queried from Items_CurrentChanged and after a collection
		/// reset.
		/// </summary>
		private bool CopyMessagesCanExecute() => DataContext is EmailListViewModel model && model.CurrentFolder != null && !model.CurrentFolder.Local && mailMessages.SelectedItems.Count > 0;

		private void CopyMessagesExecute()
		{
			// Selected message info goes onto the clipboard under the custom format before
			// MessagesCopied is raised.
			var list = EmailListViewModel.GetSelectedMessagesInfo();
			Clipboard.SetData(MailMessageListDataFormat, list);

			var args = new RoutedEventArgs(MessagesCopiedEvent);
			RaiseEvent(args);
		}

		/// <summary>
		/// Removes the handler attached in EmailListView_Loaded, so the menu stops calling back
		/// into this view while it is unloaded.
		/// </summary>
		private void EmailListView_Unloaded(object sender, RoutedEventArgs e)
		{
			var contextMenu = GetRadContextMenu();

			if (contextMenu is { })
			{
				contextMenu.Loaded -= ContextMenu_Loaded;
			}
		}

		/// <summary>
		/// With 5 items this is enabled for SelectedIndex 0 to 3. With no selection (-1) it is also
		/// enabled, and executing it selects index 0.
		/// </summary>
		private bool SelectNextMailCanExecute()
		{
			return mailMessages.SelectedIndex < (mailMessages.Items.Count - 1);
		}

		private void SelectNextMailExecute()
		{
			mailMessages.SelectedIndex++;
			FocusSelectedItem();
		}

		/// <summary>
		/// Disabled both at index 0 and with no selection (-1).
		/// </summary>
		private bool SelectPrevMailCanExecute()
		{
			return mailMessages.SelectedIndex > 0;
		}

		private void SelectPrevMailExecute()
		{
			mailMessages.SelectedIndex--;
			FocusSelectedItem();
		}

		/// <summary>
		/// A change in the current item means the selection moved, so all three commands
		/// re-evaluate their CanExecute.
		/// </summary>
		private void Items_CurrentChanged(object sender, EventArgs e)
		{
			SelectNextMailCommand.RaiseCanExecuteChanged();
			SelectPrevMailCommand.RaiseCanExecuteChanged();
			CopyMessagesCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// If no window commands provider is found, no shortcuts are registered and only the
		/// separator and context menu hooks run.
		/// </summary>
		private void EmailListView_Loaded(object sender, RoutedEventArgs e)
		{
			ChangeColumnReorderSeparatorBrush();

			var windowCommandsProvider = WindowCommandsProvider.GetCommands(this);
			if (windowCommandsProvider is { })
			{
				// The view model properties read below require DataContext to be an
				// EmailListViewModel here.
				var listViewModel = DataContext as EmailListViewModel;
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.Send, listViewModel.MailMessageSendCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.Edit, listViewModel.MailMessageEditCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.Archive, listViewModel.MailMessageArchivedCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.SelectNextMail, SelectNextMailCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.SelectPrevMail, SelectPrevMailCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.ToggleRead, listViewModel.ToggleReadCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.MarkReadAll, listViewModel.MailMessageMarkReadAllCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.Reply, listViewModel.MailMessageReplyCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.ReplyAll, listViewModel.MailMessageReplyAllCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.Forward, listViewModel.MailMessageForwardCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.ToggleFlag, listViewModel.FlaggedChangedCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.Delete, listViewModel.MailMessageDeleteCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.PermanentDelete, listViewModel.MailMessagePermanentDeleteCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.MoveToJunk, listViewModel.MailMessageMoveToJunkCommand);
				CompositeCommandBindings.RegisterCommand(this, windowCommandsProvider.CopyMessages, CopyMessagesCommand);
			}

			ChangeColumnReorderSeparatorBrush();

			// The menu is taken from the first ListView descendant; it is null when no ListView or
			// menu is present.
			var contextMenu = GetRadContextMenu();

			if (contextMenu is { })
			{
				contextMenu.Loaded += ContextMenu_Loaded;
			}
		}

		/// <summary>
		/// Each time the menu loads, the Send command is re-queried so its menu item shows the
		/// current enabled state.
		/// </summary>
		private void ContextMenu_Loaded(object sender, RoutedEventArgs e)
		{
			if (DataContext is EmailListViewModel emailListViewModel)
			{
				emailListViewModel.MailMessageSendCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Returns null when there is no ListView child or no RadContextMenu attached to it.
		/// </summary>
		private RadContextMenu GetRadContextMenu()
		{
			RadContextMenu contextMenu = null;

			var listView = this.FindChildByType<ListView>();

			if (listView is { })
			{
				contextMenu = RadContextMenu.GetContextMenu(listView);
			}

			return contextMenu;
		}

		/// <summary>
		/// Finds the Separator used as the column reorder indicator in the header row. Each time
		/// its visibility changes, its inner Border background is set to black. If either template
		/// part is missing, nothing is hooked.
		/// </summary>
		private void ChangeColumnReorderSeparatorBrush()
		{
			GridViewHeaderRowPresenter headerNode = mailMessages.GetVisualChild<GridViewHeaderRowPresenter>();

			if (headerNode is { })
			{
				Separator dragIndicator = headerNode.GetVisualChild<Separator>();

				if (dragIndicator is { })
				{
					dragIndicator.IsVisibleChanged += (a, b) =>
					{
						var s = dragIndicator.GetVisualChild<Border>();
						if (s is { })
						{
							s.Background = Brushes.Black;
						}
					};
				}
			}
		}

		/// <summary>
		/// The setter raises PropertyChanged only when the value actually differs.
		/// </summary>
		public ListViewType ListViewType
		{
			get => listViewType;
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
		/// Runs on every layout pass. It handles the deferred focus requested after a reset, and
		/// the one-time work after a layout switch.
		/// </summary>
		private void MailMessages_LayoutUpdated(object sender, EventArgs e)
		{
			if (mustUpdateFocus)
			{
				// Both flags are cleared right after use, so focus is applied once per request.
				FocusSelectedItem(ForceFocus);
				mustUpdateFocus = false;
				ForceFocus = false;
			}

			// Skipped unless the layout changed since the previous pass.
			if (lastListViewType != ListViewType)
			{
				var layoutManager = ListViewLayoutManagerBehavior.GetGridViewLayoutManager(mailMessages);

				if (layoutManager is { })
				{
					// The grid layout manager is reloaded only when entering grid mode, and is
					// enabled only while in grid mode.
					if (ListViewType == ListViewType.Grid)
					{
						layoutManager.Reload();
					}

					layoutManager.Enabled = ListViewType == ListViewType.Grid;
				}

				// Detaching and reattaching re-runs the behavior's attach logic against
				// mailMessages in the new layout.
				var preventFlickeringOnScrollBehavior = Interaction.GetBehaviors(mailMessages).FirstOrDefault(i => i.GetType() == typeof(PreventFlickeringOnScrollBehavior));

				if (preventFlickeringOnScrollBehavior is { })
				{
					preventFlickeringOnScrollBehavior.Detach();
					preventFlickeringOnScrollBehavior.Attach(mailMessages);
				}
			}
			// Recorded on every pass so the block above runs once per switch.
			lastListViewType = ListViewType;
		}

		private void EmailListView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.WidthChanged)
			{
				// For example, a width of 700 selects Grid and 600 selects List. Height-only
				// changes are ignored.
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

		private void EmailListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Only resets are handled; other collection actions leave the scroll position alone.
			if (e.Action == NotifyCollectionChangedAction.Reset)
			{
				// Reads ItemsControl's non-public _itemsHost field through reflection; the cast
				// assumes that panel is a VirtualizingStackPanel.
				var itemsHost = (VirtualizingStackPanel)typeof(ItemsControl).InvokeMember(
					"_itemsHost", BindingFlags.GetField | BindingFlags.Instance | BindingFlags.NonPublic, null, mailMessages, null);

				var collectionView = mailMessages.Items.SourceCollection as ICollectionView;
				// Restoration runs only when there is a current item, meaning a position of 0 or
				// more.
				if (collectionView is { } && collectionView.CurrentPosition >= 0)
				{
					var scrollOwner = itemsHost?.ScrollOwner;
					if (scrollOwner is { })
					{
						ScrollChangedEventHandler scrollChangedHandler = null;

						// One-shot handler: it unsubscribes first, then re-reads the host panel
						// after the scroll and applies the same offset again.
						scrollChangedHandler = (s, ev) =>
						{
							scrollOwner.ScrollChanged -= scrollChangedHandler;

							var itemsHostAfterScroll = (VirtualizingStackPanel)typeof(ItemsControl).InvokeMember(
								"_itemsHost", BindingFlags.GetField | BindingFlags.Instance | BindingFlags.NonPublic, null, mailMessages, null);

							// Places the current item at the bottom of the viewport. For example,
							// position 50 with a viewport height of 10 gives 50 - 9 = 41, while
							// position 3 gives max(-6, 0) = 0.
							itemsHostAfterScroll.SetVerticalOffset(Math.Max(collectionView.CurrentPosition - (itemsHostAfterScroll.ViewportHeight - 1), 0));
							mustUpdateFocus = true;
						};

						// Immediate attempt; the handler repeats it after the first ScrollChanged.
						// Both set mustUpdateFocus so the next layout pass focuses the row.
						itemsHost.SetVerticalOffset(Math.Max(collectionView.CurrentPosition - (itemsHost.ViewportHeight - 1), 0));
						mustUpdateFocus = true;

						scrollOwner.ScrollChanged += scrollChangedHandler;
					}
				}

				// The selection may have changed with the reset, so copy availability is
				// re-queried.
				CopyMessagesCommand.RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// When the flag button is pressed on a row outside the current multi-selection, that row
		/// becomes the single selection and is focused first.
		/// </summary>
		private void FlagButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var button = sender as FrameworkElement;
			var listBox = button.FindParent<ListView>();
			if (listBox is { })
			{
				listBox.GetValue(ListBoxMutlipleSelectionBehavior.SelectedItemsProperty);

				// Expects a ListBoxMutlipleSelectionBehavior on the list; its SelectedItems decide
				// whether the row is already selected.
				var behavior = Interaction.GetBehaviors(listBox).FirstOrDefault(b => b.GetType() == typeof(ListBoxMutlipleSelectionBehavior)) as ListBoxMutlipleSelectionBehavior;
				if (!behavior.SelectedItems.Contains(button.DataContext))
				{
					// Single mode makes assigning SelectedItem replace the whole selection; the
					// finally block restores the previous mode even if a step throws.
					var prevSelectionMode = listBox.SelectionMode;
					try
					{
						listBox.SelectionMode = SelectionMode.Single;

						var listBoxItem = (ListViewItem)listBox.ItemContainerGenerator.ContainerFromItem(button.DataContext);
						listBox.SelectedItem = button.DataContext;
						listBoxItem.Focus();
					}
					finally
					{
						listBox.SelectionMode = prevSelectionMode;
					}
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void NotifyPropertyChanged([CallerMemberName] String propertyName = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Taken from MailMessagesListView's DataContext, not from this control's DataContext.
		/// </summary>
		private EmailListViewModel EmailListViewModel => (EmailListViewModel)MailMessagesListView.DataContext;

		/// <summary>
		/// Padding headers are ignored. Sorting happens only if SortByCommand can execute and the
		/// header template maps to a sort.
		/// </summary>
		private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
		{
			var headerClicked = e.OriginalSource as GridViewColumnHeader;

			if (headerClicked is { } && headerClicked.Role != GridViewColumnHeaderRole.Padding && EmailListViewModel.SortByCommand.CanExecute(null) && TryGetMessageSort(headerClicked.Column.HeaderTemplate, out var sort))
			{
				// Name and subject sorts default to ascending and all others to descending. For
				// example, clicking Subject sorts A to Z first, while clicking Date shows the
				// newest first; CanReverse allows repeat clicks to flip the direction.
				EmailListViewModel.SortByCommand.Execute(new MessageSortParams
				{
					SortType = sort,
					CanReverse = true,
					DefaultDirection = (sort == MessageSort.From || sort == MessageSort.To || sort == MessageSort.Subject) ? SortDirection.Ascending : SortDirection.Descending
				});
			}
		}

		/// <summary>
		/// Identifies the column by reference equality of its header template with named resources.
		/// When none match it returns false, and sort stays at DateReceived.
		/// </summary>
		private bool TryGetMessageSort(DataTemplate columnHeaderTemplate, out MessageSort sort)
		{
			var handled = true;
			sort = MessageSort.DateReceived;

			if (ReferenceEquals(columnHeaderTemplate, Resources["ReadUnreadHeaderTemplate"]))
			{
				sort = MessageSort.IsUnread;
			}
			else if (ReferenceEquals(columnHeaderTemplate, Resources["TitleHeaderTemplate"]))
			{
				// The title column sorts by From when the folder shows senders, otherwise by To.
				if (MailMessageSummaryViewModelFactory.CalculateTitleViewOptions(EmailListViewModel.CurrentFolder) == TitleViewOption.Sender)
				{
					sort = MessageSort.From;
				}
				else
				{
					sort = MessageSort.To;
				}
			}
			else if (ReferenceEquals(columnHeaderTemplate, Resources["SubjectHeaderTemplate"]))
			{
				sort = MessageSort.Subject;
			}
			else if (ReferenceEquals(columnHeaderTemplate, Resources["DateHeaderTemplate"]))
			{
				// The same folder check chooses between received and sent dates.
				if (MailMessageSummaryViewModelFactory.CalculateTitleViewOptions(EmailListViewModel.CurrentFolder) == TitleViewOption.Sender)
				{
					sort = MessageSort.DateReceived;
				}
				else
				{
					sort = MessageSort.DateSent;
				}
			}
			else if (ReferenceEquals(columnHeaderTemplate, Resources["MailOperationsHeaderTemplate"]))
			{
				sort = MessageSort.IsFlagged;
			}
			else if (ReferenceEquals(columnHeaderTemplate, Resources["AttachmentHeaderTemplate"]))
			{
				sort = MessageSort.HasAttachments;
			}
			else if (ReferenceEquals(columnHeaderTemplate, Resources["DraftHeaderTemplate"]))
			{
				sort = MessageSort.IsDraft;
			}
			else
			{
				handled = false;
			}

			return handled;
		}

		/// <summary>
		/// Space is always marked handled so the list does not act on it. It moves the selection
		/// down one row unless already on the last row.
		/// </summary>
		private void MailMessages_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Space)
			{
				e.Handled = true;
				if (mailMessages.SelectedIndex < (mailMessages.Items.Count - 1))
				{
					mailMessages.SelectedIndex = mailMessages.SelectedIndex + 1;
					FocusSelectedItem();
					mailMessages.ScrollIntoView(mailMessages.SelectedItem);
				}
			}
		}

		/// <summary>
		/// Hit-tests under the mouse; Image elements are skipped. Any other element whose
		/// DataContext is a message summary opens that message through the Edit command by Id.
		/// </summary>
		private void listViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			var commands = WindowCommandsProvider.GetCommands(this);
			var hitTestPoint = e.GetPosition(mailMessages);
			var hitTestResult = VisualTreeHelper.HitTest(mailMessages, hitTestPoint);
			var element = hitTestResult.VisualHit as FrameworkElement;
			if (element is { } && !(element is System.Windows.Controls.Image))
			{
				var mail = element.DataContext as IMailMessageSummaryLight;
				if (mail is { })
				{
					commands.Edit.Execute(mail.Id);
				}
			}
		}

		/// <summary>
		/// Acts only when exactly one item is selected. If the container isn't generated yet, for
		/// example because it is virtualized off screen, the item is scrolled into view and the
		/// lookup retried. With forceKeyboardFocus false, focus moves only if the list already
		/// holds keyboard focus or a Window does, so focus elsewhere is left in place.
		/// </summary>
		public void FocusSelectedItem(bool forceKeyboardFocus = true)
		{
			if (mailMessages.Items.Count > 0 && mailMessages.SelectedItems.Count == 1)
			{
				var item = mailMessages.ItemContainerGenerator.ContainerFromItem(mailMessages.SelectedItem) as ListBoxItem;

				if (item is null)
				{
					mailMessages.ScrollIntoView(mailMessages.SelectedItem);
					item = mailMessages.ItemContainerGenerator.ContainerFromItem(mailMessages.SelectedItem) as ListBoxItem;
				}

				if (item is { } item1 && !item.IsFocused)
				{
					if (forceKeyboardFocus)
					{
						Keyboard.Focus(item1);
					}
					else if (mailMessages.IsKeyboardFocusWithin || Keyboard.FocusedElement is Window)
					{
						Keyboard.Focus(item);
					}
				}
			}
		}

		/// <summary>
		/// CLR wrapper over ForceFocusProperty; MailMessages_LayoutUpdated resets it to false after
		/// each deferred focus.
		/// </summary>
		public bool ForceFocus
		{
			get => (bool)GetValue(ForceFocusProperty);
			set => SetValue(ForceFocusProperty, value);
		}
	}
}
