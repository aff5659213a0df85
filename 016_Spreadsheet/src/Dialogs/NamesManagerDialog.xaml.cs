/*
 * Code-behind for the names manager, which hides itself while a child dialog runs and is rebuilt
 * from a saved snapshot when control returns. Browse, Add and Edit each capture the window bounds,
 * data context, field text, selected NameUIData and pending refresh command into stored_state.
 * Browse then closes with false for reference picking, while Add and Edit hand a new NameDialog to
 * DialogService. On return, RestoreState reapplies the snapshot and applies a confirmed child's
 * NameDialogViewModel. A later dispatcher pass restores selection and text, runs the refresh
 * command and clears the snapshot. Add, Edit and Close first require CommitChangesIfNeeded to
 * succeed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using QuareFen.Wpf.Dialogs;

namespace Spreadsheet.Dialogs
{
	/// <summary>
	/// Interaction logic for NamesManagerDialog.xaml
	/// </summary>
	public partial class NamesManagerDialog : DialogWindow2, IStatefulDialog
	{
		CommonBrowseForRefsState stored_state;
		/// <summary>
		/// Command run once after coming back from a child dialog. Add and Edit set it to the
		/// update_data command, while Browse clears it so a reference pick triggers no refresh.
		/// </summary>
		ICommand refresh_command;

		public NamesManagerDialog()
		{
			InitializeComponent();
		}

		void InternalStoreState()
		{
			stored_state = new CommonBrowseForRefsState();
			stored_state.WindowRect.Y = this.Top;
			stored_state.WindowRect.X = this.Left;
			stored_state.WindowRect.Width = this.Width;
			stored_state.WindowRect.Height = this.Height;
			stored_state.Title = this.Title;
			stored_state.DataContext = this.DataContext;
			stored_state.FieldText = content.browseCells.Text;
			stored_state.PrivateData.Add("refresh_command", refresh_command);

			//if the user is editing the Name we keep a copy of it
			Spreadsheet.ViewModels.Dialogs.NameUIData selected = content.lv.SelectedItem as Spreadsheet.ViewModels.Dialogs.NameUIData;
			// When a name row is selected, its Range replaces the browse field text in the
			// snapshot, so restoring shows the range of that name.
			if (content.lv.SelectedItem != null)
			{
				stored_state.FieldText = selected.Range;
			}
			stored_state.PrivateData.Add("SelectedItem", selected);
		}

		void InternalRestoreState(CommonBrowseForRefsState old_state)
		{
			Top = old_state.WindowRect.Top;
			Left = old_state.WindowRect.Left;
			Width = old_state.WindowRect.Width;
			Height = old_state.WindowRect.Height;
			DataContext = old_state.DataContext;
			var selected = old_state.PrivateData["SelectedItem"] as Spreadsheet.ViewModels.Dialogs.NameUIData;
			refresh_command = old_state.PrivateData["refresh_command"] as ICommand;
			content.lv.SelectedItem = selected;
		}

		#region IStatefulDialog Members

		public bool RestoreState(object state, bool? ret)
		{
			CommonBrowseForRefsState old_state = state as CommonBrowseForRefsState;
			if (old_state != null)
			{
				InternalRestoreState(old_state);
				// A name that the child dialog (New... or Edit...) confirmed goes to the workbook before the list refreshes.
				if (ret == true && old_state.PrivateData.TryGetValue("EditorDialogContext", out object editor))
					(editor as Spreadsheet.ViewModels.Dialogs.NameDialogViewModel).Apply();
				Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
				{
					// Selection is set again on this dispatcher pass, after the immediate
					// assignment in InternalRestoreState.
					content.lv.SelectedItem = old_state.PrivateData["SelectedItem"];
					content.browseCells.Text = old_state.FieldText;
					if (refresh_command != null)
					{
						refresh_command.Execute(null);
					}
					refresh_command = null;
					stored_state = null;
				}));
				return true;
			}
			return false;
		}

		public object StoreState()
		{
			return stored_state;
		}

		#endregion

		private void BrowseForReference_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			refresh_command = null;
			InternalStoreState();
			Spreadsheet.Services.DialogService.BrowseForArgsMode = BrowseForReferenceMode.AbsoluteFull;
			Spreadsheet.Services.DialogService.WantsBrowseForArgs = true;
			this.DialogResult = false;
		}

		private void AddName_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			refresh_command = update_data.Command;
			//need to apply changes. If not return.
			if (!((Spreadsheet.ViewModels.Dialogs.NameManagerDialogViewModel)this.DataContext).CommitChangesIfNeeded())
				return;
			InternalStoreState();
			Spreadsheet.ViewModels.Dialogs.NameDialogViewModel model = new Spreadsheet.ViewModels.Dialogs.NameDialogViewModel();
			NameDialog nameDialog = new NameDialog() { DataContext = model };
			// The view model is kept under EditorDialogContext so RestoreState can call Apply on
			// it when the child dialog returns true.
			stored_state.PrivateData.Add("EditorDialogContext", model);
			Spreadsheet.Services.DialogService.ShowChilDialogAndHideCurrent(nameDialog, this);
		}

		private void EditName_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			refresh_command = update_data.Command;
			//need to apply changes. If not return.
			if (!((Spreadsheet.ViewModels.Dialogs.NameManagerDialogViewModel)this.DataContext).CommitChangesIfNeeded())
				return;
			InternalStoreState();
			Spreadsheet.ViewModels.Dialogs.NameUIData selecteddata = content.lv.SelectedItem as Spreadsheet.ViewModels.Dialogs.NameUIData;
			// The child view model is seeded from the selected row's InternalData.
			// CanExecute_EditName allows this command only when exactly one row is selected.
			Spreadsheet.ViewModels.Dialogs.NameDialogViewModel model = new Spreadsheet.ViewModels.Dialogs.NameDialogViewModel(selecteddata.InternalData);
			
			NameDialog nameDialog = new NameDialog() { DataContext = model };
			stored_state.PrivateData.Add("IsEditingName", true);//maintain state
			stored_state.PrivateData.Add("EditorDialogContext", model);
			Spreadsheet.Services.DialogService.ShowChilDialogAndHideCurrent(nameDialog, this);
		}

		private void CanExecute_EditName(object sender, CanExecuteRoutedEventArgs e)
		{
			// Zero or several selected rows disable Edit, and a null selection collection also
			// disables it.
			e.CanExecute = content.lv.SelectedItems != null && content.lv.SelectedItems.Count == 1;
		}

		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			//need to apply changes. If not return.
			if (!((Spreadsheet.ViewModels.Dialogs.NameManagerDialogViewModel)this.DataContext).CommitChangesIfNeeded())
				return;
			this.DialogResult = true;
		}

		private void CanExecute_AddName(object sender, CanExecuteRoutedEventArgs e)
		{
			// Add is enabled exactly when the workbook library reports that another name can be
			// added.
			var nlw = ExcelLibInterop.ExcelLib.CanAddName();
			e.CanExecute = nlw;
		}
	}
}
