/*
 * A ListView over grouped items that mirrors its selection into an ISelectionInfo, keeps expanded
 * group headers out of Shift-range and Ctrl+A selections, and adds its own keyboard navigation.
 * One SelectionChanged handler adds and removes items in SelectionInfo and hooks PropertyChanged
 * on selected groups, so expanding a selected group selects its children. It also queues selection
 * corrections that the SelectionChange helper applies and commits on the dispatcher. A second
 * handler posts a deferred focus onto the single selected item, and a flag makes each burst of
 * changes produce one NotifyForSelectionChanged. Key handling maps Space to Down, routes Up and
 * Down through Navigation, and uses FindNextItemIndex to skip expanded group headers.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace OfficeSuite.Organizer.Wpf.Controls
{
	public class OrganizerListView<T> : ListView, IOrganizerListView where T : class, IListViewDataItem
	{
		#region SelectionInfo

		/// <summary>
		/// Binds two-way by default, so a binding on this property receives values that the control
		/// assigns.
		/// </summary>
		public static readonly DependencyProperty SelectionInfoProperty =
			DependencyProperty.Register(nameof(SelectionInfo), typeof(ISelectionInfo<T>), typeof(OrganizerListView<T>),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionInfoPropertyChanged));

		public ISelectionInfo<T> SelectionInfo
		{
			get => (ISelectionInfo<T>)GetValue(SelectionInfoProperty);
			set => SetValue(SelectionInfoProperty, value);
		}

		/// <summary>
		/// Moves the SelectGroupItemsRequested subscription from the old value to the new one and
		/// binds the list's SelectedItem to the new value's SelectedItem; a null new value clears
		/// that binding instead.
		/// </summary>
		private static void OnSelectionInfoPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var newValue = (ISelectionInfo<T>)e.NewValue;
			var oldValue = (ISelectionInfo<T>)e.OldValue;

			var mailListView = d as OrganizerListView<T>;
			if (oldValue != null)
			{
				oldValue.SelectGroupItemsRequested -= mailListView.SelectionInfo_SelectGroupItemsRequested;
			}

			if (mailListView != null && newValue != null)
			{
				newValue.SelectGroupItemsRequested += mailListView.SelectionInfo_SelectGroupItemsRequested;
				var binding = new Binding()
				{
					Source = newValue,
					Path = new PropertyPath(nameof(ISelectionInfo<T>.SelectedItem))
				};

				// Setting SelectionInfo to null clears this binding below.
				mailListView.SetBinding(Selector.SelectedItemProperty, binding);
			}
			else if (mailListView != null)
			{
				BindingOperations.ClearBinding(mailListView, Selector.SelectedItemProperty);
			}
		}

		private void SelectionInfo_SelectGroupItemsRequested(object sender, DataEventArgs<T> e)
		{
			AddItemsToSelection(e.EventData);
		}

		public void ExpandCollapsedGroupsInSelection()
		{
			SelectionInfo.ExpandSelectedGroups();
		}

		public void SelectGroupItems()
		{
			SelectionInfo.SelectGroupItems();
		}

		#endregion

		public static readonly DependencyProperty GroupItemSourceProperty =
			DependencyProperty.Register(nameof(GroupItemSource), typeof(object), typeof(OrganizerListView<T>),
				new FrameworkPropertyMetadata(null, OnGroupItemSourcePropertyChanged));

		/// <summary>
		/// Set while a deferred focus call is queued, so further SelectionChanged events before it
		/// runs don't queue another.
		/// </summary>
		private bool focusSelectedItemInvoked;

		public OrganizerListView()
		{
			PreviewKeyDown += MailListView_PreviewKeyDown;
			SelectionChanged += MailListView_SelectionChanged;
			// Both handlers listen to SelectionChanged; they run in the order they are subscribed
			// here.
			SelectionChanged += MailListViewSelection_SelectionChanged;
			selectionChange = new SelectionChange(this);
			navigation = new Navigation(this);
			((System.Collections.Specialized.INotifyCollectionChanged)Items).CollectionChanged += OrganizerListView_CollectionChanged;
		}

		/// <summary>
		/// On a Reset of the item collection, removes the filter callback that is set on Items.
		/// </summary>
		private void OrganizerListView_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
			{
				Items.RemoveFilterCallback();
			}
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new OrganizerListViewItem();
		}

		private void MailListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Skipped while Shift is held, so extending a range doesn't pull focus onto the
			// selected item.
			if (!focusSelectedItemInvoked &&
				!Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
			{
				focusSelectedItemInvoked = true;
				// Runs after the current selection change completes; FocusSelectedItem acts only
				// when exactly one item is selected.
				Application.Current.Dispatcher.InvokeAsync(async () =>
				{
					focusSelectedItemInvoked = false;
					await FocusSelectedItem(false);
				});
			}

		}

		#region Group selection

		/// <summary>
		/// Flag for sending one NotifyForSelectionChanged per dispatcher turn, the same pattern as
		/// focusSelectedItemInvoked.
		/// </summary>
		private bool selectionChangeRaised;
		private readonly Navigation navigation;
		/// <summary>
		/// The item that had focus at the previous selection change; it is compared with the
		/// current one to drop an expanded group that Shift navigation passed over.
		/// </summary>
		private T lastFocusedItem;
		private readonly SelectionChange selectionChange;

		private void MailListViewSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			HashSet<T> itemsToUnselect = new HashSet<T>();
			HashSet<T> itemsToSelect = new HashSet<T>();
			T lastSelectedItem = default;
			// The item in the focused container counts as the one the user just selected.
			if (Keyboard.FocusedElement is ListBoxItem focused)
			{
				lastSelectedItem = ItemContainerGenerator.ItemFromContainer(focused) as T;
			}

			bool shouldUnselectGroups = ShouldUnselectGroups();
			foreach (T item in e.RemovedItems.OfType<T>())
			{
				if (SelectionInfo != null)
				{
					SelectionInfo.Remove(item);
				}

				// Groups leaving the selection are unhooked, so expanding them later no longer
				// pulls in their children.
				if (item.IsGroup)
				{
					item.PropertyChanged -= Group_PropertyChanged;
				}

			}

			try
			{
				foreach (T item in e.AddedItems.OfType<T>())
				{
					if (SelectionInfo != null)
					{
						SelectionInfo.Add(item);
					}

					if (item.IsGroup)
					{
						item.PropertyChanged += Group_PropertyChanged;
						// During Shift or Ctrl+A selection, expanded groups joining the selection
						// are marked for removal, so the range covers their children but not the
						// header.
						if (shouldUnselectGroups && item.IsExpanded)
						{
							itemsToUnselect.Add(item);
						}
					}
				}
			}
			finally
			{
				// Corrections are worked out in finally, so they still run if SelectionInfo.Add
				// throws.
				if (shouldUnselectGroups)
				{
					// When focus has left an expanded group that isn't the primary SelectedItem,
					// that group is marked for removal.
					if (lastFocusedItem != lastSelectedItem)
					{
						if (lastFocusedItem?.IsGroup == true)
						{
							if (lastFocusedItem?.IsExpanded == true &&
								lastFocusedItem != SelectedItem)
							{
								itemsToUnselect.Add(lastFocusedItem);
							}
						}
					}

					bool isSelectingAll = IsSelectingAll();
					// During a Shift range the focused group is kept selected; Ctrl+A leaves this
					// out.
					if (lastSelectedItem != null &&
						lastSelectedItem.IsGroup &&
						!isSelectingAll)
					{
						itemsToSelect.Add(lastSelectedItem);
					}

					if (isSelectingAll &&
						SelectionInfo != null)
					{
						foreach (T item in SelectionInfo.Groups)
						{
							if (item.IsExpanded)
							{
								itemsToUnselect.Add(item);
							}
						}
					}

					lastFocusedItem = lastSelectedItem;

					// Corrections are posted at Send priority instead of being applied inside this
					// handler while the current selection change is still being processed.
					Application.Current.Dispatcher.InvokeAsync(() =>
					{
						// An item in both sets is left alone, because Except keeps it out of
						// Select and the Where keeps it out of Unselect. For example, a focused
						// expanded group during Shift lands in both sets and is left unchanged.
						foreach (T item in itemsToSelect.Except(itemsToUnselect))
						{
							selectionChange.Select(item);
						}

						foreach (T item in itemsToUnselect.Where(item => !itemsToSelect.Contains(item)))
						{
							selectionChange.Unselect(item);
						}

						selectionChange.Commit();
					}, DispatcherPriority.Send);
				}
			}

			// Later changes in the same burst find the flag set and queue nothing more.
			if (!selectionChangeRaised)
			{
				selectionChangeRaised = true;
				Application.Current.Dispatcher.InvokeAsync(() =>
				{
					selectionChangeRaised = false;
					SelectionInfo?.NotifyForSelectionChanged();
				});
			}
		}

		private bool IsSelectingAll()
		{
			return Keyboard.IsKeyDown(Key.A) && Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
		}

		private bool ShouldUnselectGroups()
		{
			// && binds tighter than ||, so this reads as Shift, or Ctrl together with A held down.
			return Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) ||
								Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && Keyboard.IsKeyDown(Key.A);
		}

		/// <summary>
		/// Selects every child of the group through the source collection's GetChildren, and
		/// commits in finally so a pending change is committed even if the selection throws.
		/// </summary>
		private void AddItemsToSelection(T group)
		{
			if (group != null && group.IsGroup)
			{
				var groups = Items.SourceCollection as IReadOnlyGroupCollection<T>;
				try
				{
					selectionChange.Select(groups.GetChildren(group));
				}
				finally
				{
					selectionChange.Commit();
				}
			}
		}

		private void Group_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(IListViewDataItem.IsExpanded))
			{
				var item = sender as T;
				// Children are added on expand, except in single-selection mode while the selected
				// item is a group.
				if (item != null && item.IsExpanded && (SelectionInfo?.IsSingleSelection != true || !SelectionInfo.SelectedItem.IsGroup))
				{
					AddItemsToSelection(item);
				}
			}
		}

		#endregion
		public void MakeSingleSelection(ListBoxItem item)
		{
			selectionChange.MakeSingleSelection(item);
		}

		public object GroupItemSource
		{
			get
			{
				return GetValue(GroupItemSourceProperty);
			}
			set
			{
				SetValue(GroupItemSourceProperty, value);
			}
		}

		/// <summary>
		/// Only an ICollectionView is accepted; any other value, including null, clears
		/// ItemsSource. Refresh reapplies the view's filtering, sorting and grouping to the new
		/// source.
		/// </summary>
		private static void OnGroupItemSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is OrganizerListView<T> listView)
			{
				if (e.NewValue is ICollectionView collectionView)
				{
					listView.ItemsSource = collectionView;
					collectionView.Refresh();
				}
				else
				{
					listView.ItemsSource = null;
				}
			}
		}

		private void MailListView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Space is re-raised on the focused element as Down, so it moves like the Down arrow.
			if (e.Key == Key.Space)
			{
				Key key = Key.Down;
				Keyboard.FocusedElement.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, PresentationSource.FromVisual(this), 0, key)
				{
					RoutedEvent = Keyboard.KeyDownEvent
				});
				e.Handled = true;
			}
			else if (Keyboard.IsKeyDown(Key.Down))
			{
				navigation.NavigateToNext(e);
				e.Handled = true;
			}
			else if (Keyboard.IsKeyDown(Key.Up))
			{
				navigation.NavigateToPrev(e);
				e.Handled = true;
			}
			else if (e.Key == Key.Home)
			{
				Items?.MoveCurrentToFirst();
				e.Handled = true;
			}
			else if (e.Key == Key.A && Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
			{
				// When Ctrl+A is pressed with an expanded group selected, the current position
				// moves to the next item that isn't an expanded group. The event is not marked
				// handled, so the ListView still processes the keystroke.
				if (SelectedItem is IListViewDataItem { IsGroup: true, IsExpanded: true } selectedGroup &&
					Items != null)
				{
					int index = FindNextItemIndex(FocusedItemIndex, false);
					if (index > -1)
					{
						Items.MoveCurrentToPosition(index);
					}
				}
			}
		}

		/// <summary>
		/// Returns -1 when keyboard focus is not on a ListBoxItem.
		/// </summary>
		public int FocusedItemIndex
		{
			get
			{
				int index = -1;
				if (Keyboard.FocusedElement is ListBoxItem focused)
				{
					object item = ItemContainerGenerator.ItemFromContainer(focused);
					index = Items.IndexOf(item);
				}

				return index;
			}
		}

		/// <summary>
		/// With includeGroups false, expanded group headers are skipped unless they are the
		/// SelectedItem, and currentIndex comes back unchanged when nothing qualifies. For items
		/// [a, G expanded, b] and currentIndex 0, the result is 2.
		/// </summary>
		public int FindNextItemIndex(int currentIndex, bool includeGroups)
		{
			for (int i = currentIndex + 1; i < Items.Count; i++)
			{
				var item = Items[i] as IListViewDataItem;
				if (includeGroups)
				{
					currentIndex = i;
					break;
				}
				else
				{
					if ((item.IsGroup && !item.IsExpanded) || item == SelectedItem || !item.IsGroup)
					{
						currentIndex = i;
						break;
					}
				}
			}

			return currentIndex;
		}

		public int FindPrevItemIndex(int currentIndex, bool includeGroups)
		{
			var prevIndex = currentIndex - 1;
			// From index 0 or 1 the result is 0 without checking item 0, even when it is an
			// expanded group.
			if (prevIndex <= 0)
			{
				currentIndex = 0;
			}
			else
			{
				for (int i = prevIndex; i >= 0; i--)
				{
					var item = Items[i] as IListViewDataItem;
					if (includeGroups)
					{
						currentIndex = i;
						break;
					}
					else
					{
						if ((item.IsGroup && !item.IsExpanded) || item == SelectedItem || !item.IsGroup)
						{
							currentIndex = i;
							break;
						}
					}
				}
			}

			return currentIndex;
		}

		public void FocusItem(IInputElement inputElement)
		{
			// If the window is inactive, focus waits for its next Activated event, and the handler
			// removes itself so it runs only once; with no window, nothing happens.
			Window window = Window.GetWindow(this);
			if (window != null)
			{
				if (window.IsActive)
				{
					Keyboard.Focus(inputElement);
				}
				else
				{
					EventHandler handler = null;
					handler = (s, e) =>
					{
						window.Activated -= handler;
						Keyboard.Focus(inputElement);
					};

					window.Activated += handler;
				}
			}
		}

		/// <summary>
		/// Scrolls the item into view when no container exists yet, then looks the container up
		/// again. With forceKeyboardFocus false, focus moves only when keyboard focus is already
		/// inside the list or on a Window, so focus is not taken from other controls.
		/// </summary>
		public async Task FocusSelectedItem(bool forceKeyboardFocus = true)
		{
			if (Items.Count > 0 && SelectedItems.Count == 1)
			{
				ListBoxItem listBoxItem = ItemContainerGenerator.ContainerFromItem(SelectedItem) as ListBoxItem;
				if (listBoxItem == null)
				{
					await this.ScrollIntoViewAsync(SelectedItem);
					listBoxItem = ItemContainerGenerator.ContainerFromItem(SelectedItem) as ListBoxItem;
				}

				if (listBoxItem?.IsFocused == false)
				{
					if (forceKeyboardFocus)
					{
						FocusItem(listBoxItem);
					}
					else if (IsKeyboardFocusWithin || Keyboard.FocusedElement is Window)
					{
						FocusItem(listBoxItem);
					}
				}
			}
		}

		ItemCollection IOrganizerListView.Items => Items;
	}
}
