/*
 * Dialog for picking a calendar folder. SelectFolder only stores the target and puts off the
 * selection until the Loaded event, so it must be called before the window is shown. Once loaded,
 * the tree's account nodes are expanded and the node matching the target is selected.
 */
using System.ComponentModel;
using System.Windows;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Calendar.Wpf.Controls.TreeView;
using OfficeSuite.Calendar.Wpf.Models;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Controls.Wpf.SharpTreeView;

namespace OfficeSuite.Calendar.Wpf.Windows
{
	public partial class CalendarPickerWindow : DialogWindow2
	{
		private CalendarIdentifier calendarToSelect;

		public CalendarPickerWindow()
		{
			InitializeComponent();
			Closing += OnClosing;
		}

		private void OnClosing(object sender, CancelEventArgs cancelEventArgs)
		{
		}

		public void SelectFolder(CalendarIdentifier calendar)
		{
			calendarToSelect = calendar;
			Loaded += CalendarPickerViewOnLoaded;
		}

		private void CalendarPickerViewOnLoaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribes first so the selection runs only once.
			Loaded -= CalendarPickerViewOnLoaded;
			SelectFolderInternal(calendarToSelect);
		}

		private void SelectFolderInternal(CalendarIdentifier calendar)
		{
			// Account nodes are expanded first, so their folder nodes are among the tree items
			// walked next.
			foreach (var node in CalendarPickerView.treeView.Root.Children)
			{
				if (node is CalendarAccountItemNode calendarAccountItem)
				{
					calendarAccountItem.IsExpanded = true;
				}
			}

			foreach (var item in CalendarPickerView.treeView.Items)
			{
				if (item is CalendarAccountItemNode calendarAccountItemNode)
				{
					// A node matches only when both the account id and the folder id match. The
					// matching node becomes selected, current, focused and scrolled into view, and
					// every other node is deselected.
					if (calendarAccountItemNode.Model is CalendarFolderViewModel calendarFolderItem && calendarFolderItem.CalendarAccount.Account.Id == calendar.AccountId && calendarFolderItem.Id == calendar.FolderId)
					{
						if (base.DataContext is CalendarPickerViewModel calendarPickerViewModel)
						{
							calendarPickerViewModel.SelectedCalendarAccountItem = calendarFolderItem;
						}

						CalendarPickerView.treeView.SelectedItem = calendarAccountItemNode;
						calendarAccountItemNode.IsSelected = true;
						calendarAccountItemNode.IsCurrent = true;
						CalendarPickerView.treeView.FocusNode(calendarAccountItemNode);
						CalendarPickerView.treeView.ScrollIntoView(calendarAccountItemNode);
					}
					else
					{
						calendarAccountItemNode.IsSelected = false;
					}
				}
			}
		}
	}
}
