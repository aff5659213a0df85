/*
 * Hosts the data validation settings sidebar and adds two interactions on top of its bindings.
 * Pressing Enter in a list-value text box moves focus to the next value, and adds a new value when
 * pressed on the last one. Reference fields open a browse-for-reference dialog.
 * ShowBrowseForReference stores the field and the dialog in two fields, and
 * OnBrowseForArgFinished, raised through a global event, writes the result back to that field and
 * clears both. The view model can also ask for this browse to open for field V as soon as the
 * control loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Spreadsheet.Services;
using Spreadsheet.Dialogs;
using OfficeSuite.Localization.Resources;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels.Dialogs.DataValidations;

namespace Spreadsheet.Controls
{
	/// <summary>
	/// Interaction logic for DataValidationSettingsControlSideBar.xaml
	/// </summary>
	public partial class DataValidationSettingsControlSideBar : UserControl
	{
		public DataValidationSettingsControlSideBar()
		{
			InitializeComponent();
			// Both events are handled because either one may come first; the IsLoaded check lets
			// only a call made once loading is done go on.
			Loaded += (_, _) => TryBrowseListSourceOnLoad();
			DataContextChanged += (_, _) => TryBrowseListSourceOnLoad();
		}

		private void TryBrowseListSourceOnLoad()
		{
			if (!IsLoaded || DataContext is not ViewModels.Dialogs.DataValidationOptionsDialogViewModel vm || !vm.ConsumeBrowseListSourceOnLoad())
			{
				return;
			}

			// Queued instead of run at once, so the dialog opens after the current load or
			// data-context work has finished.
			Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() => ShowBrowseForReference(V, V.Text)));
		}

		private void ValueTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Enter || sender is not TextBox tb || tb.DataContext is not DVValueListItem sourceItem ||
				DataContext is not ViewModels.Dialogs.DataValidationOptionsDialogViewModel vm) return;

			int index = vm.ValuesList.IndexOf(sourceItem);
			// An item not found in the list leaves Enter unhandled.
			if (index < 0) return;

			e.Handled = true;
			// Looked up now, while the text box is still in the tree, and passed to the deferred
			// focus call.
			var valuesList = FindVisualParent<ListBox>(tb);
			DVValueListItem targetItem;
			// For example, with three values, Enter on index 2 runs the add command, and Enter on
			// index 0 moves to index 1.
			if (index == vm.ValuesList.Count - 1)
			{
				vm.SelectedValue = sourceItem;
				if (vm.AddNewValueCommand.CanExecute(null)) vm.AddNewValueCommand.Execute(null);
				// The target is whatever the view model selects after the command; if the command
				// cannot run, this is still the source item.
				targetItem = vm.SelectedValue!;
			}
			else
			{
				targetItem = vm.ValuesList[index + 1];
				vm.SelectedValue = targetItem;
			}

			// Deferred so that the list has generated a container for a newly added item before
			// focus is set.
			Dispatcher.BeginInvoke(DispatcherPriority.Input, (Action)(() => FocusValueTextBox(targetItem, valuesList)));
		}

		private void FocusValueTextBox(DVValueListItem item, ListBox? valuesList)
		{
			if (item is null) return;
			// Falls back to the first ListBox anywhere under this control when no parent ListBox
			// was found.
			valuesList ??= FindVisualChild<ListBox>(this);
			if (valuesList is null) return;
			valuesList.ScrollIntoView(item);
			// Scrolling and a forced layout make a virtualized list create the item's container,
			// so ContainerFromItem can find it.
			valuesList.UpdateLayout();
			if (valuesList.ItemContainerGenerator.ContainerFromItem(item) is not ListBoxItem container) return;
			var target = FindVisualChild<TextBox>(container);
			if (target is null) return;
			target.Focus();
			Keyboard.Focus(target);
			// Puts the caret after the existing text.
			target.CaretIndex = target.Text.Length;
		}

		/// <summary>
		/// Starts from the parent, so the child itself is never returned; the loop ends when the
		/// root is reached and GetParent returns null.
		/// </summary>
		private static T? FindVisualParent<T>(DependencyObject child) where T : DependencyObject
		{
			while (child is not null)
			{
				child = VisualTreeHelper.GetParent(child);
				if (child is T typed) return typed;
			}
			return null;
		}

		/// <summary>
		/// Depth-first search in child order that returns the first match, so the nearest match is
		/// not always the one returned.
		/// </summary>
		private static T? FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
		{
			if (parent is null) return null;
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				if (child is T typed) return typed;
				var descendant = FindVisualChild<T>(child);
				if (descendant is not null) return descendant;
			}
			return null;
		}

		private void ShowBrowseForReference(EditWithBrowseCells item, string range)
		{
			_browseRangeItem = item;
			// Removing the handler before adding it keeps a repeated call from subscribing twice.
			GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;
			GlobalControlEvents.BrowseForArgFinished += OnBrowseForArgFinished;
			_browseForReferenceDialog = DialogService.ShowBrowseForReferenceDialogEx(
				new Services.BrowseForReferenceDialogParameters()
				{
					Title = OfficeStrings.DataValidation,
					FieldText = range,
					Mode = BrowseForReferenceMode.Absolute,
					Use3DReferences = false,
					IsBrowseButtonVisible = false,
					ResolveNames = false
				});
		}

		private void OnBrowseForArgFinished(object? sender, EventArgs e)
		{
			GlobalControlEvents.BrowseForArgFinished -= OnBrowseForArgFinished;

			// Prefers the dialog that raised the event and falls back to the stored one.
			if ((sender as BrowseForReferenceDialogEx ?? _browseForReferenceDialog) is { } browseDialog)
			{
				// The field keeps its old text when the dialog was cancelled.
				if (!browseDialog.Cancelled && _browseRangeItem is not null)
				{
					_browseRangeItem.Text = browseDialog.BrowserText!;
				}

				if (browseDialog.IsVisible)
				{
					browseDialog.Hide();
				}
			}

			_browseForReferenceDialog = null;
			_browseRangeItem = null;
		}

		private void BrowseForReference_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			var item = BrowseFieldById(e.Parameter as string);
			if (item is null) return;
			ShowBrowseForReference(item, item.Text);
		}

		/// <summary>
		/// Maps a command parameter to a named browse field; any other id, including null, gives
		/// null and the command does nothing.
		/// </summary>
		internal EditWithBrowseCells? BrowseFieldById(string? id) => id switch
		{
			"V1" => V1,
			"V2" => V2,
			"V"  => V,
			_    => null
		};

		private BrowseForReferenceDialogEx? _browseForReferenceDialog;
		private EditWithBrowseCells? _browseRangeItem;
	}
}
