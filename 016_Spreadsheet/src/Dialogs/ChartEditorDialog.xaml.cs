using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Spreadsheet.Controls;
using Spreadsheet.Services;
using Spreadsheet.ViewModels.Dialogs;
using OfficeSuite;
using MiraLor;
using System.Windows.Automation;

namespace Spreadsheet.Dialogs
{
	public partial class ChartEditorDialog : DialogWindowBase, IStatefulDialog {
		public ChartEditorDialog()
		{
			InitializeComponent();
		}

		private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			bool result = false;
			// A missing parameter or one that does not parse as a bool closes with false.
			bool.TryParse (e.Parameter as string, out result);
			DialogResult = result;
			Close();
		}

		private void CloseDialog_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		CommonBrowseForRefsState stored_state = null;

		/// <summary>
		/// Saves geometry, the view model, the tab and the field so the dialog can close for cell
		/// picking and be rebuilt afterwards.
		/// </summary>
		private void BrowseForReference_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			stored_state = new CommonBrowseForRefsState ();
			stored_state.WindowRect.Y = Top;
			stored_state.WindowRect.X = Left;
			stored_state.WindowRect.Width = Width;
			stored_state.WindowRect.Height = Height;
			stored_state.Title = Title;
			stored_state.DataContext = DataContext; // store chart model so we can continue editing
			var data = new Dictionary<string, object> ();
			data.Add ("SelectedTab", tab.SelectedIndex);
			// Identifies which browse field receives the picked reference on restore.
			data.Add ("ControlId", e.Parameter);
			stored_state.PrivateData = data;
			stored_state.FieldText = chart_format.BrowseFieldById (e.Parameter as string).Text;;

			DialogService.BrowseForArgsMode = 1;
			DialogService.WantsBrowseForArgs = true;
			// Setting DialogResult closes the window and hands control to the dialog service.
			DialogResult = false;
		}

		public object StoreState ()
		{
			return stored_state;
		}

		/// <summary>
		/// Returns false for state not made by this dialog.
		/// </summary>
		public bool RestoreState (object state, bool? ret)
		{
			var old_state = state as CommonBrowseForRefsState;
			if (old_state != null) {
				Top = old_state.WindowRect.Top;
				Left = old_state.WindowRect.Left;
				Width = old_state.WindowRect.Width;
				Height = old_state.WindowRect.Height;

				DataContext = old_state.DataContext;

				// Deferred to idle so the restored DataContext and tab content have loaded before
				// the tab and field are set.
				Dispatcher.BeginInvoke (
					System.Windows.Threading.DispatcherPriority.ApplicationIdle,
					(System.Action)(() => {
						var restored_state = old_state.PrivateData;
						// Throws if the keys stored by BrowseForReference_Executed are absent.
						tab.SelectedIndex = (int)restored_state["SelectedTab"];
						var target_field = chart_format.BrowseFieldById (restored_state["ControlId"] as string);

						// bug fix for strings that begin with '='
						// because the TextBox updates the Text property as we type
						// but the Text binding is LostFocus, we have to manually set
						// it again in the textbox to restore proper binding;
						// updating it and calling UpdateSource() won't work
						// because it's followed by an assignment as well 
						if (!string.IsNullOrEmpty(old_state.FieldText) && old_state.FieldText[0] == '=') { 
							target_field.Text = old_state.FieldText.Substring(1);
							var binding_expression = target_field.GetBindingExpression(EditWithBrowseCells.TextProperty);
							binding_expression.UpdateSource();
						} else {
							target_field.Text = old_state.FieldText as string;
						}
						
						// Cleared so StoreState returns null until the next browse.
						stored_state = null;
					}
				));

				return true;
			}
			return false;
		}
	}
}
